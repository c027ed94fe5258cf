/*
 * Hosts the acquisition screen for one patient: a list of the patient's saved scans with left and
 * right previews, tiles that launch acquisition apps, and a small form that asks for weight and
 * foot size when they are missing. A tile click checks that its option is available and then
 * selects the matching menu item. The menu handler records the choice in requestedApp and begins
 * the sbWait storyboard. Only when that storyboard completes is the chosen viewer built or
 * reattached in grdContainer and the current selection saved. Viewers are kept across visits in
 * Tools.SatelliteViewer, with Tools.LastUsedSatellite naming which one it is, so a repeat visit
 * reuses the same control.
 */
using PrideVik.LIB;
using P7DataCenter;
using P7DataCenter.ExternalSynchronisers;
using P7DataCenter.Models;
using Podosat7ExternFreeStep;
using PodosatControls;
using static PodosatControls.Tools;
using PodosatLogManager;
using PodosatSigmaViewer;
using ElneNor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
namespace SelsaLia
{
    /// <summary>
    /// Interaction logic for AcquisitionsMain.xaml
    /// </summary>
    public partial class AcquisitionsMain : UserControl
    {
        #region members
        public string PatientID { get; set; }
        /// <summary>
        /// Name of the menu item last chosen, for example "miSigma". SbWait_Completed reads it to
        /// decide which app to start once the wait storyboard ends.
        /// </summary>
        private string requestedApp = "";
        public Location LocationToGo { get; set; }
        private FreeStepSynchroniser fsSynchroniser;
        /// <summary>
        /// Starting an app is deferred to this storyboard's Completed event rather than done in the
        /// click handler itself.
        /// </summary>
        private Storyboard sbWait;
        /// <summary>
        /// The constructor adds this wait box to grdMessage once; after that, code only toggles
        /// grdMessage's visibility to show or hide it.
        /// </summary>
        PodosatWaitBox wb = new PodosatWaitBox("please-wait", "connection-scanner");
        ucIntegration integration;

        /// <summary>
        /// The menu handler sets it (false for Anatool, true for Visio). It is read only when
        /// SbWait_Completed passes it to StartAnatoolScanner, where false triggers the USOL server
        /// check.
        /// </summary>
        private bool scan2D = false;
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public AcquisitionsMain(string patientID, Location locationToGo = Location.UnDefined)
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "SelsaLia");
            // FindResource throws when the key is absent, so the XAML must define sbWait. The
            // Completed handler is attached once here and fires after every Begin.
            sbWait = (Storyboard)this.FindResource("sbWait");
            sbWait.Completed += SbWait_Completed;
            PatientID = patientID;
            grdMessage.Children.Add(wb);
            LocationToGo = locationToGo;

            // The patient record is read for Tools.CurrentPatient rather than for the patientID
            // argument; the argument is used for the scan list and the Anatool lookup.
            Patient patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            // Each measure is copied into its field only when present and positive. Null or zero
            // leaves the field empty, so the user sees it as missing.
            if (patient.Pati_FootSize != null && patient.Pati_FootSize > 0)
                nuShoeSizeReq.Value = Convert.ToDouble(patient.Pati_FootSize);
            else
                nuShoeSizeReq.Value = null;
            if (patient.Pati_Weight != null && patient.Pati_Weight > 0)
                nuWeightReq.Value = Convert.ToDouble(patient.Pati_Weight);
            else
                nuWeightReq.Value = null;
            if (patient.Pati_Height != null && patient.Pati_Height > 0)
                nuHeight.Value = Convert.ToDouble(patient.Pati_Height);
            else
                nuHeight.Value = null;

            // Shows the patient form when foot size is missing or below 24, or weight is missing
            // or below 2; height plays no part. Example: foot 38 and weight 70 hide the form,
            // while foot 38 with no weight shows it.
            if (patient.Pati_FootSize == null || patient.Pati_FootSize < 24 || patient.Pati_Weight == null || patient.Pati_Weight < 2)
                grdPatientInformations.Visibility = Visibility.Visible;
            else
                grdPatientInformations.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Starts the app recorded in requestedApp. Only Anatool and Visio set
        /// Tools.CurrentLocation; the other apps leave it at its previous value, which is still
        /// what gets saved below. An unknown or empty requestedApp starts nothing but still saves
        /// the selection.
        /// </summary>
        private void SbWait_Completed(object sender, EventArgs e)
        {
            // OnlyImage is reset to false before each start and set back to true only for
            // FreeStep, Sigma and Podograph.
            pvmMenu.OnlyImage = false;
            grdAcquisition.Visibility = Visibility.Visible;
            if (requestedApp == "miAnatool")
            {
                grdContainer.Children.Clear();
                StartAnatoolScanner(scan2D);
                PodosatControls.Tools.CurrentLocation = Location.AnatoolPage;
            }
            else if (requestedApp == "miVisio")
            {
                grdContainer.Children.Clear();
                StartVisio();
                PodosatControls.Tools.CurrentLocation = Location.VisioPage;
            }
            else if (requestedApp == "miFreeStep")
            {
                grdContainer.Children.Clear();
                StartFreeStep();
                pvmMenu.OnlyImage = true;
            }
            else if (requestedApp == "miSigma")
            {
                grdContainer.Children.Clear();
                StartSigma();
                pvmMenu.OnlyImage = true;
            }
            else if (requestedApp == "miIOS")
            {
                // Unlike the other branches, this one does not clear the container; when reached
                // through the menu handler, it was already cleared before the storyboard began.
                StartIOSApp();
            }
            else if (requestedApp == "miPodograph")
            {
                grdContainer.Children.Clear();
                StartPodograph();
                pvmMenu.OnlyImage = true;
            }

            // The practitioner's selection (location, patient, appointment and machine name) is
            // saved after every storyboard completion. The appointment ID is null when there is no
            // current appointment.
            PodosatDataProvider.InsertOrUpdateCurrentSelection(Tools.CurrentPrat.Prac_ID,
                new CurrentSelection()
                {
                    Select_Location = (int)PodosatControls.Tools.CurrentLocation,
                    Select_PatientID = Tools.CurrentPatient.Pati_ID,
                    Select_PractitionerID = Tools.CurrentPrat.Prac_ID,
                    Select_AppointmentID = Tools.CurrentAppointment?.Appo_ID,
                    Select_PCName = Tools.PCName
                });
        }

        /// <summary>
        /// Every call first clears grdContainer and hides the preview and in-progress borders, so
        /// the previous viewer is detached before another is added. Items that start an app begin
        /// sbWait, and the start itself happens in SbWait_Completed.
        /// </summary>
        private void pvmMenu_MenuClick(object sender)
        {
            grdContainer.Children.Clear();
            brdDevInProgress.Visibility = Visibility.Hidden;
            brdDisplay.Visibility = Visibility.Hidden;
            grdAcquisition.Visibility = Visibility.Visible;
            // The sender's Name is the key both for the switch below and for SbWait_Completed
            // later.
            requestedApp = (sender as PodosatVerticalMenuItem).Name;
            switch ((sender as PodosatVerticalMenuItem).Name)
            {
                case "miAnatool":
                    {
                        scan2D = false;
                        grdMessage.Visibility = Visibility.Visible;
                        sbWait.Begin();
                        break;
                    }
                case "miVisio":
                    scan2D = true;
                    grdMessage.Visibility = Visibility.Visible;
                    sbWait.Begin();
                    break;
                case "miFreeStep":
                    grdMessage.Visibility = Visibility.Visible;
                    sbWait.Begin();
                    break;
                case "miIOS":
                    grdMessage.Visibility = Visibility.Visible;
                    sbWait.Begin();
                    break;
                case "miSigma":
                    grdMessage.Visibility = Visibility.Visible;
                    sbWait.Begin();
                    break;
                // Podograph still goes through the storyboard, but without showing the wait
                // message.
                case "miPodograph":
                    grdAcquisition.Visibility = Visibility.Visible;
                    grdMessage.Visibility = Visibility.Hidden;
                    sbWait.Begin();
                    break;
                // Importation starts no app and no storyboard; it only shows the in-progress
                // border.
                case "miImportation":
                    grdAcquisition.Visibility = Visibility.Visible;
                    grdMessage.Visibility = Visibility.Hidden;
                    brdDevInProgress.Visibility = Visibility.Visible;
                    break;
                // Home hides the acquisition area and resets LastUsedSatellite, so the next start
                // builds a new viewer and loading the screen reopens none. It then refreshes the
                // scan list.
                case "miHome":
                    grdAcquisition.Visibility = Visibility.Hidden;
                    grdMessage.Visibility = Visibility.Hidden;
                    PodosatControls.Tools.LastUsedSatellite = Tools.Satellite.None;
                    LoadScans();
                    break;
            }
        }
        /// <summary>
        /// Hover effect: shows the first child of the button's parent Grid while the pointer is
        /// over the button. The button must sit directly in a Grid whose first child is the
        /// overlay.
        /// </summary>
        private void btn_MouseEnter(object sender, MouseEventArgs e)
        {
            (((sender as Button).Parent as Grid).Children[0]).Visibility = Visibility.Visible;
        }

        private void btn_MouseLeave(object sender, MouseEventArgs e)
        {
            (((sender as Button).Parent as Grid).Children[0]).Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// For a 3D scan, makes sure the USOL server named by the UsolServer setting is running. It
        /// then creates the appointment's Scans folder and hosts a new ucIntegration there. This
        /// viewer is not stored in Tools.SatelliteViewer. Any exception is logged and leaves the
        /// container empty.
        /// </summary>
        private void StartAnatoolScanner(bool is2D)
        {
            try
            {
                grdContainer.Children.Clear();
                if (!is2D)
                {
                    if (UsolInstalled())
                    {
                        if (!UsolStarted())
                        {
                            // The server is launched only when no USOL_SERVER process is found, so
                            // repeated starts do not launch a second server.
                            System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["UsolServer"]);
                        }
                    }
                    else
                    {
                        // When the executable is missing, the message is shown, but the
                        // integration control is still created below.
                        LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "usol-not-installed") + System.Configuration.ConfigurationManager.AppSettings["UsolServer"], "Torravex Poodlogie", false);
                    }

                }


                // Scans go under AppointmentRoot\<appointment ID>\Scans. Without a current
                // appointment this line throws into the catch.
                string AppFolder = Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "Scans");
                VPatient CurrentScanPatient = PodosatDataProvider.GetVPatientByID(PatientID, Tools.CurrentLanguage);
                // CreateDirectory also creates any missing parent folders, such as the appointment
                // folder itself.
                if (!System.IO.Directory.Exists(AppFolder))
                {
                    System.IO.Directory.CreateDirectory(AppFolder);
                }

                ucIntegration integration = new ucIntegration("", ucIntegration.Mode.PROD);
                integration.AcquisitionRootPath = AppFolder;
                // LoadCompleted hides the wait message shown by the menu handler. Saving and
                // closing both go to UcIntegration_Closed, which reloads the scan list; cancelling
                // only tears the viewer down.
                integration.LoadCompleted += new ucIntegration.LoadCompletedEventHandler(UcIntegration_LoadCompleted);
                integration.ScanSaved += new ucIntegration.ScanSavedEventHandler(UcIntegration_Closed);
                integration.Closed += new ucIntegration.ClosedEventHandler(UcIntegration_Closed);
                integration.Cancelled += new ucIntegration.CancelledEventHandler(UcIntegration_Cancelled);

                grdContainer.Children.Add(integration);
            }
            catch (Exception ex) { LogManager.ParseError(ex, "StartAnatoolScanner", false); }
        }

        /// <summary>
        /// A new VisioMainPage is built only when Visio was not the last viewer. Otherwise the
        /// cached Tools.SatelliteViewer is reused, keeping its state across visits.
        /// </summary>
        private void StartVisio()
        {
            brdDisplay.Visibility = Visibility.Hidden;
            grdAcquisition.Visibility = Visibility.Visible;
            if (PodosatControls.Tools.LastUsedSatellite != Tools.Satellite.Visio)
            {
                VisioMainPage visio = new ElneNor.VisioMainPage();
                grdContainer.Children.Add(visio);
                PodosatControls.Tools.SatelliteViewer = visio;
            }
            else
            {
                // A WPF element can have only one logical parent, so the cached viewer is removed
                // from its previous panel before being added here; adding it while still attached
                // would throw.
                if (PodosatControls.Tools.SatelliteViewer.Parent != null)
                {
                    (PodosatControls.Tools.SatelliteViewer.Parent as Panel).Children.Remove(PodosatControls.Tools.SatelliteViewer);
                }
                grdContainer.Children.Add(PodosatControls.Tools.SatelliteViewer);
                grdMessage.Visibility = Visibility.Hidden;
            }
            grdMessage.Visibility = Visibility.Hidden;

            // Recording Visio lets UserControl_Loaded reopen it next time and sends the next call
            // down the reuse branch.
            PodosatControls.Tools.LastUsedSatellite = Tools.Satellite.Visio;
        }

        /// <summary>
        /// Follows the same build-or-reuse rule as StartVisio. For a new scanner, the wait message
        /// stays until its LoadCompleted fires Scanner_LoadCompleted. A reused scanner is already
        /// loaded, so the message is hidden directly.
        /// </summary>
        private void StartIOSApp()
        {
            brdDisplay.Visibility = Visibility.Hidden;
            grdAcquisition.Visibility = Visibility.Visible;
            if (PodosatControls.Tools.LastUsedSatellite != Tools.Satellite.IOS)
            {
                IOSScanner iosScanner = new IOSScanner();
                iosScanner.LoadCompleted += Scanner_LoadCompleted;
                grdContainer.Children.Add(iosScanner);
                Tools.SatelliteViewer = iosScanner;
            }
            else
            {
                if (Tools.SatelliteViewer.Parent != null)
                {
                    (Tools.SatelliteViewer.Parent as Panel).Children.Remove(Tools.SatelliteViewer);
                }
                grdContainer.Children.Add(Tools.SatelliteViewer);
                grdMessage.Visibility = Visibility.Hidden;
            }
            Tools.LastUsedSatellite = Tools.Satellite.IOS;
        }


        /// <summary>
        /// Follows the same build-or-reuse rule as StartVisio. The wait message is hidden in both
        /// branches, though the menu handler already hid it for this item.
        /// </summary>
        private void StartPodograph()
        {
            brdDisplay.Visibility = Visibility.Hidden;
            grdAcquisition.Visibility = Visibility.Visible;
            if (PodosatControls.Tools.LastUsedSatellite != Tools.Satellite.Podograph)
            {
                Cadelio_PodographScanner.ucMain podograph = new Cadelio_PodographScanner.ucMain();
                grdContainer.Children.Add(podograph);
                Tools.SatelliteViewer = podograph;
            }
            else
            {
                if (PodosatControls.Tools.SatelliteViewer.Parent != null)
                {
                    (PodosatControls.Tools.SatelliteViewer.Parent as Panel).Children.Remove(PodosatControls.Tools.SatelliteViewer);
                }
                grdContainer.Children.Add(PodosatControls.Tools.SatelliteViewer);
                grdMessage.Visibility = Visibility.Hidden;
            }
            PodosatControls.Tools.LastUsedSatellite = Tools.Satellite.Podograph;
            grdMessage.Visibility = Visibility.Hidden;
        }

        private void Scanner_LoadCompleted(object sender)
        {
            grdMessage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Like the other starters, this hides grdMessage once Sigma is in place.
        /// </summary>
        private void StartSigma()
        {
            if (PodosatControls.Tools.LastUsedSatellite != Tools.Satellite.Sigma)
            {
                SigmaViewer sigma = new SigmaViewer();
                grdContainer.Children.Add(sigma);
                Tools.SatelliteViewer = sigma;
            }
            else
            {
                // The reuse branch clears the container again before reattaching, so nothing else
                // stays beside the cached viewer.
                grdContainer.Children.Clear();
                if (Tools.SatelliteViewer.Parent != null)
                {
                    (Tools.SatelliteViewer.Parent as Panel).Children.Remove(Tools.SatelliteViewer);
                }
                grdContainer.Children.Add(Tools.SatelliteViewer);
            }
            Tools.LastUsedSatellite = Tools.Satellite.Sigma;
            grdMessage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Each tile handler first checks that its option is available and shows the version
        /// message if not; only then does it select the matching menu item.
        /// </summary>
        private void btnIPhone_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanIOS))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }

            pvmMenu.ClickButton("miIOS");
        }

        private void btnSigma_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanSigma))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }
            // Unlike the other tiles, Sigma also sets requestedApp and begins sbWait here, so
            // SbWait_Completed starts Sigma when this storyboard ends.
            requestedApp = "miSigma";
            pvmMenu.ClickButton("miSigma");
            sbWait.Begin();
        }

        private void btnPodograph_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanPodograph))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }
            pvmMenu.ClickButton("miPodograph");
        }

        private void btnVisio_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanVisio))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }
            pvmMenu.ClickButton("miVisio");
        }

        private void btnAnatool_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanUsol))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }
            // Anatool is offered only when the USOL server executable named by the UsolServer
            // setting exists. Otherwise a not-found message is shown and no menu item is selected.
            if (File.Exists(System.Configuration.ConfigurationManager.AppSettings["UsolServer"]))
            {


                pvmMenu.ClickButton("miAnatool");

            }
            else
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "usol-not-found"), Tools.ProductName);
        }

        private void btnImportation_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanIplug))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }
            pvmMenu.ClickButton("miImportation");
        }

        private void btnFreeStep_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable((int)ScreenTypes.ScanFreeStep))
            {
                LogManager.TorravexMessageBox(PodosatControls.Tools.VersionMessage, Tools.ProductName);
                return;
            }
            pvmMenu.ClickButton("miFreeStep");
        }

        #region ucIntegration events
        /// <summary>
        /// Removes the Anatool scanner and resets the shared viewer state, so the next start builds
        /// a fresh viewer. The scan list is not reloaded here.
        /// </summary>
        private void UcIntegration_Cancelled(object sender)
        {
            grdAcquisition.Visibility = Visibility.Hidden;
            grdContainer.Children.Clear();
            Tools.SatelliteViewer = null;
            Tools.LastUsedSatellite = Tools.Satellite.None;
        }

        /// <summary>
        /// Handles both ScanSaved and Closed. It does the same teardown as cancelling, then reloads
        /// the scan list so a newly saved scan appears.
        /// </summary>
        private void UcIntegration_Closed(object sender)
        {
            grdAcquisition.Visibility = Visibility.Hidden;
            grdContainer.Children.Clear();
            Tools.SatelliteViewer = null;
            Tools.LastUsedSatellite = Tools.Satellite.None;
            LoadScans();
        }

        private void UcIntegration_LoadCompleted(object sender)
        {
            grdMessage.Visibility = Visibility.Hidden;
        }
        #endregion

        #region FreeStep evens
        private void Integration_LoadCompleted(object sender)
        {
            grdMessage.Visibility = Visibility.Hidden;
        }

        private void Integration_ScanSaved(object sender)
        {
            grdContainer.Children.Clear();
            grdAcquisition.Visibility = Visibility.Hidden;
        }

        private void Integration_Cancelled(object sender)
        {
            grdContainer.Children.Clear();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// File.Exists returns false for a null or empty path, so a missing UsolServer setting
        /// counts as not installed.
        /// </summary>
        private bool UsolInstalled()
        {
            return File.Exists(System.Configuration.ConfigurationManager.AppSettings["UsolServer"]);
        }

        /// <summary>
        /// Process names are matched without the .exe extension; any running USOL_SERVER process
        /// counts as started.
        /// </summary>
        private bool UsolStarted()
        {
            return System.Diagnostics.Process.GetProcessesByName("USOL_SERVER").Length != 0;
        }
        /// <summary>
        /// Follows the same build-or-reuse rule as the other starters, clearing the container again
        /// before reattaching a cached viewer. The wait message is hidden in both branches, and
        /// exceptions are logged.
        /// </summary>
        private void StartFreeStep()
        {
            try
            {
                if (PodosatControls.Tools.LastUsedSatellite != Tools.Satellite.FreeStep)
                {
                    ucFreeStep integration = new ucFreeStep();
                    grdContainer.Children.Add(integration);
                    grdMessage.Visibility = Visibility.Hidden;
                    Tools.SatelliteViewer = integration;
                }
                else
                {
                    grdContainer.Children.Clear();
                    if (Tools.SatelliteViewer.Parent != null)
                    {
                        (Tools.SatelliteViewer.Parent as Panel).Children.Remove(Tools.SatelliteViewer);
                    }
                    grdContainer.Children.Add(Tools.SatelliteViewer);
                    grdMessage.Visibility = Visibility.Hidden;
                }
                Tools.LastUsedSatellite = Tools.Satellite.FreeStep;
            }
            catch (Exception ex) { LogManager.ParseError(ex, "StartFreeStep", false); }
        }

        /// <summary>
        /// Runs in this order: refresh the scan list, jump to Anatool if asked, hide the tiles the
        /// profile disables, reopen the last viewer, then apply rights.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadScans();
            if (LocationToGo == Location.AnatoolPage)
            {
                // Calls the click handler directly, so the option and USOL checks still apply.
                btnAnatool_Click(btnAnatool, null);
            }

            // Each caption code in this family names a tile. A profile parameter whose value is
            // "false", in any letter case, hides the Border in wpMain whose Tag equals that code.
            // A missing parameter leaves the tile visible.
            foreach (CustomCaption caption in PodosatDataProvider.GetCaptionsByFamily("disponible-acquisition-items"))
            {
                Parameter parameter = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, caption.Capt_Code);
                if (parameter != null && parameter.Param_Value.ToLower() == "false")
                {
                    // Every child of wpMain is cast to Border here and its Tag is read, so the
                    // panel must hold only tagged Borders. Only the first match is hidden.
                    foreach (Border border in wpMain.Children)
                    {
                        if (border.Tag.ToString() == caption.Capt_Code)
                        {
                            border.Visibility = Visibility.Hidden;
                            break;
                        }
                    }
                }
            }

            // Reopens the last viewer by replaying its tile click, which repeats the option check.
            // Anatool is not listed, because StartAnatoolScanner never sets LastUsedSatellite.
            if (Tools.LastUsedSatellite != Tools.Satellite.None)
            {
                switch (Tools.LastUsedSatellite)
                {
                    case Tools.Satellite.Sigma:
                        // Sigma reopens through whichever Sigma button is visible, trying btnSigma
                        // first. If neither is visible, nothing is reopened.
                        if (btnSigma.Visibility == Visibility.Visible)
                            btnSigma_Click(btnSigma, null);
                        else if (btnSigmaXL.Visibility == Visibility.Visible)
                            btnSigma_Click(btnSigmaXL, null);
                        break;
                    case Tools.Satellite.FreeStep:
                        btnFreeStep_Click(btnFreeStep, null);
                        break;
                    case Tools.Satellite.IOS:
                        btnIPhone_Click(btnIPhone, null);
                        break;
                    case Tools.Satellite.Podograph:
                        btnPodograph_Click(btnPodograph, null);
                        break;
                    case Tools.Satellite.Visio:
                        btnVisio_Click(btnVisio, null);
                        break;
                }
            }

            // Rights are applied after the automatic reopen, so hiding the tiles here does not
            // cancel a start already requested.
            ApplyRights();
        }

        /// <summary>
        /// A missing screen configuration counts as no rights, hiding both the delete column and
        /// the tiles with their source label. Delete and create are checked separately, so a
        /// profile may see the tiles but no delete column, or the reverse.
        /// </summary>
        private void ApplyRights()
        {
            ProfilScreenConfiguration screenRight = Tools.GetScreenRight(ScreenTypes.Acquisition);
            if (screenRight == null || screenRight.Screen_Delete == false)
            {
                clmDelete.Visibility = Visibility.Hidden;
            }
            if (screenRight == null || screenRight.Screen_Create == false)
            {
                wpMain.Visibility = Visibility.Hidden;
                tbSource.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region Scan method
        /// <summary>
        /// Rebinds grdScans to a fresh list of the patient's acquisitions, using the "all" filter
        /// and the current language. It is called on load, on Home, after a scan is saved and after
        /// a delete.
        /// </summary>
        public void LoadScans()
        {
            List<AcquisitionVM> _scans = PodosatDataProvider.GetWorkShopAcquisitions(PatientID, Tools.CurrentLanguage, "all");
            grdScans.ItemsSource = _scans;
        }

        /// <summary>
        /// Shows the left and right previews of the selected acquisition. The images are looked up
        /// under the acquisition's own appointment, not the current one, and the subfolder and file
        /// type depend on ScanSource. Other sources leave the preview as it was, and any failure is
        /// logged.
        /// </summary>
        private void grdScans_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, for example after LoadScans
                // replaces the list.
                if (grdScans.SelectedIndex > -1)
                {
                    var currentAcquisition = grdScans.SelectedItem as AcquisitionVM;
                    var acq = PodosatDataProvider.GetAcquisitionByID(currentAcquisition.ID);
                    // Path.GetFileName returns the text after the last separator, so
                    // "Root\\Scans\\scan12" gives "scan12".
                    var scan_folder = string.Empty;
                    if (scan_folder.EndsWith("\\"))
                        scan_folder = Path.GetFileName(currentAcquisition.ObjectPath.Substring(0, currentAcquisition.ObjectPath.Length - 1));
                    else
                        scan_folder = Path.GetFileName(currentAcquisition.ObjectPath);

                    // When ObjectPath ends with a backslash, the trailing separators are dropped
                    // so the folder is still the last segment.
                    if (currentAcquisition.ObjectPath.EndsWith("\\"))
                        scan_folder = Path.GetFileName(currentAcquisition.ObjectPath.TrimEnd('\\'));

                    var _path = string.Empty;
                    // 3D and iOS scans share the Scans folder with JPEG images, Visio uses
                    // VisioScans with PNG, and Podograph uses its own folder with JPEG. Example:
                    // AppointmentRoot\<appointment>\Scans\scan12\left.jpg.
                    if (currentAcquisition.ScanSource == "TORRAVEX3D" || currentAcquisition.ScanSource == "IOS")
                    {
                        _path = System.IO.Path.Combine(PodosatControls.Tools.AppointmentRoot, acq.Acq_AppointmentID, "Scans", scan_folder);
                        brdDisplay.Visibility = Visibility.Visible;

                        // The Uri constructor needs an absolute path here, so AppointmentRoot must
                        // be rooted; a relative root throws into the catch.
                        imgLeft.Source = new BitmapImage(new Uri(_path + "\\left.jpg"));
                        imgRight.Source = new BitmapImage(new Uri(_path + "\\right.jpg"));
                    }

                    if (currentAcquisition.ScanSource == "Visio")
                    {
                        _path = System.IO.Path.Combine(PodosatControls.Tools.AppointmentRoot, acq.Acq_AppointmentID, "VisioScans", scan_folder);
                        brdDisplay.Visibility = Visibility.Visible;
                        imgLeft.Source = new BitmapImage(new Uri(_path + "\\left.png"));
                        imgRight.Source = new BitmapImage(new Uri(_path + "\\right.png"));
                    }

                    if (currentAcquisition.ScanSource == "Podograph")
                    {
                        _path = System.IO.Path.Combine(PodosatControls.Tools.AppointmentRoot, acq.Acq_AppointmentID, "Podograph", scan_folder);
                        brdDisplay.Visibility = Visibility.Visible;
                        imgLeft.Source = new BitmapImage(new Uri(_path + "\\left.jpg"));
                        imgRight.Source = new BitmapImage(new Uri(_path + "\\right.jpg"));
                    }
                }
            }
            catch (Exception ex) { LogManager.ParseError(ex, "grdScans_SelectionChanged", false); }
        }

        /// <summary>
        /// Weight and foot size must both be present and positive, while height is optional; a null
        /// height keeps the stored value. The record is reread before updating, so its other fields
        /// keep their stored values.
        /// </summary>
        private void btnSaveScreen_Click(object sender, RoutedEventArgs e)
        {
            // Any positive value passes here, while the constructor shows the form for foot size
            // below 24 or weight below 2. For example, foot size 20 is saved and hides the form,
            // but the form appears again the next time the control is built.
            if (nuWeightReq.Value != null && nuWeightReq.Value > 0 && nuShoeSizeReq.Value != null && nuShoeSizeReq.Value > 0)
            {
                Patient patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
                patient.Pati_UpdatedBy = Tools.CurrentPrat.Prac_ID;
                patient.Pati_UpdatedDate = DateTime.Now;
                patient.Pati_Weight = Convert.ToDecimal(nuWeightReq.Value);
                patient.Pati_FootSize = Convert.ToDecimal(nuShoeSizeReq.Value);
                if (nuHeight.Value != null)
                {
                    patient.Pati_Height = Convert.ToDecimal(nuHeight.Value);
                }

                PodosatDataProvider.SavePatient(patient, Tools.CurrentLanguage);
                // Convert.ToInt16 rounds a decimal to the nearest whole number, with halves going
                // to the even one: 42.5 becomes 42 and 43.5 becomes 44.
                Tools.CurrentPatient.ShoeSize = Convert.ToInt16(patient.Pati_FootSize);
                grdPatientInformations.Visibility = Visibility.Hidden;
            }
            else
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "weight-and-shoesize"), Tools.ProductName, false);
        }
        #endregion
        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Deleting is blocked while the current appointment's consultation is locked, and the
            // message names the lock. Without a current appointment there is no lock to check.
            string _checkLocked = Tools.CurrentAppointment == null ? null : PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(_checkLocked))
            {
                LogManager.TorravexMessageBox(_checkLocked, Tools.ProductName);
                return;
            }

            // Deleting needs a Yes on the confirmation. The acquisition ID comes from the clicked
            // image's Tag, and the list is reloaded afterwards.
            if (LogManager.TorravexMessageBox(PodosatControls.Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                PodosatDataProvider.DeleteWorkshopAcquisition((sender as Image).Tag.ToString());
                LoadScans();
            }
        }
    }
}
