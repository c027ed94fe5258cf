/*
 * Lists the current practitioner's workshop orthesis projects in a grid, with an optional text
 * filter. From there the user can change a selected project's status, delete it, reopen or clone
 * it in MainControl, or open an export panel. LoadProjects stores the search text and start date
 * in fields, so each data-changing action can reload the grid with the same filter. Selection
 * changes decide which action buttons appear. The export overlay hosts either an STLExporter or a
 * GCodeGenerator in brdCenter and highlights the chosen option with activeBrush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using Cadelio_TorravexSide.ExportPart;
using System.Collections.ObjectModel;
using PodosatLogManager;
using PodosatControls.Podosat7WebService;

namespace PodosatAtelier.Cart
{
    public partial class InternalCart : UserControl
    {
        /// <summary>
        /// Opaque brush (alpha 255) set as the background of brdBrutFiles or brdVulcan to mark
        /// which export view is shown; btnCancel_Click clears both.
        /// </summary>
        SolidColorBrush activeBrush = new SolidColorBrush(Color.FromArgb(((byte)255), ((byte)203), ((byte)205), ((byte)255)));
        private ServiceClient sc;
        private decimal? vatRate = null;
        private DateTime desiredDate;
        /// <summary>
        /// Last filter passed to LoadProjects, kept so status changes and deletes can reload the
        /// grid without losing the user's search or start date.
        /// </summary>
        private string searchText = "";
        private DateTime fromDate = new DateTime(2000, 1, 1);

        public InternalCart()
        {
            InitializeComponent();
            sc = Tools.GenerateServiceReference();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Captions are translated under the "InternalCart" key before any data is loaded into
            // the grid.
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "InternalCart");
            // First load uses no search text and the same 1 January 2000 start date that fromDate
            // defaults to.
            LoadProjects(string.Empty, new DateTime(2000, 1, 1));
        }

        internal void LoadProjects(string searchText, DateTime _fromDate)
        {
            this.searchText = searchText;
            this.fromDate = _fromDate;
            // The list is fetched for the current language, the logged-in practitioner's ID and
            // the given start date on every call, so each reload reflects server-side changes.
            ObservableCollection<WorkshopListItemVM> sourceList = PodosatDataProvider.GetProjectsForPanier(Tools.CurrentLanguage, Tools.CurrentPrat.Prac_ID, _fromDate, true);
            // An empty or null search text skips filtering and binds the fetched collection
            // directly.
            if (!string.IsNullOrEmpty(searchText))
            {
                // A row is kept if any field contains the text as a case-sensitive substring; the
                // date is formatted as dd-MM-yyyy first, so searching "03-2024" matches any
                // project dated in March 2024.
                List<WorkshopListItemVM> filteredList = sourceList.Where(ro =>
                                            ro.Proj_Date.ToString("dd-MM-yyyy").Contains(searchText) ||
                                            ro.Proj_Ref.Contains(searchText) ||
                                            ro.Proj_PatientRef.Contains(searchText) ||
                                            ro.Proj_Name.Contains(searchText) ||
                                            ro.Proj_SourceCaption.Contains(searchText) ||
                                            ro.Proj_StatusCaption.Contains(searchText) ||
                                            ro.Proj_TypeCaption.Contains(searchText) ||
                                            ro.Pati_FullName.Contains(searchText) ||
                                            ro.ManifacturingTypeCaption.Contains(searchText)
                                            ).ToList();
                // The grid gets a List snapshot instead of the observable collection; imgPrintAll
                // reads ItemsSource as IEnumerable<WorkshopListItemVM>, which both types satisfy.
                grdOrthesisList.ItemsSource = filteredList;
            }
            else
            {
                grdOrthesisList.ItemsSource = sourceList;
            }
        }

        private void grdOrthesisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every action button and the export options are collapsed first, so nothing shows
            // when the selection is cleared, for example after a reload.
            btnTransmited.Visibility = btnReadyToTransmite.Visibility = btnClone.Visibility = btnDelete.Visibility = btnContinueToEdit.Visibility = spExportOptions.Visibility = System.Windows.Visibility.Collapsed;
            if (grdOrthesisList.SelectedItem != null)
            {
                btnClone.Visibility = System.Windows.Visibility.Visible;
                var current = grdOrthesisList.SelectedItem as WorkshopListItemVM;
                btnDelete.Visibility = System.Windows.Visibility.Visible;
                btnContinueToEdit.Visibility = System.Windows.Visibility.Visible;
                btnTransmited.Visibility = System.Windows.Visibility.Visible;
                btnReadyToTransmite.Visibility = System.Windows.Visibility.Visible;
                // Export options appear only for these five project type codes; any other type
                // keeps them collapsed.
                if (current.Proj_Type == "CLASSIQUE-MILLED" || current.Proj_Type == "MONO-BLOCK-MILLED" || current.Proj_Type == "CLASSIQUE-PRINTED" || current.Proj_Type == "SHELL" || current.Proj_Type == "MONO-BLOCK-PRINTED")
                {
                    spExportOptions.Visibility = Visibility.Visible;
                }
                else
                {
                    spExportOptions.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void btnTransmited_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer to the confirmation proceeds; any other result leaves the project
            // unchanged.
            if (LogManager.TorravexMessageBox(Tools.ValidateStepMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                var current = grdOrthesisList.SelectedItem as WorkshopListItemVM;
                // Sets the status code "transmited-to-patient" for the practitioner, then reloads
                // with the stored filter so the row shows its new status.
                PodosatDataProvider.UpdateWorkshopProjectStatus(current.Proj_ID, "transmited-to-patient", null, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        private void btnContinueToEdit_Click(object sender, RoutedEventArgs e)
        {
            // Resolves the patient in two steps: project ID to the project's patient ID, then that
            // ID to the patient record.
            string projectId = (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID;
            P7DataCenter.Patient patient = P7DataCenter.PodosatDataProvider.GetPatientByID(P7DataCenter.PodosatDataProvider.GetWorkshopProjectByID(projectId).Proj_PatientID);
            Tools.LastUsedSatellite = Tools.Satellite.Orthesis;
            // This takes the patient's first appointment, or the project's own appointment when
            // the patient has none left.
            Tools.CurrentAppointment = P7DataCenter.PodosatDataProvider.GetVAppointmentByID(P7DataCenter.PodosatDataProvider.GetAppointmensOfPatient(patient.Pati_ID, string.Empty).FirstOrDefault()?.Appo_ID ?? (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_AppointmentID);
            // A missing foot size is passed as 0; the other identity fields are copied onto the
            // view model that becomes the global current patient.
            Tools.CurrentPatient = new P7DataCenter.CustomClasses.PatientVM(patient.Pati_Gender, patient.Pati_FootSize.HasValue ? Convert.ToInt32(patient.Pati_FootSize) : 0)
                                                                            {
                                                                                Pati_FirstName = patient.Pati_FirstName,
                                                                                Pati_LastName = patient.Pati_LastName,
                                                                                Pati_BirthDate = patient.Pati_BirthDate,
                                                                                Pati_ID = patient.Pati_ID
                                                                            };
            // The global Tools state is set before MainControl is built and navigated to.
            var main = new MainControl(patient.Pati_ID);
            // The "open" mode loads the existing project for editing; btnClone_Click does the same
            // setup but passes "clone".
            main.AddOrthesisListFromExternalPage(projectId, "open");
            Tools.Navigate(main);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                var current = grdOrthesisList.SelectedItem as WorkshopListItemVM;
                // Deletes under the current practitioner's ID, then reloads with the stored filter
                // so the row disappears.
                PodosatDataProvider.DeleteWorkshopProject(current.Proj_ID, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation text is looked up as the "clone-project" caption in the "messages"
            // family for the current language.
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clone-project"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                string projectId = (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID;
                P7DataCenter.Patient patient = P7DataCenter.PodosatDataProvider.GetPatientByID(P7DataCenter.PodosatDataProvider.GetWorkshopProjectByID(projectId).Proj_PatientID);
                Tools.LastUsedSatellite = Tools.Satellite.Orthesis;
                Tools.CurrentAppointment = P7DataCenter.PodosatDataProvider.GetVAppointmentByID(P7DataCenter.PodosatDataProvider.GetAppointmensOfPatient(patient.Pati_ID, string.Empty).FirstOrDefault()?.Appo_ID ?? (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_AppointmentID);
                Tools.CurrentPatient = new P7DataCenter.CustomClasses.PatientVM(patient.Pati_Gender, patient.Pati_FootSize.HasValue ? Convert.ToInt32(patient.Pati_FootSize) : 0)
                                                                                {
                                                                                    Pati_FirstName = patient.Pati_FirstName,
                                                                                    Pati_LastName = patient.Pati_LastName,
                                                                                    Pati_BirthDate = patient.Pati_BirthDate,
                                                                                    Pati_ID = patient.Pati_ID
                                                                                };
                var main = new MainControl(patient.Pati_ID);
                // Apart from the confirmation, this repeats btnContinueToEdit_Click step for step;
                // only the mode string differs.
                main.AddOrthesisListFromExternalPage(projectId, "clone");
                Tools.Navigate(main);
            }
        }

        private void btnReadyToTransmite_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.ValidateStepMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                var current = grdOrthesisList.SelectedItem as WorkshopListItemVM;
                // Same flow as btnTransmited_Click, but with the status code
                // "ready-to-ship-to-patient".
                PodosatDataProvider.UpdateWorkshopProjectStatus(current.Proj_ID, "ready-to-ship-to-patient", null, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Only reveals the overlay; its content is chosen afterwards through btnBrutFiles or
            // btnVulcan.
            grdExport.Visibility = Visibility.Visible;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Dropping the hosted exporter and both highlights means the next export opens blank,
            // with no option marked.
            brdCenter.Child = null;
            grdExport.Visibility = Visibility.Collapsed;
            brdBrutFiles.Background = null;
            brdVulcan.Background = null;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Applies the header checkbox state to every item in grdOrthesisList.Items, the rows
            // currently in the grid, so after a search only the filtered rows change; items of
            // other types are skipped.
            if ((sender as CheckBox).IsChecked == true)
            {
                foreach (Object ro in grdOrthesisList.Items)
                {
                    if (ro is WorkshopListItemVM)
                    {
                        (ro as WorkshopListItemVM).CheckedToOrder = true;
                    }
                }
            }
            else
            {
                foreach (Object ro in grdOrthesisList.Items)
                {
                    if (ro is WorkshopListItemVM)
                    {
                        (ro as WorkshopListItemVM).CheckedToOrder = false;
                    }
                }
            }
            ShowHidePrintIcon();
            // Refresh re-reads the bound values so each row checkbox shows the new CheckedToOrder
            // state.
            grdOrthesisList.Items.Refresh();
        }

        private void ShowHidePrintIcon()
        {
        }

        private void RowCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The row's DataContext is its WorkshopListItemVM, and the flag is inverted from its
            // current value instead of read from IsChecked.
            object selectedItem = (sender as CheckBox).DataContext;
            (selectedItem as WorkshopListItemVM).CheckedToOrder = !(selectedItem as WorkshopListItemVM).CheckedToOrder;
            ShowHidePrintIcon();
        }

        private void btnBrutFiles_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a new STLExporter for the selected project, replacing whatever
            // brdCenter hosted, and moves the highlight to this option.
            WorkshopListItemVM current = (grdOrthesisList.SelectedItem as WorkshopListItemVM);
            brdCenter.Child = new STLExporter(current.Proj_ID);
            brdVulcan.Background = null;
            brdBrutFiles.Background = activeBrush;
        }

        private void btnVulcan_Click(object sender, RoutedEventArgs e)
        {
            WorkshopListItemVM current = (grdOrthesisList.SelectedItem as WorkshopListItemVM);
            // Same as btnBrutFiles_Click but hosts a GCodeGenerator and highlights brdVulcan.
            brdCenter.Child = new GCodeGenerator(current.Proj_ID);
            brdBrutFiles.Background = null;
            brdVulcan.Background = activeBrush;
        }

        private void imgPrintAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var ls = (grdOrthesisList.ItemsSource as IEnumerable<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder == true).Select(ro => ro.Proj_ID).ToList();
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked image's Tag supplies the third constructor argument as a string, with
            // "orthesis-plantaire" as the first; ShowDialog blocks until the printing window
            // closes.
            LanbeTo.ClientPart.PrintingWindow pw = new  LanbeTo.ClientPart.PrintingWindow("orthesis-plantaire", string.Empty, (sender as Image).Tag.ToString(), "");
            pw.ShowDialog();
        }
    }
}
