/*
 * A screen for starting a new insole project: the user picks an insole family and sub-type, a
 * production route and, where needed, an earlier foot acquisition. Every toggle handler ends in
 * CheckIfCanSave, which checks the combination, reloads the scan list with the matching filter and
 * enables or disables the save button. Saving shows a wait box and plays the sbWait storyboard,
 * and only its Completed event calls StartCreaTool. StartCreaTool maps the toggles to a production
 * type string. Milled, printed and custom-shape types get a copied project workspace, a
 * WorkshopProject record and a hosted ucIntegration; glued classic and natural thermo open
 * ClassicSoleConceptor instead. Closing or leaving a hosted tool calls back into ParentControl to
 * refresh the list and navigate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PodosatControls;
using PodosatLogManager;
using PrideVik.LIB;
using System.Runtime.Serialization.Formatters.Binary;
using P7DataCenter;
using P7DataCenter.Models;
using PrideVik.LIB.Classes;
using Tools = PodosatControls.Tools;
using System.Windows.Forms;

namespace PodosatAtelier
{
    /// <summary>
    /// Interaction logic for NewPair.xaml
    /// </summary>
    public partial class NewPair : System.Windows.Controls.UserControl
    {
        #region Public properties

        /// <summary>
        /// Get the patient identifier
        /// </summary>
        public string PatientID { get; set; }

        /// <summary>
        /// Get the parent control
        /// </summary>
        public MainControl ParentControl
        {
            // Set once by the constructor. The close and back handlers use it to refresh the
            // project list and navigate back to it.
            get; set;
        }

        #endregion

        #region Private attributes

        /// <summary>
        /// Storyboard taken from the control's resources. Its Completed event is the only route
        /// from the save button to StartCreaTool, so project creation starts only after the
        /// animation ends.
        /// </summary>
        private Storyboard sbWait;

        /// <summary>
        /// Wait box shown in grdMessage while a tool is being prepared. It is added to grdMessage
        /// in UserControl_Loaded and stays visible until grdMessage is hidden by a load callback or
        /// by the conceptor branches.
        /// </summary>
        PodosatWaitBox wb = new PodosatWaitBox("please-wait", "initialisation");


        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="patientID">The patient identifier</param>
        /// <param name="parentControl">The parent control</param>
        public NewPair(string patientID, MainControl parentControl)
        {
            // Must run first, because FindResource and ApplyLicensing below both use elements and
            // resources defined in the XAML.
            InitializeComponent();
            PatientID = patientID;
            sbWait = (Storyboard)FindResource("sbWait");
            // Subscribed once here, so each completed run of the animation starts exactly one
            // StartCreaTool call.
            sbWait.Completed += SbWait_Completed;
            ParentControl = parentControl;
            ApplyLicensing();
        }

        /// <summary>
        /// When the external production option is not licensed, this hides that toggle and forces
        /// the internal route. That way the production-route check in CheckIfCanSave can still
        /// pass. CheckIfCanSave calls it on every exit path, so the forced choice is reapplied
        /// after each validation.
        /// </summary>
        private void ApplyLicensing()
        {
            if (!Tools.OptionAvailable(OptionsLicencing.Torravex_Option))
            {
                ptbProductionTorravex.Visibility = Visibility.Hidden;
                ptbProductionIntern.Checked = true;
            }
        }


        /// <summary>
        /// Get the flag indicating if the control is in conception mode
        /// </summary>
        public bool InConceptionMode
        {
            // True as soon as StartCreaTool has put a ucIntegration or ClassicSoleConceptor into
            // grdConception. The wait box lives in grdMessage, so it does not count here.
            get
            { return grdConception.Children.Count > 0; }
        }

        private void SbWait_Completed(object sender, EventArgs e)
        {
            // Running after the animation finishes lets the wait box appear before the synchronous
            // file and database work below.
            StartCreaTool();
        }

        private void StartCreaTool()
        {
            try
            {
                ucIntegration uiInt;
                // A fresh GUID for each run. It is both the project's workspace folder name and
                // the record's Proj_ID.
                string projectID = Guid.NewGuid().ToString();

                bool torravexProduction = ptbProductionTorravex.Checked;
                // Stays empty when the family toggle has no matching sub-type checked. In that
                // case none of the branches below runs and no tool opens.
                string productionType = "";

                // Families and sub-types are tested in order and the first checked one wins. For
                // example, Classic plus Milled gives "CLASSIQUE-MILLED", and Thermo plus the
                // positive type gives "THERMO-CUSTOM-SHAPE".
                if (ptbClassic.Checked)
                {

                    if (ptbClassicMilled.Checked)
                    {
                        productionType = "CLASSIQUE-MILLED";
                    }
                    else if (ptbClassicGlued.Checked)
                    {
                        productionType = "CLASSIQUE-GLUED";
                    }
                    else if (ptbClassicPrinted.Checked)
                    {
                        productionType = "CLASSIQUE-PRINTED";
                    }
                }
                else if (ptbThermo.Checked)
                {
                    if (ptbThermoTypePositif.Checked)
                    {
                        productionType = "THERMO-CUSTOM-SHAPE";
                    }
                    else if (ptbThermoNeutral.Checked)
                    {
                        productionType = "THERMO-NATURAL";
                    }
                }
                else if (ptbMonoblock.Checked)
                {
                    if (ptbMonoBlockMilled.Checked)
                    {
                        productionType = "MONO-BLOCK-MILLED";
                    }
                    else if (ptbMonoBlockPrinted.Checked)
                    {
                        productionType = "MONO-BLOCK-PRINTED";
                    }
                }
                else if (ptbShell.Checked)
                {
                    productionType = "SHELL";
                }

                // These five types use a copied 3D workspace and ucIntegration. "CLASSIQUE-GLUED"
                // and "THERMO-NATURAL" use ClassicSoleConceptor. Any other value, "SHELL"
                // included, matches no branch here.
                if (productionType == "MONO-BLOCK-MILLED" || productionType == "CLASSIQUE-MILLED" || productionType == "THERMO-CUSTOM-SHAPE" || productionType == "MONO-BLOCK-PRINTED" || productionType == "CLASSIQUE-PRINTED")
                {
                    //--------------------------------------
                    //CAPTURE 3D
                    //--------------------------------------
                    string currentScanPath = "";
                    // Folder under the current appointment that holds its scan subfolders. It is
                    // built by joining the appointment root and Appo_ID, then adding "Scans".
                    string parentScanPath = System.IO.Path.Combine(Tools.AppointmentRoot + Tools.CurrentAppointment.Appo_ID, @"Scans");

                    string scanID = string.Empty;
                    if (grdScans.SelectedItem != null)
                    {
                        scanID = (grdScans.SelectedItem as AcquisitionVM).ID;
                        string scanPath = (grdScans.SelectedItem as AcquisitionVM).ObjectPath;
                        string scanFolder = "";

                        // A trailing backslash is removed first, because Path.GetFileName returns
                        // an empty string for a path ending in a separator. For example,
                        // "…\Scans\S1\" becomes "…\Scans\S1", which gives "S1".
                        if (scanPath.EndsWith("\\"))
                        {
                            scanFolder = Path.GetFileName(scanPath.Substring(0, scanPath.Length - 1));
                        }
                        else
                        {
                            scanFolder = Path.GetFileName(scanPath);
                        }

                        // Only the folder name of the stored ObjectPath is kept. It is re-rooted
                        // under the current appointment's Scans folder.
                        currentScanPath = System.IO.Path.Combine(parentScanPath, scanFolder);
                    }
                    else
                    {
                        // With no scan selected, the path is the parent path plus
                        // "ProjetSansScan_" and a timestamp in day_month_year_hour_minute form.
                        currentScanPath = parentScanPath + "ProjetSansScan_" + string.Format("{0:dd_MM_yyyy_HH_mm}", DateTime.Now);

                    }

                    // Runs before the record insert. Create3DProject catches and logs its own
                    // exceptions, so the record below is still inserted if the workspace copy
                    // fails.
                    Create3DProject(projectID, productionType, currentScanPath);

                    // The record starts in status "draft". Convert.ToByte throws if the patient's
                    // shoe size is outside 0–255; the outer catch then logs it and nothing is
                    // inserted.
                    WorkshopProject project = new WorkshopProject
                    {
                        Proj_AcquisitionID = scanID,
                        Proj_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                        Proj_Date = DateTime.Now,
                        Proj_CreatedBy = Tools.CurrentPrat.Prac_ID,
                        Proj_CreatedDate = DateTime.Now,
                        Proj_ID = projectID,
                        Proj_PatientID = Tools.CurrentPatient.Pati_ID,
                        Proj_ClientAccountNumber = Tools.CurrentWorkshopClient.Vers_AccountNumber,
                        Proj_Status = "draft",
                        Proj_ShoeNumber = Convert.ToByte(Tools.CurrentPatient.ShoeSize),
                        Proj_Type = productionType,
                        Proj_ManifacturingType = ptbProductionTorravex.Checked ? "TORRAVEX" : "INTERN",
                        Proj_PractitionerID = Tools.CurrentPrat.Prac_ID

                    };
 
                    // The record is stored before ucIntegration is built with its Proj_ID.
                    PodosatDataProvider.InsertWorkshopProject(project);

                    uiInt = new ucIntegration(project.Proj_ID, ucIntegration.Mode.Creator);
                    // OnBack only navigates to the list, LoadCompleted hides the wait message, and
                    // Closed only refreshes the list. Adding the control to grdConception makes
                    // InConceptionMode true.
                    uiInt.OnBack += UcIntegration_OnBack;
                    uiInt.LoadCompleted += UcIntegration_LoadCompleted;
                    uiInt.Closed += UcIntegration_Closed;
                    grdConception.Children.Add(uiInt);
                }
                else if (productionType == "CLASSIQUE-GLUED")
                {

                    // Despite its name, this variable receives the acquisition ID, not a folder
                    // path. It stays null when working without an acquisition.
                    string scanPath = null;
                    if (grdScans.SelectedItem != null)
                    {
                        scanPath = (grdScans.SelectedItem as AcquisitionVM).ID;

                    }

                    // The glued classic call passes false and an empty string as the last two
                    // arguments. The natural thermo branch below passes true and "natural".
                    ClassicSoleConceptor csc = new ClassicSoleConceptor(PatientID, string.Empty, scanPath, ptbProductionTorravex.Checked, ParentControl, false, "");
                    // Clearing first leaves the conceptor as the only hosted child.
                    grdConception.Children.Clear();
                    grdConception.Children.Add(csc);
                    grdConception.Visibility = Visibility.Visible;
                    // Hidden right away, because no load-completed callback is subscribed for the
                    // conceptor.
                    grdMessage.Visibility = Visibility.Hidden;
                    csc.Closed += Csc_Closed;
                }
                else if (productionType == "THERMO-NATURAL")
                {
                    string scanPath = null;
                    if (grdScans.SelectedItem != null)
                    {
                        scanPath = (grdScans.SelectedItem as AcquisitionVM).ID;
                    }

                    ClassicSoleConceptor csc = new ClassicSoleConceptor(PatientID, string.Empty, scanPath, ptbProductionTorravex.Checked, ParentControl, true, "natural");
                    grdConception.Children.Clear();
                    grdConception.Children.Add(csc);
                    grdConception.Visibility = Visibility.Visible;
                    grdMessage.Visibility = Visibility.Hidden;
                    csc.Closed += Csc_Closed;
                }

            }
            catch (Exception ex)
            {
                // Any failure in type mapping, workspace creation, record insert or tool
                // construction is only logged, under the label "OpenCreaTool".
                LogManager.ParseError(ex, "OpenCreaTool");
            }
        }

        /// <summary>
        /// Does both steps in one handler: refresh the list, then navigate to it. For ucIntegration
        /// these are split across Closed and OnBack.
        /// </summary>
        private void Csc_Closed(object sender)
        {
            ParentControl.RefreshList();
            ParentControl.Navigate(ToolBarOption.List);
        }

        private void UcIntegration_OnBack(object sender)
        {
            ParentControl.Navigate(ToolBarOption.List);
        }

        private void UcIntegration_Closed(object sender)
        {
            ParentControl.RefreshList();
        }

        /// <summary>
        /// Builds the project workspace under
        /// PatientsRoot\Pati_ID\Appointments\Appo_ID\InsoleProjects\projectID. It copies the scan
        /// files there and rewrites the serialized scan object so its paths point to the copies.
        /// The work is done only when that folder does not exist yet; with a fresh GUID it normally
        /// does not.
        /// </summary>
        private void Create3DProject(string _projectID, string productionType, string scanPath)
        {
            try
            {
                // Read from the source scan folder only to know which STL files to skip in the
                // bulk copy. OpenCurrentScan returns null when ScanObject.cprn is absent; the
                // comparison below then throws, and the catch logs it.
                ScanResult sr = OpenCurrentScan(scanPath);
                string projectWorkspace = Path.Combine(new string[] { Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, "Appointments", Tools.CurrentAppointment.Appo_ID, "InsoleProjects", _projectID });

                // If anything below fails, such as a missing scanPath folder, the workspace folder
                // may already exist. The exception is logged and the method returns.
                if (!Directory.Exists(projectWorkspace))
                {
                    Directory.CreateDirectory(projectWorkspace);
                    Directory.CreateDirectory(projectWorkspace + @"\Resource_Pictures");

                    //copy all scan files except stl path
                    foreach (string currentFile in Directory.GetFiles(scanPath))
                    {
                        // The STL files are skipped here. They are copied further down from the
                        // paths stored in the deserialized object, and only if not already
                        // present.
                        if (currentFile != sr.LeftFoot.StlPath && currentFile != sr.RightFoot.StlPath)
                        { File.Copy(currentFile, projectWorkspace + @"\" + Path.GetFileName(currentFile)); }
                    }

                    if (Directory.Exists(scanPath + @"\Resource_Pictures"))
                    {
                        foreach (string currentFile in Directory.GetFiles(scanPath + @"\Resource_Pictures"))
                        {
                            File.Copy(currentFile, projectWorkspace + @"\Resource_Pictures\" + Path.GetFileName(currentFile));
                        }
                    }


                    ScanResult scanResult = null;
                    // Reads the copy of ScanObject.cprn that the loop above placed in the
                    // workspace, not the source file. If the scan folder had none, File.OpenRead
                    // throws.
                    using (FileStream fileStream = File.OpenRead(projectWorkspace + @"\ScanObject.cprn"))
                    {
                        // Deserialization goes through ScanResultBinder; the write-back further
                        // down uses a plain BinaryFormatter.
                        BinaryFormatter serializer = new BinaryFormatter { Binder = new ScanResultBinder() };
                        scanResult = (ScanResult)serializer.Deserialize(fileStream);

                        scanResult.ProjectStatus = "Projet en cours";
                        scanResult.ProjectNo = _projectID;
                        scanResult.RootPath = projectWorkspace;
                        // If the scan has no shoe size, the patient's is used. A present left foot
                        // then overwrites it at the next step with its own size formatted "N0",
                        // rounded to a whole number.
                        if (string.IsNullOrEmpty(scanResult.ShoeSize))
                            scanResult.ShoeSize = Tools.CurrentPatient.ShoeSize.ToString();

                        scanResult.ProductionType = productionType;

                        if (scanResult.LeftFoot != null)
                        {
                            scanResult.ShoeSize = scanResult.LeftFoot.ShoeSize.ToString("N0");
                            // Copies the left STL from the absolute path stored in the object,
                            // which still points at the original location.
                            if (!File.Exists(projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.StlPath)))
                            { File.Copy(scanResult.LeftFoot.StlPath, projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.StlPath)); }

                            if (productionType == "thermo" && !scanResult.Acquisition2D) //On s'assure que ce n'est pas car il y a déja eut correction du 2d
                            {
                                MeshLabHelper.FlipXAxis(projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.StlPath), projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.StlPath));
                            }

                            // Only file names are kept and re-rooted in the workspace. StlPath is
                            // rewritten last because the lines above still need its original
                            // value.
                            scanResult.LeftFoot.HeelImagePath = projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.HeelImagePath);
                            scanResult.LeftFoot.MeasuredImagePath = projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.MeasuredImagePath);
                            scanResult.LeftFoot.StlPath = projectWorkspace + @"\" + Path.GetFileName(scanResult.LeftFoot.StlPath);
                        }

                        if (scanResult.RightFoot != null)
                        {
                            // The right foot's size is used only when ShoeSize is still null at
                            // this point.
                            if (scanResult.ShoeSize == null)
                            {
                                scanResult.ShoeSize = scanResult.RightFoot.ShoeSize.ToString("N0");
                            }
                            // Same copy-if-absent step as for the left foot, using the right
                            // foot's original STL path.
                            if (!File.Exists(projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.StlPath)))
                            {
                                File.Copy(scanResult.RightFoot.StlPath, projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.StlPath));
                            }

                            if (productionType == "thermo" && !scanResult.Acquisition2D) //On s'assure que ce n'est pas car il y a déja eut correction du 2d
                            {
                                MeshLabHelper.FlipXAxis(projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.StlPath), projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.StlPath));
                            }

                            // Same re-rooting as for the left foot, with StlPath changed last.
                            scanResult.RightFoot.HeelImagePath = projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.HeelImagePath);
                            scanResult.RightFoot.MeasuredImagePath = projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.MeasuredImagePath);
                            scanResult.RightFoot.StlPath = projectWorkspace + @"\" + Path.GetFileName(scanResult.RightFoot.StlPath);
                        }

                        fileStream.Close();
                    }

                    // Opened after the read stream above has been disposed. FileMode.Create
                    // truncates the workspace's ScanObject.cprn and writes the updated object in
                    // its place.
                    using (FileStream fileStream = new FileStream(projectWorkspace + @"\ScanObject.cprn", FileMode.Create))
                    {
                        BinaryFormatter serializer = new BinaryFormatter();
                        serializer.Serialize(fileStream, scanResult);
                    }

                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "Create3DProject");
            }
        }


        /// <summary>
        /// Returns null when the folder has no ScanObject.cprn. Otherwise it returns the object
        /// deserialized through ScanResultBinder.
        /// </summary>
        private ScanResult OpenCurrentScan(string scanPath)
        {
            ScanResult scanResult = null;

            if (System.IO.File.Exists(scanPath + @"\ScanObject.cprn"))
            {
                using (FileStream fileStream = File.OpenRead(scanPath + @"\ScanObject.cprn"))
                {
                    BinaryFormatter serializer = new BinaryFormatter { Binder = new ScanResultBinder() };
                    scanResult = (ScanResult)serializer.Deserialize(fileStream);
                    fileStream.Close();
                }
            }
            return scanResult;

        }

        private void UcIntegration_LoadCompleted(object sender)
        {
            // Raised by the hosted ucIntegration. It ends the wait display that started when save
            // was clicked.
            grdMessage.Visibility = Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies translated texts to the layout, using the control's type name as the key.
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, this.GetType().Name);
            grdMessage.Children.Add(wb);
            // The first list shows every acquisition type. Later calls to CheckIfCanSave may
            // narrow it to "3D".
            FillScans("all");
            // Profile settings can hide sole-type toggles. A parameter whose value is "false"
            // (case-insensitive) hides the toggle in spSoleTypes whose Tag equals the caption
            // code; a missing parameter leaves the toggle visible.
            List<CustomCaption> capts = PodosatDataProvider.GetCaptionsByFamily("disponible-insole-items");
            foreach (CustomCaption cst in capts)
            {
                Parameter pram = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, cst.Capt_Code);
                if (pram != null && pram.Param_Value.ToLower() == "false")
                {
                    // Every child of spSoleTypes is cast to PodosatToggleButton. The loop stops at
                    // the first toggle whose tag matches.
                    foreach (PodosatToggleButton ptb in spSoleTypes.Children)
                    {
                        if (ptb.Tag.ToString() == cst.Capt_Code)
                        {
                            ptb.Visibility = Visibility.Hidden;
                            break;
                        }
                    }
                }

            }

        }


        /// <summary>
        /// If the option is not licensed, it shows the version message, unchecks the family and
        /// clears the sub-types. Otherwise it shows the classic sub-types, the without-acquisition
        /// toggle (switched off), the scan list and the internal route. It then revalidates, which
        /// also reloads the scans.
        /// </summary>
        private void ptbClassic_Click(object sender)
        {
            if (!Tools.OptionAvailable(OptionsLicencing.Classic_Insole_Option))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName);
                ptbClassic.Checked = false;
                HideTypeGrids();
                return;
            }
            HideTypeGrids();
            grdClassicTypes.Visibility = Visibility.Visible;
            ptbWithoutAcquisition.Visibility = Visibility.Visible;
            ptbWithoutAcquisition.On = false;
            grdScans.Visibility = Visibility.Visible;
            ptbProductionIntern.Visibility = Visibility.Visible;
            CheckIfCanSave();
        }

        /// <summary>
        /// Monoblock hides the without-acquisition toggle, because CheckIfCanSave requires a
        /// selected scan for this family.
        /// </summary>
        private void ptbMonoblock_Click(object sender)
        {
            if (!Tools.OptionAvailable(OptionsLicencing.MonoBlock_Option))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName);
                ptbMonoblock.Checked = false;
                HideTypeGrids();
                return;
            }
            HideTypeGrids();
            grdMonoBlockTypes.Visibility = Visibility.Visible;
            ptbWithoutAcquisition.Visibility = Visibility.Hidden;
            ptbWithoutAcquisition.On = false;
            grdScans.Visibility = Visibility.Visible;
            ptbProductionIntern.Visibility = Visibility.Visible;
            CheckIfCanSave();
        }

        /// <summary>
        /// Shell has no sub-type grid. It hides the internal production toggle and needs a selected
        /// scan to pass validation.
        /// </summary>
        private void ptbShell_Click(object sender)
        {
            if (!Tools.OptionAvailable(OptionsLicencing.Shell_Option))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName);
                ptbMonoblock.Checked = false;
                HideTypeGrids();
                return;
            }
            HideTypeGrids();
            ptbWithoutAcquisition.Visibility = Visibility.Hidden;
            ptbWithoutAcquisition.On = false;
            grdScans.Visibility = Visibility.Visible;
            ptbProductionIntern.Visibility = Visibility.Hidden;
            CheckIfCanSave();
        }

        /// <summary>
        /// Thermo shows its sub-types and the without-acquisition toggle. The chosen sub-type
        /// decides later whether a scan is required.
        /// </summary>
        private void ptbThermo_Click(object sender)
        {
            if (!Tools.OptionAvailable(OptionsLicencing.Thermo_Option))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName);
                ptbMonoblock.Checked = false;
                HideTypeGrids();
                return;
            }
            HideTypeGrids();
            grdThermoTypes.Visibility = Visibility.Visible;
            ptbWithoutAcquisition.Visibility = Visibility.Visible;
            ptbWithoutAcquisition.On = false;
            grdScans.Visibility = Visibility.Visible;
            CheckIfCanSave();
        }

        /// <summary>
        /// Unchecks every sub-type whenever the family changes or is refused. CheckIfCanSave then
        /// keeps save disabled until a new sub-type is picked.
        /// </summary>
        private void HideTypeGrids()
        {
            grdClassicTypes.Visibility = Visibility.Hidden;
            grdThermoTypes.Visibility = Visibility.Hidden;
            grdMonoBlockTypes.Visibility = Visibility.Hidden;
            ptbClassicGlued.Checked = false;
            ptbClassicMilled.Checked = false;
            ptbClassicPrinted.Checked = false;
            ptbThermoNeutral.Checked = false;
            ptbThermoTypePositif.Checked = false;
            ptbMonoBlockMilled.Checked = false;
            ptbMonoBlockPrinted.Checked = false;
        }

        /// <summary>
        /// Custom-shape thermo needs a scan and only the external route. CheckIfCanSave runs before
        /// the internal toggle is hidden and unchecked.
        /// </summary>
        private void tbThermoTypePositif_Click(object sender)
        {
            CheckIfCanSave();
            ptbWithoutAcquisition.Visibility = Visibility.Hidden;
            grdScans.Visibility = Visibility.Visible;
            ptbProductionIntern.Visibility = Visibility.Hidden;
            ptbProductionIntern.Checked = false;
        }

        /// <summary>
        /// Natural thermo needs no scan. Setting SelectedIndex to -1 raises SelectionChanged, which
        /// revalidates again without reloading the list.
        /// </summary>
        private void ptbThermoNeutral_Click(object sender)
        {
            CheckIfCanSave();
            ptbWithoutAcquisition.Visibility = Visibility.Hidden;
            grdScans.SelectedIndex = -1;
            grdScans.Visibility = Visibility.Hidden;
            ptbProductionIntern.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only revalidates and shows the without-acquisition toggle.
        /// </summary>
        private void ptbThermoFootPrint_Click(object sender)
        {
            CheckIfCanSave();
            ptbWithoutAcquisition.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Both monoblock sub-types require a selected scan, so the list is kept visible.
        /// </summary>
        private void ptbMonoBlock_Click_1(object sender)
        {
            CheckIfCanSave();
            grdScans.Visibility = Visibility.Visible;
        }

        private void ptbMonoBlockPrinted_Click(object sender)
        {
            CheckIfCanSave();
            grdScans.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Glued classic may run without a scan, so the without-acquisition toggle is offered
        /// alongside the list.
        /// </summary>
        private void ptbClassicGlued_Click(object sender)
        {
            CheckIfCanSave();
            ptbWithoutAcquisition.Visibility = Visibility.Visible;
            grdScans.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Milled classic also accepts the without-acquisition toggle; it is reset to off here.
        /// </summary>
        private void ptbClassicMilled_Click(object sender)
        {
            CheckIfCanSave();
            ptbWithoutAcquisition.Visibility = Visibility.Visible;
            ptbWithoutAcquisition.On = false;
            grdScans.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Printed classic shows the without-acquisition toggle, but CheckIfCanSave still requires
        /// a selected scan for it.
        /// </summary>
        private void ptbClassicPrinted_Click(object sender)
        {
            CheckIfCanSave();
            ptbWithoutAcquisition.Visibility = Visibility.Visible;
            grdScans.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Validates with false so the scan list, and the current selection with it, is not
        /// reloaded.
        /// </summary>
        private void ptbProductionIntern_Click(object sender)
        {
            CheckIfCanSave(false);
        }

        /// <summary>
        /// Applies the licence check before the external route is accepted. When the check fails,
        /// it also clears the sub-types through HideTypeGrids.
        /// </summary>
        private void ptbProductionTorravex_Click(object sender)
        {
            if (!Tools.OptionAvailable(OptionsLicencing.Torravex_Option))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName);
                ptbProductionTorravex.Checked = false;
                HideTypeGrids();
                return;
            }
            CheckIfCanSave(false);
        }

        /// <summary>
        /// Picking a scan turns off the without-acquisition toggle and shows left and right
        /// previews. TORRAVEX3D and IOS use Scans with .jpg, Visio uses VisioScans with .png, and
        /// Podograph uses Podograph with .jpg. Any other source leaves the preview hidden.
        /// </summary>
        private void grdScans_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                brdDisplay.Visibility = Visibility.Hidden;
                ptbWithoutAcquisition.On = false;
                if (grdScans.SelectedIndex > -1)
                {
                    AcquisitionVM acq = grdScans.SelectedItem as AcquisitionVM;
                    // The database record supplies the acquisition's own appointment ID, which the
                    // preview folder is built from.
                    WorkshopAcquisitions wacq = PodosatDataProvider.GetAcquisitionByID(acq.ID);
                    string scanFolder = "";

                    if (acq.ObjectPath.EndsWith("\\"))
                    {
                        scanFolder = Path.GetFileName(acq.ObjectPath.Substring(0, acq.ObjectPath.Length - 1));
                    }
                    else
                    {
                        scanFolder = Path.GetFileName(acq.ObjectPath);
                    }

                    if (acq.ScanSource == "TORRAVEX3D" || acq.ScanSource == "IOS")
                    {
                        string imagesPath = System.IO.Path.Combine(Tools.AppointmentRoot, wacq.Acq_AppointmentID, "Scans", scanFolder);
                        brdDisplay.Visibility = Visibility.Visible;
                        imgLeft.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagesPath + @"\left.jpg"));
                        imgRight.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagesPath + @"\right.jpg"));
                    }
                    else if (acq.ScanSource == "Visio")
                    {
                        string imagesPath = System.IO.Path.Combine(Tools.AppointmentRoot, wacq.Acq_AppointmentID, "VisioScans", scanFolder);
                        brdDisplay.Visibility = Visibility.Visible;
                        imgLeft.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagesPath + @"\left.png"));
                        imgRight.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagesPath + @"\right.png"));

                    }
                    else if (acq.ScanSource == "Podograph")
                    {
                        string imagesPath = System.IO.Path.Combine(Tools.AppointmentRoot, wacq.Acq_AppointmentID, "Podograph", scanFolder);
                        brdDisplay.Visibility = Visibility.Visible;
                        imgLeft.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagesPath + @"\left.jpg"));
                        imgRight.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagesPath + @"\right.jpg"));

                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "grdScans_SelectionChanged");
            }
            finally
            {
                // Called with false so the list is not reloaded from inside its own selection
                // event; assigning ItemsSource there would reset the selection.
                CheckIfCanSave(false);
            }
        }

        /// <summary>
        /// Sets ok from the checked family and sub-type, sets the scan filter, optionally reloads
        /// the list, then enables or disables save. Example: Classic plus Milled with no scan and
        /// without-acquisition off gives false; switching without-acquisition on gives true. The
        /// early returns skip the button update and leave it as it was.
        /// </summary>
        private void CheckIfCanSave(bool refreshScans = true)
        {
            bool ok = true;
            string scanType = "all";
            if (ptbClassic.Checked)
            {
                if (ptbClassicGlued.Checked || ptbClassicMilled.Checked || ptbClassicPrinted.Checked)
                {

                    if (ptbClassicGlued.Checked)
                    {
                        if (grdScans.SelectedIndex < 0 && !ptbWithoutAcquisition.On)
                        {
                            ok = false;
                        }
                    }
                    else if (ptbClassicMilled.Checked)
                    {
                        if (grdScans.SelectedIndex < 0 && !ptbWithoutAcquisition.On)
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        if (grdScans.SelectedIndex < 0)
                        {
                            ok = false;
                        }
                    }
                }
                else
                {
                    // A classic family with no sub-type returns before the list is reloaded.
                    ok = false;
                    ApplyLicensing();
                    return;
                }
            }
            else if (ptbThermo.Checked)
            {
                if (ptbThermoTypePositif.Checked || ptbThermoNeutral.Checked)
                {
                    if (ptbThermoTypePositif.Checked)
                    {
                        // Custom-shape thermo, monoblock and shell filter the list to "3D"
                        // acquisitions. Every other case keeps "all".
                        scanType = "3D";
                        if (grdScans.SelectedIndex < 0)
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        ok = true;
                    }

                }
                else
                {
                    ok = false;
                }
            }
            else if (ptbMonoblock.Checked)
            {
                scanType = "3D";
                if (!ptbMonoBlockMilled.Checked && !ptbMonoBlockPrinted.Checked)
                {
                    ok = false;
                }
                else if (grdScans.SelectedIndex < 0)
                {
                    ok = false;
                }
            }
            else if (ptbShell.Checked)
            {
                scanType = "3D";
                if (grdScans.SelectedIndex < 0)
                {
                    ok = false;
                }
            }

            // Reloading assigns a new ItemsSource, which replaces the list and its current
            // selection.
            if (refreshScans)
            {
                FillScans(scanType);
            }




            // Neither production route is chosen, so validation stops after re-applying the
            // licence rules.
            if (!ptbProductionTorravex.Checked && !ptbProductionIntern.Checked)
            {
                ok = false;
                ApplyLicensing();
                return;
            }
            // No family is checked at all, which also ends validation early.
            if (!ptbClassic.Checked && !ptbThermo.Checked && !ptbMonoblock.Checked && !ptbShell.Checked)
            {
                ok = false;
                ApplyLicensing();
                return;
            }


            if (!ok)
            {
                InactivateSaveButton();
            }
            else
            {
                ActivateSaveButton();
            }
            ApplyLicensing();
        }

        /// <summary>
        /// Method pour remplir la liste des scans d'empreintes disponibles pour l'utilisateur actuel
        /// </summary>
        private void FillScans(string scanType)
        {
            // The provider filters acquisitions by patient, current language and the "all" or "3D"
            // scan type.
            List<AcquisitionVM> lstAcquisitions = PodosatDataProvider.GetWorkShopAcquisitions(PatientID, Tools.CurrentLanguage, scanType);
            grdScans.ItemsSource = lstAcquisitions;
        }


        /// <summary>
        /// When the toggle is turned on, the selection is cleared with the handler detached.
        /// Otherwise grdScans_SelectionChanged would run and switch the toggle back off.
        /// </summary>
        private void ptbWithoutAcquisition_Click(object sender)
        {
            if (ptbWithoutAcquisition.On)
            {
                grdScans.SelectionChanged -= grdScans_SelectionChanged;
                grdScans.SelectedIndex = -1;
                grdScans.SelectionChanged += grdScans_SelectionChanged;
            }
            CheckIfCanSave();
        }

        /// <summary>
        /// IsEnabled is what blocks clicks. The brushes only restyle the button for its disabled
        /// look.
        /// </summary>
        private void InactivateSaveButton()
        {
            btnSave.IsEnabled = false;
            btnSave.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 203, 205, 255));
            btnSave.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 88, 61, 199));
        }

        private void ActivateSaveButton()
        {
            btnSave.IsEnabled = true;
            btnSave.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 111, 93, 245));
            btnSave.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
        }

        /// <summary>
        /// Refuses to start when none of the four family options is licensed. Otherwise it shows
        /// the wait message and conception grids and starts the storyboard; the real work runs from
        /// SbWait_Completed.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable(OptionsLicencing.Classic_Insole_Option) && !Tools.OptionAvailable(OptionsLicencing.MonoBlock_Option) && !Tools.OptionAvailable(OptionsLicencing.Shell_Option) && !Tools.OptionAvailable(OptionsLicencing.Thermo_Option))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName);
                return;
            }
            grdMessage.Visibility = Visibility.Visible;
            grdConception.Visibility = Visibility.Visible;
            sbWait.Begin();
        }
    }
}
