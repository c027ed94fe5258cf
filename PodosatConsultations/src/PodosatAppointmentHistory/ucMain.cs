/*
 * Builds, when the control is made, a read-only grid of the appointments of Tools.CurrentPatient,
 * with date, motive, practitioner and comment columns whose headers are captions of family
 * "consultation". The patient must already be set at construction, and the list is read only then.
 */
using System.Windows.Controls;
using System.Windows.Data;
using P7DataCenter;
using P7DataCenter.Filters;
using PodosatControls;

namespace PodosatAppointmentHistory
{
    /// <summary>The history of the appointments of the patient at work, the latest first, as a page of the consultation tray.</summary>
    public class ucMain : UserControl
    {
        public ucMain()
        {
            // Columns are declared by hand, so only the four bound fields below appear.
            DataGrid grdHistory = new DataGrid { Name = "grdHistory", AutoGenerateColumns = false, IsReadOnly = true };
            // The start date is shown with the program's Tools.DateTimeFormat.
            grdHistory.Columns.Add(new DataGridTextColumn { Header = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "consultation", "date"), Binding = new Binding("Appo_StartDate") { StringFormat = Tools.DateTimeFormat } });
            grdHistory.Columns.Add(new DataGridTextColumn { Header = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "consultation", "motif"), Binding = new Binding("Appo_Motif") });
            grdHistory.Columns.Add(new DataGridTextColumn { Header = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "consultation", "practitioner"), Binding = new Binding("Practitioner") });
            grdHistory.Columns.Add(new DataGridTextColumn { Header = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "consultation", "comment"), Binding = new Binding("Appo_Subject") });
            // The filter also passes the language at work to the data provider.
            grdHistory.ItemsSource = PodosatDataProvider.GetAppointments(new AppointmentFilter { PatientId = Tools.CurrentPatient.Pati_ID, Language = Tools.CurrentLanguage });
            Content = grdHistory;
        }
    }
}
