using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter.CustomClasses;
using PelbeTix.Controls;
using PodosatControls;
using PodosatControls.SecondaryControls.Mail;

namespace NorbeTro
{
    /// <summary>
    /// The program's main window as the patient's file sees it (Tools.MainWindow): the patients screen, with
    /// the list of patients, the patient's file (PatientView, or PatientEdit) and a side panel that holds the
    /// patient's consultations, a document viewer or a mail editor. The start program's window derives from
    /// it and places PatientsScreen; Navigate selects the window's tab "tab" + the page's name.
    /// </summary>
    public class PatientsMain : Window
    {
        public enum Mode
        {
            View,
            Edit,
            ConsultationView
        }

        private readonly TextBox txtSearch = new TextBox { Name = "txtSearch", Margin = new Thickness(0, 0, 0, 5) };
        private readonly ListBox lstPatients = new ListBox { Name = "lstPatients", DisplayMemberPath = "FullName" };
        private readonly Grid grdPatient = new Grid { Name = "grdPatient" };
        private readonly Grid grdSide = new Grid { Name = "grdSide", Visibility = Visibility.Collapsed, MinWidth = 400 };
        private readonly Border brdViewer = new Border { Name = "brdViewer", Background = Brushes.White, Visibility = Visibility.Collapsed };
        private readonly Consultations consultations = new Consultations();
        private PatientView patientView;

        /// <summary>The screen of the patients, to be placed in the window.</summary>
        public Grid PatientsScreen { get; } = new Grid();

        /// <summary>Whether the patient's file offers its consultations button.</summary>
        public bool ShowConsultationButton { get; set; } = true;

        public Mode CurrentMode { get; set; } = Mode.View;

        /// <summary>The document viewer of the side panel, while it is shown.</summary>
        public ucDocumentViewer CurrentDocumentViewer { get; private set; }

        public PatientsMain()
        {
            PatientsScreen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            PatientsScreen.ColumnDefinitions.Add(new ColumnDefinition());
            PatientsScreen.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Button btnNewPatient = new Button { Name = "btnNewPatient", Content = "+", Margin = new Thickness(0, 0, 0, 5) };
            btnNewPatient.Click += (s, e) => NewPatient();
            txtSearch.TextChanged += (s, e) => LoadPatients();
            lstPatients.SelectionChanged += (s, e) =>
            {
                if (lstPatients.SelectedItem is PatientVM patient) ShowPatient(patient.Pati_ID);
            };
            DockPanel left = new DockPanel { Margin = new Thickness(5) };
            DockPanel.SetDock(txtSearch, Dock.Top);
            DockPanel.SetDock(btnNewPatient, Dock.Top);
            left.Children.Add(txtSearch);
            left.Children.Add(btnNewPatient);
            left.Children.Add(lstPatients);

            Button btnCloseSide = new Button { Name = "btnCloseSide", Content = "✕", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            btnCloseSide.Click += (s, e) => ChangeDisplayMode(false);
            grdSide.Children.Add(consultations);
            grdSide.Children.Add(brdViewer);
            grdSide.Children.Add(btnCloseSide);

            Grid.SetColumn(grdPatient, 1);
            Grid.SetColumn(grdSide, 2);
            PatientsScreen.Children.Add(left);
            PatientsScreen.Children.Add(grdPatient);
            PatientsScreen.Children.Add(grdSide);
            PatientsScreen.Loaded += (s, e) => LoadPatients();
        }

        /// <summary>Lists the patients whose name holds the text searched.</summary>
        public void LoadPatients()
        {
            lstPatients.ItemsSource = P7DataCenter.PodosatDataProvider.GetPatientsByFilter(txtSearch.Text);
        }

        /// <summary>Makes the patient the one at work and shows his file on the tab given.</summary>
        public void ShowPatient(string patientID, int tabIndex = 0)
        {
            P7DataCenter.Patient p = P7DataCenter.PodosatDataProvider.GetPatientByID(patientID);
            Tools.CurrentPatient = new PatientVM(p.Pati_Gender, p.Pati_FootSize.HasValue ? System.Convert.ToInt32(p.Pati_FootSize) : 0) { Pati_ID = p.Pati_ID, Pati_FirstName = p.Pati_FirstName, Pati_LastName = p.Pati_LastName, Pati_BirthDate = p.Pati_BirthDate };
            Tools.CurrentAppointment = null;
            CurrentMode = Mode.View;
            if (patientView == null) patientView = new PatientView(this);
            grdPatient.Children.Clear();
            grdPatient.Children.Add(patientView);
            patientView.LoadPatient(patientID);
            patientView.SetSelectedTab(System.Math.Max(0, tabIndex));
            if (grdSide.Visibility == Visibility.Visible) consultations.LoadAppointments(patientID);
        }

        /// <summary>Shows an empty form for a new patient.</summary>
        public void NewPatient()
        {
            CurrentMode = Mode.Edit;
            grdPatient.Children.Clear();
            grdPatient.Children.Add(new PatientEdit(null, -1));
        }

        /// <summary>Shows (true) or hides the side panel with the consultations of the patient at work.</summary>
        public void ChangeDisplayMode(bool consultationView)
        {
            grdSide.Visibility = consultationView ? Visibility.Visible : Visibility.Collapsed;
            if (consultationView && Tools.CurrentPatient != null)
            {
                consultations.LoadAppointments(Tools.CurrentPatient.Pati_ID);
            }
            else if (!consultationView)
            {
                HideDocumentViewer();
                HideMailEditor();
                CurrentMode = Mode.View;
                if (ShowConsultationButton) patientView?.ShowConsultationButton();
            }
        }

        public void ShowDocumentViewer()
        {
            CurrentDocumentViewer = new ucDocumentViewer();
            brdViewer.Child = CurrentDocumentViewer;
            brdViewer.Visibility = Visibility.Visible;
        }

        public void HideDocumentViewer()
        {
            if (CurrentDocumentViewer != null && brdViewer.Child == CurrentDocumentViewer)
            {
                brdViewer.Child = null;
                brdViewer.Visibility = Visibility.Collapsed;
            }
            CurrentDocumentViewer = null;
        }

        public void ShowMailEditor(UserControl editor)
        {
            brdViewer.Child = editor;
            brdViewer.Visibility = Visibility.Visible;
            // The editor takes itself off once sent or closed.
            editor.Unloaded += (s, e) => { if (brdViewer.Child == null) brdViewer.Visibility = Visibility.Collapsed; };
        }

        public void HideMailEditor()
        {
            if (brdViewer.Child is MailSender)
            {
                brdViewer.Child = null;
                brdViewer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>Opens a page of the program ("consultation" …): the window's tab named "tab" + the page's name.</summary>
        public void Navigate(string page)
        {
            string name = "tab" + char.ToUpper(page[0]) + page.Substring(1);
            if (FindName(name) is TabItem tab) tab.IsSelected = true;
        }
    }
}
