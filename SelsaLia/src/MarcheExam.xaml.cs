/*
 * Drives the screen for one walking examination record (EX_Marche). The constructor loads the
 * record by ID, or inserts a new one, and then copies its side codes and comment texts onto the
 * toggles, foot images and labels. Each finding is a string: "G" lights the left side, "D" the
 * right, "GD" both, and null, empty or any other value counts as unset. The left/right click
 * handlers rewrite these codes and keep four groups of findings mutually exclusive per side, then
 * call UpdateAndSaveScreen, which stamps the updater, saves the record, renders the exam panel
 * into the exam folder, notifies the parent and locks the consultation. UserControl_Loaded must
 * run before anything that touches snapshots, because it builds ExamPath and SnapshotRoot, under
 * which each photo gets its own time-stamped folder holding Snapshot.jpg and Comment.txt.
 */
using P7DataCenter;
using PodosatControls;
using SelsaLia.CustomClasses;
using PodosatLogManager;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using LanbeTo.ClientPart;
using System.Windows.Media.Animation;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Examinations;
using PodosatControls.SecondaryControls.Camera;
using PodosatControls.SecondaryControls.Validation;

namespace SelsaLia
{
    public partial class MarcheExam : UserControl
    {
        /// <summary>
        /// Backing field for ReadOnly. The setter also rearranges the layout, so assign the
        /// property rather than this field whenever the visible mode should follow.
        /// </summary>
        private bool _readOnly = false;
        /// <summary>
        /// Active le mode consultation avec la possibilité d'ouvrir, comparer et imprimer
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            // Touches named XAML elements, so it can only run after InitializeComponent, which is
            // why the constructor assigns it right after that call. Turning the mode on docks the
            // tabs to the left, shifts LayoutRoot 405 units to the right, shows the summary grid
            // and the options strip, hides the photo, compare and reset tools and disables the
            // title. Turning it off only hides spOptions; the other layout changes made by an
            // earlier true stay in place.
            set
            {
                _readOnly = value;
                if (value)
                {
                    brdTabs.HorizontalAlignment = HorizontalAlignment.Left;
                    brdTabs.CornerRadius = new CornerRadius(6, 0, 0, 6);
                    brdTabs.Margin = new Thickness(0);
                    LayoutRoot.Margin = new Thickness(405, 0, 0, 0);
                    spOptions.Visibility = Visibility.Visible;
                    imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    imgCompare.Visibility = Visibility.Collapsed;
                    btnReinit.Visibility = Visibility.Collapsed;
                    grdSummary.Visibility = Visibility.Visible;
                    txtTitle.IsEnabled = false;
                }
                else
                {
                    spOptions.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// ComparingExamID and ComparingExamDate identify the other exam shown next to this one.
        /// Within this class they are only read by the compared-print and print-queue handlers, so
        /// the owner sets them before those options are used.
        /// </summary>
        public string ComparingExamID { get; set; }
        public DateTime ComparingExamDate { get; set; }
        private bool _compareMode = false;
        public bool CompareMode
        {
            get { return _compareMode; }
            // On, it hides the photo, snapshot and comparison tools and shows the compared-print
            // icon. Off, it shows the photo tools again and reloads the thumbnails, which reads
            // SnapshotRoot. That path is only assigned in UserControl_Loaded, so switching the
            // mode off before the control has loaded hands null to Directory.GetDirectories, which
            // throws.
            set
            {
                _compareMode = value;
                if (value)
                {
                    imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    imgCompare.Visibility = Visibility.Collapsed;
                    ImgComparedPrint.Visibility = Visibility.Visible;
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;
                    RefreshSnapShots();
                    ImgComparedPrint.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// ExaminationID is the ID given to the constructor. CurrentExam is the record every
        /// handler edits in place and then saves whole through UpdateMarcheExamen; reset replaces
        /// it with a new object.
        /// </summary>
        public string ExaminationID { get; set; }
        public EX_Marche CurrentExam { get; set; }
        public MainControl MyParent { get; set; }
        /// <summary>
        /// ExamPath ends with a backslash so SnapshotRoot, the snapshot folders and the screen
        /// capture can be built by plain string concatenation. Both paths stay null until
        /// UserControl_Loaded runs.
        /// </summary>
        public string ExamPath { get; set; }
        public string SnapshotRoot { get; set; }
        /// <summary>
        /// CanUpdate becomes true only when the exam belongs to the current appointment, so exams
        /// from earlier appointments open without editing. Nothing in the constructor sets
        /// EmptyExam, so InitTexts always sees its default false.
        /// </summary>
        public bool CanUpdate { get; set; }
        public bool EmptyExam { get; set; }
        bool activateModifyOnLoad = false;

        #region Constructeur
        /// <summary>
        /// A field initializer, so it runs before the constructor body and asks for the lock once,
        /// for the current practitioner and appointment; a non-empty result is the lock message to
        /// show. It is never refreshed: the title, the interrogatory and UpdateAndSaveScreen all go
        /// by the lock state at construction, while imgPhoto_MouseLeftButtonUp asks again at click
        /// time.
        /// </summary>
        string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
        /// <summary>
        /// Loads the exam, or creates one when the ID is empty or unknown, then fills the screen.
        /// The order matters: ReadOnly needs the controls built by InitializeComponent, and
        /// InitImages and InitTexts need CurrentExam to be set.
        /// </summary>
        public MarcheExam(string _examID, MainControl myParent, bool readOnly)
        {
            InitializeComponent();
            ReadOnly = readOnly;
            MyParent = myParent;
            ExaminationID = _examID;
            // Only a non-empty ID is looked up; a null result from the lookup falls into the
            // creation branch below just as an empty ID does.
            if (!string.IsNullOrEmpty(ExaminationID))
            {
                CurrentExam = PodosatDataProvider.GetMarcheExamByID(ExaminationID);
            }
            if (CurrentExam == null)
            {
                // The inserted record carries only a fresh GUID, the current appointment, the
                // creator and the creation time, so every finding starts null and shows as unset.
                CurrentExam = PodosatDataProvider.InsertMarcheExamen(new EX_Marche
                {
                    Exma_ID = Guid.NewGuid().ToString(),
                    Exma_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                    CreatedDate = DateTime.Now,
                    CreatedBy = Tools.CurrentPrat.Prac_ID
                });
                activateModifyOnLoad = true;
            }
            // Only an editable screen tells the parent which exam is current; read-only and
            // compared views leave the parent's current exam unchanged.
            if (!readOnly) MyParent.CurrentExamID = CurrentExam.Exma_ID;
            // The header date is taken from the exam's own appointment, which differs from the
            // current appointment when an older exam is opened.
            Appointment currentApp = PodosatDataProvider.GetAppointmentByID(CurrentExam.Exma_AppointmentID);
            // Tools.DateFormat is used as a composite format string, so it must contain a {0...}
            // placeholder for the appointment date to appear after the caption.
            tbExamDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "ExaminationOf") +
                string.Format(Tools.DateFormat, currentApp.Appo_StartDate);

            // Shows CreatedDate after the caption; UpdatedDate is stamped on each save but is not
            // shown here.
            tbExamCreatedDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.CreatedDate);
            InitImages();
            InitTexts();
            MultiLanguageHelper.InitialiseUserInterface(vbMain, "exam");
            // Computed last, so InitImages and InitTexts run before it is known; it is first read
            // in UserControl_Loaded.
            CanUpdate = CurrentExam.Exma_AppointmentID == Tools.CurrentAppointment.Appo_ID;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// WPF raises Loaded each time the control enters the visual tree, so this can run more
        /// than once; the interrogatory is only added while its grid is empty. Inside the try, the
        /// folders are created, the screen is captured, thumbnails are loaded and the display mode
        /// is chosen. An exception there is logged and the rest of the try is skipped, but rights,
        /// validation and license are still applied after it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any lock message found at construction makes the title read-only for the life of
                // this control.
                if (!string.IsNullOrEmpty(lockedBy))
                    txtTitle.IsReadOnly = true;

                if (grdInterrogatory.Children.Count == 0)
                {
                    // The interrogatory is read-only unless the exam belongs to the current
                    // appointment and no lock was found. Its Saved event reaches Phraser_Saved,
                    // which writes the comment back to Remarques and saves.
                    ExamInterrogatory ei = new ExamInterrogatory("walking-exam", CurrentExam.Exma_ID, CurrentExam.Remarques,
                        !(CanUpdate && string.IsNullOrEmpty(lockedBy)));
                    ei.Saved += new ExamInterrogatory.SavedEventHandler(Phraser_Saved);
                    if (CurrentExam != null)
                        ei.CommentPhrase = CurrentExam.Remarques;

                    grdInterrogatory.Children.Add(ei);
                }

                // With AppointmentRoot C:\Data, appointment a1 and exam e1 this gives
                // C:\Data\a1\Examinations\Marche\e1\ and, on the next line,
                // C:\Data\a1\Examinations\Marche\e1\Snapshots\. The backslash inside the middle
                // segment is kept as part of the path by Path.Combine.
                ExamPath = Path.Combine(Tools.AppointmentRoot, CurrentExam.Exma_AppointmentID,
                     "Examinations\\Marche", CurrentExam.Exma_ID) + "\\";
                SnapshotRoot = ExamPath + "Snapshots\\";

                // Both folders are created up front so the screen capture and RefreshSnapShots
                // below find them in place; Directory.CreateDirectory also creates any missing
                // parent folders.
                if (!Directory.Exists(ExamPath))
                    Directory.CreateDirectory(ExamPath);
                if (!Directory.Exists(SnapshotRoot))
                    Directory.CreateDirectory(SnapshotRoot);

                // Only an editable view renders the exam panel into ExamPath on load; a read-only
                // view leaves the stored image as it is.
                if (!ReadOnly)
                {
                    Keyboard.ClearFocus();
                    // An unset XAML Width or Height is NaN, and NaN > 0 is false, so the laid-out
                    // ActualWidth or ActualHeight is used instead. Keyboard focus is cleared first
                    // so no element is focused when the panel is rendered.
                    ExamCore.SaveScreen(spMarche, ExamPath, spMarche.Width > 0 ? spMarche.Width : spMarche.ActualWidth,
                        spMarche.Height > 0 ? spMarche.Height : spMarche.ActualHeight, "");
                }

                // Thumbnails are loaded now that SnapshotRoot exists; RefreshSnapShots picks the
                // summary strip or the side strip from ReadOnly.
                RefreshSnapShots();
                // The summary comment is copied once; later interrogatory saves update Remarques
                // but not this text box.
                txtSummaryComment.Text = CurrentExam.Remarques;
                // Summary sections are only built in read-only mode, where the ReadOnly setter
                // made grdSummary visible.
                if (ReadOnly) InitSummary();
                // Inputs start disabled in every mode; EditMode below re-enables them only for an
                // editable view of an exam from the current appointment.
                DisableControls();
                // Exams from other appointments lose the show/hide buttons entirely; the tab
                // selection handler can show them again on a later tab change.
                if (!CanUpdate)
                    spEditSave.Visibility = Visibility.Collapsed;
                if (!ReadOnly)
                    EditMode();

                // btnEdit enters edit mode and shows every item, btnSave leaves it and hides empty
                // items, so their captions speak of showing and hiding items rather than editing
                // and saving.
                btnEdit.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage,
                    "display", "show-all-items");
                btnSave.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage,
                    "display", "hide-empty-items");
                ApplicationHelper.SetToolTip(imgPhoto);
                ApplicationHelper.SetToolTip(imgCompare);
                ApplicationHelper.SetToolTip(imgPrint);
                ApplicationHelper.SetToolTip(ImgComparedPrint);
                ApplicationHelper.SetToolTip(imgOpenExam);
            }
            catch (Exception ex)
            {
                // Logged under ExMarcheLoaded; the control keeps whatever state it had reached
                // before the exception.
                LogManager.ParseError(ex, "ExMarcheLoaded", false);
            }

            // These three run after the try, even if it failed, and in this order: ApplyRights can
            // hide the photo button that EnableControls showed, and ApplyLicense disables the
            // inputs again when option 12 is not available, overriding EditMode.
            ApplyRights();
            ManageValidationRules();
            ApplyLicense();
        }

        /// <summary>
        /// The validator strip appears only when the viewer has the admin profile and the exam's
        /// creator does not. The tab border's bottom margin grows to 45 to leave room for it, and
        /// the strip receives the creator, last updater and validator IDs from the record.
        /// </summary>
        private void ManageValidationRules()
        {
            // Affiche les boutons de validation uniquement si l'examen a été créé par un autre que l'admin + on est sur un compte admin
            bool createdByNormalUser = PodosatDataProvider.GetPractitionerByID(CurrentExam.CreatedBy).Prac_ProfilID != Tools.AdminProfilID;
            bool userIsAdmin = Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID;

            if (createdByNormalUser && userIsAdmin)
            {
                brdTabs.Margin = new Thickness(brdTabs.Margin.Left, brdTabs.Margin.Top, brdTabs.Margin.Right, 45);
                cvValidator.Visibility = Visibility.Visible;
                cvValidator.CreatedUserID = CurrentExam.CreatedBy;
                cvValidator.UpdatedUserID = CurrentExam.UpdatedBy;
                cvValidator.ValidatedUserID = CurrentExam.ValidatedBy;
            }
        }

        /// <summary>
        /// Stamps the current practitioner as validator with the current time, saves through
        /// UpdateAndSaveScreen, which also stamps them as last updater, and only then refreshes the
        /// validator shown in the strip.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            CurrentExam.ValidatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.ValidationDate = DateTime.Now;
            UpdateAndSaveScreen();
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
        }

        /// <summary>
        /// Option 12 gates editing: without it the inputs are disabled again after Loaded may have
        /// enabled them. The option check itself belongs to Tools.
        /// </summary>
        private void ApplyLicense()
        {
            if (!Tools.OptionAvailable(12))
                DisableControls();
        }
        /// <summary>
        /// Forwards the validator's Next request to the parent screen unchanged.
        /// </summary>
        private void cvValidator_Next(object sender)
        {
            MyParent.Next();
        }

        /// <summary>
        /// A null screen configuration counts as having no edit right: the photo button is hidden
        /// and the title disabled. The toggles keep whatever state EditMode gave them.
        /// </summary>
        private void ApplyRights()
        {
            ProfilScreenConfiguration p = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);
            if (p == null || p.Screen_Edit == false)
            {
                imgPhoto.Visibility = Visibility.Collapsed;
                txtTitle.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables the five section panels through ExamCore, each paired with wpSummary, then the
        /// title box and the photo button. DisableControls mirrors it call for call, so a new
        /// section has to be added to both.
        /// </summary>
        private void EnableControls()
        {
            ExamCore.EnableControls(wpSummary, wpCaracteristics);
            ExamCore.EnableControls(wpSummary, wpWalkingAxe);
            ExamCore.EnableControls(wpSummary, wpPlantigrade);
            ExamCore.EnableControls(wpSummary, wpTaligrade);
            ExamCore.EnableControls(wpSummary, wpDigigrade);

            txtTitle.IsEnabled = true;
            imgPhoto.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Called on load, when leaving edit mode through btnSave and when option 12 is not
        /// available; it also hides the photo button.
        /// </summary>
        private void DisableControls()
        {
            ExamCore.DisableControls(wpSummary, wpCaracteristics);
            ExamCore.DisableControls(wpSummary, wpWalkingAxe);
            ExamCore.DisableControls(wpSummary, wpPlantigrade);
            ExamCore.DisableControls(wpSummary, wpTaligrade);
            ExamCore.DisableControls(wpSummary, wpDigigrade);

            txtTitle.IsEnabled = false;
            imgPhoto.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the read-only summary, passing ExamCore each section's header element together
        /// with its panel, for all five sections. It is only called from UserControl_Loaded in
        /// read-only mode.
        /// </summary>
        private void InitSummary()
        {
            ExamCore.CreateSummary(wpSummary, tbCaracteristics, wpCaracteristics);
            ExamCore.CreateSummary(wpSummary, tbWalkingAxe, wpWalkingAxe);
            ExamCore.CreateSummary(wpSummary, tbPlantigradeAx, wpPlantigrade);
            ExamCore.CreateSummary(wpSummary, tbTaligrade, wpTaligrade);
            ExamCore.CreateSummary(wpSummary, tbDigiGrade, wpDigigrade);
        }

        /// <summary>
        /// Raised by the interrogatory: the sender's CommentPhrase replaces Remarques, and the
        /// whole record is saved with a new screen capture.
        /// </summary>
        private void Phraser_Saved(object sender)
        {
            CurrentExam.Remarques = (sender as ExamInterrogatory).CommentPhrase;
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Sets the title, then maps each stored side code onto its control: "G" sets LeftActive,
        /// "D" sets RightActive and "GD" sets both. The four plain findings (Antalgique, Withcanne,
        /// Boiterie, Steppage) only drive labels; the other thirteen also show the left (_G1) or
        /// right (_D1) foot image. Flags and images are only switched on here, apart from the
        /// fallback branches, so the XAML starting state counts.
        /// </summary>
        private void InitImages()
        {
            txtTitle.Text = CurrentExam.Ex_Title;
            #region Labels
            // Comparison is ordinal and exact, so "g", "DG" and null all fall through to the last
            // branch, which here clears both flags.
            if (CurrentExam.Antalgique == "G") { lbl_Antalgique.LeftActive = true; }
            else if (CurrentExam.Antalgique == "D") { lbl_Antalgique.RightActive = true; }
            else if (CurrentExam.Antalgique == "GD")
            {
                lbl_Antalgique.RightActive = true;
                lbl_Antalgique.LeftActive = true;
            }
            else { lbl_Antalgique.RightActive = false; lbl_Antalgique.LeftActive = false; }


            if (CurrentExam.Withcanne == "G") { lbl_Withcanne.LeftActive = true; }
            else if (CurrentExam.Withcanne == "D") { lbl_Withcanne.RightActive = true; }
            else if (CurrentExam.Withcanne == "GD")
            {
                lbl_Withcanne.RightActive = true;
                lbl_Withcanne.LeftActive = true;
            }
            else { lbl_Withcanne.RightActive = false; lbl_Withcanne.LeftActive = false; }


            if (CurrentExam.Boiterie == "G") { lbl_Boiterie.LeftActive = true; }
            else if (CurrentExam.Boiterie == "D") { lbl_Boiterie.RightActive = true; }
            else if (CurrentExam.Boiterie == "GD")
            {
                lbl_Boiterie.RightActive = true;
                lbl_Boiterie.LeftActive = true;
            }
            else { lbl_Boiterie.RightActive = false; lbl_Boiterie.LeftActive = false; }


            if (CurrentExam.Steppage == "G") { lbl_Steppage.LeftActive = true; }
            else if (CurrentExam.Steppage == "D") { lbl_Steppage.RightActive = true; }
            else if (CurrentExam.Steppage == "GD")
            {
                lbl_Steppage.RightActive = true;
                lbl_Steppage.LeftActive = true;
            }
            else { lbl_Steppage.RightActive = false; lbl_Steppage.LeftActive = false; }


            // From here each finding also owns two foot images. An unset code hides both images,
            // and in that branch the label flags are left as they are. Externe, Interne,
            // Physiologique and Parallele form the first exclusive group of the click handlers.
            if (CurrentExam.Externe == "G")
            {
                img_Externe_G1.Visibility = Visibility.Visible;
                lbl_Externe.LeftActive = true;
            }
            else if (CurrentExam.Externe == "D")
            {
                img_Externe_D1.Visibility = Visibility.Visible;
                lbl_Externe.RightActive = true;
            }
            else if (CurrentExam.Externe == "GD")
            {
                img_Externe_G1.Visibility = Visibility.Visible;
                img_Externe_D1.Visibility = Visibility.Visible;
                lbl_Externe.RightActive = true;
                lbl_Externe.LeftActive = true;
            }
            else
            {
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Externe_D1.Visibility = Visibility.Collapsed;
            }

            if (CurrentExam.Interne == "G")
            {
                img_Interne_G1.Visibility = Visibility.Visible;
                lbl_Interne.LeftActive = true;
            }
            else if (CurrentExam.Interne == "D")
            {
                img_Interne_D1.Visibility = Visibility.Visible;
                lbl_Interne.RightActive = true;
            }
            else if (CurrentExam.Interne == "GD")
            {
                img_Interne_G1.Visibility = Visibility.Visible;
                img_Interne_D1.Visibility = Visibility.Visible;
                lbl_Interne.RightActive = true;
                lbl_Interne.LeftActive = true;
            }
            else
            {
                img_Interne_G1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Collapsed;
            }

            if (CurrentExam.Physiologique == "G")
            {
                img_Physiologique_G1.Visibility = Visibility.Visible;
                lbl_Physiologique.LeftActive = true;
            }
            else if (CurrentExam.Physiologique == "D")
            {
                img_Physiologique_D1.Visibility = Visibility.Visible;
                lbl_Physiologique.RightActive = true;
            }
            else if (CurrentExam.Physiologique == "GD")
            {
                img_Physiologique_G1.Visibility = Visibility.Visible;
                img_Physiologique_D1.Visibility = Visibility.Visible;
                lbl_Physiologique.RightActive = true;
                lbl_Physiologique.LeftActive = true;
            }
            else
            {
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
            }

            if (CurrentExam.Parallele == "G")
            {
                img_Parallele_G1.Visibility = Visibility.Visible;
                lbl_Parallele.LeftActive = true;
            }
            else if (CurrentExam.Parallele == "D")
            {
                img_Parallele_D1.Visibility = Visibility.Visible;
                lbl_Parallele.RightActive = true;
            }
            else if (CurrentExam.Parallele == "GD")
            {
                img_Parallele_G1.Visibility = Visibility.Visible;
                img_Parallele_D1.Visibility = Visibility.Visible;
                lbl_Parallele.RightActive = true;
                lbl_Parallele.LeftActive = true;
            }
            else
            {
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
            }


            // Mediopied, Neutre and Instabilite make up the second exclusive group. Loading does
            // not enforce the exclusivity; it shows whatever combination the record holds.
            if (CurrentExam.Mediopied == "G")
            {
                img_MedioPied_G1.Visibility = Visibility.Visible;
                lbl_MedioPied.LeftActive = true;
            }
            else if (CurrentExam.Mediopied == "D")
            {
                img_MedioPied_D1.Visibility = Visibility.Visible;
                lbl_MedioPied.RightActive = true;
            }
            else if (CurrentExam.Mediopied == "GD")
            {
                img_MedioPied_G1.Visibility = Visibility.Visible;
                img_MedioPied_D1.Visibility = Visibility.Visible;
                lbl_MedioPied.RightActive = true;
                lbl_MedioPied.LeftActive = true;
            }
            else
            {
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
            }

            if (CurrentExam.Neutre == "G")
            {
                img_Neutre_G1.Visibility = Visibility.Visible;
                lbl_Neutre.LeftActive = true;
            }
            else if (CurrentExam.Neutre == "D")
            {
                img_Neutre_D1.Visibility = Visibility.Visible;
                lbl_Neutre.RightActive = true;
            }
            else if (CurrentExam.Neutre == "GD")
            {
                img_Neutre_G1.Visibility = Visibility.Visible;
                img_Neutre_D1.Visibility = Visibility.Visible;
                lbl_Neutre.RightActive = true;
                lbl_Neutre.LeftActive = true;
            }
            else
            {
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                img_Neutre_D1.Visibility = Visibility.Collapsed;
            }


            if (CurrentExam.Instabilite == "G")
            {
                img_Instabilite_G1.Visibility = Visibility.Visible;
                lbl_Instabilite.LeftActive = true;
            }
            else if (CurrentExam.Instabilite == "D")
            {
                img_Instabilite_D1.Visibility = Visibility.Visible;
                lbl_Instabilite.RightActive = true;
            }
            else if (CurrentExam.Instabilite == "GD")
            {
                img_Instabilite_G1.Visibility = Visibility.Visible;
                img_Instabilite_D1.Visibility = Visibility.Visible;
                lbl_Instabilite.RightActive = true;
                lbl_Instabilite.LeftActive = true;
            }
            else
            {
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
            }


            // Posterieure, Lateral and Mediale make up the third exclusive group of the click
            // handlers.
            if (CurrentExam.Posterieure == "G")
            {
                img_Posterieure_G1.Visibility = Visibility.Visible;
                lbl_Posterieure.LeftActive = true;
            }
            else if (CurrentExam.Posterieure == "D")
            {
                img_Posterieure_D1.Visibility = Visibility.Visible;
                lbl_Posterieure.RightActive = true;
            }
            else if (CurrentExam.Posterieure == "GD")
            {
                img_Posterieure_G1.Visibility = Visibility.Visible;
                img_Posterieure_D1.Visibility = Visibility.Visible;
                lbl_Posterieure.RightActive = true;
                lbl_Posterieure.LeftActive = true;
            }
            else
            {
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
            }


            if (CurrentExam.Lateral == "G")
            {
                img_Lateral_G1.Visibility = Visibility.Visible;
                lbl_Lateral.LeftActive = true;
            }
            else if (CurrentExam.Lateral == "D")
            {
                img_Lateral_D1.Visibility = Visibility.Visible;
                lbl_Lateral.RightActive = true;
            }
            else if (CurrentExam.Lateral == "GD")
            {
                img_Lateral_G1.Visibility = Visibility.Visible;
                img_Lateral_D1.Visibility = Visibility.Visible;
                lbl_Lateral.RightActive = true;
                lbl_Lateral.LeftActive = true;
            }
            else
            {
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                img_Lateral_D1.Visibility = Visibility.Collapsed;
            }


            if (CurrentExam.Mediale == "G")
            {
                img_Mediale_G1.Visibility = Visibility.Visible;
                lbl_Mediale.LeftActive = true;
            }
            else if (CurrentExam.Mediale == "D")
            {
                img_Mediale_D1.Visibility = Visibility.Visible;
                lbl_Mediale.RightActive = true;
            }
            else if (CurrentExam.Mediale == "GD")
            {
                img_Mediale_G1.Visibility = Visibility.Visible;
                img_Mediale_D1.Visibility = Visibility.Visible;
                lbl_Mediale.RightActive = true;
                lbl_Mediale.LeftActive = true;
            }
            else
            {
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                img_Mediale_D1.Visibility = Visibility.Collapsed;
            }


            // Hyperpronation, Physiologiquedigit and Supination make up the fourth and last
            // exclusive group.
            if (CurrentExam.Hyperpronation == "G")
            {
                img_HyperPronation_G1.Visibility = Visibility.Visible;
                lbl_HyperPronation.LeftActive = true;
            }
            else if (CurrentExam.Hyperpronation == "D")
            {
                img_HyperPronation_D1.Visibility = Visibility.Visible;
                lbl_HyperPronation.RightActive = true;
            }
            else if (CurrentExam.Hyperpronation == "GD")
            {
                img_HyperPronation_G1.Visibility = Visibility.Visible;
                img_HyperPronation_D1.Visibility = Visibility.Visible;
                lbl_HyperPronation.RightActive = true;
                lbl_HyperPronation.LeftActive = true;
            }
            else
            {
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
            }


            if (CurrentExam.Physiologiquedigit == "G")
            {
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Visible;
                lbl_PhysiologiqueDigit.LeftActive = true;
            }
            else if (CurrentExam.Physiologiquedigit == "D")
            {
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Visible;
                lbl_PhysiologiqueDigit.RightActive = true;
            }
            else if (CurrentExam.Physiologiquedigit == "GD")
            {
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Visible;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Visible;
                lbl_PhysiologiqueDigit.RightActive = true;
                lbl_PhysiologiqueDigit.LeftActive = true;
            }
            else
            {
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
            }


            if (CurrentExam.Supination == "G")
            {
                img_Supination_G1.Visibility = Visibility.Visible;
                lbl_Supination.LeftActive = true;
            }
            else if (CurrentExam.Supination == "D")
            {
                img_Supination_D1.Visibility = Visibility.Visible;
                lbl_Supination.RightActive = true;
            }
            else if (CurrentExam.Supination == "GD")
            {
                img_Supination_G1.Visibility = Visibility.Visible;
                img_Supination_D1.Visibility = Visibility.Visible;
                lbl_Supination.RightActive = true;
                lbl_Supination.LeftActive = true;
            }
            else
            {
                img_Supination_G1.Visibility = Visibility.Collapsed;
                img_Supination_D1.Visibility = Visibility.Collapsed;
            }
            #endregion
        }

        /// <summary>
        /// The exam is replaced by a fresh EX_Marche that keeps only its ID, appointment, creator
        /// and creation date. Title, remarks, every finding and the update and validation fields
        /// all return to the defaults of a new object. The result is saved and the screen is
        /// rendered again.
        /// </summary>
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "init-exam"),
                "Cadélio", true) == MessageBoxResult.Yes)
            {
                // Every foot image of both sides is hidden. The four plain findings have no
                // images, so only the toggle reset below affects them.
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                img_Supination_D1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                img_Supination_G1.Visibility = Visibility.Collapsed;
                // The left/right toggles and their texts are cleared too, as a new exam shows them.
                ResetLeftRightControls(wpCaracteristics);
                ResetLeftRightControls(wpWalkingAxe);
                ResetLeftRightControls(wpTaligrade);
                ResetLeftRightControls(wpPlantigrade);
                ResetLeftRightControls(wpDigigrade);

                // The new object leaves every string finding null, which the click handlers treat
                // as unset, so after a reset the first click on a side sets that side alone.
                EX_Marche m = new EX_Marche();
                m.Exma_ID = CurrentExam.Exma_ID;
                m.Exma_AppointmentID = CurrentExam.Exma_AppointmentID;
                m.CreatedBy = CurrentExam.CreatedBy;
                m.CreatedDate = CurrentExam.CreatedDate;
                CurrentExam = m;
                // Saved directly instead of through UpdateAndSaveScreen, so UpdatedBy and
                // UpdatedDate are not stamped, the parent is not told the exam changed and no lock
                // is requested; only the screen capture below is refreshed.
                PodosatDataProvider.UpdateMarcheExamen(CurrentExam);
                Keyboard.ClearFocus();
                ExamCore.SaveScreen(spMarche, ExamPath, spMarche.Width > 0 ? spMarche.Width : spMarche.ActualWidth,
                    spMarche.Height > 0 ? spMarche.Height : spMarche.ActualHeight, "");
            }
        }

        /// <summary>
        /// Walks the panel tree depth-first. Each ucLeftRight is reset, each nested Panel is
        /// searched the same way, and anything else is skipped, including a Border or ScrollViewer
        /// that holds a panel, because neither derives from Panel.
        /// </summary>
        private void ResetLeftRightControls(Panel pnl)
        {
            foreach (var c in pnl.Children)
            {
                if (c is ucLeftRight)
                {
                    (c as ucLeftRight).Reset();
                }
                else if (c is Panel)
                {
                    ResetLeftRightControls(c as Panel);
                }
            }
        }


        /// <summary>
        /// Left click flips the left side of the code: "G" becomes empty, "D" becomes "GD", "GD"
        /// becomes "D", and null, empty or any other value becomes "G". The toggle's own display is
        /// not touched here, and the record is saved with a new capture on every click.
        /// </summary>
        private void ucLeftRight_LAntalgique(object sender)
        {
            if (CurrentExam.Antalgique == "G")
            {
                CurrentExam.Antalgique = "";
            }

            else if (CurrentExam.Antalgique == "D")
            {
                CurrentExam.Antalgique = "GD";
            }

            else if (CurrentExam.Antalgique == "GD")
                CurrentExam.Antalgique = ("D");

            else CurrentExam.Antalgique = ("G");
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left handler for the right side: "D" becomes empty, "G" becomes "GD", "GD"
        /// becomes "G", anything else becomes "D". For example, two right clicks starting from null
        /// give "D" and then "".
        /// </summary>
        private void ucLeftRight_RAntalgique(object sender)
        {
            if (CurrentExam.Antalgique == "D")
            {
                CurrentExam.Antalgique = "";
            }
            else
                if (CurrentExam.Antalgique == "G")
            {
                CurrentExam.Antalgique = ("GD");
            }
            else if (CurrentExam.Antalgique == "GD")
            {
                CurrentExam.Antalgique = ("G");
            }
            else
            {
                CurrentExam.Antalgique = ("D");
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// The same left flip applied to Withcanne: starting from "D", one left click gives "GD"
        /// and a second gives "D" again. No other finding is affected.
        /// </summary>
        private void ucLeftRight_LMarcheCanne(object sender)
        {
            if (CurrentExam.Withcanne == "G")
            {
                CurrentExam.Withcanne = "";
            }

            else if (CurrentExam.Withcanne == "D")
            {
                CurrentExam.Withcanne = "GD";
            }

            else if (CurrentExam.Withcanne == "GD")
                CurrentExam.Withcanne = ("D");

            else CurrentExam.Withcanne = ("G");
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right flip on Withcanne; from "GD" a right click leaves "G", so the left choice
        /// survives.
        /// </summary>
        private void ucLeftRight_RMarcheCanne(object sender)
        {
            if (CurrentExam.Withcanne == "D")
            {
                CurrentExam.Withcanne = "";
            }
            else
                if (CurrentExam.Withcanne == "G")
            {
                CurrentExam.Withcanne = ("GD");
            }
            else if (CurrentExam.Withcanne == "GD")
            {
                CurrentExam.Withcanne = ("G");
            }
            else
            {
                CurrentExam.Withcanne = ("D");
            }
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// Left flip on Boiterie, independent of every other finding; an unexpected stored value
        /// such as "DG" is replaced by "G".
        /// </summary>
        private void ucLeftRight_LBoiterie(object sender)
        {
            if (CurrentExam.Boiterie == "G")
            {
                CurrentExam.Boiterie = "";
            }

            else if (CurrentExam.Boiterie == "D")
            {
                CurrentExam.Boiterie = "GD";
            }

            else if (CurrentExam.Boiterie == "GD")
                CurrentExam.Boiterie = ("D");

            else CurrentExam.Boiterie = ("G");
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right flip on Boiterie: from null it gives "D", from "G" it gives "GD".
        /// </summary>
        private void ucLeftRight_RBoiterie(object sender)
        {
            if (CurrentExam.Boiterie == "D")
            {
                CurrentExam.Boiterie = "";
            }
            else
                if (CurrentExam.Boiterie == "G")
            {
                CurrentExam.Boiterie = ("GD");
            }
            else if (CurrentExam.Boiterie == "GD")
            {
                CurrentExam.Boiterie = ("G");
            }
            else
            {
                CurrentExam.Boiterie = ("D");

            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left flip on Steppage. Like the other three plain findings it has no foot image, so only
        /// the code changes before the save.
        /// </summary>
        private void ucLeftRight_LSteppage(object sender)
        {
            if (CurrentExam.Steppage == "G")
            {
                CurrentExam.Steppage = "";
            }

            else if (CurrentExam.Steppage == "D")
            {
                CurrentExam.Steppage = "GD";
            }

            else if (CurrentExam.Steppage == "GD")
                CurrentExam.Steppage = ("D");

            else CurrentExam.Steppage = ("G");
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right flip on Steppage, the mirror of the left handler, followed by the usual save and
        /// capture.
        /// </summary>
        private void ucLeftRight_RSteppage(object sender)
        {
            if (CurrentExam.Steppage == "D")
            {
                CurrentExam.Steppage = "";
            }
            else
                if (CurrentExam.Steppage == "G")
            {
                CurrentExam.Steppage = ("GD");
            }
            else if (CurrentExam.Steppage == "GD")
            {
                CurrentExam.Steppage = ("G");
            }
            else
            {
                CurrentExam.Steppage = ("D");
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Externe in the Externe/Interne/Physiologique/Parallele group. Removing the
        /// left side ("G" to empty, "GD" to "D") only hides the left image. Adding it ("D" to "GD",
        /// anything else to "G") shows the left Externe image, hides the other three left images
        /// and removes "G" from the other three codes, keeping their right side. Example: Externe
        /// "D", Interne "GD", Parallele "G" gives Externe "GD", Interne "D", Parallele "".
        /// </summary>
        private void ucLeftRight_LExterne(object sender)
        {
            if (CurrentExam.Externe == "G")
            {
                // Removing the left side touches only Externe; the other codes in the group are
                // not revisited, and no other left image reappears.
                img_Externe_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "";
            }

            else if (CurrentExam.Externe == "GD")
            {
                img_Externe_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "D";
            }

            else if (CurrentExam.Externe == "D")
            {
                // Externe already had the right side, so it becomes "GD". Hiding the three other
                // left images keeps at most one left image of this group visible.
                img_Externe_G1.Visibility = Visibility.Visible;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "GD";
                // Only the left part of each sibling code is removed: "G" is cleared, "GD" becomes
                // "D", and a right-only "D" stays, so exclusivity holds per side.
                if (CurrentExam.Interne == "G")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "D";
                }
                if (CurrentExam.Physiologique == "G")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "D";
                }
                if (CurrentExam.Parallele == "G")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "D";
                }
            }
            else
            {
                // Same as the branch above except the result is "G"; this branch also catches null
                // and any value other than the three known codes.
                img_Externe_G1.Visibility = Visibility.Visible;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "G";

                if (CurrentExam.Interne == "G")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "D";
                }
                if (CurrentExam.Physiologique == "G")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "D";
                }
                if (CurrentExam.Parallele == "G")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror of the Externe handler. Removing the right side only hides
        /// img_Externe_D1; adding it shows that image, hides the other three right images and turns
        /// "D" into "" and "GD" into "G" on Interne, Physiologique and Parallele. Example: Externe
        /// "G", Physiologique "D" gives Externe "GD" and Physiologique "".
        /// </summary>
        private void ucLeftRight_RExterne(object sender)
        {
            if (CurrentExam.Externe == "D")
            {
                img_Externe_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "";
            }

            else if (CurrentExam.Externe == "GD")
            {
                img_Externe_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "G";
            }

            else if (CurrentExam.Externe == "G")
            {
                img_Externe_D1.Visibility = Visibility.Visible;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "GD";
                // Each sibling keeps its left side: "GD" becomes "G", "D" is cleared, and "G" or
                // null is left alone.
                if (CurrentExam.Interne == "D")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "G";
                }
                if (CurrentExam.Physiologique == "D")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "G";
                }
                if (CurrentExam.Parallele == "D")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "G";
                }
            }
            else
            {
                img_Externe_D1.Visibility = Visibility.Visible;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Externe = "D";
                if (CurrentExam.Interne == "D")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "G";
                }
                if (CurrentExam.Physiologique == "D")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "G";
                }
                if (CurrentExam.Parallele == "D")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Physiologique in the same group. Adding the left side shows the left
        /// Physiologique image, hides the left Externe, Parallele and Interne images and removes
        /// "G" from those three codes. Example: Physiologique null, Externe "GD", Interne "G" gives
        /// Physiologique "G", Externe "D", Interne "".
        /// </summary>
        private void ucLeftRight_LPhysiologique(object sender)
        {
            if (CurrentExam.Physiologique == "G")
            {
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "";
            }

            else if (CurrentExam.Physiologique == "GD")
            {
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "D";
            }

            else if (CurrentExam.Physiologique == "D")
            {
                // Physiologique already had the right side, so it becomes "GD"; the siblings lose
                // their left part exactly as when the code was unset.
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Visible;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "GD";
                if (CurrentExam.Interne == "G")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "D";
                }
                if (CurrentExam.Externe == "G")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "D";
                }
                if (CurrentExam.Parallele == "G")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "D";
                }
            }
            else
            {
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Visible;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "G";

                if (CurrentExam.Interne == "G")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "D";
                }
                if (CurrentExam.Externe == "G")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "D";
                }
                if (CurrentExam.Parallele == "G")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Physiologique. Example: Physiologique "G", Parallele "GD" gives
        /// Physiologique "GD" and Parallele "G", and img_Parallele_D1 is hidden.
        /// </summary>
        private void ucLeftRight_RPhysiologique(object sender)
        {
            if (CurrentExam.Physiologique == "D")
            {
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "";
            }

            else if (CurrentExam.Physiologique == "GD")
            {
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "G";
            }

            else if (CurrentExam.Physiologique == "G")
            {
                // From "G" the code becomes "GD"; the right images of Externe, Parallele and
                // Interne are hidden and those codes lose "D".
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Visible;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "GD";
                if (CurrentExam.Interne == "D")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "G";
                }
                if (CurrentExam.Externe == "D")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "G";
                }
                if (CurrentExam.Parallele == "D")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "G";
                }
            }
            else
            {
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Visible;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologique = "D";
                if (CurrentExam.Interne == "D")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "G";
                }
                if (CurrentExam.Externe == "D")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "G";
                }
                if (CurrentExam.Parallele == "D")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Parallele. Adding the left side removes "G" from Interne, Externe and
        /// Physiologique and leaves only the left Parallele image visible among the four. Removing
        /// it, for example "GD" to "D", hides the left image and leaves the other codes untouched.
        /// </summary>
        private void ucLeftRight_LParallele(object sender)
        {
            if (CurrentExam.Parallele == "G")
            {
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "";
            }

            else if (CurrentExam.Parallele == "GD")
            {
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "D";
            }

            else if (CurrentExam.Parallele == "D")
            {
                // Parallele already had the right side, so it becomes "GD"; the left images of the
                // other three are hidden.
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Visible;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "GD";
                if (CurrentExam.Interne == "G")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "D";
                }
                if (CurrentExam.Externe == "G")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "D";
                }
                if (CurrentExam.Physiologique == "G")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "D";
                }
            }
            else
            {
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Visible;
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "G";

                if (CurrentExam.Interne == "G")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "D";
                }
                if (CurrentExam.Externe == "G")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "D";
                }
                if (CurrentExam.Physiologique == "G")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Parallele; from "D" a right click empties the code and hides
        /// img_Parallele_D1 without showing any other right image.
        /// </summary>
        private void ucLeftRight_RParallele(object sender)
        {
            if (CurrentExam.Parallele == "D")
            {
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "";
            }

            else if (CurrentExam.Parallele == "GD")
            {
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "G";
            }

            else if (CurrentExam.Parallele == "G")
            {
                // From "G" the code becomes "GD"; the siblings' right side is removed, for example
                // Externe "GD" becomes "G".
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Visible;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "GD";
                if (CurrentExam.Interne == "D")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "G";
                }
                if (CurrentExam.Externe == "D")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "G";
                }
                if (CurrentExam.Physiologique == "D")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "G";
                }
            }
            else
            {
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Visible;
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Parallele = "D";
                if (CurrentExam.Interne == "D")
                {
                    CurrentExam.Interne = "";
                }

                else if (CurrentExam.Interne == "GD")
                {
                    CurrentExam.Interne = "G";
                }
                if (CurrentExam.Externe == "D")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "G";
                }
                if (CurrentExam.Physiologique == "D")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Interne, the fourth member of the group. Example: Interne "D", Externe
        /// "G", Physiologique "GD" gives Interne "GD", Externe "", Physiologique "D", with only
        /// img_Interne_G1 visible on the left.
        /// </summary>
        private void ucLeftRight_LInterne(object sender)
        {
            if (CurrentExam.Interne == "G")
            {
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Interne = "";
            }

            else if (CurrentExam.Interne == "GD")
            {
                img_Interne_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Interne = "D";
            }

            else if (CurrentExam.Interne == "D")
            {
                // Interne already had the right side, so it becomes "GD"; Parallele, Externe and
                // Physiologique lose their left part.
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Visible;
                CurrentExam.Interne = "GD";
                if (CurrentExam.Parallele == "G")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "D";
                }
                if (CurrentExam.Externe == "G")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "D";
                }
                if (CurrentExam.Physiologique == "G")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "D";
                }
            }
            else
            {
                img_Externe_G1.Visibility = Visibility.Collapsed;
                img_Physiologique_G1.Visibility = Visibility.Collapsed;
                img_Parallele_G1.Visibility = Visibility.Collapsed;
                img_Interne_G1.Visibility = Visibility.Visible;
                CurrentExam.Interne = "G";

                if (CurrentExam.Parallele == "G")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "D";
                }
                if (CurrentExam.Externe == "G")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "D";
                }
                if (CurrentExam.Physiologique == "G")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Interne. The other three codes lose "D" ("D" becomes empty, "GD"
        /// becomes "G") and their right images are hidden.
        /// </summary>
        private void ucLeftRight_RInterne(object sender)
        {
            if (CurrentExam.Interne == "D")
            {
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Interne = "";
            }

            else if (CurrentExam.Interne == "GD")
            {
                img_Interne_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Interne = "G";
            }

            else if (CurrentExam.Interne == "G")
            {
                // From "G" the code becomes "GD"; img_Interne_D1 is shown while the other three
                // right images are hidden.
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Visible;
                CurrentExam.Interne = "GD";
                if (CurrentExam.Parallele == "D")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "G";
                }
                if (CurrentExam.Externe == "D")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "G";
                }
                if (CurrentExam.Physiologique == "D")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "G";
                }
            }
            else
            {
                img_Externe_D1.Visibility = Visibility.Collapsed;
                img_Physiologique_D1.Visibility = Visibility.Collapsed;
                img_Parallele_D1.Visibility = Visibility.Collapsed;
                img_Interne_D1.Visibility = Visibility.Visible;
                CurrentExam.Interne = "D";
                if (CurrentExam.Parallele == "D")
                {
                    CurrentExam.Parallele = "";
                }

                else if (CurrentExam.Parallele == "GD")
                {
                    CurrentExam.Parallele = "G";
                }
                if (CurrentExam.Externe == "D")
                {
                    CurrentExam.Externe = "";
                }

                else if (CurrentExam.Externe == "GD")
                {
                    CurrentExam.Externe = "G";
                }
                if (CurrentExam.Physiologique == "D")
                {
                    CurrentExam.Physiologique = "";
                }

                else if (CurrentExam.Physiologique == "GD")
                {
                    CurrentExam.Physiologique = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click in the Mediopied/Neutre/Instabilite group, built like the first group but
        /// with three members. Example: Mediopied "", Neutre "GD", Instabilite "G" gives Mediopied
        /// "G", Neutre "D", Instabilite "", and the left Neutre and Instabilite images are hidden.
        /// </summary>
        private void ucLeftRight_LMedioPied(object sender)
        {
            if (CurrentExam.Mediopied == "G")
            {
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "";
            }

            else if (CurrentExam.Mediopied == "GD")
            {
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "D";
            }

            else if (CurrentExam.Mediopied == "D")
            {
                // Mediopied already had the right side, so it becomes "GD"; the siblings' left
                // part is removed just as when the code was unset.
                img_MedioPied_G1.Visibility = Visibility.Visible;
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "GD";
                if (CurrentExam.Neutre == "G")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "D";
                }
                if (CurrentExam.Instabilite == "G")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "D";
                }
            }
            else
            {
                img_MedioPied_G1.Visibility = Visibility.Visible;
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "G";

                if (CurrentExam.Neutre == "G")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "D";
                }
                if (CurrentExam.Instabilite == "G")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Mediopied. From "GD" a right click leaves "G" and only hides
        /// img_MedioPied_D1; adding the right side removes "D" from Neutre and Instabilite.
        /// </summary>
        private void ucLeftRight_RMedioPied(object sender)
        {
            if (CurrentExam.Mediopied == "D")
            {
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "";
            }

            else if (CurrentExam.Mediopied == "GD")
            {
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "G";
            }

            else if (CurrentExam.Mediopied == "G")
            {
                // From "G" the code becomes "GD"; Neutre "D" would become "" and Instabilite "GD"
                // would become "G".
                img_MedioPied_D1.Visibility = Visibility.Visible;
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "GD";
                if (CurrentExam.Neutre == "D")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "G";
                }
                if (CurrentExam.Instabilite == "D")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "G";
                }
            }
            else
            {
                img_MedioPied_D1.Visibility = Visibility.Visible;
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediopied = "D";

                if (CurrentExam.Neutre == "D")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "G";
                }
                if (CurrentExam.Instabilite == "D")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Neutre. Adding the left side removes "G" from Mediopied and Instabilite
        /// and hides their left images; from "D" the result is "GD", from null it is "G".
        /// </summary>
        private void ucLeftRight_LNeutre(object sender)
        {
            if (CurrentExam.Neutre == "G")
            {
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "";
            }

            else if (CurrentExam.Neutre == "GD")
            {
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "D";
            }

            else if (CurrentExam.Neutre == "D")
            {
                // Neutre already had the right side; only the left images of Mediopied and
                // Instabilite are hidden, and the right images stay as they were.
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                img_Neutre_G1.Visibility = Visibility.Visible;
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "GD";
                if (CurrentExam.Mediopied == "G")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "D";
                }
                if (CurrentExam.Instabilite == "G")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "D";
                }
            }
            else
            {
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                img_Neutre_G1.Visibility = Visibility.Visible;
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "G";

                if (CurrentExam.Mediopied == "G")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "D";
                }
                if (CurrentExam.Instabilite == "G")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right click on Neutre. Adding the right side removes "D" from Mediopied and Instabilite,
        /// so Mediopied "GD" becomes "G", and hides their right images.
        /// </summary>
        private void ucLeftRight_RNeutre(object sender)
        {
            if (CurrentExam.Neutre == "D")
            {
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "";
            }

            else if (CurrentExam.Neutre == "GD")
            {
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "G";
            }

            else if (CurrentExam.Neutre == "G")
            {
                // From "G" the code becomes "GD"; removing the right side instead, through the
                // branches above, hides only img_Neutre_D1.
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                img_Neutre_D1.Visibility = Visibility.Visible;
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "GD";
                if (CurrentExam.Mediopied == "D")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "G";
                }
                if (CurrentExam.Instabilite == "D")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "G";
                }
            }
            else
            {
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                img_Neutre_D1.Visibility = Visibility.Visible;
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Neutre = "D";

                if (CurrentExam.Mediopied == "D")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "G";
                }
                if (CurrentExam.Instabilite == "D")
                {
                    CurrentExam.Instabilite = "";
                }

                else if (CurrentExam.Instabilite == "GD")
                {
                    CurrentExam.Instabilite = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Instabilite. Example: Instabilite null, Mediopied "G", Neutre "GD" gives
        /// Instabilite "G", Mediopied "", Neutre "D".
        /// </summary>
        private void ucLeftRight_LInstabilite(object sender)
        {
            if (CurrentExam.Instabilite == "G")
            {
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Instabilite = "";
            }

            else if (CurrentExam.Instabilite == "GD")
            {
                img_Instabilite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Instabilite = "D";
            }

            else if (CurrentExam.Instabilite == "D")
            {
                // Instabilite already had the right side, so it becomes "GD"; the left images of
                // Mediopied and Neutre are hidden.
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                img_Instabilite_G1.Visibility = Visibility.Visible;
                CurrentExam.Instabilite = "GD";
                if (CurrentExam.Mediopied == "G")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "D";
                }
                if (CurrentExam.Neutre == "G")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "D";
                }
            }
            else
            {
                img_MedioPied_G1.Visibility = Visibility.Collapsed;
                img_Neutre_G1.Visibility = Visibility.Collapsed;
                img_Instabilite_G1.Visibility = Visibility.Visible;
                CurrentExam.Instabilite = "G";

                if (CurrentExam.Mediopied == "G")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "D";
                }
                if (CurrentExam.Neutre == "G")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Instabilite: adding the right side clears "D" from Mediopied and
        /// Neutre, and removing it ("GD" to "G") only hides img_Instabilite_D1.
        /// </summary>
        private void ucLeftRight_RInstabilite(object sender)
        {
            if (CurrentExam.Instabilite == "D")
            {
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Instabilite = "";
            }

            else if (CurrentExam.Instabilite == "GD")
            {
                img_Instabilite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Instabilite = "G";
            }

            else if (CurrentExam.Instabilite == "G")
            {
                // From "G" the code becomes "GD"; a sibling holding "GD" keeps only "G".
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                img_Instabilite_D1.Visibility = Visibility.Visible;
                CurrentExam.Instabilite = "GD";
                if (CurrentExam.Mediopied == "D")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "G";
                }
                if (CurrentExam.Neutre == "D")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "G";
                }
            }
            else
            {
                img_MedioPied_D1.Visibility = Visibility.Collapsed;
                img_Neutre_D1.Visibility = Visibility.Collapsed;
                img_Instabilite_D1.Visibility = Visibility.Visible;
                CurrentExam.Instabilite = "D";

                if (CurrentExam.Mediopied == "D")
                {
                    CurrentExam.Mediopied = "";
                }

                else if (CurrentExam.Mediopied == "GD")
                {
                    CurrentExam.Mediopied = "G";
                }
                if (CurrentExam.Neutre == "D")
                {
                    CurrentExam.Neutre = "";
                }

                else if (CurrentExam.Neutre == "GD")
                {
                    CurrentExam.Neutre = "G";
                }
            }
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// Left click in the Lateral/Posterieure/Mediale group. Example: Lateral "D", Posterieure
        /// "G", Mediale "GD" gives Lateral "GD", Posterieure "", Mediale "D", with only
        /// img_Lateral_G1 visible on the left.
        /// </summary>
        private void ucLeftRight_LLateral(object sender)
        {
            if (CurrentExam.Lateral == "G")
            {
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "";
            }

            else if (CurrentExam.Lateral == "GD")
            {
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "D";
            }

            else if (CurrentExam.Lateral == "D")
            {
                // Lateral already had the right side, so it becomes "GD"; Posterieure and Mediale
                // lose "G".
                img_Lateral_G1.Visibility = Visibility.Visible;
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "GD";
                if (CurrentExam.Posterieure == "G")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "D";
                }
                if (CurrentExam.Mediale == "G")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "D";
                }
            }
            else
            {
                img_Lateral_G1.Visibility = Visibility.Visible;
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "G";

                if (CurrentExam.Posterieure == "G")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "D";
                }
                if (CurrentExam.Mediale == "G")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Lateral. Adding the right side turns Posterieure or Mediale "D"
        /// into "" and "GD" into "G" and hides their right images; removing it only hides
        /// img_Lateral_D1.
        /// </summary>
        private void ucLeftRight_RLateral(object sender)
        {
            if (CurrentExam.Lateral == "D")
            {
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "";
            }

            else if (CurrentExam.Lateral == "GD")
            {
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "G";
            }

            else if (CurrentExam.Lateral == "G")
            {
                // From "G" the code becomes "GD"; only the Lateral right image stays visible among
                // the three.
                img_Lateral_D1.Visibility = Visibility.Visible;
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "GD";
                if (CurrentExam.Posterieure == "D")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "G";
                }
                if (CurrentExam.Mediale == "D")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "G";
                }
            }
            else
            {
                img_Lateral_D1.Visibility = Visibility.Visible;
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Lateral = "D";

                if (CurrentExam.Posterieure == "D")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "G";
                }
                if (CurrentExam.Mediale == "D")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "G";
                }
            }
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// Left click on Posterieure. Adding the left side removes "G" from Lateral and Mediale;
        /// for example Lateral "GD" becomes "D" and Mediale "G" becomes "".
        /// </summary>
        private void ucLeftRight_LPosterieure(object sender)
        {
            if (CurrentExam.Posterieure == "G")
            {
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "";
            }

            else if (CurrentExam.Posterieure == "GD")
            {
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "D";
            }

            else if (CurrentExam.Posterieure == "D")
            {
                // Posterieure already had the right side, so it becomes "GD"; the left Lateral and
                // Mediale images are hidden.
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                img_Posterieure_G1.Visibility = Visibility.Visible;
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "GD";
                if (CurrentExam.Lateral == "G")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "D";
                }
                if (CurrentExam.Mediale == "G")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "D";
                }
            }
            else
            {
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                img_Posterieure_G1.Visibility = Visibility.Visible;
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "G";

                if (CurrentExam.Lateral == "G")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "D";
                }
                if (CurrentExam.Mediale == "G")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Posterieure; from null a right click gives "D", clears Lateral "D"
        /// and turns Mediale "GD" into "G".
        /// </summary>
        private void ucLeftRight_RPosterieure(object sender)
        {
            if (CurrentExam.Posterieure == "D")
            {
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "";
            }

            else if (CurrentExam.Posterieure == "GD")
            {
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "G";
            }

            else if (CurrentExam.Posterieure == "G")
            {
                // From "G" the code becomes "GD"; the right Lateral and Mediale images are hidden.
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                img_Posterieure_D1.Visibility = Visibility.Visible;
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "GD";
                if (CurrentExam.Lateral == "D")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "G";
                }
                if (CurrentExam.Mediale == "D")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "G";
                }
            }
            else
            {
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                img_Posterieure_D1.Visibility = Visibility.Visible;
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Posterieure = "D";

                if (CurrentExam.Lateral == "D")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "G";
                }
                if (CurrentExam.Mediale == "D")
                {
                    CurrentExam.Mediale = "";
                }

                else if (CurrentExam.Mediale == "GD")
                {
                    CurrentExam.Mediale = "G";
                }
            }
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// Left click on Mediale. Adding the left side removes "G" from Lateral and Posterieure;
        /// removing it, from "G" or "GD", hides only img_Mediale_G1.
        /// </summary>
        private void ucLeftRight_LMediale(object sender)
        {
            if (CurrentExam.Mediale == "G")
            {
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediale = "";
            }

            else if (CurrentExam.Mediale == "GD")
            {
                img_Mediale_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediale = "D";
            }

            else if (CurrentExam.Mediale == "D")
            {
                // Mediale already had the right side, so it becomes "GD"; Lateral "GD" becomes
                // "D".
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                img_Mediale_G1.Visibility = Visibility.Visible;
                CurrentExam.Mediale = "GD";
                if (CurrentExam.Lateral == "G")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "D";
                }
                if (CurrentExam.Posterieure == "G")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "D";
                }
            }
            else
            {
                img_Lateral_G1.Visibility = Visibility.Collapsed;
                img_Posterieure_G1.Visibility = Visibility.Collapsed;
                img_Mediale_G1.Visibility = Visibility.Visible;
                CurrentExam.Mediale = "G";

                if (CurrentExam.Lateral == "G")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "D";
                }
                if (CurrentExam.Posterieure == "G")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Mediale. Example: Mediale "G", Lateral "D", Posterieure "GD" gives
        /// Mediale "GD", Lateral "", Posterieure "G".
        /// </summary>
        private void ucLeftRight_RMediale(object sender)
        {
            if (CurrentExam.Mediale == "D")
            {
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediale = "";
            }

            else if (CurrentExam.Mediale == "GD")
            {
                img_Mediale_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Mediale = "G";
            }

            else if (CurrentExam.Mediale == "G")
            {
                // From "G" the code becomes "GD"; the right Lateral and Posterieure images are
                // hidden.
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                img_Mediale_D1.Visibility = Visibility.Visible;
                CurrentExam.Mediale = "GD";
                if (CurrentExam.Lateral == "D")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "G";
                }
                if (CurrentExam.Posterieure == "D")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "G";
                }
            }
            else
            {
                img_Lateral_D1.Visibility = Visibility.Collapsed;
                img_Posterieure_D1.Visibility = Visibility.Collapsed;
                img_Mediale_D1.Visibility = Visibility.Visible;
                CurrentExam.Mediale = "D";

                if (CurrentExam.Lateral == "D")
                {
                    CurrentExam.Lateral = "";
                }

                else if (CurrentExam.Lateral == "GD")
                {
                    CurrentExam.Lateral = "G";
                }
                if (CurrentExam.Posterieure == "D")
                {
                    CurrentExam.Posterieure = "";
                }

                else if (CurrentExam.Posterieure == "GD")
                {
                    CurrentExam.Posterieure = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click in the Hyperpronation/Physiologiquedigit/Supination group. Adding the left
        /// side removes "G" from the other two and hides their left images; for example Supination
        /// "GD" becomes "D".
        /// </summary>
        private void ucLeftRight_LHyperPronation(object sender)
        {
            if (CurrentExam.Hyperpronation == "G")
            {
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "";
            }

            else if (CurrentExam.Hyperpronation == "GD")
            {
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "D";
            }

            else if (CurrentExam.Hyperpronation == "D")
            {
                // Hyperpronation already had the right side, so it becomes "GD";
                // Physiologiquedigit "G" becomes "".
                img_HyperPronation_G1.Visibility = Visibility.Visible;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                img_Supination_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "GD";
                if (CurrentExam.Physiologiquedigit == "G")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "D";
                }
                if (CurrentExam.Supination == "G")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "D";
                }
            }
            else
            {
                img_HyperPronation_G1.Visibility = Visibility.Visible;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                img_Supination_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "G";

                if (CurrentExam.Physiologiquedigit == "G")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "D";
                }
                if (CurrentExam.Supination == "G")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Hyperpronation: from "G" a right click gives "GD", and the right
        /// side of Physiologiquedigit and Supination is removed.
        /// </summary>
        private void ucLeftRight_RHyperPronation(object sender)
        {
            if (CurrentExam.Hyperpronation == "D")
            {
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "";
            }

            else if (CurrentExam.Hyperpronation == "GD")
            {
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "G";
            }

            else if (CurrentExam.Hyperpronation == "G")
            {
                // From "G" the code becomes "GD"; the right images of Physiologiquedigit and
                // Supination are hidden.
                img_HyperPronation_D1.Visibility = Visibility.Visible;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                img_Supination_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "GD";
                if (CurrentExam.Physiologiquedigit == "D")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "G";
                }
                if (CurrentExam.Supination == "D")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "G";
                }
            }
            else
            {
                img_HyperPronation_D1.Visibility = Visibility.Visible;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                img_Supination_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Hyperpronation = "D";

                if (CurrentExam.Physiologiquedigit == "D")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "G";
                }
                if (CurrentExam.Supination == "D")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Physiologiquedigit. Example: Physiologiquedigit "D", Hyperpronation "GD",
        /// Supination "G" gives Physiologiquedigit "GD", Hyperpronation "D", Supination "".
        /// </summary>
        private void ucLeftRight_LPhysiologiqueDigit(object sender)
        {
            if (CurrentExam.Physiologiquedigit == "G")
            {
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "";
            }

            else if (CurrentExam.Physiologiquedigit == "GD")
            {
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "D";
            }

            else if (CurrentExam.Physiologiquedigit == "D")
            {
                // Physiologiquedigit already had the right side, so it becomes "GD"; the left
                // Hyperpronation and Supination images are hidden.
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Visible;
                img_Supination_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "GD";
                if (CurrentExam.Hyperpronation == "G")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "D";
                }
                if (CurrentExam.Supination == "G")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "D";
                }
            }
            else
            {
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Visible;
                img_Supination_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "G";

                if (CurrentExam.Hyperpronation == "G")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "D";
                }
                if (CurrentExam.Supination == "G")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Physiologiquedigit; removing the right side ("D" to empty, "GD" to
        /// "G") only hides img_PhysiologiqueDigit_D1.
        /// </summary>
        private void ucLeftRight_RPhysiologiqueDigit(object sender)
        {
            if (CurrentExam.Physiologiquedigit == "D")
            {
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "";
            }

            else if (CurrentExam.Physiologiquedigit == "GD")
            {
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "G";
            }

            else if (CurrentExam.Physiologiquedigit == "G")
            {
                // From "G" the code becomes "GD"; Hyperpronation and Supination lose "D".
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Visible;
                img_Supination_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "GD";
                if (CurrentExam.Hyperpronation == "D")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "G";
                }
                if (CurrentExam.Supination == "D")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "G";
                }
            }
            else
            {
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Visible;
                img_Supination_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Physiologiquedigit = "D";

                if (CurrentExam.Hyperpronation == "D")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "G";
                }
                if (CurrentExam.Supination == "D")
                {
                    CurrentExam.Supination = "";
                }

                else if (CurrentExam.Supination == "GD")
                {
                    CurrentExam.Supination = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left click on Supination. Adding the left side removes "G" from Hyperpronation and
        /// Physiologiquedigit; from null the result is "G".
        /// </summary>
        private void ucLeftRight_LSupination(object sender)
        {
            if (CurrentExam.Supination == "G")
            {
                img_Supination_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Supination = "";
            }

            else if (CurrentExam.Supination == "GD")
            {
                img_Supination_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Supination = "D";
            }

            else if (CurrentExam.Supination == "D")
            {
                // Supination already had the right side, so it becomes "GD"; only the left
                // Supination image stays visible in this group.
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                img_Supination_G1.Visibility = Visibility.Visible;
                CurrentExam.Supination = "GD";
                if (CurrentExam.Hyperpronation == "G")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "D";
                }
                if (CurrentExam.Physiologiquedigit == "G")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "D";
                }
            }
            else
            {
                img_HyperPronation_G1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_G1.Visibility = Visibility.Collapsed;
                img_Supination_G1.Visibility = Visibility.Visible;
                CurrentExam.Supination = "G";

                if (CurrentExam.Hyperpronation == "G")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "D";
                }
                if (CurrentExam.Physiologiquedigit == "G")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror for Supination. Example: Supination null, Hyperpronation "D",
        /// Physiologiquedigit "GD" gives Supination "D", Hyperpronation "", Physiologiquedigit "G".
        /// </summary>
        private void ucLeftRight_RSupination(object sender)
        {
            if (CurrentExam.Supination == "D")
            {
                img_Supination_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Supination = "";
            }

            else if (CurrentExam.Supination == "GD")
            {
                img_Supination_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Supination = "G";
            }

            else if (CurrentExam.Supination == "G")
            {
                // From "G" the code becomes "GD"; the right Hyperpronation and Physiologiquedigit
                // images are hidden.
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                img_Supination_D1.Visibility = Visibility.Visible;
                CurrentExam.Supination = "GD";
                if (CurrentExam.Hyperpronation == "D")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "G";
                }
                if (CurrentExam.Physiologiquedigit == "D")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "G";
                }
            }
            else
            {
                img_HyperPronation_D1.Visibility = Visibility.Collapsed;
                img_PhysiologiqueDigit_D1.Visibility = Visibility.Collapsed;
                img_Supination_D1.Visibility = Visibility.Visible;
                CurrentExam.Supination = "D";

                if (CurrentExam.Hyperpronation == "D")
                {
                    CurrentExam.Hyperpronation = "";
                }

                else if (CurrentExam.Hyperpronation == "GD")
                {
                    CurrentExam.Hyperpronation = "G";
                }
                if (CurrentExam.Physiologiquedigit == "D")
                {
                    CurrentExam.Physiologiquedigit = "";
                }

                else if (CurrentExam.Physiologiquedigit == "GD")
                {
                    CurrentExam.Physiologiquedigit = "G";
                }
            }
            UpdateAndSaveScreen();
        }
        #endregion

        #region Options
        /// <summary>
        /// Asks the parent to open this exam by ID in its walking-exam screen.
        /// </summary>
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyParent.OpenWalkingExamFromWalkingExamScreen(CurrentExam.Exma_ID);
        }

        /// <summary>
        /// Opens the parent's external history view; no exam data is passed along.
        /// </summary>
        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }

        /// <summary>
        /// Asks the parent to clone this exam by its ID; the cloning itself is done by the parent.
        /// </summary>
        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.CloneWalkingExamination(CurrentExam.Exma_ID);
        }

        /// <summary>
        /// Closes the comparison through the parent, naming the walking exam type with the key
        /// "marche".
        /// </summary>
        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("marche");
        }
        #endregion

        #region Snapshots
        /// <summary>
        /// Asks for the lock again at click time instead of using lockedBy, so a lock taken after
        /// this screen opened still blocks new photos. A non-empty result is shown as the message
        /// and no selector is opened.
        /// </summary>
        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string isLocked = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(isLocked))
            {
                LogManager.TorravexMessageBox(isLocked, Tools.ProductName, false);
                return;
            }
            AddImageSelector();
        }

        /// <summary>
        /// Overlays a new photo selector on vbMain. Its three events lead to the camera, to saving
        /// a picked file, or to just removing the selector.
        /// </summary>
        private void AddImageSelector()
        {
            ucPhotoSelector ps = new ucPhotoSelector();
            ps.CloseClicked += new ucPhotoSelector.CloseClickedEventHandler(Ps_CloseClicked);
            ps.CameraOpened += new ucPhotoSelector.CameraOpenedEventHandler(Ps_CameraOpened);
            ps.Saved += new ucPhotoSelector.SavedEventHandler(Ps_Saved);
            vbMain.Children.Add(ps);
        }

        /// <summary>
        /// Swaps the selector for the camera view, handing over the description typed in the
        /// selector so it comes back with the captured image.
        /// </summary>
        private void Ps_CameraOpened(object sender)
        {
            vbMain.Children.Remove(sender as ucPhotoSelector);
            ucCamera cam = new ucCamera((sender as ucPhotoSelector).Description);
            cam.ImageSaved += new ucCamera.ImageSavedEventHandler(Cam_ImageSaved);
            vbMain.Children.Add(cam);
        }

        /// <summary>
        /// Stores a camera image in a new snapshot folder named from the local clock with the
        /// pattern dd_MM_yyyy_HH_mm_ss, so a capture at 14:05:09 ends in _14_05_09. Two saves
        /// within the same second share that folder, and File.Copy without overwrite then throws
        /// because Snapshot.jpg exists; the error is logged and the camera view stays open.
        /// </summary>
        private void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                string snapRoot = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(snapRoot);
                File.Copy(imagePath, snapRoot + "\\Snapshot.jpg");
                using (FileStream fs = new FileStream(snapRoot + "\\Comment.txt", FileMode.Create))
                {
                    // UTF8Encoding(true) only affects GetPreamble; GetBytes never adds a byte
                    // order mark, so Comment.txt holds the bare UTF-8 text. FileMode.Create
                    // truncates any comment already in the folder.
                    Byte[] text = new UTF8Encoding(true).GetBytes(desc);
                    fs.Write(text, 0, text.Length);
                }
                // Removes the last child of vbMain, which is the camera only while nothing else
                // has been added to vbMain after it.
                vbMain.Children.Remove(vbMain.Children[vbMain.Children.Count - 1]);
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "CameraImageSaved", false);
            }
        }

        /// <summary>
        /// Same folder layout as the camera path, for a file picked in the selector. The selector
        /// is removed from its parent right after the copy and before the comment is written; if
        /// the copy throws, the selector stays open and the error is logged.
        /// </summary>
        private void Ps_Saved(object sender)
        {
            try
            {
                string snapRoot = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(snapRoot);
                File.Copy((sender as ucPhotoSelector).FilePath, snapRoot + "\\Snapshot.jpg");
                ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
                using (FileStream fs = new FileStream(snapRoot + "\\Comment.txt", FileMode.Create))
                {
                    Byte[] text = new UTF8Encoding(true).GetBytes((sender as ucPhotoSelector).Description);
                    fs.Write(text, 0, text.Length);
                }
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveSnapshotMarche", false);
            }
        }

        /// <summary>
        /// Rebuilds the thumbnails from disk: each subfolder of SnapshotRoot yields one 90x90 tile
        /// when it holds a file named exactly Snapshot.jpg, and other files such as Comment.txt are
        /// skipped. Read-only mode fills the summary strip with left margins, edit mode the side
        /// strip with top margins. Directory.GetDirectories promises no order, so tile order
        /// follows the file system.
        /// </summary>
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();
            spSummaryImages.Children.Clear();
            // Throws when SnapshotRoot is null or the folder does not exist, which is why Loaded
            // creates it before the first refresh.
            var dirs = Directory.GetDirectories(SnapshotRoot);
            foreach (string dir in dirs)
            {
                string[] files = Directory.GetFiles(dir);
                foreach (string file in files)
                {
                    if (Path.GetFileName(file) == "Snapshot.jpg")
                    {
                        var brd = new Border();
                        brd.Width = 90;
                        brd.Height = 90;
                        brd.CornerRadius = new CornerRadius(5);
                        brd.Margin = new Thickness(10, 0, 0, 0);
                        brd.Background = ExamCore.GetImageSourceFromFile(file);
                        // The tile keeps the full image path in Tag; Brd_MouseLeftButtonUp reads
                        // it back to open the comparator.
                        brd.Tag = file;
                        brd.Cursor = Cursors.Hand;
                        if (ReadOnly)
                        {
                            this.spSummaryImages.Children.Add(brd);
                            brd.Margin = new Thickness(10, 0, 0, 0);
                            brd.MouseLeftButtonUp += new MouseButtonEventHandler(Brd_MouseLeftButtonUp);
                        }
                        else
                        {
                            this.spImages.Children.Add(brd);
                            brd.MouseLeftButtonUp += new MouseButtonEventHandler(Brd_MouseLeftButtonUp);
                            brd.Margin = new Thickness(0, 10, 0, 0);
                        }
                    }
                }
            }
            // Comparing needs two images, so the compare icon shows only with two or more tiles in
            // spImages; in read-only mode spImages stays empty and the icon stays hidden.
            if (this.spImages.Children.Count <= 1)
                this.imgCompare.Visibility = Visibility.Collapsed;
            else
                this.imgCompare.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows one image in the comparison area across both grid columns, replacing any
        /// comparator already there. Its three events close the area, open the photo selector or
        /// open the two-image chooser.
        /// </summary>
        private void Brd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ucImageComparator ic = new ucImageComparator((sender as Border).Tag.ToString());
            Grid.SetColumnSpan(ic, 2);
            this.grdCompare.Children.Clear();
            ic.CloseClicked += new ucImageComparator.CloseClickedEventHandler(Comp_CloseClicked);
            ic.CompareClicked += new ucImageComparator.CompareClickedEventhandler(Comp_CompareClicked);
            ic.PhotoClicked += new ucImageComparator.PhotoClickedEventHandler(Comp_PhotoClicked);
            grdCompare.Children.Add(ic);
            brdImageCompare.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes the comparison area and opens the photo selector, as the photo button does.
        /// </summary>
        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            AddImageSelector();
        }

        /// <summary>
        /// Closes the single-image view and opens the popup where two snapshots are picked.
        /// </summary>
        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            ShowComparatorPopup();
        }

        /// <summary>
        /// Closes the comparison area and reloads the thumbnails from disk so the strips match the
        /// snapshot folders.
        /// </summary>
        private void Comp_CloseClicked(object sender)
        {
            this.grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            RefreshSnapShots();
        }
        /// <summary>
        /// Removes the selector from whichever panel holds it; nothing is saved.
        /// </summary>
        private void Ps_CloseClicked(object sender)
        {
            ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
        }

        private void imgCompare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowComparatorPopup();
        }

        /// <summary>
        /// Places the two-image chooser, rooted at SnapshotRoot, into brdPopup; assigning Child
        /// replaces any chooser already there, so at most one exists at a time.
        /// </summary>
        private void ShowComparatorPopup()
        {
            ucImageComparatorPopup icp = new ucImageComparatorPopup(SnapshotRoot);
            icp.CloseClicked += new ucImageComparatorPopup.CloseClickedEventHandler(Ic_CloseClicked);
            icp.Saved += new ucImageComparatorPopup.SavedEventHandler(Ic_Saved);
            this.brdPopup.Child = icp;
            brdPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Lays out the two chosen images side by side: the first in column 0 with a 5-unit gap on
        /// its right, the second in column 1. Each is wired to the same close, compare and photo
        /// handlers as the single view, then the popup is hidden and released by clearing Child.
        /// </summary>
        private void Ic_Saved(object sender)
        {
            this.grdCompare.Children.Clear();
            ucImageComparator ic = new ucImageComparator((sender as ucImageComparatorPopup).FirstImagePath);
            Grid.SetColumn(ic, 0);
            ic.Margin = new Thickness(0, 0, 5, 0);
            ic.CloseClicked += new ucImageComparator.CloseClickedEventHandler(Comp_CloseClicked);
            ic.CompareClicked += new ucImageComparator.CompareClickedEventhandler(Comp_CompareClicked);
            ic.PhotoClicked += new ucImageComparator.PhotoClickedEventHandler(Comp_PhotoClicked);
            this.grdCompare.Children.Add(ic);
            ucImageComparator ic2 = new ucImageComparator((sender as ucImageComparatorPopup).SecondImagePath);
            Grid.SetColumn(ic2, 1);
            ic2.CloseClicked += new ucImageComparator.CloseClickedEventHandler(Comp_CloseClicked);
            ic2.CompareClicked += new ucImageComparator.CompareClickedEventhandler(Comp_CompareClicked);
            ic2.PhotoClicked += new ucImageComparator.PhotoClickedEventHandler(Comp_PhotoClicked);
            this.grdCompare.Children.Add(ic2);
            brdImageCompare.Visibility = Visibility.Visible;
            brdPopup.Visibility = Visibility.Collapsed;
            brdPopup.Child = null;
        }

        /// <summary>
        /// Hides the popup and drops its child, so the next ShowComparatorPopup starts from a new
        /// instance.
        /// </summary>
        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = Visibility.Collapsed;
            brdPopup.Child = null;
        }

        /// <summary>
        /// Writes the title on every text change and saves at once, without stamping the updater,
        /// capturing the screen or notifying the parent as UpdateAndSaveScreen does.
        /// </summary>
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentExam.Ex_Title = txtTitle.Text;
            PodosatDataProvider.UpdateMarcheExamen(CurrentExam);
        }
        #endregion

        #region Tools
        /// <summary>
        /// Common save path for every finding and comment change: stamp the updater and time, save
        /// the whole record, clear focus and render spMarche into ExamPath with the same size
        /// fallback as on load, report the walking exam as done to the parent, then lock the
        /// consultation.
        /// </summary>
        private void UpdateAndSaveScreen()
        {
            CurrentExam.UpdatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.UpdatedDate = DateTime.Now;
            PodosatDataProvider.UpdateMarcheExamen(CurrentExam);
            Keyboard.ClearFocus();
            ExamCore.SaveScreen(spMarche, ExamPath, spMarche.Width > 0 ? spMarche.Width : spMarche.ActualWidth,
                spMarche.Height > 0 ? spMarche.Height : spMarche.ActualHeight, "");
            // The parent is notified only after the record has been saved and the capture written.
            MyParent.ExamDone(PodosatDataProvider.ExamType.Walking);
            // lockedBy is only read at construction, so a screen that opened unlocked requests the
            // lock again on every save, and one that opened under a lock never requests it.
            if (string.IsNullOrEmpty(lockedBy))
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Fills each toggle's comment text from the record by reflection: the ucLeftRight's Tag
        /// names an EX_Marche property, matched by exact, case-sensitive name. Only toggles placed
        /// directly in a WrapPanel that is itself a direct child of a tab's ScrollViewer StackPanel
        /// are found. Null or empty values leave the toggle's text as it is.
        /// </summary>
        private void InitTexts()
        {
            foreach (var tabItem in tbTabs.Items)
            {
                // Tabs whose content is not a ScrollViewer holding a StackPanel are skipped
                // without notice.
                if (tabItem is TabItem && (tabItem as TabItem).Content is ScrollViewer && ((tabItem as TabItem).Content as ScrollViewer).Content is StackPanel)
                {
                    foreach (var sn in (((tabItem as TabItem).Content as ScrollViewer).Content as StackPanel).Children)
                    {
                        if (sn is WrapPanel)
                        {
                            foreach (var child in (sn as WrapPanel).Children)
                            {
                                if (child is ucLeftRight && (child as ucLeftRight).Tag != null)
                                {
                                    string propName = (child as ucLeftRight).Tag.ToString();
                                    // A Tag that names no public property makes GetProperty return
                                    // null and the GetValue call throw, so every Tag in these
                                    // panels must match a property of EX_Marche.
                                    object val = CurrentExam.GetType().GetProperty(propName).GetValue(CurrentExam);
                                    if (val != null && val.ToString() != string.Empty)
                                        (child as ucLeftRight).Text = val.ToString();
                                }
                            }
                        }
                    }
                }
            }

            // EmptyExam is still false during construction, so this call takes the branch that
            // shows btnEdit and hides empty labels.
            InitDisplay(EmptyExam);
        }

        /// <summary>
        /// true shows btnSave and leaves labels as they are; false shows btnEdit and hides empty
        /// labels, the same state btnSave_Click returns to.
        /// </summary>
        private void InitDisplay(bool empty)
        {
            if (empty)
            {
                btnSave.Visibility = Visibility.Visible;
                btnEdit.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnEdit.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Collapsed;
                ExamCore.HideShowEmptyLabels(true, tbTabs);
            }
        }

        /// <summary>
        /// Reverse of InitTexts: the sender's Tag names the property that receives its Text, then
        /// the record is saved. UpdateAndSaveScreen clears keyboard focus before the capture, so
        /// focus is handed back to the toggle's text box to let typing continue.
        /// </summary>
        private void CommentChanged(object sender)
        {
            string propName = (sender as ucLeftRight).Tag.ToString();
            string val = (sender as ucLeftRight).Text;
            // SetValue assigns a string, so the named property must accept a string, or SetValue
            // throws an ArgumentException.
            CurrentExam.GetType().GetProperty(propName).SetValue(CurrentExam, val);
            UpdateAndSaveScreen();
            (sender as ucLeftRight).FocusTextBox();
        }
        /// <summary>
        /// Shows every item; the inputs only become editable when the exam belongs to the current
        /// appointment.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditMode();
        }

        /// <summary>
        /// Met l'affichage en mode edition
        /// </summary>
        private void EditMode()
        {
            btnSave.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Collapsed;
            // false shows the empty labels too, so every item can be filled in; CanUpdate then
            // decides whether the inputs are enabled.
            ExamCore.HideShowEmptyLabels(false, tbTabs);
            if (CanUpdate)
                EnableControls();
        }

        /// <summary>
        /// Leaves edit mode: hides empty labels and disables the inputs, then shows the photo
        /// button again, which DisableControls had just hidden, so photos can still be added while
        /// viewing.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            btnSave.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Visible;
            ExamCore.HideShowEmptyLabels(true, tbTabs);
            DisableControls();
            this.imgPhoto.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Selecting the last tab hides the show/hide buttons; selecting any other tab shows them
        /// again.
        /// </summary>
        private void tbTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as TabControl).SelectedIndex == (sender as TabControl).Items.Count - 1)
                spEditSave.Visibility = Visibility.Collapsed;
            else
                spEditSave.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the print window modally for this exam alone; the last two arguments stay empty.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PrintingWindow pw = new PrintingWindow("walking-exam", CurrentExam.Exma_ID, string.Empty, string.Empty);
            pw.ShowDialog();
        }

        /// <summary>
        /// Toggles the choice panel that offers printing now or queueing the comparison for later.
        /// </summary>
        private void ImgComparedPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ucChoice.Visibility == Visibility.Visible)
                ucChoice.Visibility = Visibility.Collapsed;
            else
                ucChoice.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Compared printing needs option 30; without it Tools.VersionMessage is shown and nothing
        /// is printed. The choice panel closes only after the modal print window is dismissed.
        /// </summary>
        private void ucChoice_PrintClicked(object sender)
        {
            if (!Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            PrintingWindow pw = new PrintingWindow("walking-exam", CurrentExam.Exma_ID, string.Empty, ComparingExamID);
            pw.ShowDialog();
            ucChoice.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// After the same option 30 check, queues the pair under the current appointment with both
        /// exam IDs and both dates, then confirms with a translated message and closes the choice
        /// panel.
        /// </summary>
        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (!Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            PodosatDataProvider.AddToQueue(Tools.CurrentAppointment.Appo_ID, "walking-exam", CurrentExam.Exma_ID, ComparingExamID, CurrentExam.CreatedDate, ComparingExamDate);
            LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages",
                "compare-added"), Tools.ProductName, false);
            ucChoice.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
