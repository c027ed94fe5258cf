/*
 * Shows one tab of a practitioner's workshop projects in a grid, with actions to move a project
 * through its statuses, delete it, reopen or clone it in the editor, or print it. The constructor
 * picks a status condition from the requested tab. LoadProjects fetches the matching projects from
 * the data provider, adds a VAT-included price, fills dates into status captions, applies the text
 * search and binds the grid. Selecting a row decides which action buttons appear. Each status
 * change or delete reloads the list with the remembered search text and start date, so a row
 * leaves the tab once its status no longer matches.
 */
using PodosatControls;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using P7DataCenter.Models;
using LanbeTo.ClientPart;
using PodosatLogManager;
using static PodosatAtelier.Cart.Cart;

namespace PodosatAtelier.Cart
{
    public partial class WorkshopList : UserControl
    {
        /// <summary>
        /// Stored in lowercase by LoadProjects and reused whenever an action reloads the list, so
        /// the user's search survives a status change.
        /// </summary>
        string searchText = "";
        /// <summary>
        /// Condition text handed to the data provider. It keeps this always-true form when the tab
        /// is none of the four handled in the constructor, so then no status filtering is done.
        /// </summary>
        string statusQuery = " 1 = 1 ";
        DateTime fromDate = new DateTime(2000, 1, 1);
        PodosatControls.Podosat7WebService.ServiceClient sc;
        decimal? vatRate;

        public WorkshopList(RequestedTab tabName)
        {
            InitializeComponent();
            sc = Tools.GenerateServiceReference();
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "WorkshopList");
            // Collapsed for every tab first. Only the in-progress tab can show it again, and only
            // when option 28 is not available.
            grdLicenseInfo.Visibility = Visibility.Collapsed;
            switch (tabName)
            {
                case RequestedTab.Draft:
                    statusQuery = " Proj_Status = 'draft' ";
                    clmOrderNo.Visibility = clmRequestedDeliveryDate.Visibility = Visibility.Collapsed;
                    break;
                case RequestedTab.Torravex:
                    statusQuery = " Proj_Status = 'in-progress-at-torravex' OR Proj_Status = 'senttocapron' ";
                    if (!Tools.OptionAvailable(28))
                        grdLicenseInfo.Visibility = Visibility.Visible;
                    break;
                case RequestedTab.Ready:
                    statusQuery = " Proj_Status = 'ready-to-ship-to-patient' OR Proj_Status = 'shipped-by-torravex' ";
                    break;
                case RequestedTab.History:
                    statusQuery = " Proj_Status = 'transmited-to-patient' OR Proj_Status = 'cancelled' ";
                    break;
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The first load has no search text and uses the same start date the field is
            // initialised with.
            LoadProjects(string.Empty, new DateTime(2000, 1, 1));
        }

        internal void LoadProjects(string searchText, DateTime _fromDate)
        {
            // Checked on every load, so a change to the price setting takes effect at the next
            // reload.
            if (PodosatControls.Tools.HidePrices)
                clmHT.Visibility = clmTTC.Visibility = Visibility.Collapsed;
            else
                clmHT.Visibility = clmTTC.Visibility = Visibility.Visible;

            this.searchText = searchText.ToLower();
            this.fromDate = _fromDate;
            // The tab's status condition is fixed at construction; only the start date and search
            // text change between loads.
            List<WorkshopListItemVM> projects = PodosatDataProvider.GetProjectsForAtelier(Tools.CurrentLanguage, Tools.CurrentPrat.Prac_ID, _fromDate, statusQuery);
            foreach (WorkshopListItemVM t in projects)
            {
                decimal? ht = t.Proj_Price;
                // The rate is treated as a percentage. For example, a price of 100 and a rate of
                // 20 give vat 2000, ttc 20 and a VAT-included price of 120. A null price or rate
                // leaves the result null.
                decimal? vat = (t.Proj_Price * PodosatControls.Tools.WorkshopVatRate);
                decimal? ttc = vat / 100;
                t.Proj_VATIncludedPrice = (ht + ttc);
                // Status captions carry a placeholder that is replaced with the shipping or
                // transmission date in dd-MM-yyyy form. If that date is not set, the placeholder
                // text stays in the caption.
                if (t.Proj_Status == "shipped-by-torravex" && t.Proj_ShippingDate != null)
                    t.Proj_StatusCaption = t.Proj_StatusCaption.Replace("__ExpeditionDate__", t.Proj_ShippingDate.Value.ToString("dd-MM-yyyy"));
                if (t.Proj_Status == "transmited-to-patient" && t.Proj_TransmissionDate != null)
                    t.Proj_StatusCaption = t.Proj_StatusCaption.Replace("__TransmissionDate__", t.Proj_TransmissionDate.Value.ToString("dd-MM-yyyy"));
            }
            // Every compared column is lowercased like the stored search text, so matching ignores
            // case. Dates are compared as dd-MM-yyyy text, so a partial date typed in that form
            // also matches.
            if (!string.IsNullOrEmpty(searchText))
            {
                string lowerText = this.searchText;
                List<WorkshopListItemVM> ps = projects.Where(ro =>
                        ro.Proj_Date.ToString("dd-MM-yyyy").Contains(lowerText)
                        || ro.Proj_Ref.ToLower().Contains(lowerText)
                        || ro.Proj_PatientRef.ToLower().Contains(lowerText)
                        || ro.Proj_Name.ToLower().Contains(lowerText)
                        || ro.Proj_SourceCaption.ToLower().Contains(lowerText)
                        || ro.Proj_StatusCaption.ToLower().Contains(lowerText)
                        || ro.Proj_TypeCaption.ToLower().Contains(lowerText)
                        || ro.Pati_FullName.ToLower().Contains(lowerText)
                        || ro.ManifacturingTypeCaption.ToLower().Contains(lowerText)).ToList();
                this.grdOrthesisList.ItemsSource = ps;
            }
            else
                this.grdOrthesisList.ItemsSource = projects;
        }

        private void grdOrthesisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every action button is hidden before the selection is examined. A cleared selection,
            // or a status not listed below, then leaves all of them hidden except Clone for a
            // selected row.
            btnClone.Visibility = btnDelete.Visibility = btnContinueToEdit.Visibility = btnTransmited.Visibility = btnReadyToTransmite.Visibility = Visibility.Collapsed;
            if (grdOrthesisList.SelectedItem != null)
            {
                // Cloning is offered for any selected project, whatever its status.
                btnClone.Visibility = Visibility.Visible;
                var t = grdOrthesisList.SelectedItem as WorkshopListItemVM;
                if (t.Proj_Status == "draft" || t.Proj_Status == "tosend")
                {
                    btnDelete.Visibility = Visibility.Visible;
                    btnContinueToEdit.Visibility = Visibility.Visible;
                }
                else if (t.Proj_Status == "shipped-by-torravex")
                {
                    // A shipped project can go either to ready-to-ship or straight to transmitted.
                    btnTransmited.Visibility = Visibility.Visible;
                    btnReadyToTransmite.Visibility = Visibility.Visible;
                }
                else if (t.Proj_Status == "ready-to-ship-to-patient")
                {
                    btnTransmited.Visibility = Visibility.Visible;
                }
            }
        }

        private void btnTransmited_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.ValidateStepMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                // Sets the status to transmitted-to-patient. In the Ready tab, the reload below
                // then drops the row, since that status belongs to the History condition.
                PodosatDataProvider.UpdateWorkshopProjectStatus((grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID, "transmited-to-patient", null, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        private void btnContinueToEdit_Click(object sender, RoutedEventArgs e)
        {
            string projId = (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID;
            Patient pat = PodosatDataProvider.GetPatientByID(PodosatDataProvider.GetWorkshopProjectByID(projId).Proj_PatientID);
            Tools.LastUsedSatellite = Tools.Satellite.FButton;
            // The editor opens on the first appointment in the returned order, or on the
            // project's own appointment when the patient has none left.
            Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(PodosatDataProvider.GetAppointmensOfPatient(pat.Pati_ID, string.Empty).FirstOrDefault()?.Appo_ID ?? (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_AppointmentID);
            // A missing foot size becomes 0. The appointment, patient and satellite are stored on
            // the shared Tools state before the editor page is created and navigated to.
            Tools.CurrentPatient = new PatientVM(pat.Pati_Gender, pat.Pati_FootSize == null ? 0 : Convert.ToInt32(pat.Pati_FootSize))
            {
                Pati_FirstName = pat.Pati_FirstName,
                Pati_LastName = pat.Pati_LastName,
                Pati_BirthDate = pat.Pati_BirthDate,
                Pati_ID = pat.Pati_ID
            };
            MainControl currentPage = new MainControl(pat.Pati_ID);
            // The editor receives the project id with the "open" mode, so the existing project is
            // edited in place.
            currentPage.AddOrthesisListFromExternalPage(projId, "open");
            Tools.Navigate(currentPage);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                // Deletes the selected project only after confirmation, then reloads with the
                // current search and start date.
                PodosatDataProvider.DeleteWorkshopProject((grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other confirmations, this message text is looked up for the current
            // language by caption family and code.
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clone-project"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                string projId = (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID;
                Patient pat = PodosatDataProvider.GetPatientByID(PodosatDataProvider.GetWorkshopProjectByID(projId).Proj_PatientID);
                Tools.LastUsedSatellite = Tools.Satellite.FButton;
                Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(PodosatDataProvider.GetAppointmensOfPatient(pat.Pati_ID, string.Empty).FirstOrDefault()?.Appo_ID ?? (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_AppointmentID);
                Tools.CurrentPatient = new PatientVM(pat.Pati_Gender, pat.Pati_FootSize == null ? 0 : Convert.ToInt32(pat.Pati_FootSize))
                {
                    Pati_FirstName = pat.Pati_FirstName,
                    Pati_LastName = pat.Pati_LastName,
                    Pati_BirthDate = pat.Pati_BirthDate,
                    Pati_ID = pat.Pati_ID
                };
                MainControl currentPage = new MainControl(pat.Pati_ID);
                // The set-up is the same as for continuing to edit, but the editor receives
                // "clone" instead of "open".
                currentPage.AddOrthesisListFromExternalPage(projId, "clone");
                Tools.Navigate(currentPage);
            }
        }

        private void btnReadyToTransmite_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.ValidateStepMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                // Only reachable for shipped projects. The new status is still within the Ready
                // tab's condition, so the row stays listed with its new caption.
                PodosatDataProvider.UpdateWorkshopProjectStatus((grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID, "ready-to-ship-to-patient", null, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        private void Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Passes the clicked image's Tag as text together with the fixed "orthesis-plantaire"
            // key. ShowDialog blocks this page until the printing window closes.
            PrintingWindow view = new PrintingWindow("orthesis-plantaire", string.Empty, (sender as Image).Tag.ToString(), "");
            view.ShowDialog();
        }
    }
}
