/*
 * Builds, in code, a read-only panel for one appointment loaded by ID, then adds the action
 * buttons that the profile allows and passes every user action to the host through events. The
 * host listens to EditClicked to open its editor and to RefreshNeeded to reload the agenda after a
 * deletion; the control itself refreshes nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Agenda
{
    /// <summary>
    /// The agenda's side panel that shows a stored appointment: its patient, motif, date, duration,
    /// room and comment. Edit raises EditClicked; Delete (with the profile's delete right on
    /// appointments) marks it deleted after a question and raises RefreshNeeded.
    /// </summary>
    public class ucAppointmentView : UserControl
    {
        public delegate void AppointmentViewEventHandler(Object sender);
        public event AppointmentViewEventHandler EditClicked;
        public event AppointmentViewEventHandler RefreshNeeded;

        public VAppointment CurrentAppointment { get; }

        public ucAppointmentView(string appoID)
        {
            // When no appointment is found for the ID, a blank one carrying only that ID is used,
            // so the text blocks show empty values while Delete still targets the requested ID.
            CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(appoID) ?? new VAppointment { Appo_ID = appoID };
            // The room code is translated through the Appo_Room caption family; a code without a
            // caption shows as the raw code, and an empty code shows nothing and skips the lookup.
            string room = string.IsNullOrEmpty(CurrentAppointment.Appo_Room) ? "" : PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "Appo_Room", CurrentAppointment.Appo_Room) ?? CurrentAppointment.Appo_Room;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = CurrentAppointment.Pati_FullName, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = CurrentAppointment.Appo_Motif });
            // A duration of 30 ends the line with "(30 min)".
            panel.Children.Add(new TextBlock { Text = string.Format("{0:dd/MM/yyyy HH:mm} ({1} min)", CurrentAppointment.Appo_StartDate, CurrentAppointment.Appo_Duration) });
            panel.Children.Add(new TextBlock { Text = room });
            panel.Children.Add(new TextBlock { Text = CurrentAppointment.Appo_Subject, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 5) });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            ProfilScreenConfiguration right = Tools.GetScreenRight(Tools.ScreenTypes.Apointments);
            // Only a Screen_Delete equal to true adds the Delete button; a missing screen
            // configuration leaves it out, while Edit is always offered.
            if (right != null && right.Screen_Delete == true)
            {
                Button btnDeleteAppointment = new Button { Name = "btnDeleteAppointment", Content = "Supprimer", Margin = new Thickness(2) };
                btnDeleteAppointment.Click += btnDeleteAppointment_Click;
                buttons.Children.Add(btnDeleteAppointment);
            }
            Button btnEditAppointment = new Button { Name = "btnEditAppointment", Content = "Modifier", Margin = new Thickness(2) };
            btnEditAppointment.Click += (s, e) => EditClicked?.Invoke(this);
            buttons.Children.Add(btnEditAppointment);
            panel.Children.Add(buttons);
            Content = new Border { Child = panel, Background = System.Windows.Media.Brushes.White };
            // Runs last, once both named buttons are in the panel, so the tree it receives is
            // complete.
            MultiLanguageHelper.InitialiseUserInterface(panel, "AppointmentView");
        }

        private void btnDeleteAppointment_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Falls back to the built-in French question when the message caption is missing.
                string question = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "delete-confirmation") ?? "Supprimer ce rendez-vous ?";
                // Any answer but Yes ends here with nothing changed and no event raised.
                if (LogManager.TorravexMessageBox(question, Tools.ProductName, true) != MessageBoxResult.Yes) return;
                // Deletion works on the appointment record fetched again by ID, not on the view
                // model shown in the panel.
                PodosatDataProvider.DeleteAppointment(PodosatDataProvider.GetAppointmentByID(CurrentAppointment.Appo_ID), Tools.CurrentLanguage);
                RefreshNeeded?.Invoke(this);
            }
            catch (Exception ex)
            {
                // A failure is only logged and RefreshNeeded isn't raised, so the agenda keeps its
                // current state.
                LogManager.ParseError(ex, "ucAppointmentView.Delete");
            }
        }
    }
}
