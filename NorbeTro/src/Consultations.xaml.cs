/*
 * Lists a patient's appointments and lets the user create, edit, clone and delete them, or open
 * one for consultation. When the control loads, it fills the combo boxes and decides which panels
 * and buttons to show from screen rights and the online agenda setting. Selecting a grid row loads
 * that appointment into the form and into the shared Tools.CurrentAppointment. Saving copies the
 * form into CurrentAppointment and persists it through PodosatDataProvider, then reloads and
 * reselects the row. Opening a consultation sets Tools.CurrentPatient and Tools.CurrentAppointment
 * before the main window navigates to "consultation".
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Filters;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace NorbeTro
{
    /// <summary>
    /// Interaction logic for Consultations.xaml
    /// </summary>
    public partial class Consultations : UserControl
    {
        #region Properties
        /// <summary>
        /// Appointment being edited; null means the form describes a new appointment, which
        /// SaveAppointment then creates. Set by grid selection and after saving, and reset by
        /// cancel, a deselected grid or a failed first save.
        /// </summary>
        public Appointment CurrentAppointment { get; set; }
        /// <summary>
        /// True once an online agenda is active; only consulted when no grid row is selected, to
        /// keep the button panel hidden for new appointments.
        /// </summary>
        bool hideButtons = false;
        #endregion Properties

        #region Constructors
        public Consultations()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Combo boxes are filled before captions are applied, and the date and time default to
            // now only when no appointment was handed in.
            InitialiseControls();
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "Consultations");
            if (CurrentAppointment == null)
            {
                dtAppointmentDate.SelectedDate = DateTime.Now;
                rtiTime.SelectedValue = DateTime.Now;
            }
            // Without appointment rights, or without the create right, the appointment list border
            // is collapsed.
            var right = Tools.GetScreenRight(Tools.ScreenTypes.Apointments);
            if (right == null || right.Screen_Create == false)
            {
                brdList.Visibility = Visibility.Collapsed;
                Grid.SetRowSpan(brdList, 2);
            }
            // Any other agenda type leaves the buttons visible and hideButtons false.
            switch (Tools.OnlineAgendaType())
            {
                case Tools.OnlineAgenda.ClikOdoc:
                    tbAgendaOnline.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clikodoc-activated");
                    spButtons.Visibility = Visibility.Collapsed;
                    hideButtons = true;
                    break;
                case Tools.OnlineAgenda.Doctolib:
                    tbAgendaOnline.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "doctolib-activated");
                    spButtons.Visibility = Visibility.Collapsed;
                    hideButtons = true;
                    break;
            }
        }

        private void cmbMotif_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the placeholder entry, so choosing it keeps the current duration.
            if (cmbMotif.SelectedIndex > 0)
            {
                var duration = (cmbMotif.SelectedItem as CustomItem).Tag;
                int number = 5;
                // The motif's Tag holds its default duration as text; "30" sets the duration to
                // 30, and a non-numeric Tag leaves the duration unchanged.
                if (int.TryParse(duration, out number))
                    nuDuration.Value = number;
            }
        }

        private void grdAppointments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Clearing first means any field the appointment leaves unset falls back to the
                // new-appointment defaults.
                ClearScreen();
                if (grdAppointments.SelectedItem != null)
                {
                    CurrentAppointment = PodosatDataProvider.GetAppointmentByID((grdAppointments.SelectedItem as AppointmentVM).Appo_ID);
                    // The editable Appointment stays local, while the view record goes to Tools
                    // for the consultation screen.
                    Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(CurrentAppointment.Appo_ID);
                    dtAppointmentDate.SelectedDate = CurrentAppointment.Appo_StartDate;
                    rtiTime.SelectedValue = CurrentAppointment.Appo_StartDate;
                    txtComment.Text = CurrentAppointment.Appo_Subject;
                    cmbMotif.SelectedValue = CurrentAppointment.Appo_TypeID;
                    cmbPractitioner.SelectedValue = CurrentAppointment.Appo_PracticionnerID;
                    // A missing duration falls back to 15, the same default ClearScreen uses.
                    if (CurrentAppointment.Appo_Duration != null)
                        nuDuration.Value = CurrentAppointment.Appo_Duration;
                    else
                        nuDuration.Value = 15;
                    if (!string.IsNullOrEmpty(CurrentAppointment.Appo_Room))
                        cmbSalle.SelectedValue = CurrentAppointment.Appo_Room;
                    else
                        cmbSalle.SelectedIndex = 0;
                    if (!string.IsNullOrEmpty(CurrentAppointment.Appo_Status))
                        cmbStatus.SelectedValue = CurrentAppointment.Appo_Status;
                    else
                        cmbStatus.SelectedIndex = 0;

                    var right = Tools.GetScreenRight(Tools.ScreenTypes.Apointments);
                    // Delete is offered only when the delete right is explicitly granted.
                    if (right != null && right.Screen_Delete == true)
                        btnDelete.Visibility = Visibility.Visible;
                    else
                        btnDelete.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Visible;
                }
                else
                    CurrentAppointment = null;
            }
            catch (Exception ex)
            {
                // The error is logged without rethrowing, so the form may stay partly filled.
                LogManager.ParseError(ex, "SelectAppointment", false);
            }
            finally
            {
                // With a row selected the buttons always show, even with an online agenda, so
                // existing appointments stay editable; hideButtons only applies to new ones.
                if (grdAppointments.SelectedIndex > -1)
                    spButtons.Visibility = Visibility.Visible;
                else
                {
                    if (hideButtons)
                        spButtons.Visibility = Visibility.Collapsed;
                    else
                        spButtons.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Resets the form to new-appointment defaults but leaves CurrentAppointment alone; callers
        /// clear that themselves when needed.
        /// </summary>
        void ClearScreen()
        {
            dtAppointmentDate.SelectedDate = DateTime.Now;
            rtiTime.SelectedValue = DateTime.Now;
            txtComment.Text = "";
            cmbMotif.SelectedIndex = 0;
            cmbSalle.SelectedIndex = 0;
            cmbStatus.SelectedValue = "new";
            cmbPractitioner.SelectedIndex = 0;
            nuDuration.Value = 15;
            btnCancel.Visibility = Visibility.Collapsed;
            btnDelete.Visibility = Visibility.Collapsed;
        }
        #endregion Events

        #region Methodes

        public void InitialiseControls()
        {
            try
            {
                MultiLanguageHelper.FillCombobox(cmbSalle, "Appo_Room", "none", true, false);
                MultiLanguageHelper.FillCombobox(cmbStatus, "Appo_Status", "new", true, false);
                // Practitioners are limited to the current practitioner's agency, and the current
                // practitioner is preselected.
                cmbPractitioner.ItemsSource = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat.Prac_AgencyID, Tools.CurrentLanguage);
                cmbPractitioner.SelectedValue = Tools.CurrentPrat.Prac_ID;
                cmbMotif.ItemsSource = PodosatDataProvider.GetAppoinmentTypes(Tools.CurrentLanguage);
                cmbMotif.SelectedIndex = 0;
                if (Tools.CurrentPrat.Prac_Type == "practitioner")
                    cmbPractitioner.SelectedValue = Tools.CurrentPrat.Prac_ID;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "InitialiseConsultations", false);
            }
        }

        /// <summary>
        /// Replaces the grid's items source with the patient's appointments; the previous row
        /// selection is lost, so callers that need a row must reselect it.
        /// </summary>
        public void LoadAppointments(string patientID)
        {
            try
            {
                AppointmentFilter filter = new AppointmentFilter()
                {
                    PatientId = patientID,
                    Language = Tools.CurrentLanguage
                };
                grdAppointments.ItemsSource = PodosatDataProvider.GetAppointments(filter);
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "LoadAppointments", false);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppointment = null;
            ClearScreen();
            // Deselecting raises grdAppointments_SelectionChanged, which clears the form again and
            // leaves CurrentAppointment null.
            grdAppointments.SelectedIndex = -1;
            spButtons.Visibility = hideButtons ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnStartConsultation_Click(object sender, RoutedEventArgs e)
        {
            // The lock check only applies to an existing appointment; a non-empty result is the
            // message to show, and the action stops.
            if (CurrentAppointment != null)
            {
                var lockedby = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
                if (!string.IsNullOrEmpty(lockedby))
                {
                    LogManager.TorravexMessageBox(lockedby, Tools.ProductName, false);
                    return;
                }
            }

            // Saving first means the consultation opens with the Tools.CurrentAppointment that
            // SaveAppointment reloaded.
            var success = SaveAppointment();
            if (success == "success")
                (Tools.MainWindow as PatientsMain).Navigate("consultation");
            else
                LogManager.TorravexMessageBox(success, Tools.ProductName, false);
        }

        /// <summary>
        /// Returns "success", a message to show, or "error" after a logged exception. Date, time, a
        /// motif past the placeholder and a practitioner past index 0 are all required.
        /// </summary>
        string SaveAppointment()
        {
            try
            {
                if (dtAppointmentDate.SelectedDate != null && rtiTime.SelectedValue != null && cmbMotif.SelectedIndex > 0 && cmbPractitioner.SelectedIndex > 0)
                {
                    // Remembered before CurrentAppointment is assigned, so a failed save knows
                    // whether to discard the object it just built.
                    bool isNewAppointment = CurrentAppointment == null;
                    if (CurrentAppointment == null)
                    {
                        CurrentAppointment = new Appointment();
                        // A new appointment gets a fresh GUID and creation stamps once, and update
                        // stamps on every save.
                        CurrentAppointment.Appo_ID = Guid.NewGuid().ToString();
                        CurrentAppointment.Appo_CreatedBy = Tools.CurrentPrat.Prac_ID;
                        CurrentAppointment.Appo_CreatedDate = DateTime.Now;
                        CurrentAppointment.Appo_PatientID = Tools.CurrentPatient.Pati_ID;
                    }

                    CurrentAppointment.Appo_UpdatedBy = Tools.CurrentPrat.Prac_ID;
                    CurrentAppointment.Appo_UpdatedDate = DateTime.Now;
                    // Takes the selected day at midnight and adds the hours and minutes of the
                    // picked time; a time of 14:35:20 yields that day at 14:35, so seconds are
                    // dropped.
                    CurrentAppointment.Appo_StartDate = dtAppointmentDate.SelectedDate.Value.Date.AddHours(rtiTime.SelectedTime.Value.Hours).AddMinutes(rtiTime.SelectedTime.Value.Minutes);
                    CurrentAppointment.Appo_Duration = Convert.ToInt32(nuDuration.Value);
                    CurrentAppointment.Appo_Subject = txtComment.Text;
                    CurrentAppointment.Appo_TypeID = (cmbMotif.SelectedItem as CustomItem).Value;
                    CurrentAppointment.Appo_PracticionnerID = (cmbPractitioner.SelectedItem as CustomItem).Value;
                    // Room and status store the Code of the selected caption, or null when nothing
                    // is selected.
                    if (cmbSalle.SelectedItem != null)
                        CurrentAppointment.Appo_Room = (cmbSalle.SelectedItem as CaptionVM).Code;
                    else
                        CurrentAppointment.Appo_Room = null;
                    if (cmbStatus.SelectedItem != null)
                        CurrentAppointment.Appo_Status = (cmbStatus.SelectedItem as CaptionVM).Code;
                    else
                        CurrentAppointment.Appo_Status = null;

                    var success = PodosatDataProvider.SaveAppointment(CurrentAppointment, Tools.CurrentLanguage);
                    if (success == "success")
                    {
                        // Reloading after success keeps CurrentAppointment and the shared view
                        // record in line with what was stored.
                        CurrentAppointment = PodosatDataProvider.GetAppointmentByID(CurrentAppointment.Appo_ID);
                        Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(CurrentAppointment.Appo_ID);
                        return success;
                    }
                    else
                    {
                        // After a failed save a new appointment is dropped, so a following save
                        // creates it with a fresh ID; an existing one is kept so it is updated.
                        if (isNewAppointment)
                            CurrentAppointment = null;
                        return success;
                    }
                }
                else
                {
                    // All four required controls are highlighted together, not only the empty
                    // ones.
                    dtAppointmentDate.BorderBrush = brdTime.BorderBrush = cmbMotif.BorderBrush = cmbPractitioner.BorderBrush = Tools.BorderActiveBrush;
                    return PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "empty-fields");
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveAppointment", false);
            }
            return "error";
        }

        /// <summary>
        /// Saves and then shows the saved appointment selected in a refreshed list.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppointment != null)
            {
                var lockedby = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
                if (!string.IsNullOrEmpty(lockedby))
                {
                    LogManager.TorravexMessageBox(lockedby, Tools.ProductName, false);
                    return;
                }
            }
            var success = SaveAppointment();
            if (success == "success")
            {
                // The ID is kept because LoadAppointments replaces the list and clears the
                // selection.
                string lastUpdatedAppointmentID = CurrentAppointment.Appo_ID;
                LoadAppointments(Tools.CurrentPatient.Pati_ID);
                var appo = (grdAppointments.ItemsSource as List<AppointmentVM>).FirstOrDefault(ro => ro.Appo_ID == lastUpdatedAppointmentID);
                // Reselecting raises grdAppointments_SelectionChanged, which reloads the form from
                // the stored appointment.
                grdAppointments.SelectedItem = appo;
            }
            else
                LogManager.TorravexMessageBox(success, Tools.ProductName, false);
        }

        /// <summary>
        /// Copies an appointment, identified by the image's Tag, into the form as a new one.
        /// </summary>
        private void imgClone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var appointment = PodosatDataProvider.GetAppointmentByID((sender as Image).Tag.ToString());
            // Deselecting runs grdAppointments_SelectionChanged, which clears the form and nulls
            // CurrentAppointment, so the next save creates a new appointment rather than
            // overwriting the source.
            grdAppointments.SelectedIndex = -1;
            dtAppointmentDate.SelectedDate = appointment.Appo_StartDate;
            rtiTime.SelectedValue = appointment.Appo_StartDate;
            txtComment.Text = appointment.Appo_Subject;
            cmbMotif.SelectedValue = appointment.Appo_TypeID;
            cmbPractitioner.SelectedValue = appointment.Appo_PracticionnerID;
            // Duration is not copied and stays at the cleared default; room and status keep their
            // defaults when the source has none.
            if (appointment.Appo_Room != null)
                cmbSalle.SelectedValue = appointment.Appo_Room;
            if (appointment.Appo_Status != null)
                cmbStatus.SelectedValue = appointment.Appo_Status;
            btnDelete.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the appointment in the image's Tag for consultation: it loads its patient,
        /// rebuilds the shared PatientVM and then navigates.
        /// </summary>
        private void imgSee_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var appoID = (sender as Image).Tag.ToString();
                Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(appoID);
                var patient = PodosatDataProvider.GetPatientByID(Tools.CurrentAppointment.Appo_PatientID);
                // A missing foot size is passed as 0; only the name, birth date and ID are copied
                // onto the view model.
                Tools.CurrentPatient = new PatientVM(patient.Pati_Gender, patient.Pati_FootSize != null ? Convert.ToInt32(patient.Pati_FootSize) : 0) { Pati_FirstName = patient.Pati_FirstName, Pati_LastName = patient.Pati_LastName, Pati_BirthDate = patient.Pati_BirthDate, Pati_ID = patient.Pati_ID };
                Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(appoID);
                (Tools.MainWindow as PatientsMain).Navigate("consultation");
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "StartAppointment", false);
            }
        }

        /// <summary>
        /// Checks the lock, asks for confirmation, deletes, and then refreshes the list and resets
        /// the form to a new appointment.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppointment != null)
            {
                var lockedby = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
                if (!string.IsNullOrEmpty(lockedby))
                {
                    LogManager.TorravexMessageBox(lockedby, Tools.ProductName, false);
                    return;
                }
            }
            string message = Tools.DeleteItemMessage;
            if (LogManager.TorravexMessageBox(message, "Cadélio", true) == MessageBoxResult.Yes)
            {
                PodosatDataProvider.DeleteAppointment(CurrentAppointment, Tools.CurrentPrat.Prac_Language);
                LoadAppointments(Tools.CurrentPatient.Pati_ID);
                ClearScreen();
                // The list was already reloaded, so deselecting leaves the form in its cleared,
                // new-appointment state.
                grdAppointments.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Same consultation opening as imgSee_MouseLeftButtonUp, but for the selected grid row.
        /// </summary>
        private void grdAppointments_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (grdAppointments.SelectedItem != null)
                {
                    string appoID = (grdAppointments.SelectedItem as AppointmentVM).Appo_ID;
                    Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(appoID);
                    var patient = PodosatDataProvider.GetPatientByID(Tools.CurrentAppointment.Appo_PatientID);
                    Tools.CurrentPatient = new PatientVM(patient.Pati_Gender, patient.Pati_FootSize != null ? Convert.ToInt32(patient.Pati_FootSize) : 0) { Pati_FirstName = patient.Pati_FirstName, Pati_LastName = patient.Pati_LastName, Pati_BirthDate = patient.Pati_BirthDate, Pati_ID = patient.Pati_ID };
                    Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(appoID);
                    (Tools.MainWindow as PatientsMain).Navigate("consultation");
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "StartAppointment", false);
            }
        }

        private void dtAppointmentDate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Key handling for typed dates is delegated to Tools.SetDateFormat.
            Tools.SetDateFormat(sender, e);
        }
        #endregion Methodes

        private void imgSee_Loaded(object sender, RoutedEventArgs e)
        {
            // The tooltip is attached when each image loads, because the images are created per
            // grid row.
            ApplicationHelper.SetToolTip(sender as Image);
        }
    }
}
