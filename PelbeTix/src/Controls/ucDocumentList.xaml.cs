/*
 * Fills a patient document browser with five lists (anamnesis attachments, exam snapshots,
 * appointment reports, imported files and Podosat files), each built by scanning folders and
 * handed to its list control as DocumentInfo items. UserControl_Loaded sets the captions and then
 * calls LoadDocuments, which runs every loader only when Tools.CurrentPatient is set, since the
 * patient ID forms part of most of the paths. Selections in any list are passed on through
 * DocumentSelected. After the add-document dialog closes with a true result, only the imported
 * list is reloaded.
 */
using PelbeTix.Model;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PelbeTix.Controls {
    /// <summary>
    /// Interaction logic for ucDocumentList.xaml
    /// </summary>
    public partial class ucDocumentList : UserControl {
        /// <summary>
        /// Compared against lower-cased extensions, so entries must stay lower case; "scan.PDF"
        /// matches ".pdf".
        /// </summary>
        string[] AllowedExtensions = new string[] { ".pdf", ".docx", ".jpg", ".jpeg", ".png", ".bmp", ".txt" };
        public delegate void DocumentSelectedEventHandler(DocumentInfo info);
        /// <summary>
        /// Raised with whichever DocumentInfo a child list reports through de_DocumentSelected.
        /// </summary>
        public event DocumentSelectedEventHandler DocumentSelected;


        public ucDocumentList() {
            this.InitializeComponent();
            // Only this constructor moves the add button; the other keeps the margin from the
            // markup.
            btnAddDocument.Margin = new Thickness(15, 0, 0, 15);
        }
        public ucDocumentList(bool patientPage = false) {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Every caption lookup below takes the language code, so a default is set before
                // the first one.
                if (Tools.CurrentLanguage == null) {
                    Tools.CurrentLanguage = "FR";
                }

                deReports.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "deReports");
                deAnamnesis.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "deAnamnesis");
                deExamPhotos.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "deExamPhotos");
                deImportedImages.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "deImported");
                dePodosat.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "dePodosat");

                LoadDocuments();


                // Adding a document needs a patient, so the button is hidden when none is chosen.
                if (Tools.CurrentPatient == null) {
                    btnAddDocument.Visibility = Visibility.Collapsed;
                }


            } catch (Exception) {

            }

        }
        private void LoadDocuments() {
            try {
                // Each loader uses Tools.CurrentPatient.Pati_ID or the document root, so nothing
                // loads without a patient and each list keeps its previous contents.
                if (Tools.CurrentPatient != null) {
                    LoadAnamnesisDocuments();
                    LoadExamPhotos();
                    LoadReports();
                    LoadUploadedDocuments();
                    LoadPodosatDocuments();
                }
            } catch (Exception ex) {
                LogManager.ParseError(ex, "LoadDocuments", false);
            }
        }
       
        /// <summary>
        /// Public, and it needs Tools.CurrentPatient to be set, because it reads its Pati_ID. Only
        /// the files directly in the folder are listed, not those in subfolders.
        /// </summary>
        public void LoadPodosatDocuments() {
            string morePrefix = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "file");
            List<DocumentInfo> lst = new List<DocumentInfo>();
            string podosatDocumentsRoot = Path.Combine(Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, "PodosatDocuments");
            if (Directory.Exists(podosatDocumentsRoot)) {
                foreach (string file in Directory.GetFiles(podosatDocumentsRoot)) {
                    if (AllowedExtensions.Contains(Path.GetExtension(file).ToLower())) {
                        // The description is the "file" caption, a space, then the extension
                        // without its dot and with its case kept, so "scan.PDF" gives the caption
                        // plus " PDF".
                        lst.Add(new DocumentInfo { DocumentPath = file, Informations = morePrefix + " " + Path.GetExtension(file).Replace(".", ""), FriendlyName = Path.GetFileName(file) });
                    }
                }
            }
            dePodosat.DocumentList = lst;
        }
        /// <summary>
        /// Works the same way as LoadPodosatDocuments, but reads the UploadedDocuments folder and
        /// fills the imported list. AddDoc_Closed calls it again after an upload.
        /// </summary>
        public void LoadUploadedDocuments() {
            string morePrefix = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "file");
            List<DocumentInfo> lst = new List<DocumentInfo>();
            string uploadedDocumentsRoot = Path.Combine(Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, "UploadedDocuments");
            if (Directory.Exists(uploadedDocumentsRoot)) {
                foreach (string file in Directory.GetFiles(uploadedDocumentsRoot)) {
                    if (AllowedExtensions.Contains(Path.GetExtension(file).ToLower())) {
                        lst.Add(new DocumentInfo { DocumentPath = file, Informations = morePrefix + " " + Path.GetExtension(file).Replace(".", ""), FriendlyName = Path.GetFileName(file) });
                    }
                }
            }
            deImportedImages.DocumentList = lst;
        }

        private void LoadReports() {
            string reportPrefix = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "motif");

            List<DocumentInfo> lst = new List<DocumentInfo>();
            if (Directory.Exists(Tools.AppointmentRoot)) {
                // Each subfolder name is used as the appointment key. Its Documents files are
                // listed only when the lookup returns an appointment, so folders with no matching
                // appointment are skipped.
                foreach (string item in Directory.GetDirectories(Tools.AppointmentRoot)) {
                    string reportsRoot = Path.Combine(item, "Documents");

                    if (Directory.Exists(reportsRoot)) {
                        AppointmentDisplayVM appt = PodosatDataProvider.GetAppointmentDisplayForDocuments(Path.GetFileName(item));
                        if (appt != null) {
                            foreach (string file in Directory.GetFiles(reportsRoot)) {
                                if (AllowedExtensions.Contains(Path.GetExtension(file).ToLower())) {
                                    // The description joins the practitioner, the start date
                                    // formatted with Tools.DateFormat and the file name. The title
                                    // is the "motif" caption followed by the appointment type, so
                                    // every file of one appointment shows the same title.
                                    lst.Add(new DocumentInfo { DocumentPath = file, Informations = appt.Practitioner + ", " + string.Format(Tools.DateFormat, appt.StartDate) + ", " + Path.GetFileName(file), FriendlyName = reportPrefix + appt.AppointmentType });
                                }
                            }
                        }
                    }
                }
            }

            deReports.DocumentList = lst;
        }

        private void LoadExamPhotos() {
            List<DocumentInfo> lst = new List<DocumentInfo>();
            if (Directory.Exists(Tools.AppointmentRoot)) {
                string photoFile = "";
                // The folders nest as appointment, Examinations, exam type, a further level,
                // Snapshots, then one folder per snapshot.
                foreach (string appt in Directory.GetDirectories(Tools.AppointmentRoot)) {
                    string examRoot = Path.Combine(appt, "Examinations");
                    if (Directory.Exists(examRoot)) {

                        foreach (string e in Directory.GetDirectories(examRoot)) {
                            string examType = GetExamType(Path.GetFileName(e));
                            foreach (string ss in Directory.GetDirectories(e)) {
                                photoFile = Path.Combine(ss, "Snapshots");
                                if (Directory.Exists(photoFile)) {
                                    foreach (string snapShot in Directory.GetDirectories(photoFile)) {

                                        string snapshotName = Path.GetFileName(snapShot);
                                        // Only the photo that the exams write is listed for each
                                        // snapshot. Other images in the folder are ignored.
                                        string snapshotPhoto = Path.Combine(snapShot, "Snapshot.jpg");
                                        if (File.Exists(snapshotPhoto)) {
                                            // The description is the exam caption, a hyphen and
                                            // the first ten characters of the snapshot folder name
                                            // with underscores made hyphens, so "ab_cd_efgh_x"
                                            // gives "ab-cd-efgh". The name must be at least ten
                                            // characters long for Substring to succeed.
                                            lst.Add(new DocumentInfo { DocumentPath = snapshotPhoto, Informations = examType + "-" + snapshotName.Substring(0, 10).Replace("_", "-"), FriendlyName = "Image" + Path.GetExtension(snapshotPhoto) });
                                        }

                                    }

                                }
                            }


                        }
                    }

                }
            }
            deExamPhotos.DocumentList = lst;
        }

        /// <summary>
        /// Maps an exam folder name to a caption code in the ExamImages family, for example "Back"
        /// to "Dos", and puts the "examof" caption in front. An unknown folder name returns "" with
        /// no prefix.
        /// </summary>
        private string GetExamType(string item) {
            string res = "";
            if (item == "Back") {
                res = "Dos";
            } else if (item == "Front") {
                res = "Face";
            } else if (item == "Marche") {
                res = "Marche";
            } else if (item == "Pedicure") {
                res = "Pedicurie";
            } else if (item == "Podoscopic") {
                res = "Podoscopique";
            } else if (item == "Plumbline") {
                res = "FilaPlomb";
            } else if (item == "Shoes") {
                res = "Chaussure";

            } else {
                return "";
            }

            return PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "examof") + PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "ExamImages", res);
        }
        private void LoadAnamnesisDocuments() {

            List<DocumentInfo> lst = new List<DocumentInfo>();

            // Only events that name a document are used. The file is looked up under
            // PatientEventDocuments, in the event's ID folder.
            foreach (PatientEvents item in PodosatDataProvider.GetEventsOfPatient(Tools.CurrentPatient.Pati_ID)) {
                if (!string.IsNullOrEmpty(item.Event_DocumentPath)) {
                    string filePath = Path.Combine(Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, "PatientEventDocuments", item.Event_ID, item.Event_DocumentPath);
                    if (File.Exists(filePath) && AllowedExtensions.Contains(Path.GetExtension(filePath).ToLower())) {
                        string eventType = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "EventType", item.Event_Type);
                        // No FriendlyName is set here, so these entries carry only the event type
                        // caption as their description.
                        lst.Add(new DocumentInfo { DocumentPath = filePath, Informations = eventType });
                    }


                }

            }
            deAnamnesis.DocumentList = lst;
        }

        private void de_DocumentSelected(DocumentInfo info) {
            // Passes on a selection from any child list, and does nothing when no one has
            // subscribed.
            if (DocumentSelected != null) {
                DocumentSelected(info);
            }

        }

        private void btnAddDocument_Click(object sender, RoutedEventArgs e) {
            wndAddDocument wnd = new wndAddDocument();
            // The handler is attached before ShowDialog, which blocks, so it is in place when the
            // window closes.
            wnd.Closed += AddDoc_Closed;
            wnd.ShowDialog();
        }

        private void AddDoc_Closed(object sender, System.EventArgs e) {
            // A null DialogResult counts as false, so closing the window without confirming leaves
            // the list as it is.
            if ((sender as Window).DialogResult.GetValueOrDefault()) {
                LoadUploadedDocuments();
            }

        }
    }
}
