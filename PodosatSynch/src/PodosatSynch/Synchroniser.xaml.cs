/*
 * Imports a legacy practice database into the current entity store for one chosen agency, then
 * copies patients' visio images into the network folder. The user picks an INI file and an agency,
 * and the sync button opens the legacy data context and shows a panel where exam codes can be
 * paired with legacy rubrics, kept in matchs. Saving or cancelling that panel runs GetPodosatData
 * on a worker thread, which adds 27 results to podosatDatas. The CollectionChanged handler waits
 * for the 27th result, stops if any result carries an exception, and otherwise starts
 * InsertDatasIntoP7DB. That method passes each result, sorted by Order, to a type-specific
 * inserter that skips rows whose legacy ID is already stored, and every UI update from the worker
 * threads goes through the Dispatcher.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatLogManager;
using PodosatSynch.Podosat6DataProvider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Podosat6Result = Podosat6DataProvider.Entity.Podosat6Result;

namespace PodosatSynch
{
    /// <summary>
    /// Logique d'interaction pour Synchroniser.xaml
    /// </summary>
    public partial class Synchroniser : UserControl
    {
        /// <summary>
        /// Legacy rubrics loaded when a sync starts. radioButton_Click builds one radio button per
        /// entry, so this list must be filled before an exam button in the pairing panel is
        /// clicked.
        /// </summary>
        private List<global::Podosat6DataProvider.Entity.Rubrique> AllRubriques;
        /// <summary>
        /// Legacy data context created in btnSynchronise_Click from the INI path. GetPodosatData
        /// reads every source table through it, so it has to exist before the panel's save or
        /// cancel button starts the fetch.
        /// </summary>
        private Podosat6DataProvider.DataContext podosatDc;
        /// <summary>
        /// This counter and the four below are zeroed and summed by GetPodosatData on the worker
        /// thread. PodosatDatas_CollectionChanged copies them to the labels once the 27th result
        /// arrives.
        /// </summary>
        private int patientCount;
        private int appointmentCount;
        private int examinationCount;
        private int interrogatoryCount;
        private int contentTablesCount;
        /// <summary>
        /// Snapshot of the whole Appointment table, taken at the end of InsertRdvs.
        /// ReturnAppointmentID searches it, so the exam, act-line and interrogatory inserters can
        /// resolve legacy appointment numbers only after InsertRdvs has run. Until then the field
        /// is null.
        /// </summary>
        private List<Appointment> AllInsertedAppoitnments;
        /// <summary>
        /// INI reader created at each sync. ShowVisioCount and SynchroniseVisio build the legacy
        /// patient folder path from its Reseau/Chemin value.
        /// </summary>
        private IniFileHelper ifr;
        /// <summary>
        /// Agency chosen when the sync button was pressed. It is stamped on imported patients,
        /// practitioners, appointments, interrogatory headers and parameter rows.
        /// </summary>
        private string agencyID;
        /// <summary>
        /// Headquarter of the agency currently selected in the combo, kept by
        /// cmbAgency_SelectionChanged and copied onto imported patients and practitioners.
        /// </summary>
        private string headQuarterId;
        /// <summary>
        /// One result per legacy table read. Its CollectionChanged event drives the first progress
        /// bar and triggers the insert phase.
        /// </summary>
        private ObservableCollection<Podosat6Result> podosatDatas;
        /// <summary>
        /// City IDs already present in the target store, loaded once when the control loads.
        /// Patients and prescribers take a legacy city number only when it appears in this list.
        /// </summary>
        private List<string> existingCityIDs;
        private Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString);

        public Synchroniser()
        {
            // The generated XAML initialisation has to run before any named control is touched.
            InitializeComponent();
            podosatDatas = new ObservableCollection<Podosat6Result>();
            // The handler is attached before any fetch, so the Clear and each of the 27 Add calls
            // in GetPodosatData report through it.
            podosatDatas.CollectionChanged += PodosatDatas_CollectionChanged;
        }

        

        /// <summary>
        /// Prepares the control: caches the city IDs, fills the agency combo and shows how many
        /// patients and appointments already carry a legacy ID.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString);
                // This context is local to the method, and the list it fills is reused by every
                // later import without being reloaded.
                existingCityIDs = dc.City.Select(ro => ro.City_ID).ToList();
                // Only agencies whose Agen_Deleted is null are offered, sorted by name.
                List<Agency> lstAgency = dc.Agency.Where(ro => ro.Agen_Deleted == null).OrderBy(ro => ro.Agen_Name).ToList();
                // With several agencies a 'none' placeholder goes first, so the user has to choose
                // one; btnSynchronise_Click refuses to start while 'none' is selected. With a
                // single agency no placeholder is added and that agency is preselected.
                if (lstAgency.Count > 1)
                {
                    lstAgency.Insert(0, new Agency() { Agen_ID = "none", Agen_Name = "Sélectionner" });
                }
                cmbAgency.ItemsSource = lstAgency;
                if (lstAgency.Count > 0)
                {
                    cmbAgency.SelectedValue = lstAgency[0].Agen_ID;
                }
                // Both labels show totals already in the target store, so a second run starts from
                // the counts left by the first.
                ShowImportedPatientCount();
                ShowImportedAppointmentCount();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "ucSynchronisationLoaded", false);
            }
        }

        /// <summary>
        /// Counts patients whose Pati_Deleted is null and that carry a legacy ID; InsertPatients
        /// sets that ID on every row it adds. InsertPatients queues this method through the
        /// Dispatcher after each batch save so the label follows the import.
        /// </summary>
        private void ShowImportedPatientCount()
        {
            // A fresh context per call means the count reflects what has been saved, not what is
            // still pending in an inserter's context.
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                int patientCount = dc.Patient.Where(ro => ro.Pati_Deleted == null && ro.Pati_Podosat6ID != null).Count();
                tbImportedPatientCount.Text = patientCount.ToString() + " Patients importés.";
            }
        }

        /// <summary>
        /// Same count as ShowImportedPatientCount for appointments with a legacy ID; InsertRdvs
        /// refreshes it after each batch save.
        /// </summary>
        private void ShowImportedAppointmentCount()
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                int appoCount = dc.Appointment.Where(ro => ro.Appo_Deleted == null && ro.Appo_Podosat6ID != null).Count();
                tbImportedAppointmentCount.Text = appoCount.ToString() + " RDV importés.";
            }
        }

        /// <summary>
        /// First step of a sync: checks the INI file and the agency, opens the legacy data context,
        /// loads the rubrics and shows the pairing panel. Fetching and inserting wait until
        /// btnSave_Click or btnCancel_Click.
        /// </summary>
        private void btnSynchronise_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing INI file is reported through the error logger and nothing else
                // happens; the agency is not checked in that case.
                if (!File.Exists(txtIniFilePath.Text))
                {
                    LogManager.ParseError(new Exception("Fichier introuvable, nom du fichier : " + txtIniFilePath.Text), "SynchronisationStarts", true);
                }
                else if (cmbAgency.SelectedValue == null || cmbAgency.SelectedValue.ToString() == "none")
                {
                    // Both null and the 'none' placeholder count as no agency.
                    LogManager.TorravexMessageBox("Veuillez sélectionner l'agence.", "Cadélio", true);
                }
                else
                {
                    ifr = new IniFileHelper(txtIniFilePath.Text);
                    // The legacy database path comes from the Chemin key of the Administratif
                    // section. An empty or absent value falls back to the fixed default path
                    // below.
                    string basePath = ifr.Read("Administratif", "Chemin");

                    if (string.IsNullOrEmpty(basePath))
                    {
                        basePath = @"C:\Podosat6\Administratif\BASEPODOSAT2.GDB";
                    }
                    // Connection string for the legacy data context; only the catalog part changes
                    // between runs, taken from basePath.
                    string myConnectionString =
                       "data source=127.0.0.1;" +
                       "password=masterkey;" +
                       "user id=sysdba;" +
                       "MaxPoolSize=100000;" +
                       "Connection Timeout=60;" +
                       "charset=ISO8859_1;" +
                        "initial catalog=" + basePath;
                    podosatDc = new DataContext(myConnectionString);
                    // agencyID is captured once here and read later by the inserters on worker
                    // threads. headQuarterId, by contrast, follows the combo, so it takes whatever
                    // agency is selected when each inserter runs.
                    agencyID = cmbAgency.SelectedValue.ToString();
                    // Both bars restart at zero for this run.
                    prgPodosat6.Value = 0;
                    prgPodosat7.Value = 0;
                    string patientPath = ifr.Read("Reseau", "Chemin") + "Tempo" + "\\patients\\";
                    // ShowVisioCount reads ifr, so it has to come after ifr is created above.
                    ShowVisioCount();
                    Podosat6Result rubResult = podosatDc.Rubriques();
                    // The as cast leaves AllRubriques null if the result's List holds another
                    // type, and radioButton_Click would then fail on it.
                    AllRubriques = rubResult.List as List<global::Podosat6DataProvider.Entity.Rubrique>;
                    // The panel stays visible until btnSave_Click or btnCancel_Click collapses it
                    // and starts the fetch.
                    grdInterrogatory.Visibility = Visibility.Visible; // On d'abord on choisit les unicité des interroats.
                }

            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SynchroniseFbDatabase", true);
            }
        }

        /// <summary>
        /// Counts patient folders under the Reseau/Chemin value plus Tempo\patients\ that contain a
        /// visioprint subfolder, which are the folders SynchroniseVisio looks at for images. The
        /// path is built by plain concatenation, so the INI value has to end with a directory
        /// separator.
        /// </summary>
        private void ShowVisioCount()
        {
            try
            {
                int visioCount = 0;
                string patientPath = ifr.Read("Reseau", "Chemin") + "Tempo" + "\\patients\\";
                // Only the immediate subfolders are examined; folder names are not checked here,
                // unlike in SynchroniseVisio.
                foreach (string patientDirectory in Directory.GetDirectories(patientPath))
                {
                    if (Directory.Exists(patientDirectory + "\\visioprint"))
                    {
                        visioCount++;

                    }
                }
                tbVisioCount.Text = visioCount.ToString();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "ShowvisioCount", false);
            }
        }

        /// <summary>
        /// Runs on a worker thread started by btnSave_Click or btnCancel_Click and reads 27 legacy
        /// tables one after another into podosatDatas, adding each table's ItemCount to one of five
        /// counters. The next phase is not started here: each Add raises CollectionChanged, and the
        /// handler starts the inserts after the 27th.
        /// </summary>
        private void GetPodosatData()
        {

            try
            {
                // Clear raises CollectionChanged as well, with a count of 0, which puts the first
                // bar back to zero. The counters are zeroed before any Add so that the totals
                // shown at 27 cover only this fetch.
                podosatDatas.Clear();
                patientCount = examinationCount = appointmentCount = interrogatoryCount = contentTablesCount = 0;

                //// Content tables
                Podosat6Result Result = podosatDc.Banks();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Actes();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Civilite();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.CustomCaptions();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Profession();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.RdvStatus();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Specialites();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Sports();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                // Rubrics are read again here, and the import uses this copy rather than
                // AllRubriques.
                Result = podosatDc.Rubriques();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.RdvT();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Pathologies();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.PedicurieDivers();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Motifs();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Medecins();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.Praticiens();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                // Patients and appointments have their own counters.
                Result = podosatDc.Patients();
                podosatDatas.Add(Result);
                patientCount += Result.ItemCount;
                Result = podosatDc.RDVs();
                podosatDatas.Add(Result);
                appointmentCount += Result.ItemCount;
                // Act lines and card readings are counted with the reference tables, not with
                // appointments.
                Result = podosatDc.LRDVActs();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;
                Result = podosatDc.LectureCartes();
                podosatDatas.Add(Result);
                contentTablesCount += Result.ItemCount;

                // The seven examination tables are summed into examinationCount.
                Result = podosatDc.Ex_Chaussures();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                Result = podosatDc.Ex_Marches();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                Result = podosatDc.Ex_Podoscopiques();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                Result = podosatDc.Ex_Face_Dos();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                Result = podosatDc.Ex_Pedicuries();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                Result = podosatDc.Ex_FilAPlombs();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                Result = podosatDc.Ex_Appareillages();
                podosatDatas.Add(Result);
                examinationCount += Result.ItemCount;
                // This is the 27th Add. PodosatDatas_CollectionChanged compares the count with 27,
                // so adding or removing a read here means changing that number as well.
                Result = podosatDc.Interrogatoires();
                podosatDatas.Add(Result);
                interrogatoryCount += Result.ItemCount;
            }
            catch (Exception ex)
            {
                // An exception stops the remaining reads, so fewer than 27 results arrive and the
                // insert phase does not start. The error is shown through the Dispatcher because
                // this method runs off the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LogManager.ParseError(ex, "GetPodosatData", true);

                }));
            }
        }

        /// <summary>
        /// Resets both bars to zero and the five counter labels to '?'.
        /// </summary>
        public void Reset()
        {
            prgPodosat6.Value = prgPodosat7.Value = 0;
            tbAppointmentCount.Text = tbPatientCount.Text = tbContentTablesCount.Text = tbExamenCount.Text = tbInterrogatoryCount.Text = "?";
        }

        /// <summary>
        /// Handles each change to podosatDatas, which comes from the worker thread in
        /// GetPodosatData, by queuing the work on the Dispatcher. The count is read when the queued
        /// action runs, not when the event was raised.
        /// </summary>
        private void PodosatDatas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The first bar shows how many tables have been read so far.
                prgPodosat6.Value = podosatDatas.Count;
                // 27 is the number of Add calls in GetPodosatData; reaching it means the fetch has
                // finished and the totals can be shown.
                if (podosatDatas.Count==27)
                {
                    tbContentTablesCount.Text = contentTablesCount.ToString();
                    tbPatientCount.Text = patientCount.ToString();
                    tbInterrogatoryCount.Text = interrogatoryCount.ToString();
                    tbExamenCount.Text = examinationCount.ToString();
                    tbAppointmentCount.Text = appointmentCount.ToString();
                    // A result with a non-null Exception blocks the whole import. Each error is
                    // logged under its data type, a summary asks the user to resolve them and
                    // check the logs, and InsertDatasIntoP7DB is not started.
                    if (podosatDatas.Where(ro => ro.Exception != null).Count() > 0)
                    {
                        foreach (var data in podosatDatas.Where(ro => ro.Exception != null)) 
                        {
                            LogManager.ParseError(data.Exception, data.Type.ToString(),false);
                        }
                        LogManager.ParseError(new Exception("La récuperation des données de Podosat 6 à créé des erreurs. \nAfin de pouvoir tout synchroniser, merci de résoudre toutes les erreurs. \nVeuillez consulter les fichiers journeaux."), "Récuperation des données P6",true);

                    }
                    else
                    {
                        // Without errors the first bar is filled. The insert phase moves to the
                        // thread pool, and its inserters send their progress back through the
                        // Dispatcher.
                        prgPodosat6.Value = prgPodosat6.Maximum;
                        Task.Run(() => { InsertDatasIntoP7DB(); });
                    }
                }
            }));

        }

        /// <summary>
        /// Writes the fetched results into the target store in ascending Order, passing each result
        /// to an inserter chosen by its Type. Several inserters translate legacy keys through rows
        /// written by others: patients need practitioners, appointments need practitioners,
        /// patients and appointment types, and exams, act lines and interrogatories need
        /// AllInsertedAppoitnments from InsertRdvs. Motifs and interrogatories need the headers
        /// from InsertRubriques. The Order values therefore decide whether those links are found.
        /// </summary>
        private void InsertDatasIntoP7DB()
        {
            // Two redraw requests are queued at background priority before the long work starts.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
            {
                this.prgPodosat6.InvalidateVisual();
            }));
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
            {
                this.InvalidateVisual();
            }));
            try
            {
                // The loop sits inside one try, so an inserter that throws stops the remaining
                // ones. Rows already saved by earlier inserters stay in the store, and a rerun
                // skips them through their legacy IDs.
                foreach (var item in podosatDatas.OrderBy(ro => ro.Order))
                {
                    // The switch has no default branch: a result whose Type has no case here is
                    // passed over without being inserted.
                    switch (item.Type)
                    {
                        case Podosat6DataProvider.DataContext.DataType.Bank:
                            InsertBanks(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Acte:
                            InsertActs(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.CustomCaption:
                            InsertCustomCaptions(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Gender:
                            InsertGenders(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.profession:
                            InsertProfessions(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.RdvStatus:
                            InsertRdvStatus(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Speciality:
                            InsertSpecialitites(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Sport:
                            InsertSports(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.RdvT:
                            InsertRdvT(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Rubrique:
                            InsertRubriques(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Medecin:
                            InsertMedecins(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Practicionner:
                            InsertPracticionner(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Patient:
                            InsertPatients(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.RDV:
                            InsertRdvs(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Motif:
                            InsertMotifs(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Interrogatoire:
                            InsertInterrogatoires(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.LectureCarte:
                            InsertCards(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.LRDVAct:
                            InsertLRDVActs(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.PedicurieDivers:
                            InsertPedicurieDivers(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Chaussure:
                            InsertChaussures(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Marche:
                            InsertMarches(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Pedicurie:
                            InsertPedicuries(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.FaceDos:
                            InsertFaceDos(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.FilAPlomb:
                            InsertFilAPlomb(item);
                            break;
                        case Podosat6DataProvider.DataContext.DataType.Podoscopique:
                            InsertPodoscopiques(item);
                            break;

                        case Podosat6DataProvider.DataContext.DataType.Pathologie:
                            InsertPathologies(item);
                            break;
                    }
                }
                // After the last inserter, the image copy, the completion message and the reset of
                // the second bar run together on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SynchroniseVisio();
                    LogManager.TorravexMessageBox("Synchronisation terminée.", "");
                    prgPodosat7.Value = 0;
                }));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LogManager.ParseError(ex, "InsertDatasIntoP7DB", true);
                }));
            }
        }

        /// <summary>
        /// Copies visio images of imported patients from the legacy network folder into the target
        /// network root. Each legacy folder is matched to a patient through the number after the
        /// first underscore in its name; for example a folder named ABC_1234 maps to
        /// Pati_Podosat6ID 1234. It is called on the UI thread from the final Dispatcher action of
        /// InsertDatasIntoP7DB.
        /// </summary>
        private void SynchroniseVisio()
        {
            try
            {
                string patientPath = ifr.Read("Reseau", "Chemin") + "Tempo" + "\\patients\\";
                // The destination root comes from the NetworkRoot app setting. Each patient's
                // files go to the root plus Patients\, then the Pati_ID, then \Visio\.
                string destinationRootPath = ConfigurationManager.AppSettings["NetworkRoot"] + "Patients\\";
                using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
                {
                    foreach (string patientDirectory in Directory.GetDirectories(patientPath))
                    {
                        string dirName = Path.GetFileName(patientDirectory);
                        // Folders without an underscore, with a non-numeric second segment, or
                        // whose number matches no patient are skipped.
                        if (dirName.Contains("_"))
                        {
                            int patientP6ID;
                            // Split('_')[1] takes only the second segment, so A_12_B gives 12.
                            if (int.TryParse(dirName.Split('_')[1], out patientP6ID))
                            {
                                // One query against the target store per folder.
                                Patient matchedPatient = dc.Patient.FirstOrDefault(ro => ro.Pati_Podosat6ID == patientP6ID);
                                if (matchedPatient != null)
                                {
                                    if (Directory.Exists(patientDirectory + "\\visioprint"))
                                    {
                                        // The patient folder and its Visio subfolder are each
                                        // created when absent.
                                        if (!Directory.Exists(destinationRootPath + matchedPatient.Pati_ID))
                                        {
                                            Directory.CreateDirectory(destinationRootPath + matchedPatient.Pati_ID);
                                        }
                                        if (!Directory.Exists(destinationRootPath + matchedPatient.Pati_ID + "\\Visio"))
                                        {
                                            Directory.CreateDirectory(destinationRootPath + matchedPatient.Pati_ID + "\\Visio");
                                        }
                                        // Only files directly inside visioprint\images are copied.
                                        // A file whose name already exists at the destination is
                                        // left as it is, so a rerun copies only new names. A
                                        // visioprint folder without an images subfolder makes
                                        // GetFiles throw, and the catch below then ends the whole
                                        // copy.
                                        foreach (string visioFile in Directory.GetFiles(patientDirectory + "\\visioprint" + "\\images"))
                                        {
                                            if (!File.Exists(destinationRootPath + matchedPatient.Pati_ID + "\\Visio\\" + Path.GetFileName(visioFile)))
                                            {
                                                File.Copy(visioFile, destinationRootPath + matchedPatient.Pati_ID + "\\Visio\\" + Path.GetFileName(visioFile));
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // The second bar moves one step for the whole copy, not one step per file.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));


            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LogManager.ParseError(ex, "SynchroniseVisio", true);
                }));
            }

        }

        /// <summary>
        /// Podoscopic exams, following the scheme the exam inserters below share. Legacy rows whose
        /// appointment number N_RDV is already stored as this exam's legacy ID are skipped. The
        /// appointment is resolved through ReturnAppointmentID, rows with no matching appointment
        /// are dropped, and the rest are written by one SaveChanges before one progress step.
        /// </summary>
        private void InsertPodoscopiques(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                // An exam's legacy ID is its appointment number, so a rerun skips appointments
                // whose exam of this kind was imported before.
                List<int?> localIDs = dc.EXPodoscopic.Select(ro => ro.Expo_Podosat6ID).ToList();
                // The as cast yields null if List holds another type; the Where then throws, and
                // the catch in InsertDatasIntoP7DB ends the import.
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Ex_Podoscopique>).Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    // Depends on AllInsertedAppoitnments, filled by InsertRdvs. An empty string
                    // means the appointment is not in the target store, and the exam is dropped.
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        EXPodoscopic exPodoscopic = new EXPodoscopic();
                        // Target rows get a new GUID string as primary key; the legacy number is
                        // kept in a separate field for deduplication.
                        exPodoscopic.Expo_ID = Guid.NewGuid().ToString();
                        exPodoscopic.Expo_AppointmentID = correspondingAppoID;
                        exPodoscopic.Expo_Podosat6ID = obj.N_RDV;
                        exPodoscopic.Expo_Adaptatif = obj.ADAPTATIF;
                        exPodoscopic.Expo_Causatif = obj.CAUSATIF;
                        exPodoscopic.Expo_CreatedBy = "system";
                        exPodoscopic.Expo_CreatedDate = DateTime.Now;
                        exPodoscopic.Expo_Hallux = obj.HALLUX;
                        exPodoscopic.Expo_I13 = obj.I13;
                        exPodoscopic.Expo_I14 = obj.I14;
                        exPodoscopic.Expo_I23 = obj.I23;
                        exPodoscopic.Expo_I33 = obj.I33;
                        exPodoscopic.Expo_Iposture = obj.IPOSTURE;
                        exPodoscopic.Expo_Mixte = obj.MIXTE;
                        exPodoscopic.Expo_N1 = obj.N1;
                        exPodoscopic.Expo_N2 = obj.N2;
                        exPodoscopic.Expo_N3 = obj.N3;
                        exPodoscopic.Expo_N4 = obj.N4;
                        exPodoscopic.Expo_N5 = obj.N5;
                        exPodoscopic.Expo_Rda = obj.RDA;
                        exPodoscopic.Expo_Remarques = obj.REMARQUES;
                        exPodoscopic.Expo_Talonanterieur = obj.TALONANTERIEUR;
                        exPodoscopic.Expo_TalonPosterieur = obj.TALONPOSTERIEUR;
                        dc.EXPodoscopic.Add(exPodoscopic);
                    }
                }
                // SaveChanges runs even when nothing was added; the progress step is queued after
                // the context has been disposed.
                dc.SaveChanges();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Plumb-line exams, following the podoscopic scheme. The fifteen Norm_lXmY fields copy a
        /// grid of five rows by three columns of legacy values one to one.
        /// </summary>
        private void InsertFilAPlomb(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.EX_PlumbLine.Select(ro => ro.Expl_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Ex_FilAPlomb>).Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        EX_PlumbLine exPedicurie = new EX_PlumbLine();
                        exPedicurie.Expl_ID = Guid.NewGuid().ToString();
                        exPedicurie.Expl_AppointmentID = correspondingAppoID;
                        exPedicurie.Expl_Podosat6ID = obj.N_RDV;
                        exPedicurie.Expl_Bassin = obj.BASSIN;
                        exPedicurie.Expl_Ceinturepelvienne = obj.CEINTUREPELVIENNE;
                        exPedicurie.Expl_Ceinturescapulaire = obj.CEINTURESCAPULAIRE;
                        exPedicurie.Expl_CreatedBy = "system";
                        exPedicurie.Expl_CreatedDate = DateTime.Now;
                        exPedicurie.Expl_Flexum = obj.FLEXUM;
                        exPedicurie.Expl_Norm_l1m1 = obj.NORM_L1M1;
                        exPedicurie.Expl_Norm_l1m2 = obj.NORM_L1M2;
                        exPedicurie.Expl_Norm_l1m3 = obj.NORM_L1M3;
                        exPedicurie.Expl_Norm_l2m1 = obj.NORM_L2M1;
                        exPedicurie.Expl_Norm_l2m2 = obj.NORM_L2M2;
                        exPedicurie.Expl_Norm_l2m3 = obj.NORM_L2M3;
                        exPedicurie.Expl_Norm_l3m1 = obj.NORM_L3M1;
                        exPedicurie.Expl_Norm_l3m2 = obj.NORM_L3M2;
                        exPedicurie.Expl_Norm_l3m3 = obj.NORM_L3M3;
                        exPedicurie.Expl_Norm_l4m1 = obj.NORM_L4M1;
                        exPedicurie.Expl_Norm_l4m2 = obj.NORM_L4M2;
                        exPedicurie.Expl_Norm_l4m3 = obj.NORM_L4M3;
                        exPedicurie.Expl_Norm_l5m1 = obj.NORM_L5M1;
                        exPedicurie.Expl_Norm_l5m2 = obj.NORM_L5M2;
                        exPedicurie.Expl_Norm_l5m3 = obj.NORM_L5M3;
                        exPedicurie.Expl_Recurvatum = obj.RECURVATUM;
                        exPedicurie.Expl_Remarques = obj.REMARQUES;
                        exPedicurie.Expl_Scapulum = obj.SCAPULUM;
                        dc.EX_PlumbLine.Add(exPedicurie);
                    }
                }
                dc.SaveChanges();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Front and back body exams, following the same scheme. The legacy front and back remarks
        /// go into two separate remark fields.
        /// </summary>
        private void InsertFaceDos(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.EX_Body.Select(ro => ro.Exbo_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Ex_Face_Dos>).Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        EX_Body exBody = new EX_Body();
                        exBody.Exbo_ID = Guid.NewGuid().ToString();
                        exBody.Exbo_AppointmentID = correspondingAppoID;
                        exBody.Exbo_Podosat6ID = obj.N_RDV;
                        exBody.Exbo_Abducteurhallux = obj.ABDUCTEURHALLUX;
                        exBody.Exbo_Abductorv = obj.ABDUCTORV;
                        exBody.Exbo_Angulaire = obj.ANGULAIRE;
                        exBody.Exbo_Aponevrose = obj.APONEVROSE;
                        exBody.Exbo_Bassintranslation = obj.BASSINTRANSLATION;
                        exBody.Exbo_Bicepsfemoral = obj.BICEPSFEMORAL;
                        exBody.Exbo_CreatedBy = "system";
                        exBody.Exbo_CreatedDate = DateTime.Now;
                        exBody.Exbo_Dentele = obj.DENTELE;
                        exBody.Exbo_Dorsal = obj.DORSAL;
                        exBody.Exbo_Epineiliaq = obj.EPINEILIAQ;
                        exBody.Exbo_Extensor = obj.EXTENSOR;
                        exBody.Exbo_Fibulaire = obj.FIBULAIRE;
                        exBody.Exbo_Flechisseurorteil = obj.FLECHISSEURORTEIL;
                        exBody.Exbo_Gastroclateral = obj.GASTROCLATERAL;
                        exBody.Exbo_Gastrocmedial = obj.GASTROCMEDIAL;
                        exBody.Exbo_Genuvalgum = obj.GENUVALGUM;
                        exBody.Exbo_Genuvarrum = obj.GENUVARRUM;
                        exBody.Exbo_Gluteal = obj.GLUTEAL;
                        exBody.Exbo_Gmcadductors = obj.GMCADDUCTORS;
                        exBody.Exbo_Gouttier = obj.GOUTTIER;
                        exBody.Exbo_Gracile = obj.GRACILE;
                        exBody.Exbo_Headheight = obj.HEADHEIGHT;
                        exBody.Exbo_Headincline = obj.HEADINCLINE;
                        exBody.Exbo_IeType = obj.IETYPE;
                        exBody.Exbo_Iliopsoa = obj.ILIOPSOA;
                        exBody.Exbo_Inequality = obj.INEQUALITY;
                        exBody.Exbo_Ligament = obj.LIGAMENT;
                        exBody.Exbo_Lombe = obj.LOMBE;
                        exBody.Exbo_Longflechisseur = obj.LONGFLECHISSEUR;
                        exBody.Exbo_Patte = obj.PATTE;
                        exBody.Exbo_Piriforme = obj.PIRIFORME;
                        exBody.Exbo_Poplite = obj.POPLITE;
                        exBody.Exbo_Quadriceps = obj.QUADRICEPS;
                        exBody.Exbo_Remarques_Back = obj.REMARQUES_DOS;
                        exBody.Exbo_Remarques_Front = obj.REMARQUES_FACE;

                        exBody.Exbo_Rhomboide = obj.RHOMBOIDE;
                        exBody.Exbo_Sartorius = obj.SARTORIUS;
                        exBody.Exbo_Scalene = obj.SCALENE;
                        exBody.Exbo_Scolattitude = obj.SCOLATTITUDE;
                        exBody.Exbo_Semitendieux = obj.SEMITENDIEUX;
                        exBody.Exbo_Shouldertranslation = obj.SHOULDERTRANSLATION;
                        exBody.Exbo_Splenius = obj.SPLENIUS;
                        exBody.Exbo_Sterno = obj.STERNO;
                        exBody.Exbo_Tendon = obj.TENDON;
                        exBody.Exbo_Tendoncalceneen = obj.TENDONCALCENEEN;
                        exBody.Exbo_Tenser = obj.TENSER;
                        exBody.Exbo_Tenseurfl = obj.TENSEURFL;
                        exBody.Exbo_Tibial = obj.TIBIAL;
                        exBody.Exbo_Tibialposterieur = obj.TIBIALPOSTERIEUR;
                        exBody.Exbo_Trapez = obj.TRAPEZ;
                        exBody.Exbo_Valgus = obj.VALGUS;
                        exBody.Exbo_Varus = obj.VARUS;
                        dc.EX_Body.Add(exBody);
                    }
                }
                dc.SaveChanges();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Pedicure exams, following the same scheme, plus child rows: each entry of the legacy
        /// SUBPEDICURIES becomes an EX_SubPedicurie with an image name and X and Y values.
        /// </summary>
        private void InsertPedicuries(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.EX_Pedicurie.Select(ro => ro.Exsp_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Ex_Pedicurie>).Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        EX_Pedicurie exPedicurie = new EX_Pedicurie();
                        exPedicurie.Exsp_ID = Guid.NewGuid().ToString();
                        exPedicurie.Exsp_AppointmentID = correspondingAppoID;
                        exPedicurie.Exsp_Podosat6ID = obj.N_RDV;
                        exPedicurie.Exsp_CreatedBy = "system";
                        exPedicurie.Exsp_CreatedDate = DateTime.Now;
                        dc.EX_Pedicurie.Add(exPedicurie);
                        // Children are added only for exams that were added, since the loop sits
                        // inside the appointment check.
                        foreach (var oldSubPedicurie in obj.SUBPEDICURIES)
                        {
                            EX_SubPedicurie subPedicurie = new EX_SubPedicurie();
                            subPedicurie.Exsp_ID = Guid.NewGuid().ToString();
                            // The child points to its parent through the GUID generated above, so
                            // parent and children can go into the same SaveChanges without waiting
                            // for a database-generated key.
                            subPedicurie.Exsp_ExamID = exPedicurie.Exsp_ID;
                            subPedicurie.Exsp_ImageName = oldSubPedicurie.IMAGENAME;
                            subPedicurie.Exsp_XValue = oldSubPedicurie.XVALUE;
                            subPedicurie.Exsp_YValue = oldSubPedicurie.YVALUE;
                            dc.EX_SubPedicurie.Add(subPedicurie);
                        }
                    }
                }
                dc.SaveChanges();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Walking exams, following the same scheme; on this entity the legacy key and audit fields
        /// carry no table prefix.
        /// </summary>
        private void InsertMarches(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.EX_Marche.Select(ro => ro.Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Ex_Marche>).Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        EX_Marche exMarche = new EX_Marche();
                        exMarche.Exma_ID = Guid.NewGuid().ToString();
                        exMarche.Antalgique = obj.ANTALGIQUE;
                        exMarche.Exma_AppointmentID = correspondingAppoID;
                        exMarche.Boiterie = obj.BOITERIE;
                        exMarche.CreatedBy = "system";
                        exMarche.CreatedDate = DateTime.Now;
                        exMarche.Externe = obj.EXTERNE;
                        exMarche.Hyperpronation = obj.HYPERPRONATION;
                        exMarche.Instabilite = obj.INSTABILITE;
                        exMarche.Interne = obj.INTERNE;
                        exMarche.Lateral = obj.LATERAL;
                        exMarche.Mediale = obj.MEDIALE;
                        exMarche.Mediopied = obj.MEDIOPIED;
                        exMarche.Neutre = obj.NEUTRE;
                        exMarche.Parallele = obj.PARALLELE;
                        exMarche.Physiologique = obj.PHYSIOLOGIQUE;
                        exMarche.Physiologiquedigit = obj.PHYSIOLOGIQUEDIGIT;
                        exMarche.Podosat6ID = obj.N_RDV;
                        exMarche.Posterieure = obj.POSTERIEURE;
                        exMarche.Remarques = obj.REMARQUES;
                        exMarche.Steppage = obj.STEPPAGE;
                        exMarche.Supination = obj.SUPINATION;
                        exMarche.Withcanne = obj.WITHCANNE;
                        dc.EX_Marche.Add(exMarche);

                    }
                }
                dc.SaveChanges();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Shoe exams, following the same scheme; the legacy REMARQUES go into Exsh_Notes.
        /// </summary>
        private void InsertChaussures(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.EX_Shoe.Select(ro => ro.Exsh_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Ex_Chaussure>).Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        EX_Shoe exShoe = new EX_Shoe();
                        exShoe.Exsh_AppointmentID = correspondingAppoID;
                        exShoe.Exsh_CExtern = obj.CEXTERN;
                        exShoe.Exsh_CIntern = obj.CINTERN;
                        exShoe.Exsh_CreatedBy = "system";
                        exShoe.Exsh_CreatedDate = DateTime.Now;
                        exShoe.Exsh_Empeigne = obj.EMPEIGNE;
                        exShoe.Exsh_Externe = obj.EXTERNE;
                        exShoe.Exsh_ExterneBas = obj.EXTERNEBAS;
                        exShoe.Exsh_Interne = obj.INTERNE;
                        exShoe.Exsh_InterneBas = obj.INTERNEBAS;
                        exShoe.Exsh_Medial = obj.MEDIAL;
                        exShoe.Exsh_MedialBas = obj.MEDIALBAS;
                        exShoe.Exsh_Notes = obj.REMARQUES;
                        exShoe.Exsh_Podosat6ID = obj.N_RDV;
                        exShoe.Exsh_Pronation = obj.PRONATION;
                        exShoe.Exsh_Supination = obj.SUPINATION;
                        exShoe.Exsh_ID = Guid.NewGuid().ToString();
                        dc.EX_Shoe.Add(exShoe);
                    }
                }
                dc.SaveChanges();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Act detail lines keyed by the legacy line number NUM_LIGNE, not by appointment. Unlike
        /// the exam inserters, a line is added even when its appointment, bank, act or practitioner
        /// cannot be resolved; the unresolved link is simply left unset. Banks, acts and
        /// practitioners are loaded once into lists so each lookup is an in-memory search.
        /// </summary>
        private void InsertLRDVActs(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                // localItems is not turned into a list, so the Contains test in the loop filter
                // goes through the query provider for each legacy line.
                IQueryable<int?> localItems = dc.ActeDetail.Select(ro => ro.Acde_Podosat6ID);
                List<global::Podosat6DataProvider.Entity.LRDVActe> allItems = (item.List as List<global::Podosat6DataProvider.Entity.LRDVActe>);
                List<Bank> allBanks = dc.Bank.Select(ro => ro).ToList();
                List<Acte> allActes = dc.Acte.Select(ro => ro).ToList();
                List<Practitioner> allPracticioners = dc.Practitioner.Select(ro => ro).ToList();
                foreach (var obj in allItems.Where(ro => !localItems.Contains(ro.NUM_LIGNE)))
                {
                    var actedtl = new ActeDetail();
                    actedtl.Acde_ID = Guid.NewGuid().ToString();
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        actedtl.Acde_AppointmentID = correspondingAppoID;
                    }
                    // Banks are matched by name (BANQUE against Bank_Name), acts by legacy code
                    // and practitioners by legacy number.
                    var correspondingBankSearch = ReturnBankID(obj.BANQUE, allBanks);
                    if (!string.IsNullOrEmpty(correspondingBankSearch))
                    {
                        actedtl.Acde_BankID = correspondingBankSearch;
                    }
                    actedtl.Acde_CreatedBy = "system";
                    actedtl.Acde_CreatedDate = DateTime.Now;
                    var correspondingActeSearch = ReturnActeID(obj.CODE_ACTE, allActes);
                    if (!string.IsNullOrEmpty(correspondingActeSearch))
                    {
                        actedtl.Acde_ActeID = correspondingActeSearch;
                    }
                    actedtl.Acde_LineDescription = obj.DESIG_LIGNE;
                    var correspondingPractitionerSearch = ReturnPracticionerID(obj.N_PRATICIEN, allPracticioners);
                    if (!string.IsNullOrEmpty(correspondingPractitionerSearch))
                    {
                        actedtl.Acde_PracticionerID = correspondingPractitionerSearch;
                    }
                    actedtl.Acde_PaymentMode = obj.REGLEMENT;
                    actedtl.Acde_Podosat6ID = obj.NUM_LIGNE;
                    actedtl.Acde_Quantity = obj.QTE;
                    // The target stores both prices as decimal, so the legacy values go through
                    // Convert.ToDecimal.
                    actedtl.Acde_TTC = Convert.ToDecimal(obj.PRIX_TTC);
                    actedtl.Acde_TTCNet = Convert.ToDecimal(obj.PRIX_TTC_NET);
                    dc.ActeDetail.Add(actedtl);

                }
                dc.SaveChanges();
                // Unlike the exam inserters, the progress step is queued before the context is
                // disposed.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Returns the target ID of the first act whose legacy code equals code, or an empty
        /// string, which callers read as leaving the link unset.
        /// </summary>
        private string ReturnActeID(string code, List<Acte> allActes)
        {
            var matchedActe = allActes.Where(ro => ro.Acte_Podosat6ID == code).FirstOrDefault();
            if (matchedActe != null)
            {
                return matchedActe.Acte_ID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks a bank up by exact name, not by legacy number. The first of several banks with the
        /// same name wins, and no match gives an empty string.
        /// </summary>
        private string ReturnBankID(string bankName, List<Bank> allBanks)
        {
            Bank matchingBank = allBanks.Where(ro => ro.Bank_Name == bankName).FirstOrDefault();
            if (matchingBank != null)
            {
                return matchingBank.Bank_ID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Card readings are imported only into an empty CardReader table. If it already holds a
        /// row, none of the legacy cards are added, so there is no per-card deduplication and no
        /// legacy key is stored.
        /// </summary>
        private void InsertCards(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                if (dc.CardReader.Select(ro => ro).ToList().Count == 0)
                {
                    foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.LectureCarte>))
                    {
                        CardReader cr = new CardReader();
                        cr.Card_Address1 = obj.ADRESSE1;
                        cr.Card_Address2 = obj.ADRESSE2;
                        cr.Card_Address3 = obj.ADRESSE3;
                        cr.Card_Address4 = obj.ADRESSE4;
                        cr.Card_Address5 = obj.ADRESSE5;
                        cr.Card_AdministrationCenter = obj.CENTREGESTIONNAIRE;
                        cr.Card_AdministrationCode = obj.CODEGESTION;
                        cr.Card_AttachedCase = obj.CAISSERATTACHEMENT;
                        cr.Card_BeneficaryQuality = obj.QUALITEBENEFICIAIRE;
                        // A year of 1900 or earlier marks an unusable legacy date; the target
                        // field is then left at its default. The certification date below uses the
                        // same test.
                        if (obj.NAISSANCE.Year > 1900)
                        {
                            cr.Card_BirthDate = obj.NAISSANCE;
                        }
                        cr.Card_BirthRange = obj.RANGDENAISSANCE;
                        cr.Card_CertifiedNIR = obj.NIRCERTIFIE;
                        cr.Card_CreatedBy = "system";
                        cr.Card_CreatedDate = DateTime.Now;
                        if (obj.DATECERTIFICATION.Year > 1900)
                        {
                            cr.Card_CretificationDate = obj.DATECERTIFICATION;
                        }
                        cr.Card_DataIntegrity = obj.INTEGRITEDONNEES;
                        cr.Card_ID = Guid.NewGuid().ToString();
                        cr.Card_NIR = obj.NIR;
                        cr.Card_PatronymicName = obj.NOMPATRONOMIQUE;
                        cr.Card_RegimeCode = obj.CODEREGIME;
                        cr.Card_UsuelFirstName = obj.PRENOMUSUEL;
                        cr.Card_UsuelLastName = obj.NOMUSUEL;
                        dc.CardReader.Add(cr);
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    // After its own step this inserter sets both bars back to zero, so the
                    // inserters after it restart the second bar from zero.
                    prgPodosat7.Value++;
                    prgPodosat6.Value = prgPodosat7.Value = 0;

                }));
            }
        }

        /// <summary>
        /// Does not read the legacy rows. If PedicurieOther is empty it seeds one row whose four
        /// labels are '?'; otherwise it changes nothing.
        /// </summary>
        private void InsertPedicurieDivers(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                if (dc.PedicurieOther.Select(ro => ro).ToList().Count == 0)
                {
                    PedicurieOther po = new PedicurieOther();
                    po.Pedi_ID = Guid.NewGuid().ToString();
                    po.Pedi_Other1 = "?";
                    po.pedi_Other2 = "?";
                    po.Pedi_Other3 = "?";
                    po.Pedi_Other4 = "?";
                    dc.PedicurieOther.Add(po);
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Interrogatory answers keyed by INTERROGATOIRE_ID. Each is linked, when possible, to an
        /// imported appointment and to a header resolved from RUBRIQUE_ID through ReturnHeaderID.
        /// Headers come from InsertRubriques, including exam headers whose legacy ID it replaced,
        /// so that inserter has to run first. New rows are gathered in a list and added with a
        /// single AddRange.
        /// </summary>
        private void InsertInterrogatoires(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.Interrogatory.Select(ro => ro.Inter_Podosat6ID).ToList();
                List<global::Podosat6DataProvider.Entity.Interrogatoire> allItems = (item.List as List<global::Podosat6DataProvider.Entity.Interrogatoire>);
                List<Appointment> allAppointments = dc.Appointment.Select(ro => ro).ToList();
                Interrogatory interro;
                List<Interrogatory> lstInterro = new List<Interrogatory>();
                List<InterrogatoryHeader> allHeaders = dc.InterrogatoryHeader.Select(ro => ro).ToList();
                foreach (var obj in allItems.Where(ro => !localIDs.Contains(ro.INTERROGATOIRE_ID)))
                {
                    interro = new Interrogatory();
                    var correspondingAppoID = ReturnAppointmentID(obj.N_RDV);
                    // Unlike the exam inserters, an answer whose appointment is not found is still
                    // imported, just without the link.
                    if (!string.IsNullOrEmpty(correspondingAppoID))
                    {
                        interro.Inter_AppointmentID = correspondingAppoID;
                    }
                    // The legacy MOTIF text becomes the answer's comment.
                    interro.Inter_Comment = obj.MOTIF;
                    interro.Inter_CreatedBy = "system";
                    interro.Inter_CreatedDate = DateTime.Now;
                    var correspondingHeaderID = ReturnHeaderID(obj.RUBRIQUE_ID, allHeaders);
                    if (!string.IsNullOrEmpty(correspondingHeaderID))
                    {
                        interro.Inter_HeaderID = correspondingHeaderID;
                    }
                    interro.Inter_ID = Guid.NewGuid().ToString();
                    interro.Inter_Podosat6ID = obj.INTERROGATOIRE_ID;
                    lstInterro.Add(interro);
                }

                dc.Interrogatory.AddRange(lstInterro);
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Linear search over AllInsertedAppoitnments by legacy appointment number, returning the
        /// target ID or an empty string. It is called once per exam, act line and interrogatory
        /// row, and throws if InsertRdvs has not filled the list yet.
        /// </summary>
        private string ReturnAppointmentID(int p6ID)
        {
            var matchedAppo = AllInsertedAppoitnments.Where(ro => ro.Appo_Podosat6ID == p6ID).FirstOrDefault();
            if (matchedAppo != null)
            {
                return matchedAppo.Appo_ID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Interrogatory children built from legacy Motif rows, keyed by MOTIF_ID and attached to a
        /// header through RUBRIQUE_ID. Each new child also gets a Parameter row named by the
        /// child's ID and set to 'true' for the selected agency and the profile of
        /// Tools.CurrentPrat, the same kind of row InsertRubriques writes for headers.
        /// </summary>
        private void InsertMotifs(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.InterrogatoryChild.Select(ro => ro.Inch_Podosat6ID).ToList();
                List<global::Podosat6DataProvider.Entity.Motif> allItems = (item.List as List<global::Podosat6DataProvider.Entity.Motif>);
                InterrogatoryChild interro;
                List<InterrogatoryHeader> allHeaders = dc.InterrogatoryHeader.Select(ro => ro).ToList();
                foreach (var obj in allItems.Where(ro => !localIDs.Contains(ro.MOTIF_ID)))
                {
                    interro = new InterrogatoryChild();
                    interro.Inch_CreatedBy = "system";
                    interro.Inch_CreatedDate = DateTime.Now;
                    // A motif whose rubric has no header is still added, with no header link.
                    var correspondingHeaderID = ReturnHeaderID(obj.RUBRIQUE_ID, allHeaders);
                    if (!string.IsNullOrEmpty(correspondingHeaderID))
                    {
                        interro.Inch_HeaderID = correspondingHeaderID;
                    }
                    interro.Inch_ID = Guid.NewGuid().ToString();
                    interro.Inch_Label = obj.LIB_MOTIF;
                    interro.Inch_Podosat6ID = obj.MOTIF_ID;
                    dc.InterrogatoryChild.Add(interro);
                    dc.Parameter.Add(new Parameter()
                    {
                        Param_AgencyID = agencyID,
                        Param_CreatedBy = "system",
                        Param_CreatedDate = DateTime.Now,
                        Param_ID = Guid.NewGuid().ToString(),
                        Param_Name = interro.Inch_ID,
                        Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID,
                        Param_Value = "true"
                    });
                }

                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Returns the ID of the first header whose legacy ID equals p6ID, or an empty string. Once
        /// InsertRubriques has pointed an exam header at a paired rubric, that exam header is what
        /// the rubric's ID resolves to here.
        /// </summary>
        private string ReturnHeaderID(int p6ID, List<InterrogatoryHeader> allHeaders)
        {
            var matched = allHeaders.Where(ro => ro.Inhe_Podosat6ID == p6ID).FirstOrDefault();
            if (matched != null)
            {
                return matched.Inhe_ID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Imports legacy appointments keyed by N_RDV, linking practitioner, appointment type and
        /// patient through lists loaded once. Appointments with a start year of 1900 or earlier are
        /// skipped. Changes are saved every 100 added appointments and once at the end, and the
        /// imported-appointment label is refreshed after each save. Finally the whole Appointment
        /// table is reloaded into AllInsertedAppoitnments for the inserters that follow.
        /// </summary>
        private void InsertRdvs(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.Appointment.Select(ro => ro.Appo_Podosat6ID).ToList();
                List<global::Podosat6DataProvider.Entity.RDV> allItems = (item.List as List<global::Podosat6DataProvider.Entity.RDV>);
                Appointment appo;
                // The lookup lists are read before the loop, so patients and practitioners have to
                // be saved by their own inserters first.
                List<Patient> allPatients = dc.Patient.Select(ro => ro).ToList();
                List<Practitioner> allPracticioners = dc.Practitioner.Select(ro => ro).ToList();
                List<AppointmentType> allAppointmentTypes = dc.AppointmentType.Select(ro => ro).ToList();
                // i counts added appointments, not legacy rows, because skipped rows never reach
                // the increment.
                int i = 0;
                foreach (var obj in allItems.Where(ro => !localIDs.Contains(ro.N_RDV)))
                {
                    if (obj.STARTTIME.Year > 1900)
                    {
                        appo = new Appointment();
                        appo.Appo_AgencyID = agencyID;
                        appo.Appo_CreatedBy = "system";
                        appo.Appo_CreatedDate = DateTime.Now;
                        appo.Appo_Duration = obj.DURATION;
                        appo.Appo_ID = Guid.NewGuid().ToString();
                        appo.Appo_Podosat6ID = obj.N_RDV;
                        var correspondingPracticioner = ReturnPracticionerID(obj.NUM_PRATICIEN, allPracticioners);
                        if (!string.IsNullOrEmpty(correspondingPracticioner))
                        {
                            appo.Appo_PracticionnerID = correspondingPracticioner;
                        }
                        appo.Appo_StartDate = obj.STARTTIME;
                        appo.Appo_Status = obj.STATUT;
                        appo.Appo_Subject = obj.SUBJECT;
                        // The appointment type is matched by its label against the legacy RESUMER
                        // text, not by a code.
                        var correspondingAppointmentType = ReturnAppointmentType(obj.RESUMER, allAppointmentTypes);
                        if (!string.IsNullOrEmpty(correspondingAppointmentType))
                        {
                            appo.Appo_TypeID = correspondingAppointmentType;
                        }
                        var correspondingPatient = ReturnPatientID(obj.N_CLIENT, allPatients);
                        if (!string.IsNullOrEmpty(correspondingPatient))
                        {
                            appo.Appo_PatientID = correspondingPatient;
                        }
                        dc.Appointment.Add(appo);
                        i++;
                        // Batch save: with 250 new appointments the context saves at i = 100 and i
                        // = 200, and the final SaveChanges below writes the last 50.
                        if ((i%100)==0)
                        {
                            dc.SaveChanges();
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowImportedAppointmentCount();
                            }));

                        }
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowImportedAppointmentCount();
                }));
                // Reloaded after the final save, so it holds appointments from earlier runs as
                // well as this one, and exams on appointments imported before can still be linked.
                AllInsertedAppoitnments = dc.Appointment.Select(ro => ro).ToList();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Exact label match where the first match wins; an empty string when no type has that
        /// label.
        /// </summary>
        private string ReturnAppointmentType(string typeName, List<AppointmentType> allAppointmentTypes)
        {
            var matchedAppointmentType = allAppointmentTypes.Where(ro => ro.Apty_Label == typeName).FirstOrDefault();
            if (matchedAppointmentType != null)
            {
                return matchedAppointmentType.Apty_ID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches a patient by legacy client number, so patients have to be inserted before
        /// appointments for Appo_PatientID to be set.
        /// </summary>
        private string ReturnPatientID(int p6ID, List<Patient> allPatients)
        {
            Patient matchedItem = allPatients.Where(ro => ro.Pati_Podosat6ID == p6ID).FirstOrDefault();
            if (matchedItem != null)
            {
                return matchedItem.Pati_ID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Imports legacy patients keyed by N_CLIENT for the selected agency and headquarter. Each
        /// record is mapped inside its own try, so a record that throws is skipped and the loop
        /// goes on. Saves happen every 100 processed records and at the end, each followed by a
        /// refresh of the imported-patient label.
        /// </summary>
        private void InsertPatients(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.Patient.Select(ro => ro.Pati_Podosat6ID).ToList();
                List<global::Podosat6DataProvider.Entity.Patients> allItems = (item.List as List<global::Podosat6DataProvider.Entity.Patients>);
                List<Prescriber> allPrescribers = dc.Prescriber.Select(ro => ro).ToList();
                List<Pathology> allPathologies = dc.Pathology.Select(ro => ro).ToList();
                List<Practitioner> allPracticioners = dc.Practitioner.Select(ro => ro).ToList();
                Patient pati;
                int i = 0;
                List<Patient> lstPati = new List<Patient>();
                foreach (var obj in allItems.Where(ro => !localIDs.Contains(ro.N_CLIENT)))
                {

                    try
                    {
                        // i is incremented before the record is built, so records that throw later
                        // still count toward the next batch of 100.
                        i++;
                        pati = new Patient();
                        pati.Pati_Address = obj.RUE + " " + obj.BATIMENT;
                        pati.Pati_AgencyID = agencyID;
                        // Birth years of 1900 or earlier are replaced by the fixed value below
                        // rather than left empty.
                        if (obj.D_NAISSANCE.Year > 1900)
                        {
                            pati.Pati_BirthDate = obj.D_NAISSANCE;
                        }
                        else
                        {
                            pati.Pati_BirthDate = new DateTime(1900, 1, 1);
                        }
                        // The legacy city number becomes the target City_ID string, but only when
                        // it is positive and already in existingCityIDs; otherwise the city stays
                        // unset.
                        if (obj.NUM_VILLE > 0 && existingCityIDs.Any(ro => ro == obj.NUM_VILLE.ToString()))
                        {
                            pati.Pati_CityID = obj.NUM_VILLE.ToString();
                        }
                        pati.Pati_CreatedBy = "system";
                        pati.Pati_CreatedDate = DateTime.Now;
                        var correspondingPracticioner = ReturnPracticionerID(obj.NUM_PRATICIEN, allPracticioners);
                        if (!string.IsNullOrEmpty(correspondingPracticioner))
                        {
                            pati.Pati_PracticionerID = correspondingPracticioner;
                        }
                        // Names pass through RemoveAccents and ToUpper, and FullName joins the
                        // converted first and last names with one space.
                        pati.Pati_FirstName = obj.PRENOM.RemoveAccents().ToUpper();
                        pati.Pati_LastName = obj.NOM.RemoveAccents().ToUpper();
                        pati.Pati_FullName = pati.Pati_FirstName + " " + pati.Pati_LastName;
                        pati.Pati_FirstNameIfDiff = obj.PRENOM_A.RemoveAccents().ToUpper();
                        decimal footSize;
                        // Foot size is parsed from the text of POINTURE and kept only below 100:
                        // 42 is stored, 420 is left unset.
                        if (decimal.TryParse(obj.POINTURE.ToString(), out footSize))
                        {
                            if (footSize < 100)
                            {
                                pati.Pati_FootSize = footSize;
                            }
                        }
                        pati.Pati_Gender = obj.SEX;
                        decimal height;
                        // Height is parsed from RQUE3; non-numeric text or a value of 250 or more
                        // leaves it unset.
                        if (decimal.TryParse(obj.RQUE3, out height))
                        {
                            if (height < 250)
                            {
                                pati.Pati_Height = height;
                            }
                        }

                        pati.Pati_ID = Guid.NewGuid().ToString();
                        pati.Pati_LastNameIfDiff = obj.NOM_A.RemoveAccents().ToUpper();
                        pati.Pati_MailAddress = obj.EMAIL;
                        // Phone numbers of 20 characters or more are dropped rather than cut;
                        // TEL_1 becomes the mobile number and TEL_2 the phone number.
                        if (obj.TEL_1 != null && obj.TEL_1.Length < 20)
                        {
                            pati.Pati_MobileNumber = obj.TEL_1;
                        }
                        if (obj.TEL_2 != null && obj.TEL_2.Length < 20)
                        {
                            pati.Pati_PhoneNumber = obj.TEL_2;
                        }
                        pati.Pati_Podosat6ID = obj.N_CLIENT;
                        pati.Pati_PostCode = obj.CODE_POSTAL;
                        pati.Pati_Profession = obj.PROFESSION;
                        // headQuarterId is read at this moment, so it reflects the agency selected
                        // in the combo now.
                        pati.Pati_HeadQuarterID = headQuarterId;
                        pati.Pati_RemindNote = obj.MOTIF_RAPPEL;
                        // The security number comes from RQUE6.
                        pati.Pati_SecurityNumber = obj.RQUE6;
                        pati.Pati_Sport1 = obj.NUM_SPORT1.ToString();
                        pati.Pati_Sport2 = obj.NUM_SPORT2.ToString();
                        pati.Pati_Title = obj.CIVILITE;
                        // Weights of 250 or more are left unset.
                        if (obj.POIDS< 250)
                        {
                            pati.Pati_Weight = obj.POIDS;
                        }
                        
                            dc.Patient.Add(pati);
                        // With 250 new patients the saves fall at i = 100 and i = 200, and the
                        // final SaveChanges below writes the last 50.
                        if ((i % 100) == 0)
                        {
                            dc.SaveChanges();
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowImportedPatientCount();
                            }));
                        }
                    }
                    catch (Exception exc)
                    {
                        // The exception is caught here and the loop moves on to the next legacy
                        // patient.
                        string mess = exc.Message;
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowImportedPatientCount();
                }));
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                prgPodosat7.Value++;
            }));
        }

        /// <summary>
        /// Returns the ID of the first practitioner with the given legacy number, or an empty
        /// string.
        /// </summary>
        private string ReturnPracticionerID(int p6ID, List<Practitioner> allPracticioners)
        {
            string id = string.Empty;
            Practitioner prac = allPracticioners.Where(ro => ro.Prac_Podosat6ID == p6ID).FirstOrDefault();
            if (prac != null)
            {
                id = prac.Prac_ID;
            }
            return id;
        }

        private string ReturnPathologieID(string p6ID, List<Pathology> allPathologies)
        {
            string id = string.Empty;
            Pathology prac = allPathologies.Where(ro => ro.Path_Podosat6ID == p6ID).FirstOrDefault();
            if (prac != null)
            {
                id = prac.Path_ID;
            }
            return id;
        }

        private string ReturnPrescriberID(int p6ID, List<Prescriber> allPrescribers)
        {
            string id = string.Empty;
            Prescriber med = allPrescribers.Where(ro => ro.Pres_Podosat6ID == p6ID).FirstOrDefault();
            if (med != null)
            {
                id = med.Pres_ID;
            }
            return id;
        }

        /// <summary>
        /// Pathologies: the legacy numeric ID is stored as a string, so the filter compares
        /// PATHOLOGIE_ID.ToString() with the stored values.
        /// </summary>
        private void InsertPathologies(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<string> localIDs = dc.Pathology.Select(ro => ro.Path_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Pathologie>).Where(ro => !localIDs.Contains(ro.PATHOLOGIE_ID.ToString())))
                {
                    Pathology path = new Pathology();
                    path.Path_ID = Guid.NewGuid().ToString();
                    path.Path_Name = obj.PATHOLOGIE;
                    path.Path_Podosat6ID = obj.PATHOLOGIE_ID.ToString();
                    dc.Pathology.Add(path);
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Practitioners keyed by NUM_PRATICIEN, attached to the selected agency and headquarter
        /// and marked 'active'. Legacy numbers for colour, city and speciality are stored in their
        /// string form; unlike for patients, the city number is copied without checking
        /// existingCityIDs.
        /// </summary>
        private void InsertPracticionner(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.Practitioner.Select(ro => ro.Prac_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Praticien>).Where(ro => !localIDs.Contains(ro.NUM_PRATICIEN)))
                {
                    Practitioner pract = new Practitioner();
                    pract.Prac_Address1 = obj.ADRESSE1;
                    pract.Prac_Address2 = obj.ADRESSE2;
                    pract.Prac_AgencyID = agencyID;
                    pract.Prac_AgendaColor = obj.COULEUR.ToString();
                    pract.Prac_CityID = obj.NUM_VILLE.ToString();
                    pract.Prac_CreatedBy = "system";
                    pract.Prac_CreatedDate = DateTime.Now;
                    pract.Prac_Fax = obj.FAX;
                    pract.Prac_FirstName = obj.PRENOM;
                    pract.Prac_FullName = obj.PRENOM + " " + obj.NOM;
                    pract.Prac_ID = Guid.NewGuid().ToString();
                    pract.Prac_IDNumber = obj.NAGREMNT;
                    pract.Prac_Language = obj.CULTURE;
                    pract.Prac_LastName = obj.NOM;
                    pract.Prac_Login = obj.LOGIN;
                    pract.Prac_MailAddress = obj.EMAIL;
                    pract.Prac_MobileNumber = obj.TEL2;
                    // The target stores the output of MD5Helper.CalculateMD5Hash for the legacy
                    // password, not the legacy value itself.
                    pract.Prac_Password = MD5Helper.CalculateMD5Hash(obj.PASSWORD);
                    pract.Prac_PhoneNumber = obj.TEL1;
                    pract.Prac_Podosat6ID = obj.NUM_PRATICIEN;
                    pract.Prac_PostCode = obj.CODE_P;
                    pract.Prac_Speciality = obj.NUM_SPECIALITE.ToString();
                    pract.Prac_Status = "active";
                    pract.Prac_Title = obj.CIVILITE;
                    pract.Prac_Type = obj.TYPE;
                    pract.Prac_HeadQuarterID = headQuarterId;
                    dc.Practitioner.Add(pract);
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Prescribers built from legacy Medecin rows keyed by NUM_MEDECIN. Both address lines are
        /// joined with a space, and the city is set only when it is in existingCityIDs, as for
        /// patients.
        /// </summary>
        private void InsertMedecins(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.Prescriber.Select(ro => ro.Pres_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Medecin>).Where(ro => !localIDs.Contains(ro.NUM_MEDECIN)))
                {
                    Prescriber pres = new Prescriber();
                    pres.Pres_Address1 = obj.ADRESSE1 + " " + obj.ADRESSE2;
                    if (obj.NUM_VILLE > 0 && existingCityIDs.Any(ro => ro == obj.NUM_VILLE.ToString()))
                    {
                        pres.Pres_CityID = obj.NUM_VILLE.ToString();
                    }
                    pres.Pres_CreatedBy = "system";
                    pres.Pres_CreatedDate = DateTime.Now;
                    pres.Pres_Fax = obj.FAX;
                    pres.Pres_FirstName = obj.PRENOM;
                    pres.Pres_FullName = obj.PRENOM + " " + obj.NOM;
                    pres.Pres_ID = Guid.NewGuid().ToString();
                    pres.Pres_IDNumber = obj.NAGREMNT;
                    pres.Pres_LastName = obj.NOM;
                    pres.Pres_MailAddress = obj.EMAIL;
                    pres.Pres_SecondPhoneNumber = obj.TEL2;
                    pres.Pres_PhoneNumber = obj.TEL1;
                    pres.Pres_Podosat6ID = obj.NUM_MEDECIN;
                    pres.Pres_PostCode = obj.CODE_P;
                    pres.Pres_Remark = obj.MEMO;
                    // The speciality number is stored as a string in the profession field.
                    pres.Pres_Profession = obj.NUM_SPECIALITE.ToString();
                    pres.Pres_Title = obj.CIVILITE;
                    dc.Prescriber.Add(pres);
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Imports legacy rubrics as interrogatory headers, applying the pairings made in the panel
        /// (matchs). An unpaired rubric becomes a new header coded with its LIB_RUBRIQUE. A paired
        /// rubric is merged into the header coded with the paired exam code: that header is created
        /// if absent, otherwise only its legacy ID is replaced by the rubric's, so ReturnHeaderID
        /// later sends that rubric's motifs and answers to the exam header. Each newly created
        /// header also gets a Parameter row set to 'true'.
        /// </summary>
        private void InsertRubriques(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                // Rubrics whose ID is already a header's legacy ID are skipped, including rubrics
                // merged into an exam header in an earlier run.
                List<int?> localIds = dc.InterrogatoryHeader.Select(ro => ro.Inhe_Podosat6ID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.Rubrique>).Where(ro => !localIds.Contains(ro.RUBRIQUE_ID)))
                {

                    // Pairings hold codes as strings, so the rubric ID is compared through
                    // ToString. The 'Aucun' choice is stored with RubriqueCode '0', which only a
                    // rubric with ID 0 would match.
                    var matchedExam = matchs.FirstOrDefault(ro => ro.RubriqueCode == obj.RUBRIQUE_ID.ToString());

                    if (matchedExam == null)
                    {
                        var header = new InterrogatoryHeader();
                        header.Inhe_Code = obj.LIB_RUBRIQUE;
                        header.Inhe_CreatedBy = "system";
                        header.Inhe_CreatedDate = DateTime.Now;
                        header.Inhe_ID = Guid.NewGuid().ToString();
                        header.Inhe_Podosat6ID = obj.RUBRIQUE_ID;
                        header.Inhe_Text = obj.TEXTE_RUBRIQUE;
                        header.Inhe_AgencyID = agencyID;
                        dc.InterrogatoryHeader.Add(header);
                        // The parameter row is named by the header's ID and scoped to the selected
                        // agency and the profile of Tools.CurrentPrat.
                        dc.Parameter.Add(new Parameter()
                        {
                            Param_AgencyID = agencyID,
                            Param_CreatedBy = "system",
                            Param_CreatedDate = DateTime.Now,
                            Param_ID = Guid.NewGuid().ToString(),
                            Param_Name = header.Inhe_ID,
                            Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID,
                            Param_Value = "true"
                        });
                    }
                    else
                    {
                        // This query goes to the database, so it sees headers saved before this
                        // inserter started but not headers added to the context earlier in this
                        // loop.
                        var header = dc.InterrogatoryHeader.Where(ro => ro.Inhe_Code == matchedExam.ExamenCode).FirstOrDefault();
                        if (header == null)
                        {
                            header = new InterrogatoryHeader();
                            header.Inhe_Code = matchedExam.ExamenCode;
                            header.Inhe_CreatedBy = "system";
                            header.Inhe_CreatedDate = DateTime.Now;
                            header.Inhe_ID = Guid.NewGuid().ToString();
                            header.Inhe_Podosat6ID = obj.RUBRIQUE_ID;
                            header.Inhe_Text = obj.TEXTE_RUBRIQUE;
                            header.Inhe_AgencyID = agencyID;
                            dc.InterrogatoryHeader.Add(header);
                            dc.Parameter.Add(new Parameter()
                            {
                                Param_AgencyID = agencyID,
                                Param_CreatedBy = "system",
                                Param_CreatedDate = DateTime.Now,
                                Param_ID = Guid.NewGuid().ToString(),
                                Param_Name = header.Inhe_ID,
                                Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID,
                                Param_Value = "true"
                            });
                        }
                        else
                        {
                            // Existing exam header: its legacy ID is overwritten with the rubric
                            // ID, and the SaveChanges below writes the change.
                            header.Inhe_Podosat6ID = obj.RUBRIQUE_ID;
                        }
                    }

                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Appointment types keyed by CODE_TYPE and visited in label order. Durations go through
        /// Convert.ToInt16, which throws for values outside the short range.
        /// </summary>
        private void InsertRdvT(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> localIDs = dc.AppointmentType.Select(ro => ro.Apty_PodosatID).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.RDVT>).OrderBy(ro => ro.LIB_TYPE))
                {
                    if (!localIDs.Contains(obj.CODE_TYPE))
                    {
                        AppointmentType appoType = new AppointmentType();
                        appoType.Apty_CreatedBy = "system";
                        appoType.Apty_CreatedDate = DateTime.Now;
                        appoType.Apty_Duration = Convert.ToInt16(obj.DURATION);
                        appoType.Apty_Label = obj.LIB_TYPE;
                        appoType.Apty_PodosatID = obj.CODE_TYPE;
                        appoType.Apty_ID = Guid.NewGuid().ToString();
                        dc.AppointmentType.Add(appoType);
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Sports go into CustomCaption under the family 'Pati_Sport', deduplicated by code against
        /// captions of that family whose Capt_Deleted is null. The same legacy label is copied into
        /// all ten language columns. Capt_Order numbers only the newly added sports in alphabetical
        /// order, starting from 0 at each run: if Golf and Tennis are new they get 0 and 1,
        /// whatever orders the existing sports have.
        /// </summary>
        private void InsertSports(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<CustomCaption> exitingSports = dc.CustomCaption.Where(ro => ro.Capt_Family == "Pati_Sport" && ro.Capt_Deleted == null).ToList();
                List<global::Podosat6DataProvider.Entity.Sport> allSports = (item.List as List<global::Podosat6DataProvider.Entity.Sport>);
                CustomCaption customCaptionItem;
                short order = 0;
                foreach (var obj in allSports.OrderBy(ro => ro.LIB_SPORT))
                {
                    // The code comparison uses the string form of NUM_SPORT, which is also how
                    // patients store their sports in Pati_Sport1 and Pati_Sport2.
                    if (exitingSports.Where(ro => ro.Capt_Code == obj.NUM_SPORT.ToString() && ro.Capt_Family == "Pati_Sport").Count() == 0)
                    {
                        customCaptionItem = new CustomCaption();
                        customCaptionItem.Capt_Code = obj.NUM_SPORT.ToString();
                        customCaptionItem.Capt_ID = Guid.NewGuid().ToString();
                        customCaptionItem.Capt_FR = obj.LIB_SPORT;
                        customCaptionItem.Capt_EN = obj.LIB_SPORT;
                        customCaptionItem.Capt_CS = obj.LIB_SPORT;
                        customCaptionItem.Capt_ES = obj.LIB_SPORT;
                        customCaptionItem.Capt_DE = obj.LIB_SPORT;
                        customCaptionItem.Capt_IT = obj.LIB_SPORT;
                        customCaptionItem.Capt_NL = obj.LIB_SPORT;
                        customCaptionItem.Capt_PL = obj.LIB_SPORT;
                        customCaptionItem.Capt_PT = obj.LIB_SPORT;
                        customCaptionItem.Capt_TR = obj.LIB_SPORT;
                        customCaptionItem.Capt_Order = order;
                        customCaptionItem.Capt_Family = "Pati_Sport";
                        dc.CustomCaption.Add(customCaptionItem);
                        order++;
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Specialities follow the InsertSports scheme under the family 'speciality', coded by
        /// NUM_SPECIALITE; practitioners and prescribers store the same numbers as strings.
        /// </summary>
        private void InsertSpecialitites(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<CustomCaption> exitingSpecialities = dc.CustomCaption.Where(ro => ro.Capt_Family == "speciality" && ro.Capt_Deleted == null).ToList();
                List<global::Podosat6DataProvider.Entity.Specialite> allSpecialities = (item.List as List<global::Podosat6DataProvider.Entity.Specialite>);
                CustomCaption customCaptionItem;
                short order = 0;
                foreach (var obj in allSpecialities.OrderBy(ro => ro.LIB_SPECIALITE))
                {
                    if (exitingSpecialities.Where(ro => ro.Capt_Code == obj.NUM_SPECIALITE.ToString() && ro.Capt_Family == "speciality").Count() == 0)
                    {
                        customCaptionItem = new CustomCaption();
                        customCaptionItem.Capt_Code = obj.NUM_SPECIALITE.ToString();
                        customCaptionItem.Capt_ID = Guid.NewGuid().ToString();
                        customCaptionItem.Capt_FR = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_EN = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_CS = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_ES = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_DE = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_IT = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_NL = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_PL = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_PT = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_TR = obj.LIB_SPECIALITE;
                        customCaptionItem.Capt_Family = "speciality";
                        customCaptionItem.Capt_Order = order;
                        dc.CustomCaption.Add(customCaptionItem);
                        order++;
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Appointment statuses under the family 'Appo_Status', deduplicated like sports but taken
        /// in source order and given no Capt_Order.
        /// </summary>
        private void InsertRdvStatus(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<CustomCaption> exitingStatus = dc.CustomCaption.Where(ro => ro.Capt_Family == "Appo_Status" && ro.Capt_Deleted == null).ToList();
                List<global::Podosat6DataProvider.Entity.RdvStatus> allStatus = (item.List as List<global::Podosat6DataProvider.Entity.RdvStatus>);
                CustomCaption customCaptionItem;
                foreach (var obj in allStatus)
                {
                    if (exitingStatus.Where(ro => ro.Capt_Code == obj.CODE_STATUS.ToString() && ro.Capt_Family == "Appo_Status").Count() == 0)
                    {
                        customCaptionItem = new CustomCaption();
                        customCaptionItem.Capt_Code = obj.CODE_STATUS.ToString();
                        customCaptionItem.Capt_ID = Guid.NewGuid().ToString();
                        customCaptionItem.Capt_FR = obj.LIB_STATUS;
                        customCaptionItem.Capt_EN = obj.LIB_STATUS;
                        customCaptionItem.Capt_CS = obj.LIB_STATUS;
                        customCaptionItem.Capt_ES = obj.LIB_STATUS;
                        customCaptionItem.Capt_DE = obj.LIB_STATUS;
                        customCaptionItem.Capt_IT = obj.LIB_STATUS;
                        customCaptionItem.Capt_NL = obj.LIB_STATUS;
                        customCaptionItem.Capt_PL = obj.LIB_STATUS;
                        customCaptionItem.Capt_PT = obj.LIB_STATUS;
                        customCaptionItem.Capt_TR = obj.LIB_STATUS;
                        customCaptionItem.Capt_Family = "Appo_Status";
                        dc.CustomCaption.Add(customCaptionItem);
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Professions under the family 'profession', using the sports scheme: ordered by label,
        /// with Capt_Order counting new items from 0.
        /// </summary>
        private void InsertProfessions(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<CustomCaption> exitingProfessions = dc.CustomCaption.Where(ro => ro.Capt_Family == "profession" && ro.Capt_Deleted == null).ToList();
                List<global::Podosat6DataProvider.Entity.Profession> allProfessions = (item.List as List<global::Podosat6DataProvider.Entity.Profession>);
                CustomCaption customCaptionItem;
                short order = 0;
                foreach (var obj in allProfessions.OrderBy(ro => ro.LIB_PROFESSION))
                {
                    if (exitingProfessions.Where(ro => ro.Capt_Code == obj.NUM_PROFESSION.ToString() && ro.Capt_Family == "profession").Count() == 0)
                    {
                        customCaptionItem = new CustomCaption();
                        customCaptionItem.Capt_Code = obj.NUM_PROFESSION.ToString();
                        customCaptionItem.Capt_ID = Guid.NewGuid().ToString();
                        customCaptionItem.Capt_FR = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_EN = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_CS = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_ES = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_DE = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_IT = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_NL = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_PL = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_PT = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_TR = obj.LIB_PROFESSION;
                        customCaptionItem.Capt_Family = "profession";
                        customCaptionItem.Capt_Order = order;
                        dc.CustomCaption.Add(customCaptionItem);
                        order++;
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        private void btnSynchronise_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void txtIniFilePath_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps headQuarterId in step with the combo. The 'none' placeholder is built without a
        /// headquarter, so selecting it sets the field to null.
        /// </summary>
        private void cmbAgency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbAgency.SelectedItem != null)
            {
                headQuarterId = (cmbAgency.SelectedItem as Agency).Agen_HeadQuarterID;
            }
        }

        /// <summary>
        /// Civilities under the family 'title', deduplicated by NUM_CIVILITE among titles whose
        /// Capt_Deleted is null, with no ordering.
        /// </summary>
        private void InsertGenders(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<CustomCaption> exitingTitles = dc.CustomCaption.Where(ro => ro.Capt_Family == "title" && ro.Capt_Deleted == null).ToList();
                List<global::Podosat6DataProvider.Entity.Civilite> allTitles = (item.List as List<global::Podosat6DataProvider.Entity.Civilite>);
                CustomCaption customCaptionItem;
                foreach (var obj in allTitles)
                {
                    if (exitingTitles.Where(ro => ro.Capt_Code == obj.NUM_CIVILITE.ToString() && ro.Capt_Family == "title").Count() == 0)
                    {
                        customCaptionItem = new CustomCaption();
                        customCaptionItem.Capt_Code = obj.NUM_CIVILITE.ToString();
                        customCaptionItem.Capt_ID = Guid.NewGuid().ToString();
                        customCaptionItem.Capt_FR = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_EN = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_CS = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_ES = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_DE = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_IT = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_NL = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_PL = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_PT = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_TR = obj.LIB_CIVILITE;
                        customCaptionItem.Capt_Family = "title";
                        dc.CustomCaption.Add(customCaptionItem);
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Generic captions copied as they are. The duplicate check runs on the family and code
        /// pair against every existing caption, deleted ones included, and only the FR, EN, ES and
        /// CS texts are copied.
        /// </summary>
        private void InsertCustomCaptions(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<CustomCaption> existingCustomCaptions = dc.CustomCaption.Select(ro => ro).ToList();
                foreach (var obj in (item.List as List<global::Podosat6DataProvider.Entity.P6CustomCaption>))
                {
                    if (existingCustomCaptions.Where(ro => ro.Capt_Family == obj.CAPT_FAMILY && ro.Capt_Code == obj.CAPT_CODE).Count() == 0)
                    {
                        var newCaption = new CustomCaption();
                        newCaption.Capt_Code = obj.CAPT_CODE;
                        newCaption.Capt_CS = obj.CAPT_CS;
                        newCaption.Capt_EN = obj.CAPT_EN;
                        newCaption.Capt_ES = obj.CAPT_ES;
                        newCaption.Capt_Family = obj.CAPT_FAMILY;
                        newCaption.Capt_FR = obj.CAPT_FR;
                        newCaption.Capt_ID = Guid.NewGuid().ToString();
                        dc.CustomCaption.Add(newCaption);
                    }
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Banks keyed by NUM_BANQUE; act lines later find them by name through ReturnBankID.
        /// </summary>
        private void InsertBanks(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<int?> lstBankIDs = dc.Bank.Select(ro => ro.Bank_Podosat6ID).ToList();
                foreach (var bank in (item.List as List<global::Podosat6DataProvider.Entity.P6Bank>).Where(ro => !lstBankIDs.Contains(ro.NUM_BANQUE)))
                {
                    Bank b = new Bank();
                    b.Bank_Name = bank.LIB_BANQUE;
                    b.Bank_Podosat6ID = bank.NUM_BANQUE;
                    b.Bank_ID = Guid.NewGuid().ToString();
                    b.Bank_CreatedBy = "system";
                    b.Bank_CreatedDate = DateTime.Now;
                    dc.Bank.Add(b);
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Acts keyed by their legacy code, which is a string, so the Contains filter compares
        /// strings; ReturnActeID later links act lines through the same code.
        /// </summary>
        private void InsertActs(Podosat6Result item)
        {
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                List<string> actIDs = dc.Acte.Select(ro => ro.Acte_Podosat6ID).ToList();
                foreach (var act in (item.List as List<global::Podosat6DataProvider.Entity.P6Acte>).Where(ro => !actIDs.Contains(ro.CODE_ACTE)))
                {
                    Acte acte = new Acte();
                    acte.Acte_CreatedBy = "system";
                    acte.Acte_CreatedDate = DateTime.Now;
                    acte.Acte_Description = act.LIB_ACTE;
                    acte.Acte_Podosat6ID = act.CODE_ACTE;
                    acte.Acte_TTC = act.TTC_ACTE;
                    acte.Acte_ID = Guid.NewGuid().ToString();
                    dc.Acte.Add(acte);
                }
                dc.SaveChanges();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    prgPodosat7.Value++;
                }));
            }
        }

        /// <summary>
        /// Exam-to-rubric pairings chosen in the panel, at most one per exam code because Rb_Click
        /// replaces an exam's pairing when a rubric is checked. InsertRubriques reads them later on
        /// a worker thread.
        /// </summary>
        List<P7DataCenter.Models.ExamenInterrogatoryMatchVM> matchs = new List<P7DataCenter.Models.ExamenInterrogatoryMatchVM>();
        /// <summary>
        /// Shows the rubric choices for the exam whose button was clicked: one radio button per
        /// legacy rubric, sorted by text and checked when matchs pairs it with this exam, plus an
        /// 'Aucun' button at the top with code '0', checked when no rubric is. Each button reports
        /// to Rb_Click.
        /// </summary>
        private void radioButton_Click(object sender)
        {
            // The exam code comes from the clicked button's Tag.
            var examCode = (sender as PodosatControls.PodosatRadioButton).Tag.ToString();
            // The previous exam's rubric buttons are discarded, so the checked states are rebuilt
            // from matchs each time.
            spRubriques.Children.Clear();
            bool atLeastOneChecked = false;
            foreach (var rub in AllRubriques.OrderBy(ro => ro.TEXTE_RUBRIQUE))
            {
                var newRB = new PodosatControls.PodosatRadioButton();
                newRB.Margin = new Thickness(5);
                newRB.Uid = rub.TEXTE_RUBRIQUE;
                newRB.Code = rub.RUBRIQUE_ID.ToString();
                newRB.HorizontalAlignment = HorizontalAlignment.Stretch;
                newRB.Checked = matchs.Any(ro => ro.ExamenCode == examCode && ro.RubriqueCode == rub.RUBRIQUE_ID.ToString());
                if (newRB.Checked)
                {
                    atLeastOneChecked = true;
                }
                newRB.Click += Rb_Click;
                spRubriques.Children.Add(newRB);
            }
            var noneButton = new PodosatControls.PodosatRadioButton();
            noneButton.Margin = new Thickness(5);
            noneButton.Uid = "Aucun";
            noneButton.Code = "0";
            noneButton.Checked = !atLeastOneChecked;
            noneButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            noneButton.Click += Rb_Click;
            spRubriques.Children.Insert(0, noneButton);
        }

        /// <summary>
        /// Records a rubric choice for the exam whose button is checked in spExamens, then relabels
        /// that exam button. Checking a rubric replaces any earlier pairing for the exam;
        /// unchecking removes only the pair with that rubric.
        /// </summary>
        private void Rb_Click(object sender)
        {
            string examCode = "";
            // If no exam button is checked, examCode stays empty and the pairing is stored under
            // an empty code.
            foreach (PodosatControls.PodosatRadioButton rb in spExamens.Children)
            {
                if (rb.Checked)
                {
                    examCode = rb.Tag.ToString();
                    break;
                }
            }
            if ((sender as PodosatControls.PodosatRadioButton).Checked)
            {
                foreach (var item in matchs.Where(ro => ro.ExamenCode == examCode).ToList())
                {
                    matchs.Remove(item);
                }
                // The 'Aucun' button is stored as a pairing too, with RubriqueCode '0'.
                matchs.Add(new P7DataCenter.Models.ExamenInterrogatoryMatchVM() { ExamenCode = examCode, RubriqueCode = (sender as PodosatControls.PodosatRadioButton).Code.ToString() });
            }
            else
            {
                var item = matchs.FirstOrDefault(ro => ro.ExamenCode == examCode && ro.RubriqueCode == (sender as PodosatControls.PodosatRadioButton).Code);
                if (item != null)
                {
                    matchs.Remove(item);
                }
            }

            // Label update: when the exam has no pairing with this rubric other than '0', its Uid
            // goes back to its Code; otherwise it becomes the Code with the rubric's Uid in
            // brackets, so code EX1 and rubric text Douleurs give 'EX1 (Douleurs)'.
            if (matchs.FirstOrDefault(ro => ro.ExamenCode == examCode && ro.RubriqueCode != "0" && ro.RubriqueCode == (sender as PodosatControls.PodosatRadioButton).Code) == null)
            {
                foreach (PodosatControls.PodosatRadioButton rb in spExamens.Children)
                {
                    if (rb.Checked)
                    {
                        rb.Uid = rb.Code;
                        break;
                    }
                }
            }
            else
            {
                var sel = (sender as PodosatControls.PodosatRadioButton).Uid;
                foreach (PodosatControls.PodosatRadioButton rb in spExamens.Children)
                {
                    if (rb.Checked)
                    {
                        rb.Uid = rb.Code + " (" + sel + ")";
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Closes the pairing panel and starts the fetch on a worker thread with the current
        /// pairings.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            grdInterrogatory.Visibility = Visibility.Collapsed;
            Task.Run(() => { GetPodosatData(); });
        }

        /// <summary>
        /// Same as saving but discards every pairing first, so InsertRubriques creates a separate
        /// header for each new rubric.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            matchs.Clear();
            grdInterrogatory.Visibility = Visibility.Collapsed;
            Task.Run(() => { GetPodosatData(); });
        }
    }
}
