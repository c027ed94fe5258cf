/*
 * Shows the practitioner's workshop insole projects as a cart, lets the user tick projects, see
 * totals and the earliest delivery date, and send the ticked projects as an order. LoadProjects
 * fills the grid from the local data provider, adding VAT-inclusive prices and dates to status
 * captions, and keeps its search text and start date so later reloads repeat the same filter.
 * Ticking rows drives CalculatePrices, which sums prices and asks the web service for the earliest
 * delivery date. Ordering takes two clicks: btnOrder_Click stores the chosen date and shows the
 * address and progress panel, then btnStart_Click runs StartUpload. StartUpload zips and uploads
 * each project on a background thread, sends the order details through InsertProjectInformations,
 * and updates the UI through the Dispatcher.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Models;
using PodosatAtelier.Helpers;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.WindowControls;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace PodosatAtelier.Cart
{
    /// <summary>
    /// Interaction logic for Panier.xaml
    /// </summary>
    public partial class Panier : UserControl
    {
        #region "Variables"

        /// <summary>
        /// Service client created once in the constructor and used for every web service call here,
        /// including the calls made from the upload background thread.
        /// </summary>
        PodosatControls.Podosat7WebService.ServiceClient sc;
        /// <summary>
        /// Last search text passed to LoadProjects, reused when the list is reloaded after a delete
        /// or an upload so the grid keeps the user's filter.
        /// </summary>
        string searchText = "";
        /// <summary>
        /// Last start date passed to LoadProjects, reused on reload together with searchText.
        /// </summary>
        DateTime fromDate = new DateTime(2000, 01, 01);
        decimal? vatRate;
        /// <summary>
        /// Delivery date chosen in btnOrder_Click and read later by InsertProjectInformations on
        /// the background thread, so btnOrder_Click must run before the upload starts.
        /// </summary>
        DateTime desiredDate;
        #endregion "Variables"
        public Panier()
        {
            InitializeComponent();
            // The client is built before Loaded fires, so every handler below can call the
            // service.
            sc = Tools.GenerateServiceReference();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //recuperation des traductions
            MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "Panier");
            // Projects are loaded only when the Version option is available; otherwise the license
            // information panel is shown and the grid stays empty.
            if (Tools.OptionAvailable(Tools.Option.Version))
            {
                grdLicenseInfo.Visibility = Visibility.Collapsed;
                LoadProjects(string.Empty, new DateTime(2000, 01, 01));
            }
            else
            {
                grdLicenseInfo.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Prefills the delivery address panel from the service record of the current workshop
        /// client, looked up by account number.
        /// </summary>
        private void LoadDeliveryAddress()
        {
            //chargement des pays
            MultiLanguageHelper.FillCombobox(cmbCountry, "Country", "", true, false);

            // The save-address checkbox starts hidden and unchecked; the KeyUp and DropDownClosed
            // handlers show it once the user edits a field, and StartUpload saves the address only
            // when it is both visible and checked.
            chkUpdateAddress.Visibility = Visibility.Collapsed;
            spAddress.Visibility = Visibility.Visible;
            chkUpdateAddress.Checked = false;
            // A blocking service call on the UI thread, made each time the order panel opens, so
            // edits from an earlier aborted attempt are replaced by the stored address.
            ClientAddressVM add = sc.GetClientAddress(Tools.CurrentWorkshopClient.Vers_AccountNumber);
            txtContact.Text = add.Contact;


            txtAddress1.Text = add.Address;
            txtAddress2.Text = add.AdditionalAddress;
            txtCity.Text = add.City;
            txtPostCode.Text = add.PostCode;
            //selection du pays
            foreach (CaptionVM item in cmbCountry.Items)
            {
                if (item.Display == add.Country)
                {
                    cmbCountry.SelectedItem = item;
                    // Stops at the first country whose display text equals the stored country; if
                    // none matches, the combo box keeps no selection.
                    return;
                }
            }
        }

        /// <summary>
        /// Chargement des projets
        /// </summary>
        /// <param name="searchText">Terme servant a filtrer les projets</param>
        /// <param name="_fromDate">Date a partir de laquelle les projets sont charges</param>
        internal void LoadProjects(string searchText, DateTime _fromDate)
        {
            // The net and VAT-inclusive price columns follow the HidePrices setting each time the
            // list is loaded.
            if (Tools.HidePrices)
            {
                clmHT.Visibility = System.Windows.Visibility.Collapsed;
                clmTTC.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                clmHT.Visibility = System.Windows.Visibility.Visible;
                clmTTC.Visibility = System.Windows.Visibility.Visible;
            }
            // Divisor that turns the workshop VAT percentage into a fraction. For example, a net
            // price of 50 with a rate of 20 gives 50 + 50 * 20 / 100 = 60. Proj_Price is nullable,
            // so a project without a price keeps a null VAT-inclusive price.
            decimal vatRate = 100m;

            this.searchText = searchText;
            fromDate = _fromDate;
            // Projects are always read from the given start date; the search text filters only the
            // in-memory result below.
            var projects = PodosatDataProvider.GetProjectsForPanier(Tools.CurrentLanguage, Tools.CurrentPrat.Prac_ID, _fromDate, false);
            foreach (var item in projects)
            {
                item.Proj_VATIncludedPrice = item.Proj_Price + (item.Proj_Price) * Tools.WorkshopVatRate / vatRate;

                // Fills the date placeholder in the localized caption for shipped and transmitted
                // statuses. When the matching date is missing, the placeholder stays in the
                // caption.
                if (item.Proj_Status == "shipped-by-capron")
                {
                    if (item.Proj_ShippingDate.HasValue)
                        item.Proj_StatusCaption = item.Proj_StatusCaption.Replace("__ExpeditionDate__", item.Proj_ShippingDate.Value.ToString("dd-MM-yyyy"));
                }
                else if (item.Proj_Status == "transmited-to-patient")
                {
                    if (item.Proj_TransmissionDate.HasValue)
                        item.Proj_StatusCaption = item.Proj_StatusCaption.Replace("__TransmissionDate__", item.Proj_TransmissionDate.Value.ToString("dd-MM-yyyy"));
                }
            }

            //recherche d'un terme
            if (!string.IsNullOrEmpty(searchText))
            {
                // A project matches if any listed field contains the search text. String.Contains
                // is case-sensitive and ordinal, so "abc" does not match "ABC". The date is
                // compared in dd-MM-yyyy form, so searching "03" matches any project with 03 in
                // its day, month or year. The filtered result is a List, while the unfiltered
                // result is bound as returned.
                List<WorkshopListItemVM> filteredProjects = projects.Where(ro => ro.Proj_Date.ToString("dd-MM-yyyy").Contains(searchText) ||
                                                                                       ro.Proj_Ref.Contains(searchText) ||
                                                                                       ro.Proj_PatientRef.Contains(searchText) ||
                                                                                       ro.Proj_Name.Contains(searchText) ||
                                                                                       ro.Proj_SourceCaption.Contains(searchText) ||
                                                                                       ro.Proj_StatusCaption.Contains(searchText) ||
                                                                                       ro.Proj_TypeCaption.Contains(searchText) ||
                                                                                       ro.Pati_FullName.Contains(searchText) ||
                                                                                       ro.ManifacturingTypeCaption.Contains(searchText)).ToList();
                grdOrthesisList.ItemsSource = filteredProjects;
            }
            else
                grdOrthesisList.ItemsSource = projects;
            // The note about uploaded projects is shown when any loaded project, including ones
            // hidden by the search, has the uploaded status.
            if (projects.Any(ro => ro.Proj_Status == "uploaded"))
            {
                grdUploadedInfo.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                grdUploadedInfo.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void grdOrthesisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both buttons are collapsed first, so with no selection neither is shown. With a row
            // selected, clone is always offered and delete only for projects that are not
            // uploaded.
            btnClone.Visibility = btnDelete.Visibility = Visibility.Collapsed;
            if (grdOrthesisList.SelectedItem != null)
            {
                if ((grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_Status == "uploaded")
                {
                    btnClone.Visibility = Visibility.Visible;
                    btnDelete.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnClone.Visibility = Visibility.Visible;
                    btnDelete.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Opens the selected project for editing. It loads the patient through the project, sets
        /// the shared current patient and appointment in Tools, then navigates to MainControl in
        /// "open" mode. It assumes a row is selected.
        /// </summary>
        private void btnContinueToEdit_Click(object sender, RoutedEventArgs e)
        {
            string projID = (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID;

            Patient pat = PodosatDataProvider.GetPatientByID(PodosatDataProvider.GetWorkshopProjectByID(projID).Proj_PatientID);
            Tools.LastUsedSatellite = Tools.Satellite.Atelier;
            // chargment du patient pour lancer le FAO
            Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(PodosatDataProvider.GetAppointmensOfPatient(pat.Pati_ID).FirstOrDefault()?.Appo_ID ?? (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_AppointmentID);
            // Foot size is converted to an int and falls back to 0 when the patient has none. The
            // PatientVM becomes Tools.CurrentPatient for the control opened next.
            Tools.CurrentPatient = new PatientVM(pat.Pati_Gender, pat.Pati_FootSize.HasValue ? Convert.ToInt32(pat.Pati_FootSize) : 0) { Pati_FirstName = pat.Pati_FirstName, Pati_LastName = pat.Pati_LastName, Pati_BirthDate = pat.Pati_BirthDate, Pati_ID = pat.Pati_ID };
            MainControl mc = new MainControl(pat.Pati_ID);
            // The mode string tells MainControl how to add the project; btnClone_Click makes the
            // same call with "clone".
            mc.AddOrthesisListFromExternalPage(projID, "open");
            Tools.Navigate(mc);
        }

        /// <summary>
        /// Deletes the selected project after the user confirms, then reloads with the stored
        /// search text and start date.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.CapronMessageBox(Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                PodosatDataProvider.DeleteWorkshopProject((grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID, Tools.CurrentPrat.Prac_ID);
                LoadProjects(searchText, fromDate);
            }
        }

        /// <summary>
        /// Follows the same steps as btnContinueToEdit_Click after a confirmation message, then
        /// opens MainControl in "clone" mode on the selected project.
        /// </summary>
        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.CapronMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clone-project"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                string projID = (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_ID;

                Patient pat = PodosatDataProvider.GetPatientByID(PodosatDataProvider.GetWorkshopProjectByID(projID).Proj_PatientID);
                Tools.LastUsedSatellite = Tools.Satellite.Atelier;
                // chargment du patient pour lancer le FAO
                Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(PodosatDataProvider.GetAppointmensOfPatient(pat.Pati_ID).FirstOrDefault()?.Appo_ID ?? (grdOrthesisList.SelectedItem as WorkshopListItemVM).Proj_AppointmentID);
                Tools.CurrentPatient = new PatientVM(pat.Pati_Gender, pat.Pati_FootSize.HasValue ? Convert.ToInt32(pat.Pati_FootSize) : 0)
                {
                    Pati_FirstName = pat.Pati_FirstName,
                    Pati_LastName = pat.Pati_LastName,
                    Pati_BirthDate = pat.Pati_BirthDate,
                    Pati_ID = pat.Pati_ID
                };
                MainControl mc = new MainControl(pat.Pati_ID);
                mc.AddOrthesisListFromExternalPage(projID, "clone");
                Tools.Navigate(mc);
            }
        }

        /// <summary>
        /// Header checkbox: sets CheckedToOrder on every item in the grid's Items, which holds only
        /// the rows currently shown, so a search limits what gets ticked.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                foreach (var item in grdOrthesisList.Items)
                {
                    if (item is WorkshopListItemVM)
                        (item as WorkshopListItemVM).CheckedToOrder = true;
                }
            }
            else
            {
                foreach (var item in grdOrthesisList.Items)
                {
                    if (item is WorkshopListItemVM)
                        (item as WorkshopListItemVM).CheckedToOrder = false;
                }
            }
            CalculatePrices();
            // Refresh rebuilds the grid view so each row checkbox shows the new CheckedToOrder
            // value.
            grdOrthesisList.Items.Refresh();
        }

        /// <summary>
        /// Recomputes the totals and the delivery date constraint from the ticked rows. It is
        /// called after every tick change.
        /// </summary>
        private void CalculatePrices()
        {
            var orders = (grdOrthesisList.ItemsSource as ObservableCollection<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder).ToList();
            // With nothing ticked, the price panel is hidden and its totals are cleared.
            if (orders.Count() > 0)
            {
                spPrices.Visibility = Visibility.Visible;
                // A project without a price (the classic designer prices only its pieces) counts 0, as the order sends it (ProjectConverter).
                string tHT = (grdOrthesisList.ItemsSource as ObservableCollection<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder).Sum(ro => ro.Proj_Price ?? 0).ToString("N2");
                totalHT.Text = tHT;
                string tTTC = (grdOrthesisList.ItemsSource as ObservableCollection<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder).Sum(ro => ro.Proj_VATIncludedPrice ?? 0).ToString("N2");
                totalTTC.Text = tTTC;

                // Distinct project types are sent to the service, which returns the earliest
                // delivery date for that mix. For example, three ticked projects of two types send
                // a two-element array.
                var types = orders.Select(ro => ro.Proj_Type).ToList().Distinct().ToList();
                DateTime delay = sc.GetDelay(types.ToArray());
                // A selection is kept only when its date equals the returned date. Any other date,
                // earlier or later, is cleared on each recalculation, and the returned date
                // becomes the earliest date the picker shows.
                if (dtDesiredDate.SelectedDate == null || dtDesiredDate.SelectedDate.Value.Date != delay)
                {
                    // The start date is cleared before the selection is cleared, and the new start
                    // date is applied only after that.
                    dtDesiredDate.DisplayDateStart = null;
                    dtDesiredDate.SelectedDate = null;
                    dtDesiredDate.DisplayDateStart = delay;
                }
            }
            else
            {
                spPrices.Visibility = Visibility.Collapsed;
                totalHT.Text = "";
                totalTTC.Text = "";
                imgPrintAll.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Flips the CheckedToOrder flag of the row's item, then recomputes totals and the delivery
        /// date.
        /// </summary>
        private void RowCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var dataItem = (sender as CheckBox).DataContext;
            (dataItem as WorkshopListItemVM).CheckedToOrder = !(dataItem as WorkshopListItemVM).CheckedToOrder;

            CalculatePrices();
        }

        /// <summary>
        /// First step of an order. It needs a desired date. Without one, only the picker border is
        /// highlighted as a prompt, and nothing else changes.
        /// </summary>
        private void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            if (dtDesiredDate.SelectedDate != null)
            {
                desiredDate = dtDesiredDate.SelectedDate.Value;
                // The address is loaded before the panel is shown, so the fields the user sees
                // come from the service record.
                LoadDeliveryAddress();

                pbIndeterminate.IsIndeterminate = false;
                btnStartUpload.IsEnabled = true;
                btnCancel.Visibility = Visibility.Visible;
                grdUpload.Visibility = Visibility.Visible;
                dtDesiredDate.BorderBrush = Tools.BorderInactiveBrush;
                var orders = (grdOrthesisList.ItemsSource as ObservableCollection<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder).ToList();
                tbUploadedProjectCount.Text = "0";
                tbTotalProjectCount.Text = orders.Count.ToString();
                pbUploadProgress.Value = 0;
                // The progress maximum equals the number of ticked projects. StartUpload adds one
                // per project, including projects skipped because they are already uploaded, so
                // the bar reaches the maximum when the loop ends.
                pbUploadProgress.Maximum = orders.Count;
            }
            else
                dtDesiredDate.BorderBrush = Tools.BorderActiveBrush;
        }

        /// <summary>
        /// Closes the upload panel without sending anything. desiredDate stays set until the next
        /// btnOrder_Click.
        /// </summary>
        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            grdUpload.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Second step of an order. The address panel, start button and cancel button are disabled
        /// or hidden first, so the user cannot start a second upload while one is running.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            spAddress.Visibility = Visibility.Collapsed;
            btnStartUpload.IsEnabled = false;
            btnCancel.Visibility = Visibility.Collapsed;
            StartUpload();
        }


        /// <summary>
        /// Runs the order. The address save and the collection of ticked items happen on the UI
        /// thread, and the zip, upload and insert steps run on a background task. The catch below
        /// handles only exceptions thrown before the task starts; exceptions inside the task go to
        /// the OnlyOnFaulted continuation.
        /// </summary>
        private void StartUpload()
        {
            try
            {
                BasicHttpsBinding bind = new BasicHttpsBinding();
                bind.MaxBufferPoolSize = int.MaxValue;
                bind.MaxBufferSize = int.MaxValue;
                bind.MaxReceivedMessageSize = int.MaxValue;

                // The edited address is written back to the client record only when the user has
                // changed a field and ticked the save-address checkbox. The country is saved as
                // the combo box's text.
                if (this.chkUpdateAddress.Visibility == System.Windows.Visibility.Visible && chkUpdateAddress.Checked == true)
                    sc.SetClientAddress(Tools.CurrentWorkshopClient.Vers_AccountNumber, new ClientAddressVM() { AdditionalAddress = txtAddress2.Text, Address = txtAddress1.Text, City = txtCity.Text, Contact = txtContact.Text, Country = cmbCountry.Text, PostCode = txtPostCode.Text });

                pbIndeterminate.IsIndeterminate = true;

                // The ticked items are collected here, before the task starts, so tick changes
                // during the upload do not affect this run.
                List<WorkshopListItemVM> checkedItems = (grdOrthesisList.ItemsSource as ObservableCollection<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder).ToList();
                List<WorkshopListItemVM> failedItems = new List<WorkshopListItemVM>();
                string projectPath = "";
                string insoleProjectsPath ="";
                string projectZipPath = "";
                
                byte[] bytes;
                // Work inside this task runs off the UI thread. Every control update inside it
                // goes through Dispatcher.BeginInvoke.
                System.Threading.Tasks.Task.Run(() =>
                {
                    foreach (WorkshopListItemVM item in checkedItems)
                    {
                        // Projects already marked "uploaded" are not zipped or sent again. They
                        // still advance the progress counter below and are still passed to
                        // InsertProjectInformations with the rest of the uploaded items.
                        if (item.Proj_Status != "uploaded")
                        {
                            // generation du fichier zip
                            insoleProjectsPath = Path.Combine(Tools.PatientsRoot, item.Proj_PatientID, "Appointments", item.Proj_AppointmentID, "InsoleProjects");
                            projectPath = Path.Combine(insoleProjectsPath, item.Proj_ID);
                            projectZipPath = Path.Combine(insoleProjectsPath, item.Proj_ID + ".zip");
                            // ZipFile.CreateFromDirectory throws if the destination file exists,
                            // so a zip left by an earlier attempt is deleted first.
                            if (File.Exists(projectZipPath))
                                File.Delete(projectZipPath);
                            // The project folder is zipped into a sibling file named after the
                            // project ID inside the same InsoleProjects folder.
                            ZipFile.CreateFromDirectory(projectPath, projectZipPath);
                            using (FileStream fs = new FileStream(projectZipPath, FileMode.Open))
                            {
                                // The whole zip is read into memory and sent in a single
                                // UploadProject call.
                                bytes = new byte[fs.Length];
                                fs.Read(bytes, 0, bytes.Length);
                                if (sc.UploadProject(bytes, Tools.CurrentWorkshopClient.Vers_AccountNumber, item.Proj_ID) == true)
                                {
                                    // Marking the project uploaded locally means a later retry
                                    // skips zipping and sending it again.
                                    PodosatDataProvider.SetProjectStatus(item.Proj_ID, "uploaded");

                                }
                                else
                                    failedItems.Add(item);
                            }
                        }
                        // Posted asynchronously, so the counter text is read and incremented on
                        // the UI thread once per processed item.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbUploadedProjectCount.Text = (int.Parse(tbUploadedProjectCount.Text) + 1).ToString();
                            pbUploadProgress.Value += 1;

                        }));
                    }
                    // Order details are sent only after every checked item has been processed,
                    // and only for the items whose files are on the server: an item whose
                    // UploadProject call did not return true is not ordered, and the user is told
                    // of the failure.
                    List<WorkshopListItemVM> uploadedItems = checkedItems.Except(failedItems).ToList();
                    // Evaluation short-circuits: with no uploaded items, the order is not sent.
                    // Otherwise the order is sent for the items that uploaded, and success is
                    // reported only when the order call succeeds and no upload failed. For
                    // example, with three ticked and one failed, two are ordered and the failure
                    // message is still shown.
                    bool insertCompleted = uploadedItems.Count > 0 && InsertProjectInformations(uploadedItems, sc) && failedItems.Count == 0;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        grdUpload.Visibility = Visibility.Collapsed;

                        string message = "";
                        if (insertCompleted == true)
                            message = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "upload-succeeded");
                        else
                            message = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "update-failed");
                        LogManager.CapronMessageBox(message, Tools.ProductName, false);
                        // Reloading shows the new statuses and clears the ticks, since the grid is
                        // bound to a freshly loaded list.
                        LoadProjects(searchText, fromDate);

                    }));
                    // A failure while zipping, reading or uploading hides the panel and tells the user.
                }).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Runs only when the task faulted, for example on a missing project folder or
                    // a service exception during upload. The panel is hidden and the error is
                    // logged and shown.
                    grdUpload.Visibility = Visibility.Collapsed;
                    LogManager.ParseError(t.Exception, "StartUpload", true);
                })), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown before the task starts, such as a failure while saving
                // the address.
                LogManager.ParseError(ex, "StartUpload", true);
                grdUpload.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds the service order from the local data of each project: one project record, plus
        /// all its pieces, thermo pieces and hollowings, gathered into flat arrays across all
        /// projects. It sends them together with desiredDate in a single call and returns false
        /// when the call throws or returns nothing.
        /// </summary>
        private bool InsertProjectInformations(List<WorkshopListItemVM> projects, ServiceClient sc)
        {
            try
            {
                List<SRV_WorkshopProjectVM> srvProjects = new List<SRV_WorkshopProjectVM>();
                List<SRV_WorkshopProjectPieceVM> srvPieces = new List<SRV_WorkshopProjectPieceVM>();

                List<SRV_WorkshopProjectThermopiecesVM> srvThermoPieces = new List<SRV_WorkshopProjectThermopiecesVM>();
                List<SRV_WorkshopProjectHollowingsVM> srvHollowings = new List<SRV_WorkshopProjectHollowingsVM>();
                WorkshopProject project;
                foreach (WorkshopListItemVM item in projects)
                {
                    // Each project is reread from the data provider so that its child collections
                    // are available for conversion.
                    project = PodosatDataProvider.GetWorkshopProjectByID(item.Proj_ID);


                    srvProjects.Add(ProjectConverter.LocalProjectToSrvProject(project));
                    foreach (WorkshopProject_Piece piece in project.WorkshopProject_Piece)
                    {
                        srvPieces.Add(ProjectConverter.LocalPiecetoSrvPiece(piece));
                    }

                    foreach (WorkshopProject_ThermoPieces tp in project.WorkshopProject_ThermoPieces)
                    {
                        srvThermoPieces.Add(ProjectConverter.LocalThermoPieceToSrvPiece(tp));
                    }

                    foreach (WorkhshopProject_HollowingFilling hol in project.WorkhshopProject_HollowingFilling)
                    {
                        srvHollowings.Add(ProjectConverter.LocalHollowingToSrvHollowing(hol));
                    }
                }
                // One call carries every project of the order. The service links pieces, thermo
                // pieces and hollowings to their projects.
                ProjectReturnObject[] result = sc.InsertWorkhopProject(desiredDate, srvProjects.ToArray(), srvPieces.ToArray(), srvThermoPieces.ToArray(), srvHollowings.ToArray());
                // An empty result counts as failure, and no local project is updated.
                if (result.Length > 0)
                {
                    foreach (ProjectReturnObject item in result)
                    {
                        // Stores the service reference, the order number and the desired date on
                        // each local project named in the result.
                        PodosatDataProvider.UpdateWorkshopProjectCapronRef(item.ProjectID, item.CapronRef, item.OrderNo, desiredDate, Tools.CurrentPrat.Prac_ID);
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "InsertProjectInformations", false);
                return false;
            }
        }

        /// <summary>
        /// Any key typed in an address field shows the save-address checkbox, so StartUpload can
        /// write the changes back.
        /// </summary>
        private void txtDelivery_KeyUp(object sender, KeyEventArgs e)
        {
            chkUpdateAddress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closing the country drop-down counts as an edit, so the save-address checkbox is shown.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            chkUpdateAddress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the localized explanation for projects that are already uploaded.
        /// </summary>
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            LogManager.CapronMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "uploaded-project"), Tools.ProductName, false);
        }

        private void imgPrintAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var idList = (grdOrthesisList.ItemsSource as ObservableCollection<WorkshopListItemVM>).Where(ro => ro.CheckedToOrder).Select(ro => ro.Proj_ID).ToList();
        }

        /// <summary>
        /// Opens a print window modally for the clicked image, passing the image's Tag as a string,
        /// which must not be null.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LanbeTo.ClientPart.PrintingWindow win = new LanbeTo.ClientPart.PrintingWindow("orthesis-plantaire", string.Empty, (sender as Image).Tag.ToString(), "");
            win.ShowDialog();
        }
    }
}
