using System.Windows.Controls;
using PelbeTix.Controls;
using PelbeTix.Model;
using PodosatControls;

namespace NorbeTro
{
    /// <summary>The documents of the patient at work, in the patient's file: a selected document opens in the main window's viewer.</summary>
    public class PatientDocuments : UserControl
    {
        public PatientDocuments(bool patientPage)
        {
            ucDocumentList list = new ucDocumentList(patientPage);
            list.DocumentSelected += List_DocumentSelected;
            Content = list;
        }

        private void List_DocumentSelected(DocumentInfo info)
        {
            PatientsMain main = Tools.MainWindow as PatientsMain;
            if (main.CurrentDocumentViewer == null)
            {
                main.ShowDocumentViewer();
                main.CurrentMode = PatientsMain.Mode.ConsultationView;
                main.ChangeDisplayMode(true);
            }
            main.CurrentDocumentViewer.ShowDocument(info);
        }
    }
}
