/*
 * Imports a folder produced by ExportImport into the local database and patient folders. The user
 * picks the folder that holds Database.json. A BackgroundWorker deserializes it into a
 * MultiSiteExportVM and passes each record list, section by section and in a fixed order, to the
 * data provider. It then merges the exported Patients subfolders into PatientsRoot, copying only
 * files that are not already there. An exception aborts the remaining steps, sets hasError and
 * makes the completed handler show an error message.
 */
using Newtonsoft.Json;
using P7DataCenter;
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

namespace ObvoMex
{
    /// <summary>
    /// Multi-site import
    /// </summary>
    public partial class ImportMultiSite : UserControl
    {
        #region Private

        /// <summary>
        /// Worker to execute import
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// Has errors
        /// </summary>
        private bool hasError;

        /// <summary>
        /// Root path
        /// </summary>
        private string rootPath = "";

        #endregion Private

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public ImportMultiSite()
        {
            InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "Consultations");

            worker = new BackgroundWorker();
            // RunWorkerCompleted is raised after DoWork returns, so hasError is final when the
            // completed handler reads it.
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.DoWork += Worker_DoWork;
        }

        /// <summary>
        /// Work Completeds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The grid is hidden whether or not the import succeeded.
            grdProgress.Visibility = Visibility.Hidden;

            if (hasError)
            {
                LogManager.ShowErrorMessage();
            }
        }

        /// <summary>
        /// Work started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The field lives across imports, so it is reset at the start of each run.
            hasError = false;
            try
            {
                // The file is read from the chosen folder itself, which matches the CadelioExport
                // folder the export writes.
                MultiSiteExportVM exp = JsonConvert.DeserializeObject<MultiSiteExportVM>(File.ReadAllText(Path.Combine(rootPath, "Database.json")));
                List<string> captions = PodosatDataProvider.GetAllCaptionIDs();

                if (exp.Captions != null)
                {
                    // Captions whose Capt_ID already exists locally are skipped. A file with
                    // captions A and B, imported into a database that holds B, adds only A.
                    foreach (MSECustomCaption cc in exp.Captions.Where(ro => !captions.Contains(ro.Capt_ID)))
                    {
                        PodosatDataProvider.ImportCustomCaptionMultiSite(cc);
                    }
                }

                // Patients come first and have no null check, so a file without a Patients list
                // throws here and the catch marks the import as failed.
                foreach (MSEPatient pat in exp.Patients)
                {
                    // Records imported with Tools.CurrentPrat.Prac_ID are passed the current
                    // practitioner's ID alongside the record.
                    PodosatDataProvider.ImportPatientMultiSite(pat, Tools.CurrentPrat.Prac_ID);
                }

                // The optional sections are each null-checked, matching BackupDatabase filling
                // them only when their checkbox was checked. Appointment types come before
                // appointments.
                if (exp.AppointmentTypes != null)
                {
                    foreach (MSEAppointmentType mae in exp.AppointmentTypes)
                    {
                        PodosatDataProvider.ImportAppointmentTypeMultiSite(mae);
                    }
                }

                if (exp.Appointments != null)
                {
                    foreach (MSEAppointment mea in exp.Appointments)
                    {
                        PodosatDataProvider.ImportAppointmentMultiSite(mea, Tools.CurrentPrat.Prac_ID);
                    }
                }

                // Pathologies come before patient pathologies, and interrogatory headers and
                // children come before interrogatories.
                if (exp.Pathologies != null)
                {
                    foreach (MSEPathologie pa in exp.Pathologies)
                    {
                        PodosatDataProvider.ImportPathologiesMultiSite(pa);
                    }
                }
                if (exp.PatientPathologies != null)
                {
                    foreach (MSEPatientPathologie pap in exp.PatientPathologies)
                    {
                        PodosatDataProvider.ImportPatientPathologiesMultiSite(pap);
                    }
                }
                if (exp.PatientEvents != null)
                {
                    foreach (MSEPatientEvents pe in exp.PatientEvents)
                    {
                        PodosatDataProvider.ImportPatientEventsMultiSite(pe, Tools.CurrentPrat.Prac_ID);
                    }
                }
                if (exp.InterrogatoryHeaders != null)
                {
                    foreach (MSEInterrogatoryHeader ih in exp.InterrogatoryHeaders)
                    {
                        PodosatDataProvider.ImportInterrogatoryHeadersMultiSite(ih);
                    }
                }
                if (exp.InterrogatoryChilds != null)
                {
                    foreach (MSEInterrogatoryChild ic in exp.InterrogatoryChilds)
                    {
                        PodosatDataProvider.ImportInterrogatoryChildrenMultiSite(ic);
                    }
                }
                if (exp.Interrogatories != null)
                {
                    foreach (MSEInterrogatory pe in exp.Interrogatories)
                    {
                        PodosatDataProvider.ImportInterrogatoriesMultiSite(pe);
                    }
                }
                if (exp.ProtocoledExaminations != null)
                {
                    foreach (MSEProtocoledExaminationResults pe in exp.ProtocoledExaminations)
                    {
                        PodosatDataProvider.ImportProtocoledExaminationMultiSite(pe, Tools.CurrentPrat.Prac_ID);
                    }
                }
                if (exp.Reminders != null)
                {
                    foreach (MSEReminders mir in exp.Reminders)
                    {
                        PodosatDataProvider.ImportPatientReminderMultiSite(mir, Tools.CurrentPrat.Prac_ID);
                    }
                }

                // Pedicure exams are imported before their sub-pedicure rows.
                if (exp.PedicurieExams != null)
                {
                    foreach (MSEEx_Pedicurie pedex in exp.PedicurieExams)
                    {
                        PodosatDataProvider.ImportPedicurieExamMultiSite(pedex, Tools.CurrentPrat.Prac_ID);
                    }
                }

                if (exp.SubPedicuries != null)
                {
                    foreach (MSEEx_SubPedicurie sub in exp.SubPedicuries)
                    {
                        PodosatDataProvider.ImportSubPedicurieExamMultiSite(sub);
                    }
                }


                if (exp.BodyExamens != null)
                {
                    foreach (MSEEx_Body bod in exp.BodyExamens)
                    {
                        PodosatDataProvider.ImportBodyExamMultiSite(bod, Tools.CurrentPrat.Prac_ID);
                    }
                }

                // Shoe brands and models are imported before the shoe exams.
                if (exp.ShoeBrands != null)
                {
                    foreach (MSEEx_ShoeBrands sb in exp.ShoeBrands)
                    {
                        PodosatDataProvider.ImportShoeBrandsMultiSite(sb);
                    }
                }

                if (exp.ShoeModels != null)
                {
                    foreach (MSEEx_ShoeModels sm in exp.ShoeModels)
                    {
                        PodosatDataProvider.ImportShoeModelsMultiSite(sm);
                    }
                }


                if (exp.ShoeExamens != null)
                {
                    foreach (MSEEx_Shoe shoeEx in exp.ShoeExamens)
                    {
                        PodosatDataProvider.ImportShoeExamMultiSite(shoeEx, Tools.CurrentPrat.Prac_ID);
                    }
                }

                if (exp.MarcheExamens != null)
                {
                    foreach (MSEEx_Marche marche in exp.MarcheExamens)
                    {
                        PodosatDataProvider.ImportMarcheExamMultiSite(marche, Tools.CurrentPrat.Prac_ID);
                    }
                }

                if (exp.PodoscopicExams != null)
                {
                    foreach (MSEEx_Podoscopique pdc in exp.PodoscopicExams)
                    {
                        PodosatDataProvider.ImportPodoscopiqueExamMultiSite(pdc, Tools.CurrentPrat.Prac_ID);
                    }
                }

                if (exp.PlumbLineExams != null)
                {
                    foreach (MSEEx_PlumbLine plb in exp.PlumbLineExams)
                    {
                        PodosatDataProvider.ImportPlumblineExamMultiSite(plb, Tools.CurrentPrat.Prac_ID);
                    }
                }
                if (exp.Acquisiitons != null)
                {
                    foreach (MSEAcquisitions ac in exp.Acquisiitons)
                    {
                        PodosatDataProvider.ImportAcquisitionsMultiSite(ac);
                    }
                }

                // This throws if the folder has no Patients subfolder, and the catch then reports
                // a failure even though the database sections above have already been imported.
                var patFolders = Directory.GetDirectories(Path.Combine(rootPath, "Patients"));

                foreach (var pat in patFolders)
                {
                    // Each exported patient folder is merged into PatientsRoot under the same
                    // name.
                    var patTargetFolder = Tools.PatientsRoot;

                    ImportPatientsFolders(pat, patTargetFolder);
                }

                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "success-import"), Tools.ProductName, false);
            }
            catch (Exception ex)
            {
                hasError = true;
                LogManager.ParseError(ex, "ImportmultiSite", false);
            }
        }

        private void ImportPatientsFolders(string dir, string targetRoot)
        {
            // The method recursively merges dir into targetRoot under dir's own name. It has no
            // catch, so an error propagates to Worker_DoWork and stops the remaining folders.
            var dirName = Path.GetFileName(dir);
            string fullTargetPath = Path.Combine(targetRoot, dirName);
            if (!Directory.Exists(fullTargetPath))
            {
                Directory.CreateDirectory(fullTargetPath);
            }

            foreach (string sourceFile in Directory.GetFiles(dir))
            {
                string fullTargetFilePath = Path.Combine(fullTargetPath, Path.GetFileName(sourceFile));
                // Files are copied only when no file of that name exists, so a local file is never
                // overwritten. If 42\scan.jpg exists on both sides, the local copy stays.
                if (!File.Exists(fullTargetFilePath))
                {
                    File.Copy(sourceFile, fullTargetFilePath);
                }
            }

            foreach (var directory in Directory.GetDirectories(dir))
            {
                // Each subfolder recurses with the new folder as its root, mirroring the tree, so
                // 42\Sub lands in PatientsRoot\42\Sub.
                ImportPatientsFolders(directory, Path.Combine(targetRoot, dirName));
            }
        }

        /// <summary>
        /// On start import click, search for import folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartExport_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog result is not used. An empty SelectedPath is what stops the import here.
            folderDialog.ShowDialog();
            if (!string.IsNullOrEmpty(folderDialog.SelectedPath))
            {
                rootPath = folderDialog.SelectedPath;

                // The worker starts only when Database.json sits directly in the chosen folder.
                // Otherwise a not-found message is shown and nothing runs.
                if (File.Exists(Path.Combine(rootPath, "Database.json")))
                {
                    grdProgress.Visibility = Visibility.Visible;
                    worker.RunWorkerAsync();
                }
                else
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "json-file-not-found"), "Cadélio", true);
                }
            }
        }

        #endregion Methods
    }
}
