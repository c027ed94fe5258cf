/*
 * Builds an appointment form in code. It edits the appointment loaded by appoID, or, when appoID
 * is null, creates one on the first valid save. Each field's first value comes from the stored
 * appointment, else from the constructor argument, else from a default: now, 30 minutes, the
 * current practitioner, status "new". The patient is the one piece of state held apart from the
 * controls: only SelectPatient sets selectedPatient, any typing in the patient box clears it, and
 * the save refuses to run without it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Agenda
{
    /// <summary>
    /// The agenda's side panel that writes an appointment: the stored one of appoID, or a new one
    /// from start, prefilled with the motif, room, practitioner and duration given. The patient is
    /// searched by name, or made anew (NewPatientClicked; the host hands the new patient back in
    /// ExternallySelectedPatient). A save raises RefreshNeeded.
    /// </summary>
    public class ucAppointmentEdit : UserControl
    {
        public delegate void AppointmentEditEventHandler(Object sender);
        public event AppointmentEditEventHandler NewPatientClicked;
        public event AppointmentEditEventHandler RefreshNeeded;

        private readonly TextBox txtPatient = new TextBox { Name = "txtPatient" };
        private readonly ListBox lbPatients = new ListBox { Name = "lbPatients", DisplayMemberPath = "Display", MaxHeight = 150, Visibility = Visibility.Collapsed };
        private readonly DatePicker dtDate = new DatePicker { Name = "dtDate" };
        private readonly TextBox txtTime = new TextBox { Name = "txtTime" };
        private readonly TextBox txtDuration = new TextBox { Name = "txtDuration" };
        private readonly ComboBox cmbMotif = new ComboBox { Name = "cmbMotif", DisplayMemberPath = "Display", SelectedValuePath = "Value" };
        private readonly ComboBox cmbPractitioner = new ComboBox { Name = "cmbPractitioner", DisplayMemberPath = "Display", SelectedValuePath = "Value" };
        private readonly ComboBox cmbRoom = new ComboBox { Name = "cmbRoom" };
        private readonly ComboBox cmbStatus = new ComboBox { Name = "cmbStatus" };
        private readonly TextBox txtSubject = new TextBox { Name = "txtSubject", TextWrapping = TextWrapping.Wrap, AcceptsReturn = true, MinHeight = 60 };
        /// <summary>
        /// Null for a new form until its first save; once created, later saves update the same
        /// object and keep its ID.
        /// </summary>
        private Appointment appointment;
        private PatientVM selectedPatient;
        /// <summary>
        /// True only during SelectPatient's own write to txtPatient, so the TextChanged handler
        /// does not take that write for typing and drop the choice.
        /// </summary>
        private bool showingPatient;

        /// <summary>The patient made meanwhile for this appointment: it becomes the appointment's patient.</summary>
        public PatientVM ExternallySelectedPatient
        {
            set { SelectPatient(value); }
        }

        public ucAppointmentEdit(string appoID, DateTime? start = null, string motifID = null, string roomID = null, string practitionerID = null, int duration = 0)
        {
            // A null appoID means a new appointment. The other arguments matter only where the
            // stored appointment gives no value.
            appointment = appoID == null ? null : PodosatDataProvider.GetAppointmentByID(appoID);
            cmbMotif.ItemsSource = PodosatDataProvider.GetAppoinmentTypes(Tools.CurrentLanguage);
            cmbMotif.SelectionChanged += (s, e) =>
            {
                // Only a positive whole-number Tag replaces the duration; motifs tagged 0 or with
                // no number leave the typed value.
                if (cmbMotif.SelectedItem is CustomItem motif && int.TryParse(motif.Tag, out int minutes) && minutes > 0) txtDuration.Text = minutes.ToString();
            };
            cmbPractitioner.ItemsSource = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat?.Prac_AgencyID, Tools.CurrentLanguage);
            // The stored start comes first, then start, then now: a new slot passed as 14:30 on
            // some day shows that day and 14:30.
            DateTime when = appointment?.Appo_StartDate ?? start ?? DateTime.Now;
            dtDate.SelectedDate = when.Date;
            // Written as 24-hour HH:mm in the invariant culture, a form the save's parse accepts
            // back.
            txtTime.Text = when.ToString("HH:mm", CultureInfo.InvariantCulture);
            cmbMotif.SelectedValue = appointment?.Appo_TypeID ?? motifID;
            // A duration argument of 0 or less falls back to 30, while a stored duration that is
            // not null is used as it is.
            txtDuration.Text = (appointment?.Appo_Duration ?? (duration > 0 ? duration : 30)).ToString();
            cmbPractitioner.SelectedValue = appointment?.Appo_PracticionnerID ?? practitionerID ?? Tools.CurrentPrat?.Prac_ID;
            MultiLanguageHelper.FillCombobox(cmbRoom, "Appo_Room", appointment?.Appo_Room ?? roomID ?? "", true);
            MultiLanguageHelper.FillCombobox(cmbStatus, "Appo_Status", appointment?.Appo_Status ?? "new", true);
            txtSubject.Text = appointment?.Appo_Subject ?? "";
            // If the stored patient cannot be found, the form opens with no patient chosen, and
            // the save refuses until one is picked.
            if (appointment?.Appo_PatientID != null)
            {
                VPatient patient = PodosatDataProvider.GetVPatientByID(appointment.Appo_PatientID, Tools.CurrentLanguage);
                if (patient != null) SelectPatient(new PatientVM(patient.Pati_Gender, 0) { Pati_ID = patient.Pati_ID, Pati_FirstName = patient.Pati_FirstName, Pati_LastName = patient.Pati_LastName, Pati_BirthDate = patient.Pati_BirthDate });
            }

            // Attached only after the stored patient has been shown, so that first write to the
            // box cannot clear the choice.
            txtPatient.TextChanged += txtPatient_TextChanged;
            // Picking from the list fills the box with the patient's Display and hides the list.
            lbPatients.SelectionChanged += (s, e) => { if (lbPatients.SelectedItem is PatientVM patient) SelectPatient(patient); };
            Button btnNewPatient = new Button { Name = "btnNewPatient", Content = "Nouveau patient", Margin = new Thickness(0, 2, 0, 5), HorizontalAlignment = HorizontalAlignment.Left };
            btnNewPatient.Click += (s, e) => NewPatientClicked?.Invoke(this);
            Button btnSaveAppointment = new Button { Name = "btnSaveAppointment", Content = "Enregistrer", Margin = new Thickness(0, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            btnSaveAppointment.Click += btnSaveAppointment_Click;

            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Name = "tbPatient", Text = "Patient" });
            panel.Children.Add(txtPatient);
            panel.Children.Add(lbPatients);
            panel.Children.Add(btnNewPatient);
            AddField(panel, "tbDate", "Date", dtDate);
            AddField(panel, "tbTime", "Heure (HH:mm)", txtTime);
            AddField(panel, "tbDuration", "Durée (min)", txtDuration);
            AddField(panel, "tbMotif", "Motif", cmbMotif);
            AddField(panel, "tbPractitioner", "Praticien", cmbPractitioner);
            AddField(panel, "tbRoom", "Salle", cmbRoom);
            AddField(panel, "tbStatus", "Statut", cmbStatus);
            AddField(panel, "tbSubject", "Commentaire", txtSubject);
            panel.Children.Add(btnSaveAppointment);
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = System.Windows.Media.Brushes.White };
            MultiLanguageHelper.InitialiseUserInterface(panel, "AppointmentEdit");
        }

        private static void AddField(Panel panel, string name, string text, Control field)
        {
            panel.Children.Add(new TextBlock { Name = name, Text = text });
            field.Margin = new Thickness(0, 0, 0, 5);
            panel.Children.Add(field);
        }

        private void SelectPatient(PatientVM patient)
        {
            selectedPatient = patient;
            showingPatient = true;
            // A null patient empties the box and leaves nothing chosen.
            txtPatient.Text = patient?.Display ?? "";
            showingPatient = false;
            lbPatients.Visibility = Visibility.Collapsed;
        }

        /// <summary>Typing two letters or more lists the patients whose name holds them; the choice is dropped meanwhile.</summary>
        private void txtPatient_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (showingPatient) return;
            // Any real edit, even of one character, drops the chosen patient, so the save then
            // needs a new pick from the list.
            selectedPatient = null;
            // Below two non-blank characters the list is hidden but keeps its last results.
            if (txtPatient.Text.Trim().Length < 2)
            {
                lbPatients.Visibility = Visibility.Collapsed;
                return;
            }
            // The trimmed text is the filter, and each change from two characters on runs a new
            // query.
            lbPatients.ItemsSource = PodosatDataProvider.GetPatientsByFilter(txtPatient.Text.Trim());
            lbPatients.Visibility = Visibility.Visible;
        }

        /// <summary>Stores the appointment once it has its patient, date, time, duration, motif and practitioner; else marks what is missing.</summary>
        private void btnSaveAppointment_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Accepts 9:05 and 09:05, but not 9h05 or a time with seconds; the parsed span is
                // later added to the chosen date.
                bool timeOk = TimeSpan.TryParseExact(txtTime.Text.Trim(), new[] { @"hh\:mm", @"h\:mm" }, CultureInfo.InvariantCulture, out TimeSpan time);
                bool durationOk = int.TryParse(txtDuration.Text, out int duration) && duration > 0;
                string motifID = cmbMotif.SelectedValue as string, practitionerID = cmbPractitioner.SelectedValue as string;
                // Each field gets the active brush where it is wrong and the inactive brush where
                // it is right, so fixed fields lose their mark on the next try.
                txtPatient.BorderBrush = selectedPatient == null ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush;
                dtDate.BorderBrush = dtDate.SelectedDate == null ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush;
                txtTime.BorderBrush = timeOk ? Tools.BorderInactiveBrush : Tools.BorderActiveBrush;
                txtDuration.BorderBrush = durationOk ? Tools.BorderInactiveBrush : Tools.BorderActiveBrush;
                cmbMotif.BorderBrush = string.IsNullOrEmpty(motifID) ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush;
                cmbPractitioner.BorderBrush = string.IsNullOrEmpty(practitionerID) ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush;
                // Every check runs before this test, so all faulty fields are marked at once
                // rather than one per click.
                if (selectedPatient == null || dtDate.SelectedDate == null || !timeOk || !durationOk || string.IsNullOrEmpty(motifID) || string.IsNullOrEmpty(practitionerID))
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "empty-fields"), Tools.ProductName);
                    return;
                }
                // Creation fields are set only once; a save retried after a failed one reuses the
                // same new ID.
                if (appointment == null)
                {
                    appointment = new Appointment
                    {
                        Appo_ID = Guid.NewGuid().ToString(),
                        Appo_AgencyID = Tools.CurrentPrat?.Prac_AgencyID,
                        Appo_CreatedBy = Tools.CurrentPrat?.Prac_ID,
                        Appo_CreatedDate = DateTime.Now
                    };
                }
                appointment.Appo_UpdatedBy = Tools.CurrentPrat?.Prac_ID;
                appointment.Appo_UpdatedDate = DateTime.Now;
                appointment.Appo_PatientID = selectedPatient.Pati_ID;
                // .Date drops any time on the picked date before the typed time is added: a picked
                // day with 09:05 gives that day at 09:05.
                appointment.Appo_StartDate = dtDate.SelectedDate.Value.Date.Add(time);
                appointment.Appo_Duration = duration;
                appointment.Appo_TypeID = motifID;
                appointment.Appo_PracticionnerID = practitionerID;
                // An empty room or status code is stored as null rather than as an empty string.
                appointment.Appo_Room = string.IsNullOrEmpty((cmbRoom.SelectedItem as CaptionVM)?.Code) ? null : (cmbRoom.SelectedItem as CaptionVM).Code;
                appointment.Appo_Status = string.IsNullOrEmpty((cmbStatus.SelectedItem as CaptionVM)?.Code) ? null : (cmbStatus.SelectedItem as CaptionVM).Code;
                appointment.Appo_Subject = txtSubject.Text;
                string result = PodosatDataProvider.SaveAppointment(appointment, Tools.CurrentLanguage);
                // Only the exact string "success" counts. Any other result is shown as the
                // message, and RefreshNeeded is not raised.
                if (result == "success")
                    RefreshNeeded?.Invoke(this);
                else
                    LogManager.TorravexMessageBox(result, Tools.ProductName);
            }
            catch (Exception ex)
            {
                // Any exception raised while checking or saving goes to the log manager under this
                // tag, and the form stays as it was.
                LogManager.ParseError(ex, "ucAppointmentEdit.Save");
            }
        }
    }
}
