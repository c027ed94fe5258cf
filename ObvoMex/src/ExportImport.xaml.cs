/*
 * Exports patient data to a folder the user picks, either for every patient or for a list built
 * through a type-ahead patient search. Typing in cmbPatient drives a one-second DispatcherTimer
 * that queries patients once keys stop and fills the drop-down. Picking a patient adds it to
 * includedPatients and rebuilds the RemovableItem rows in spPatients. The export button checks the
 * mode, asks for a folder and hands StartExport to a BackgroundWorker. The worker registers the
 * IDs with the data provider, writes the chosen sections as Database.json and copies the matching
 * patient folders under CadelioExport, and the progress grid shown on click is hidden when it
 * completes.
 */
using Newtonsoft.Json;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Models;
using P7DataCenter.MultiSiteExport;
using PodosatControls;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ObvoMex
{
    /// <summary>
    /// Export
    /// </summary>
    public partial class ExportImport : UserControl
    {
        #region Private Variables

        /// <summary>
        /// Timer to control when user stops typing
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Worker to execute backup
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();

        /// <summary>
        /// Patient List
        /// </summary>
        private List<PatientVM> patientSource = new List<PatientVM>();

        /// <summary>
        /// Included Patients
        /// </summary>
        private List<PatientVM> includedPatients = new List<PatientVM>();

        /// <summary>
        /// Target Path
        /// </summary>
        private string targetPath = "";

        #endregion Private Variables

        #region Public Methods

        /// <summary>
        /// Conctructor
        /// </summary>
        public ExportImport()
        {
            InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(LayoutRoot, "Consultations");

            timer = new DispatcherTimer();
            // The tick fires only after a full second with no key pressed, because
            // cmbPatient_KeyDown stops the timer and CmbPatient_KeyUp starts it again.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += Timer_Tick;
            // Started from the UI thread, the worker raises RunWorkerCompleted back on that
            // thread, so the completed handler can touch grdProgress directly.
            bw.RunWorkerCompleted += Bw_RunWorkerCompleted;
            bw.DoWork += Bw_DoWork;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Runworker completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The grid is hidden whether the export succeeded or failed, since StartExport reports
            // its own outcome through message boxes.
            grdProgress.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Do Work
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // StartExport runs here on a thread-pool thread, and it reads the patient mode and
            // rows through Dispatcher.Invoke.
            StartExport();
        }


        /// <summary>
        /// Timer to control when user finishes typing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            // Queuing at Background priority lets pending input and rendering run before the
            // search.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
(Action)(() =>
{
    // Stopping first makes each pause in typing trigger one search rather than one per second.
    timer.Stop();
    prgWait.Visibility = Visibility.Hidden;
    StartSearch();
}));
        }

        /// <summary>
        /// Start Export by Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartExport_Click(object sender, RoutedEventArgs e)
        {
            // In selected-patients mode the ID list comes from the spPatients rows, so an empty
            // panel means nothing to export. The user is told and no folder dialog opens.
            if (btnSelectedPatients.On && spPatients.Children.Count == 0)
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "no-selected-patient"), Tools.ProductName, false);
                return;
            }

            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Only OK proceeds, so cancelling leaves targetPath as it was.
            var result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                targetPath = folderDialog.SelectedPath;
                grdProgress.Visibility = Visibility.Visible;
                // A click while an export is still running shows the progress grid but starts no
                // second run.
                if (!bw.IsBusy)
                {
                    bw.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Start the Export
        /// </summary>
        private void StartExport()
        {
            try
            {
                // Everything below writes under targetPath\CadelioExport, which is created here if
                // absent.
                if (!Directory.Exists(Path.Combine(targetPath, "CadelioExport")))
                {
                    Directory.CreateDirectory(Path.Combine(targetPath, "CadelioExport"));
                }
                List<string> patientIDList = new List<string>();

                // Invoke blocks the worker until the UI thread has filled patientIDList, so the
                // list is complete before it is sent to the provider.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    if (btnAllPatients.On)
                    {
                        // AllPatientsToExport is a sentinel ID, not a real patient, and the data
                        // provider and the folder step below both key on it. A real patient ID
                        // equal to this text would be read as all patients.
                        patientIDList.Add(PodosatDataProvider.AllPatientsToExport);
                    }
                    else
                    {
                        foreach (RemovableItem ri in spPatients.Children)
                        {
                            patientIDList.Add(ri.PatientID);
                        }
                    }
                }));

                // The provider receives the IDs and one flag per section. When it returns false,
                // nothing is written and a generic error is shown.
                if (PodosatDataProvider.InsertPatientsToExport(patientIDList, chkAnanmesis.Checked, chkAppointments.Checked, chkExamens.Checked, chkPedicure.Checked, chkProtocoledExaminations.Checked, chkAcquisitions.Checked, chkProjects.Checked))
                {
                    // If BackupDatabase throws, the folder copy is skipped and control goes to the
                    // catch below.
                    BackupDatabase(patientIDList);

                    String patientTargetFolder = Path.Combine(targetPath, "CadelioExport", "Patients");
                    if (Directory.Exists(patientTargetFolder))
                    {
                        // Any Patients folder left at this target by an earlier export is removed,
                        // so the copy starts from an empty folder.
                        Directory.Delete(patientTargetFolder, true);
                    }

                    Directory.CreateDirectory(patientTargetFolder);

                    List<string> patientFolders = new List<string>();
                    if (patientIDList.Any(ro => ro == PodosatDataProvider.AllPatientsToExport))
                    {
                        // In all-patients mode every subfolder of PatientsRoot is copied, whatever
                        // its name.
                        patientFolders = Directory.GetDirectories(Tools.PatientsRoot).ToList();
                    }
                    else
                    {
                        foreach (string patID in patientIDList)
                        {
                            // Each patient folder is taken to be named by its ID, e.g. ID 42 maps
                            // to PatientsRoot\42.
                            patientFolders.Add(Path.Combine(Tools.PatientsRoot, patID));
                        }
                    }

                    foreach (string pf in patientFolders)
                    {
                        // Patients with no folder on disk are skipped.
                        if (Directory.Exists(pf))
                        {
                            CreateAndCopydirectory(pf, patientTargetFolder);
                        }
                    }

                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "success-message"), Tools.ProductName, true);
                }
                else
                {
                    LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, "Cadélio", true);
                }
            }
            catch (Exception ex)
            {
                // Any exception from folder creation, the provider or the JSON write ends the
                // export here, and the completed handler still hides the progress grid.
                LogManager.ParseError(ex, "StartExport", true);
            }
        }

        /// <summary>
        /// Copy directory with file and subdirectories
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetPath"></param>
        public void CreateAndCopydirectory(string sourcePath, string targetPath)
        {
            try
            {
                // The folder keeps its own name under targetPath, so copying C:\P\42 into D:\X
                // yields D:\X\42 with the same files and subfolders.
                string sourceFolderName = Path.GetFileName(sourcePath);

                string fullTargetPath = Path.Combine(targetPath, sourceFolderName);
                Directory.CreateDirectory(fullTargetPath);
                foreach (string sourceFile in Directory.GetFiles(sourcePath))
                {
                    string sourceFileName = Path.GetFileName(sourceFile);
                    string fullTargetFilePath = Path.Combine(fullTargetPath, sourceFileName);
                    // File.Copy without overwrite throws if the target file exists. StartExport
                    // empties the Patients folder beforehand, so a fresh export starts with no
                    // such files.
                    File.Copy(sourceFile, fullTargetFilePath);
                }

                foreach (var directory in Directory.GetDirectories(sourcePath))
                {
                    // Combining a single segment returns fullTargetPath unchanged, so each
                    // subdirectory is recreated inside the folder just made: C:\P\42\Sub becomes
                    // D:\X\42\Sub.
                    string fullDirectoryPath = Path.Combine(new string[] { fullTargetPath });
                    CreateAndCopydirectory(directory, fullDirectoryPath);
                }
            }
            catch (Exception ex)
            {
                // Each recursive call has its own catch. An error stops the rest of that folder
                // and is logged, while the parent's loop goes on to its next subfolder.
                LogManager.ParseError(ex, "CopyDirectory", true);
            }
        }

        /// <summary>
        /// Backup Database as a json
        /// </summary>
        private void BackupDatabase(List<string> idList)
        {
            MultiSiteExportVM ms = new MultiSiteExportVM();

            // Patients and custom captions are always included. Every other section is filled only
            // when its checkbox is checked, and ImportMultiSite null-checks those sections before
            // importing them.
            ms.Patients = PodosatDataProvider.GetPatientsToExport(idList);
            ms.Captions = PodosatDataProvider.GetCustomCaptionsToExport();

            if (chkAppointments.Checked)
            {
                ms.Appointments = PodosatDataProvider.GetAppointmentsToExport(idList);
                // ImportMultiSite imports these types before the appointments.
                ms.AppointmentTypes = PodosatDataProvider.GetAppointmentTypesToExport();
            }

            if (chkProtocoledExaminations.Checked)
            {
                ms.ProtocoledExaminations = PodosatDataProvider.GetProtocoledExaminationsToExport(idList);
            }

            if (chkExamens.Checked)
            {
                // Brands and models are full lists with no ID filter, while the exam lists are
                // limited to the exported patient IDs.
                ms.ShoeBrands = PodosatDataProvider.GetShoeBrandsToExport();
                ms.ShoeModels = PodosatDataProvider.GetShoeModelsToExport();
                ms.ShoeExamens = PodosatDataProvider.GetShoeExamToExport(idList);
                ms.BodyExamens = PodosatDataProvider.GetBodyExamToExport(idList);
                ms.MarcheExamens = PodosatDataProvider.GetMarcheExamToExport(idList);
                ms.PodoscopicExams = PodosatDataProvider.GetPodoscopiqueExamToExport(idList);
                ms.PlumbLineExams = PodosatDataProvider.GetPlumblineExamToExport(idList);
            }

            if (chkPedicure.Checked)
            {
                ms.PedicurieExams = PodosatDataProvider.GetPedicurieExamToExport(idList);
                // Sub-pedicure rows are fetched by the Exsp_ID of each exported pedicure exam
                // rather than by patient, and only when at least one exam was found.
                if (ms.PedicurieExams.Count > 0)
                {
                    List<string> exsp_IDS = ms.PedicurieExams.Select(ro => ro.Exsp_ID).ToList();
                    ms.SubPedicuries = PodosatDataProvider.GetSubPedicurieExamToExport(exsp_IDS);
                }
            }

            if (chkAnanmesis.Checked)
            {
                // Headers, children and pathologies are fetched without the ID list, while the
                // interrogatories, patient pathologies, events and reminders are filtered by
                // patient.
                ms.InterrogatoryHeaders = PodosatDataProvider.GetInterrogatoryHeadersToExport();
                ms.InterrogatoryChilds = PodosatDataProvider.GetInterrogatoryChildrenToExport();
                ms.Interrogatories = PodosatDataProvider.GetInterrogatoriesToExport(idList);
                ms.Pathologies = PodosatDataProvider.GetPathologiesToExport();
                ms.PatientPathologies = PodosatDataProvider.GetPathientPathologiesToExport(idList);
                ms.PatientEvents = PodosatDataProvider.GetPatientEventsToExport(idList);
                ms.Reminders = PodosatDataProvider.GetPatientRemindersToExport(idList);
            }

            if (chkAcquisitions.Checked)
            {
                ms.Acquisiitons = PodosatDataProvider.GetAcquisitionsToExport(idList);
            }

            // A null patient list still produces the file, with ErrorMessage set in it.
            if (ms.Patients == null)
            {
                ms.ErrorMessage = "Error";
            }

            // Any earlier Database.json in the same CadelioExport folder is overwritten.
            File.WriteAllText(Path.Combine(targetPath, "CadelioExport", "Database.json"), JsonConvert.SerializeObject(ms));
        }

        /// <summary>
        /// Stop timer if key pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbPatient_KeyDown(object sender, KeyEventArgs e)
        {
            // Together with CmbPatient_KeyUp restarting the timer, this makes the one-second wait
            // count from the last key released.
            timer.Stop();
        }

        /// <summary>
        /// Populate Dropdown with returned values
        /// </summary>
        private void StartSearch()
        {
            try
            {
                // The search needs at least three characters. "Du" closes and clears the list,
                // while "Dup" queries the provider.
                if (cmbPatient.Text.Length > 2)
                {
                    patientSource = PodosatDataProvider.GetPatientsByFilter(cmbPatient.Text);
                    // The results are kept in patientSource so CmbPatient_KeyUp can match typed
                    // text against them without a new query.
                    cmbPatient.ItemsSource = patientSource;
                    cmbPatient.IsDropDownOpen = true;
                    // PART_EditableTextBox is the text box inside an editable ComboBox. Putting
                    // the caret at its end lets typing continue after the list opens.
                    TextBox? txtBox = cmbPatient.Template.FindName("PART_EditableTextBox", cmbPatient) as TextBox;
                    if (txtBox != null)
                        if (txtBox.Text.Length > 0)
                            txtBox.CaretIndex = txtBox.Text.Length;
                }
                else
                {
                    cmbPatient.IsDropDownOpen = false;
                    cmbPatient.ItemsSource = null;
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "PatientKeyup", false);
            }
        }

        /// <summary>
        /// Wait until user is doen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbPatient_KeyUp(object sender, KeyEventArgs e)
        {
            if (cmbPatient.Text.Length > 2)
            {
                // If the text equals the Display of one of the last results, that patient is
                // selected directly and the pending search is cancelled.
                PatientVM? exactMatch = patientSource.FirstOrDefault(ro => ro.Display == cmbPatient.Text);
                if (exactMatch != null)
                {
                    cmbPatient.SelectedItem = exactMatch;
                    prgWait.Visibility = Visibility.Hidden;
                    timer.Stop();
                }
                else
                {
                    // Otherwise the spinner shows and the timer starts, and StartSearch runs when
                    // it ticks.
                    prgWait.Visibility = Visibility.Visible;
                    timer.Start();
                }
            }
            else
            {
                timer.Stop();
                prgWait.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// On Selection add nre removable items for each patient
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbPatient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection turns null when ItemsSource is cleared, and this check ignores that
            // change.
            if (cmbPatient.SelectedItem != null)
            {
                PatientVM patient = cmbPatient.SelectedItem as PatientVM;
                // Duplicates are filtered by Pati_ID, so picking the same patient twice leaves one
                // entry.
                if (!includedPatients.Any(ro => ro.Pati_ID == patient.Pati_ID))
                {
                    includedPatients.Add(patient);
                }

                // The panel is rebuilt from includedPatients each time, sorted by FullName. These
                // rows are what StartExport reads as the ID list.
                spPatients.Children.Clear();
                foreach (PatientVM pat in includedPatients.OrderBy(ro => ro.FullName))
                {
                    RemovableItem ri = new RemovableItem();
                    ri.PatientID = pat.Pati_ID;
                    ri.PatientName = pat.FullName + " - " + pat.BirthDateString;
                    spPatients.Children.Add(ri);
                }
            }
        }

        /// <summary>
        /// Switch to select export by patient
        /// </summary>
        /// <param name="sender"></param>
        private void btnSelectedPatients_Click(object sender)
        {
            btnSelectedPatients.On = true;
            btnAllPatients.On = false;
            grdPatientList.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switch to select all patients
        /// </summary>
        /// <param name="sender"></param>
        private void btnAllPatients_Click(object sender)
        {
            btnAllPatients.On = true;
            btnSelectedPatients.On = false;
            grdPatientList.Visibility = Visibility.Collapsed;
            // In this mode StartExport sends the AllPatientsToExport sentinel and does not read
            // the rows.
            spPatients.Children.Clear();
        }
        #endregion Private Methods
    }
}
