using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Interrogatory;

namespace PodosatInterrogatory
{
    /// <summary>
    /// The interview of the patient at the appointment at work, as a page of the consultation tray: one row per
    /// heading of the practitioner's profile, as the anamnesis shows it; without the licence's option 9 only the
    /// version message is shown.
    /// </summary>
    public class InterrogatoryMain : UserControl
    {
        public string PatientID { get; }

        public InterrogatoryMain(string patientID)
        {
            PatientID = patientID;
            if (!Tools.OptionAvailable(9))
            {
                Content = new TextBlock { Text = Tools.VersionMessage, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };
                return;
            }
            StackPanel spHeaders = new StackPanel { Margin = new Thickness(10) };
            var headers = PodosatDataProvider.GetInterrogatoryHeaders(Tools.CurrentPrat.Prac_ProfilID);
            string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            for (int i = 0; i < headers.Count; i++)
            {
                spHeaders.Children.Add(new InterrogatoryAcordionRow(headers[i], i == 0, i == headers.Count - 1, lockedBy));
            }
            Content = new ScrollViewer { Content = spHeaders };
        }
    }
}
