/*
 * Shows and edits one plumb-line examination record (EX_PlumbLine). Each edit is written straight
 * back through PodosatDataProvider. The constructor loads the record, or creates one, and copies
 * its coded fields into body drawings, left/right toggle labels and measurement boxes.
 * UserControl_Loaded then applies the lock state, builds the interrogatory, sets ExamPath and
 * SnapshotRoot, captures the screen and lists snapshots, so screen saving and snapshot reading
 * depend on Loaded having run. Toggle handlers cycle codes such as "G", "D", "GD" and "" and end
 * in UpdateAndSaveScreen, which stamps, persists, captures images and notifies MyParent. Snapshots
 * are kept in timestamped subfolders that RefreshSnapShots turns into thumbnails.
 */
using P7DataCenter;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Camera;
using PodosatControls.SecondaryControls.Examinations;
using PodosatLogManager;
using SelsaLia.CustomClasses;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelsaLia
{
    /// <summary>
    /// Interaction logic for PlumbLineExam.xaml
    /// </summary>
    public partial class PlumbLineExam : UserControl
    {
        #region Fields

        /// <summary>
        /// Becomes true only at the end of UserControl_Loaded. CheckValidity reverts non-numeric
        /// text only after that, so values written while the control is being built are never
        /// rolled back.
        /// </summary>
        private bool loadCompleted = false;
        private bool activateModifyOnLoad = false;

        #endregion Fields

        #region Properties

        #region ReadOnly

        /// <summary>
        /// Backing field for ReadOnly. The setter changes layout, so assign the property, not this
        /// field, to switch modes.
        /// </summary>
        private bool _readOnly = false;
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                // The setter changes named XAML elements directly, so it can only run after
                // InitializeComponent; the constructor sets it right after that call.
                _readOnly = value;

                // True gives the compact summary layout used when the exam is shown elsewhere:
                // photo, snapshot, compare and reinit controls are collapsed and the summary grid
                // and vertical view are shown.
                if (value)
                {
                    //screen mode: certain controls are disabled/visibility change
                    brdTabs.HorizontalAlignment = HorizontalAlignment.Left;

                    // Only the left corners are rounded and the margin is removed so the tab
                    // border sits flush against the vertical view placed to its right.
                    brdTabs.CornerRadius = new CornerRadius(6, 0, 0, 6);
                    brdTabs.Margin = new Thickness(0);
                    spOptions.Visibility = Visibility.Visible;

                    imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    imgCompare.Visibility = Visibility.Collapsed;
                    btnReinit.Visibility = Visibility.Collapsed;

                    grdSummary.Visibility = Visibility.Visible;
                    Layoutroot.Visibility = Visibility.Collapsed;

                    LayoutVerticalVB.Visibility = Visibility.Visible;
                    // The 400-pixel left margin leaves room on the left for the summary area
                    // beside the vertical drawing.
                    LayoutVerticalVB.Margin = new Thickness(400, 50, 20, 50);
                    txtTitle.IsEnabled = false;
                }
                else
                {
                    //full mode
                    spOptions.Visibility = Visibility.Collapsed;

                    Layoutroot.Visibility = Visibility.Visible;
                    LayoutVerticalVB.Visibility = Visibility.Collapsed;
                    // Switching back to full mode does not restore the photo, snapshot, compare or
                    // reinit controls that the read-only branch collapsed; only the layout roots
                    // and the options panel change.
                    LayoutVerticalVB.Margin = new Thickness(0, 50, 420, 50);
                }

            }
        }

        #endregion ReadOnly

        #region ComparingExamID

        /// <summary>
        /// Identifier of the exam this one is compared with. It is passed, together with
        /// ComparingExamDate, to the comparison print and to the print queue.
        /// </summary>
        public string ComparingExamID { get; set; }

        #endregion ComparingExamID

        #region ComparingExamDate

        public DateTime ComparingExamDate { get; set; }

        #endregion ComparingExamDate

        #region CompareMode

        private bool _compareMode = false;

        /// <summary>
        /// Compare mode shows only the vertical drawing and the compared-print button. Turning it
        /// off restores the full layout and reloads thumbnails.
        /// </summary>
        public bool CompareMode
        {
            get
            {
                return _compareMode;
            }
            set
            {
                _compareMode = value;

                if (value)
                {
                    imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    imgCompare.Visibility = Visibility.Collapsed;

                    Layoutroot.Visibility = Visibility.Collapsed;

                    LayoutVerticalVB.Visibility = Visibility.Visible;

                    ImgComparedPrint.Visibility = Visibility.Visible;
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;

                    Layoutroot.Visibility = Visibility.Visible;

                    // The snapshot refresh just below enumerates SnapshotRoot, which only gets a
                    // value in UserControl_Loaded.
                    LayoutVerticalVB.Visibility = Visibility.Collapsed;

                    //charger les bonnes images
                    RefreshSnapShots();

                    ImgComparedPrint.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion CompareMode

        #region EmptyExam

        /// <summary>
        /// Read by InitTexts through InitDisplay: true starts with the hide-empty button shown;
        /// false hides empty labels and shows the edit button.
        /// </summary>
        public bool EmptyExam { get; set; }

        #endregion EmptyExam

        #region ExaminationID

        public string ExaminationID { get; set; }

        #endregion ExaminationID

        #region CurrentExam

        /// <summary>
        /// The record every handler reads and writes. btnReinit_Click swaps it for a fresh instance
        /// that has the same ID, so any reference taken earlier becomes stale.
        /// </summary>
        public EX_PlumbLine CurrentExam { get; set; }

        #endregion CurrentExam

        #region MyParent

        public MainControl MyParent { get; set; }

        #endregion MyParent

        #region ExamPath

        /// <summary>
        /// Set in UserControl_Loaded to
        /// AppointmentRoot\&lt;appointment&gt;\Examinations\Plumbline\&lt;exam ID&gt;\, with a
        /// trailing backslash. Screen captures are written here.
        /// </summary>
        public string ExamPath { get; set; }

        #endregion ExamPath

        #region SnapshotRoot

        /// <summary>
        /// ExamPath plus "Snapshots\". Each photo is kept in a timestamped subfolder holding
        /// Snapshot.jpg and Comment.txt.
        /// </summary>
        public string SnapshotRoot { get; set; }

        #endregion SnapshotRoot

        #region Key

        public Key Key { get; }

        #endregion Key

        #region CanUpdate

        /// <summary>
        /// True only when the exam belongs to the current appointment. When false the interrogatory
        /// is read-only, the edit/save buttons are hidden and EditMode leaves controls disabled.
        /// </summary>
        public bool CanUpdate { get; set; }

        #endregion CanUpdate

        #region LockedBy

        /// <summary>
        /// variable qui tient le nom de l'utilisateur qui a lock la consultation mais le control lui permet d'être sur la consultation en lecture seule
        /// </summary>
        string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);

        #endregion LockedBy

        #region LastModifiedText

        /// <summary>
        /// Text of the measurement box as it was just before the latest key press, captured in
        /// txtMesures_PreviewKeyDown. CheckValidity restores it when the new text does not parse.
        /// </summary>
        private string lastModifiedText = "";

        #endregion LastModifiedText

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructeur par défaut. Si readOnly est true, on ne pourra pas modifier les positions (recherche dans la library récurrente par exemple)
        /// </summary>
        /// <param name="_examID"></param>
        /// <param name="readOnly"></param>
        public PlumbLineExam(string _examID, MainControl myParent, bool readOnly)
        {
            // Named elements only exist after this call, so the ReadOnly setter just below depends
            // on it running first.
            InitializeComponent();

            ReadOnly = readOnly;
            MyParent = myParent;
            ExaminationID = _examID;
            // An empty or null ID skips the lookup, so CurrentExam stays null and a new record is
            // inserted below.
            if (!string.IsNullOrEmpty(ExaminationID))
            {
                CurrentExam = PodosatDataProvider.GetPlumbLineExamByID(ExaminationID);
            }
            // Covers both a missing ID and an ID with no stored record. The new record gets a
            // fresh GUID and is tied to the current appointment and practitioner.
            if (CurrentExam == null)
            {
                CurrentExam = PodosatDataProvider.InsertPlumbLineExamen(
                    new EX_PlumbLine
                    {
                        Expl_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                        Expl_ID = Guid.NewGuid().ToString(),
                        Expl_CreatedDate = DateTime.Now,
                        Expl_CreatedBy = Tools.CurrentPrat.Prac_ID
                    });

                activateModifyOnLoad = true;
            }
            // Only an editable instance tells the parent which exam is current, so read-only
            // summaries do not replace the parent's selection.
            if (!readOnly)
            {
                MyParent.CurrentExamID = CurrentExam.Expl_ID;
            }

            //pour l'date de l'examen, récupérer le rendez-vous
            Appointment app = PodosatDataProvider.GetAppointmentByID(CurrentExam.Expl_AppointmentID);

            // The heading shows the appointment start date, not the record's creation date; the
            // second line shows the creation timestamp under the modified-date caption.
            tbExamDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "ExaminationOf") + string.Format(Tools.DateFormat, app.Appo_StartDate);
            tbExamCreatedDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.Expl_CreatedDate);

            //don't call these functions at load, this make the screen stitans
            InitImages();
            // Fills ucLeftRight texts from the record, using each control's Tag as a property
            // name, then applies the EmptyExam display choice.
            InitTexts();

            // Runs after the texts are filled, so it translates the interface under vbMain once
            // the data is already in place.
            MultiLanguageHelper.InitialiseUserInterface(vbMain, "exam");

            //on peut modifier si on est sur la bonne consultation (celle ou on l'a modifié en dernier)
            //sinon, il faut ajouter le patient de la conultation ou l'examen à faire
            CanUpdate = CurrentExam.Expl_AppointmentID == Tools.CurrentAppointment.Appo_ID;
        }

        #endregion Constructors

        #region Methods

        #region Event Handlers

        /// <summary>
        /// Order matters: lock state, interrogatory, folders, capture, thumbnails, then
        /// disable/enable and captions inside the try, followed by rights, validation and license
        /// outside it, which therefore run even if a step inside fails.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // lockedBy was read once when the instance was built. A non-empty value keeps the
                // page viewable but makes the title and all fifteen measurement boxes read-only.
                if (!string.IsNullOrEmpty(lockedBy))
                {
                    //cas ou la consultation est verrouillée: on peut aller sur la page mais pas modifier de la donnée
                    txtTitle.IsReadOnly = true;

                    //champs textes du haut du dessus
                    txtMesuresB1.IsReadOnly = true;
                    txtMesuresB2.IsReadOnly = true;
                    txtMesuresB3.IsReadOnly = true;

                    //champs textes du dessus en bas
                    txtMesuresO1.IsReadOnly = true;
                    txtMesuresO2.IsReadOnly = true;
                    txtMesuresO3.IsReadOnly = true;

                    //champs textes de la vue latérale
                    txtMesuresR1.IsReadOnly = true;
                    txtMesuresR2.IsReadOnly = true;
                    txtMesuresR3.IsReadOnly = true;

                    //champs textes de la vue latérale en bas
                    txtMesuresVE1.IsReadOnly = true;
                    txtMesuresVE2.IsReadOnly = true;
                    txtMesuresVE3.IsReadOnly = true;

                    //champs textes de la vue latérale en bas2
                    txtMesuresVI1.IsReadOnly = true;
                    txtMesuresVI2.IsReadOnly = true;
                    txtMesuresVI3.IsReadOnly = true;
                }

                // Loaded can fire again when the control is put back into the visual tree; the
                // child count check keeps a second interrogatory from being added.
                if (grdInterrogatory.Children.Count == 0)
                {
                    // Création du module d'interrogatoire
                    ExamInterrogatory interrogatory = new ExamInterrogatory("plumbline-exam", CurrentExam.Expl_ID, CurrentExam.Expl_Remarques, !CanUpdate || !string.IsNullOrEmpty(lockedBy));
                    interrogatory.Saved += Phraser_Saved;
                    if (CurrentExam != null)
                    {
                        interrogatory.CommentPhrase = CurrentExam.Expl_Remarques;
                    }
                    grdInterrogatory.Children.Add(interrogatory);
                }

                // The trailing backslash matters because SnapshotRoot and the screen-capture calls
                // add names by plain string concatenation.
                ExamPath = System.IO.Path.Combine(Tools.AppointmentRoot, CurrentExam.Expl_AppointmentID, @"Examinations\Plumbline", CurrentExam.Expl_ID) + @"\";
                SnapshotRoot = ExamPath + @"Snapshots\";

                // Creating the exam folder and its Snapshots subfolder here means RefreshSnapShots
                // and the capture calls can rely on both existing.
                if (!Directory.Exists(ExamPath))
                {
                    Directory.CreateDirectory(ExamPath);
                }
                if (!Directory.Exists(SnapshotRoot))
                {
                    Directory.CreateDirectory(SnapshotRoot);
                }

                // Only the full, editable layout is captured on load; read-only summaries never
                // write images.
                if (!ReadOnly)
                {
                    ExamCore.SaveScreen(Layoutroot, ExamPath, Layoutroot.Width > 0 ? Layoutroot.Width : Layoutroot.ActualWidth, Layoutroot.Height > 0 ? Layoutroot.Height : Layoutroot.ActualHeight);
                }

                // Builds thumbnails into spImages or spSummaryImages depending on ReadOnly, so it
                // runs after the folders exist.
                RefreshSnapShots();

                if (ReadOnly)
                {
                    InitSummary();
                }

                // Everything starts disabled; EditMode below re-enables it only when the instance
                // is not read-only and CanUpdate holds.
                DisableControls();
                if (!CanUpdate)
                {
                    spEditSave.Visibility = Visibility.Collapsed;
                }

                //we must be able to modify when on exam tools from scan file
                if (!ReadOnly)
                {
                    EditMode();
                }

                // btnEdit shows every item and btnSave hides empty ones, so their captions are the
                // show-all and hide-empty texts.
                btnEdit.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "show-all-items");
                btnSave.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "hide-empty-items");

                ApplicationHelper.SetToolTip(imgPhoto);
                ApplicationHelper.SetToolTip(imgCompare);
                ApplicationHelper.SetToolTip(imgPrint);
                ApplicationHelper.SetToolTip(ImgComparedPrint);
                ApplicationHelper.SetToolTip(imgOpenExam);
            }
            catch (Exception ex)
            {
                // Any failure above is logged without a message box. The lines after the catch
                // still run, so the control finishes loading with whatever state was reached.
                LogManager.ParseError(ex, "ExMarcheLoaded", false);
            }

            // From here on CheckValidity starts reverting invalid measurement text, so edits made
            // during construction are not rolled back.
            loadCompleted = true;

            //ApplyRights() is too long and cannot be placed into constructor, it must be placed into UserControl_Loaded event.
            ApplyRights();

            ManageValidationRules();

            // Runs last, so a missing examinations licence disables the controls even after
            // EditMode or ApplyRights enabled them.
            ApplyLicense();
        }

        #region Licence

        /// <summary>
        /// Modification des contrôles en fonction de la licence
        /// </summary>
        private void ApplyLicense()
        {
            // Without the examinations option the same disabling as read-only mode is applied:
            // sections, title and photo button.
            if (!Tools.OptionAvailable(Tools.LicenceOptions.Examinations))
            {
                DisableControls();
            }
        }

        #endregion Licence

        #region Validation rules

        /// <summary>
        /// Met en place le motage de la consultation en fonction des données
        /// </summary>
        private void ManageValidationRules()
        {
            // The validator is shown only when the exam's creator does not have the admin profile
            // and the current user does. In every other case it keeps its XAML visibility.
            if (PodosatDataProvider.GetPractitionerByID(CurrentExam.Expl_CreatedBy).Prac_ProfilID != Tools.AdminProfilID)
            {
                if (Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
                {
                    // Le créateur n'est pas un admin, l'utilisateur est un admin, cvValidator est affiché
                    brdTabs.Margin = new Thickness(brdTabs.Margin.Left, brdTabs.Margin.Top, brdTabs.Margin.Right, 45);
                    // The bottom margin of 45 set just above frees space under the tabs for the
                    // validator. It then receives the created, updated and validated user IDs so
                    // it can show who did what.
                    cvValidator.Visibility = Visibility.Visible;
                    cvValidator.CreatedUserID = CurrentExam.Expl_CreatedBy;
                    cvValidator.UpdatedUserID = CurrentExam.Expl_UpdatedBy;
                    cvValidator.ValidatedUserID = CurrentExam.Expl_ValidatedBy;
                }
            }
        }

        /// <summary>
        /// Stamps the validation, persists through UpdateAndSaveScreen (which also stamps the
        /// updater as the current user), then updates the validator's display.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            CurrentExam.Expl_ValidatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Expl_ValidatedDate = DateTime.Now;
            UpdateAndSaveScreen();

            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
        }

        /// <summary>
        /// Hands navigation to the parent, which decides what the next screen is.
        /// </summary>
        private void cvValidator_Next(object sender)
        {
            MyParent.Next();
        }

        #endregion Validation rules

        #region Rights

        /// <summary>
        /// Met en place les règles de droits sur l'interface
        /// </summary>
        private void ApplyRights()
        {
            // Edit rights are missing when the screen has no configuration or Screen_Edit is
            // false; the photo button is then hidden and the title disabled.
            ProfilScreenConfiguration rights = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);

            if (rights == null || rights.Screen_Edit == false)
            {
                imgPhoto.Visibility = Visibility.Collapsed;
                txtTitle.IsEnabled = false;
            }
        }

        #endregion Rights

        #region DisableControls
        /// <summary>
        /// Passes each of the three sections (shoulders, pelvis, event) with the summary panel to
        /// ExamCore, then re-enables the title and photo button.
        /// </summary>
        private void EnableControls()
        {
            ExamCore.EnableControls(wpSummary, wpShoulders);
            ExamCore.EnableControls(wpSummary, wpBassin);
            ExamCore.EnableControls(wpSummary, wpEvent);
            txtTitle.IsEnabled = true;
            imgPhoto.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Mirror of EnableControls. Called on load, on save and when the licence lacks
        /// examinations.
        /// </summary>
        private void DisableControls()
        {
            ExamCore.DisableControls(wpSummary, wpShoulders);
            ExamCore.DisableControls(wpSummary, wpBassin);
            ExamCore.DisableControls(wpSummary, wpEvent);
            txtTitle.IsEnabled = false;
            imgPhoto.Visibility = Visibility.Collapsed;
        }
        #endregion DisableControls

        #region InitSummary
        /// <summary>
        /// Used only in read-only mode: each section's content is copied into wpSummary under its
        /// header text block.
        /// </summary>
        private void InitSummary()
        {
            ExamCore.CreateSummary(wpSummary, tbSholders, wpShoulders);
            ExamCore.CreateSummary(wpSummary, tbBassin, wpBassin);
            ExamCore.CreateSummary(wpSummary, tbEvent, wpEvent);
        }
        #endregion InitSummary

        #region Phraser
        /// <summary>
        /// The interrogatory raises Saved with itself as sender; its comment phrase becomes the
        /// record's remarks before the full save path runs.
        /// </summary>
        private void Phraser_Saved(object sender)
        {
            CurrentExam.Expl_Remarques = ((ExamInterrogatory)sender).CommentPhrase;
            UpdateAndSaveScreen();
        }
        #endregion Phraser

        #region Init

        /// <summary>
        /// Instancie les images Torravex
        /// </summary>
        private void InitImages()
        {
            // Each block below maps a stored code to drawings: "G" shows the left variant, "D" the
            // right, "GD" (flexum and recurvatum only) both knees. Every drawing has a twin with a
            // "1" suffix that is set the same way.
            txtTitle.Text = CurrentExam.Ex_Title;

            #region Ceinture scapulaire

            // Only an exact empty string resets this block; a null code matches none of the
            // branches and leaves the drawings and labels as the XAML defines them.
            if (CurrentExam.Expl_Ceinturescapulaire == "G")
            {
                scapu_norm.Visibility = Visibility.Collapsed;
                scapu_gauche.Visibility = Visibility.Visible;
                scapu_norm1.Visibility = Visibility.Collapsed;
                scapu_gauche1.Visibility = Visibility.Visible;
                lbl_CeintureScapulaire.LeftActive = true;
            }
            else if (CurrentExam.Expl_Ceinturescapulaire == "D")
            {
                scapu_norm.Visibility = Visibility.Collapsed;
                scapu_droite.Visibility = Visibility.Visible;
                scapu_norm1.Visibility = Visibility.Collapsed;
                scapu_droite1.Visibility = Visibility.Visible;
                lbl_CeintureScapulaire.RightActive = true;
            }
            else if (CurrentExam.Expl_Ceinturescapulaire == "")
            {
                scapu_droite.Visibility = Visibility.Collapsed;
                scapu_gauche.Visibility = Visibility.Collapsed;
                scapu_droite1.Visibility = Visibility.Collapsed;
                scapu_gauche1.Visibility = Visibility.Collapsed;
                lbl_CeintureScapulaire.LeftActive = false;
                lbl_CeintureScapulaire.RightActive = false;
            }
            #endregion

            #region Ceinture pelvienne

            // Unlike the shoulder block, the final else here also covers null, so any code other
            // than "G" or "D" shows the normal pelvis.
            if (CurrentExam.Expl_Ceinturepelvienne == "G")
            {
                pelvi_norme.Visibility = Visibility.Collapsed;
                pelvi_gauche.Visibility = Visibility.Visible;
                pelvi_norme1.Visibility = Visibility.Collapsed;
                pelvi_gauche1.Visibility = Visibility.Visible;
                lbl_CeinturePelvienne.LeftActive = true;
            }
            else if (CurrentExam.Expl_Ceinturepelvienne == "D")
            {
                pelvi_norme.Visibility = Visibility.Collapsed;
                pelvi_droite.Visibility = Visibility.Visible;
                pelvi_norme1.Visibility = Visibility.Collapsed;
                pelvi_droite1.Visibility = Visibility.Visible;
                lbl_CeinturePelvienne.RightActive = true;
            }
            else
            {
                pelvi_droite.Visibility = Visibility.Collapsed;
                pelvi_gauche.Visibility = Visibility.Collapsed;
                pelvi_droite1.Visibility = Visibility.Collapsed;
                pelvi_gauche1.Visibility = Visibility.Collapsed;
                lbl_CeinturePelvienne.RightActive = false;
                lbl_CeinturePelvienne.LeftActive = false;
            }

            #endregion

            #region Scapulum

            // For the scapula "G" shows the posterior drawing and "D" the anterior one, each
            // paired with its marker image.
            if (CurrentExam.Expl_Scapulum == "G")
            {
                bust_scap_ante.Visibility = Visibility.Collapsed;
                bust_norm.Visibility = Visibility.Collapsed;
                bust_scap_post.Visibility = Visibility.Visible;
                img_scap_ante.Visibility = Visibility.Collapsed;
                img_scap_post.Visibility = Visibility.Visible;

                bust_scap_ante1.Visibility = Visibility.Collapsed;
                bust_norm1.Visibility = Visibility.Collapsed;
                bust_scap_post1.Visibility = Visibility.Visible;
                img_scap_ante1.Visibility = Visibility.Collapsed;
                img_scap_post1.Visibility = Visibility.Visible;
                lbl_Scapulum.LeftActive = true;
            }
            else if (CurrentExam.Expl_Scapulum == "D")
            {
                bust_scap_ante.Visibility = Visibility.Visible;
                bust_norm.Visibility = Visibility.Collapsed;
                bust_scap_post.Visibility = Visibility.Collapsed;
                img_scap_ante.Visibility = Visibility.Visible;
                img_scap_post.Visibility = Visibility.Collapsed;

                bust_scap_ante1.Visibility = Visibility.Visible;
                bust_norm1.Visibility = Visibility.Collapsed;
                bust_scap_post1.Visibility = Visibility.Collapsed;
                img_scap_ante1.Visibility = Visibility.Visible;
                img_scap_post1.Visibility = Visibility.Collapsed;
                lbl_Scapulum.RightActive = true;
            }
            else
            {
                bust_scap_ante.Visibility = Visibility.Collapsed;
                bust_norm.Visibility = Visibility.Visible;
                bust_scap_post.Visibility = Visibility.Collapsed;
                img_scap_ante.Visibility = Visibility.Collapsed;
                img_scap_post.Visibility = Visibility.Collapsed;

                bust_scap_ante1.Visibility = Visibility.Collapsed;
                bust_norm1.Visibility = Visibility.Visible;
                bust_scap_post1.Visibility = Visibility.Collapsed;
                img_scap_ante1.Visibility = Visibility.Collapsed;
                img_scap_post1.Visibility = Visibility.Collapsed;
            }

            #endregion

            #region Flexum

            // Flexum and recurvatum draw on the same knee images (jg_* for left, jd_* for right);
            // the recurvatum block below writes to them again.
            if (CurrentExam.Expl_Flexum == "G")
            {
                jg_flexum.Visibility = Visibility.Visible;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Visible;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Collapsed;
                lbl_Flexum.LeftActive = true;
            }
            else if (CurrentExam.Expl_Flexum == "D")
            {
                jd_flex.Visibility = Visibility.Visible;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Visible;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Collapsed;
                lbl_Flexum.RightActive = true;
            }
            else if (CurrentExam.Expl_Flexum == "GD")
            {
                jg_flexum.Visibility = Visibility.Visible;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Collapsed;
                jd_flex.Visibility = Visibility.Visible;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Visible;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Visible;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Collapsed;
                lbl_Flexum.LeftActive = true;
                lbl_Flexum.RightActive = true;
            }
            else
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Visible;
                jg_recurv1.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Visible;
                jd_recurv1.Visibility = Visibility.Collapsed;
            }

            #endregion

            #region Bassin

            // For the pelvis "G" shows the retroversion drawing and "D" the anteversion drawing,
            // each with its marker image.
            if (CurrentExam.Expl_Bassin == "G")
            {
                bas_retro.Visibility = Visibility.Visible;
                bassin_antev.Visibility = Visibility.Collapsed;
                bas_norm.Visibility = Visibility.Collapsed;
                img_bass_retr.Visibility = Visibility.Visible;
                img_bass_antv.Visibility = Visibility.Collapsed;
                bas_retro1.Visibility = Visibility.Visible;
                bassin_antev1.Visibility = Visibility.Collapsed;
                bas_norm1.Visibility = Visibility.Collapsed;
                img_bass_retr1.Visibility = Visibility.Visible;
                img_bass_antv1.Visibility = Visibility.Collapsed;
                lbl_Bassin.LeftActive = true;
            }
            else if (CurrentExam.Expl_Bassin == "D")
            {
                bas_retro.Visibility = Visibility.Collapsed;
                bassin_antev.Visibility = Visibility.Visible;
                bas_norm.Visibility = Visibility.Collapsed;
                img_bass_retr.Visibility = Visibility.Collapsed;
                img_bass_antv.Visibility = Visibility.Visible;
                bas_retro1.Visibility = Visibility.Collapsed;
                bassin_antev1.Visibility = Visibility.Visible;
                bas_norm1.Visibility = Visibility.Collapsed;
                img_bass_retr1.Visibility = Visibility.Collapsed;
                img_bass_antv1.Visibility = Visibility.Visible;
                lbl_Bassin.RightActive = true;
            }
            else
            {
                bas_retro.Visibility = Visibility.Collapsed;
                bassin_antev.Visibility = Visibility.Collapsed;
                bas_norm.Visibility = Visibility.Visible;
                img_bass_retr.Visibility = Visibility.Collapsed;
                img_bass_antv.Visibility = Visibility.Collapsed;
                bas_retro1.Visibility = Visibility.Collapsed;
                bassin_antev1.Visibility = Visibility.Collapsed;
                bas_norm1.Visibility = Visibility.Visible;
                img_bass_retr1.Visibility = Visibility.Collapsed;
                img_bass_antv1.Visibility = Visibility.Collapsed;
            }

            #endregion

            #region Recurvatum

            // Recurvatum writes the same knee drawings that the flexum block just set.
            if (CurrentExam.Expl_Recurvatum == "G")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Visible;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Visible;
                lbl_Recurvatum.LeftActive = true;
            }
            else if (CurrentExam.Expl_Recurvatum == "D")
            {
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Visible;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Visible;
                lbl_Recurvatum.RightActive = true;
            }
            else if (CurrentExam.Expl_Recurvatum == "GD")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Visible;
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Visible;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Visible;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Visible;
                lbl_Recurvatum.LeftActive = true;
                lbl_Recurvatum.RightActive = true;
            }
            else
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Visible;
                jg_recurv1.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Visible;
                jd_recurv1.Visibility = Visibility.Collapsed;
            }

            #endregion

            #region Mesures

            //dessus du haut
            if (CurrentExam.Expl_Norm_l1m1 != null)
            {
                // ToString is applied to each non-null stored value. Assigning Text raises the
                // box's TextChanged handler, which writes the value back into the record.
                txtMesuresB1.Text = CurrentExam.Expl_Norm_l1m1.ToString();
            }
            if (CurrentExam.Expl_Norm_l1m2 != null)
            {
                txtMesuresB2.Text = CurrentExam.Expl_Norm_l1m2.ToString();
            }
            if (CurrentExam.Expl_Norm_l1m3 != null)
            {
                txtMesuresB3.Text = CurrentExam.Expl_Norm_l1m3.ToString();
            }

            //Vue latérale du haut
            if (CurrentExam.Expl_Norm_l2m1 != null)
            {
                txtMesuresR1.Text = CurrentExam.Expl_Norm_l2m1.ToString();
            }
            if (CurrentExam.Expl_Norm_l2m2 != null)
            {
                txtMesuresR2.Text = CurrentExam.Expl_Norm_l2m2.ToString();
            }
            if (CurrentExam.Expl_Norm_l2m3 != null)
            {
                txtMesuresR3.Text = CurrentExam.Expl_Norm_l2m3.ToString();
            }

            //Dessus du bas (sous le pubis)
            if (CurrentExam.Expl_Norm_l3m1 != null)
            {
                txtMesuresO1.Text = CurrentExam.Expl_Norm_l3m1.ToString();
            }
            if (CurrentExam.Expl_Norm_l3m2 != null)
            {
                txtMesuresO2.Text = CurrentExam.Expl_Norm_l3m2.ToString();
            }
            if (CurrentExam.Expl_Norm_l3m3 != null)
            {
                txtMesuresO3.Text = CurrentExam.Expl_Norm_l3m3.ToString();
            }

            //Vue latérale (cheville)
            if (CurrentExam.Expl_Norm_l4m1 != null)
            {
                txtMesuresVE1.Text = CurrentExam.Expl_Norm_l4m1.ToString();
            }
            if (CurrentExam.Expl_Norm_l4m2 != null)
            {
                txtMesuresVE2.Text = CurrentExam.Expl_Norm_l4m2.ToString();
            }
            if (CurrentExam.Expl_Norm_l4m3 != null)
            {
                txtMesuresVE3.Text = CurrentExam.Expl_Norm_l4m3.ToString();
            }
            //Vue latérale (au sol)
            if (CurrentExam.Expl_Norm_l5m1 != null)
            {
                txtMesuresVI1.Text = CurrentExam.Expl_Norm_l5m1.ToString();
            }
            if (CurrentExam.Expl_Norm_l5m2 != null)
            {
                txtMesuresVI2.Text = CurrentExam.Expl_Norm_l5m2.ToString();
            }
            if (CurrentExam.Expl_Norm_l5m3 != null)
            {
                txtMesuresVI3.Text = CurrentExam.Expl_Norm_l5m3.ToString();
            }

            #endregion
        }

        #endregion Init

        /// <summary>
        /// Dims the drawing that does not belong to the selected tab to 0.3 opacity: the top-view
        /// tab fades the left grid, the lateral tab the right grid, and any other tab shows both at
        /// full strength.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tabItem = (sender as TabControl).SelectedValue as TabItem;

            //change the opacity of the forst grid en of the second grid
            if (tabItem.Name == "tabItemDessus")
            {
                grdLeft.Opacity = 0.3;
                grdRight.Opacity = 1;
            }
            else if (tabItem.Name == "tabItemLaterale")
            {
                grdRight.Opacity = 0.3;
                grdLeft.Opacity = 1;
            }
            else
            {
                grdLeft.Opacity = 1;
                grdRight.Opacity = 1;
            }

            //les champs textes peuvent être modifiés même dans le tab interrogatoire
            if ((sender as TabControl).SelectedIndex == (sender as TabControl).Items.Count - 1)
            {
                // The last tab is the interrogatory, which needs no show-all/hide-empty buttons.
                // Every other tab shows them again.
                spEditSave.Visibility = Visibility.Collapsed;
            }
            else
            {
                spEditSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Acts as a toggle: if the left side is already set it goes back to normal (""); otherwise
        /// it becomes "G" and the right side's label is cleared, so the field holds at most one
        /// side.
        /// </summary>
        private void ucLeftRight_LCeintureScapulaire(object sender)
        {
            if (CurrentExam.Expl_Ceinturescapulaire == "G")
            {
                scapu_norm.Visibility = Visibility.Visible;
                scapu_gauche.Visibility = Visibility.Collapsed;
                scapu_norm1.Visibility = Visibility.Visible;
                scapu_gauche1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturescapulaire = "";
            }
            else
            {
                scapu_gauche.Visibility = Visibility.Visible;
                scapu_norm.Visibility = Visibility.Collapsed;
                scapu_droite.Visibility = Visibility.Collapsed;
                scapu_gauche1.Visibility = Visibility.Visible;
                scapu_norm1.Visibility = Visibility.Collapsed;
                scapu_droite1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturescapulaire = "G";
                lbl_CeintureScapulaire.RightActive = false;
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Common save path for toggles, text edits, remarks and validation: stamp updater and
        /// time, persist the record, capture three images, notify the parent, then lock the
        /// consultation.
        /// </summary>
        private void UpdateAndSaveScreen()
        {
            CurrentExam.Expl_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Expl_UpdatedDate = DateTime.Now;
            PodosatDataProvider.UpdatePlumbLineExamen(CurrentExam);

            // Each size uses the explicit Width/Height when positive and otherwise the laid-out
            // size. An unset WPF Width is NaN, NaN > 0 is false, so with ActualWidth 800 the
            // capture is 800 wide.
            ExamCore.SaveScreen(Layoutroot, ExamPath, Layoutroot.Width > 0 ? Layoutroot.Width : Layoutroot.ActualWidth, Layoutroot.Height > 0 ? Layoutroot.Height : Layoutroot.ActualHeight);
            // The left and right drawing grids are also saved on their own under fixed names, next
            // to the full-layout capture in ExamPath.
            ExamCore.SaveScreen(grdLeft, ExamPath, grdLeft.Width > 0 ? grdLeft.Width : grdLeft.ActualWidth, grdLeft.Height > 0 ? grdLeft.Height : grdLeft.ActualHeight, "FilaPlombPartie1");
            ExamCore.SaveScreen(grdRight, ExamPath, grdRight.Width > 0 ? grdRight.Width : grdRight.ActualWidth, grdRight.Height > 0 ? grdRight.Height : grdRight.ActualHeight, "FilaPlombPartie2");

            // Lets the parent know a plumb-line exam has data, after the record and images are
            // already stored.
            MyParent.ExamDone(PodosatDataProvider.ExamType.PlumbLine);

            ///lock la consultation
            if (string.IsNullOrEmpty(lockedBy))
            {
                // Uses the lockedBy value read at construction. When nobody held the lock then,
                // each save asks for the lock for the current practitioner and appointment.
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }
        }
        /// <summary>
        /// Right-side counterpart of the left shoulder toggle: "D" goes back to "", anything else
        /// becomes "D" and clears the left label.
        /// </summary>
        private void ucLeftRight_RCeintureScapulaire(object sender)
        {
            if (CurrentExam.Expl_Ceinturescapulaire == "D")
            {
                scapu_norm.Visibility = Visibility.Visible;
                scapu_droite.Visibility = Visibility.Collapsed;
                scapu_norm1.Visibility = Visibility.Visible;
                scapu_droite1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturescapulaire = "";
            }
            else
            {
                scapu_droite.Visibility = Visibility.Visible;
                scapu_norm.Visibility = Visibility.Collapsed;
                scapu_gauche.Visibility = Visibility.Collapsed;
                scapu_droite1.Visibility = Visibility.Visible;
                scapu_norm1.Visibility = Visibility.Collapsed;
                scapu_gauche1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturescapulaire = "D";
                lbl_CeintureScapulaire.LeftActive = false;
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Same toggle rule applied to the pelvic girdle code and its drawings.
        /// </summary>
        private void ucLeftRight_LCeinturePelvienne(object sender)
        {
            if (CurrentExam.Expl_Ceinturepelvienne == "G")
            {
                pelvi_norme.Visibility = Visibility.Visible;
                pelvi_gauche.Visibility = Visibility.Collapsed;
                pelvi_norme1.Visibility = Visibility.Visible;
                pelvi_gauche1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturepelvienne = "";
            }
            else
            {
                pelvi_gauche.Visibility = Visibility.Visible;
                pelvi_norme.Visibility = Visibility.Collapsed;
                pelvi_droite.Visibility = Visibility.Collapsed;
                pelvi_gauche1.Visibility = Visibility.Visible;
                pelvi_norme1.Visibility = Visibility.Collapsed;
                pelvi_droite1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturepelvienne = "G";
                lbl_CeinturePelvienne.RightActive = false;
            }
            UpdateAndSaveScreen();
        }
        private void ucLeftRight_RCeinturePelvienne(object sender)
        {
            if (CurrentExam.Expl_Ceinturepelvienne == "D")
            {
                pelvi_norme.Visibility = Visibility.Visible;
                pelvi_droite.Visibility = Visibility.Collapsed;
                pelvi_norme1.Visibility = Visibility.Visible;
                pelvi_droite1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturepelvienne = "";
            }
            else
            {
                pelvi_droite.Visibility = Visibility.Visible;
                pelvi_norme.Visibility = Visibility.Collapsed;
                pelvi_gauche.Visibility = Visibility.Collapsed;
                pelvi_droite1.Visibility = Visibility.Visible;
                pelvi_norme1.Visibility = Visibility.Collapsed;
                pelvi_gauche1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Ceinturepelvienne = "D";
                lbl_CeinturePelvienne.LeftActive = false;
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// "G" clears to normal; otherwise "G" shows the posterior bust and marker and hides the
        /// anterior ones. In the clearing branch the anterior markers are not touched, since only
        /// the "G" state was active.
        /// </summary>
        private void ucLeftRight_LScapulum(object sender)
        {
            if (CurrentExam.Expl_Scapulum == "G")
            {
                bust_scap_post.Visibility = Visibility.Collapsed;
                bust_norm.Visibility = Visibility.Visible;
                bust_scap_ante.Visibility = Visibility.Collapsed;
                img_scap_post.Visibility = Visibility.Collapsed;

                bust_scap_post1.Visibility = Visibility.Collapsed;
                bust_norm1.Visibility = Visibility.Visible;
                bust_scap_ante1.Visibility = Visibility.Collapsed;
                img_scap_post1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Scapulum = "";
            }
            else
            {
                bust_scap_post.Visibility = Visibility.Visible;
                bust_norm.Visibility = Visibility.Collapsed;
                bust_scap_ante.Visibility = Visibility.Collapsed;
                img_scap_post.Visibility = Visibility.Visible;
                img_scap_ante.Visibility = Visibility.Collapsed;

                bust_scap_post1.Visibility = Visibility.Visible;
                bust_norm1.Visibility = Visibility.Collapsed;
                bust_scap_ante1.Visibility = Visibility.Collapsed;
                img_scap_post1.Visibility = Visibility.Visible;
                img_scap_ante1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Scapulum = "G";
                lbl_Scapulum.RightActive = false;
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// "D" clears to normal; otherwise "D" shows the anterior bust and marker. Going back to
        /// normal hides both markers.
        /// </summary>
        private void ucLeftRight_RScapulum(object sender)
        {
            if (CurrentExam.Expl_Scapulum == "D")
            {
                bust_scap_ante.Visibility = Visibility.Collapsed;
                bust_norm.Visibility = Visibility.Visible;
                bust_scap_post.Visibility = Visibility.Collapsed;
                img_scap_ante.Visibility = Visibility.Collapsed;
                img_scap_post.Visibility = Visibility.Collapsed;

                bust_scap_ante1.Visibility = Visibility.Collapsed;
                bust_norm1.Visibility = Visibility.Visible;
                bust_scap_post1.Visibility = Visibility.Collapsed;
                img_scap_ante1.Visibility = Visibility.Collapsed;
                img_scap_post1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Scapulum = "";
            }
            else
            {
                img_scap_ante.Visibility = Visibility.Visible;
                bust_scap_ante.Visibility = Visibility.Visible;
                bust_norm.Visibility = Visibility.Collapsed;
                bust_scap_post.Visibility = Visibility.Collapsed;

                img_scap_ante1.Visibility = Visibility.Visible;
                bust_scap_ante1.Visibility = Visibility.Visible;
                bust_norm1.Visibility = Visibility.Collapsed;
                bust_scap_post1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Scapulum = "D";
                lbl_Scapulum.LeftActive = false;
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Pelvis left toggle: "G" shows retroversion, and turning it off brings back the normal
        /// pelvis on both drawing copies.
        /// </summary>
        private void ucLeftRight_LBassin(object sender)
        {
            if (CurrentExam.Expl_Bassin == "G")
            {
                bas_retro.Visibility = Visibility.Collapsed;
                bassin_antev.Visibility = Visibility.Collapsed;
                bas_norm.Visibility = Visibility.Visible;
                img_bass_retr.Visibility = Visibility.Collapsed;
                img_bass_antv.Visibility = Visibility.Collapsed;

                bas_retro1.Visibility = Visibility.Collapsed;
                bassin_antev1.Visibility = Visibility.Collapsed;
                bas_norm1.Visibility = Visibility.Visible;
                img_bass_retr1.Visibility = Visibility.Collapsed;
                img_bass_antv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Bassin = "";
            }
            else
            {
                bas_retro.Visibility = Visibility.Visible;
                bassin_antev.Visibility = Visibility.Collapsed;
                bas_norm.Visibility = Visibility.Collapsed;
                img_bass_retr.Visibility = Visibility.Visible;
                img_bass_antv.Visibility = Visibility.Collapsed;

                bas_retro1.Visibility = Visibility.Visible;
                bassin_antev1.Visibility = Visibility.Collapsed;
                bas_norm1.Visibility = Visibility.Collapsed;
                img_bass_retr1.Visibility = Visibility.Visible;
                img_bass_antv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Bassin = "G";
                lbl_Bassin.RightActive = false;
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Pelvis right toggle: "D" shows anteversion and clears the left label.
        /// </summary>
        private void ucLeftRight_RBassin(object sender)
        {
            if (CurrentExam.Expl_Bassin == "D")
            {
                bas_retro.Visibility = Visibility.Collapsed;
                bassin_antev.Visibility = Visibility.Collapsed;
                bas_norm.Visibility = Visibility.Visible;
                img_bass_retr.Visibility = Visibility.Collapsed;
                img_bass_antv.Visibility = Visibility.Collapsed;

                bas_retro1.Visibility = Visibility.Collapsed;
                bassin_antev1.Visibility = Visibility.Collapsed;
                bas_norm1.Visibility = Visibility.Visible;
                img_bass_retr1.Visibility = Visibility.Collapsed;
                img_bass_antv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Bassin = "";
            }
            else
            {
                bas_retro.Visibility = Visibility.Collapsed;
                bassin_antev.Visibility = Visibility.Visible;
                bas_norm.Visibility = Visibility.Collapsed;
                img_bass_retr.Visibility = Visibility.Collapsed;
                img_bass_antv.Visibility = Visibility.Visible;

                bas_retro1.Visibility = Visibility.Collapsed;
                bassin_antev1.Visibility = Visibility.Visible;
                bas_norm1.Visibility = Visibility.Collapsed;
                img_bass_retr1.Visibility = Visibility.Collapsed;
                img_bass_antv1.Visibility = Visibility.Visible;
                CurrentExam.Expl_Bassin = "D";
                lbl_Bassin.LeftActive = false;
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Flexum allows "G", "D" and "GD". The left click removes or adds the left side: "G"→"",
        /// "GD"→"D", "D"→"GD", other→"G". Adding the left knee removes recurvatum's left side,
        /// since both share the left knee drawing.
        /// </summary>
        private void ucLeftRight_LFlexum(object sender)
        {
            if (CurrentExam.Expl_Flexum == "G")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Visible;
                jg_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "";
            }
            else if (CurrentExam.Expl_Flexum == "GD")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Visible;
                jg_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "D";
                lbl_Recurvatum.LeftActive = false;
            }
            else if (CurrentExam.Expl_Flexum == "D")
            {
                jg_flexum.Visibility = Visibility.Visible;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Visible;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "GD";
                lbl_Recurvatum.LeftActive = false;

                // Removes left from recurvatum so the two codes never claim the same knee.
                // Example: flexum "D", recurvatum "GD"; a left flexum click gives flexum "GD" and
                // recurvatum "D".
                if (CurrentExam.Expl_Recurvatum == "G")
                {
                    CurrentExam.Expl_Recurvatum = "";
                }
                else if (CurrentExam.Expl_Recurvatum == "GD")
                {
                    CurrentExam.Expl_Recurvatum = "D";
                }
            }
            else
            {
                jg_flexum.Visibility = Visibility.Visible;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Visible;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "G";
                lbl_Recurvatum.LeftActive = false;

                if (CurrentExam.Expl_Recurvatum == "G")
                {
                    CurrentExam.Expl_Recurvatum = "";
                }
                else if (CurrentExam.Expl_Recurvatum == "GD")
                {
                    CurrentExam.Expl_Recurvatum = "D";
                }
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Mirror for the right knee: "D"→"", "GD"→"G", "G"→"GD", other→"D". Adding the right side
        /// removes recurvatum's right side.
        /// </summary>
        private void ucLeftRight_RFlexum(object sender)
        {
            if (CurrentExam.Expl_Flexum == "D")
            {
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Visible;
                jd_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "";
            }
            else if (CurrentExam.Expl_Flexum == "GD")
            {
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Visible;
                jd_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "G";
                lbl_Recurvatum.RightActive = false;
            }
            else if (CurrentExam.Expl_Flexum == "G")
            {
                jd_flex.Visibility = Visibility.Visible;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "GD";

                jd_flex1.Visibility = Visibility.Visible;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Collapsed;
                lbl_Recurvatum.RightActive = false;

                // Example: flexum "G", recurvatum "D"; a right flexum click gives flexum "GD" and
                // recurvatum "".
                if (CurrentExam.Expl_Recurvatum == "D")
                {
                    CurrentExam.Expl_Recurvatum = "";
                }
                else if (CurrentExam.Expl_Recurvatum == "GD")
                {
                    CurrentExam.Expl_Recurvatum = "G";
                }
            }
            else
            {
                jd_flex.Visibility = Visibility.Visible;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Collapsed;

                jd_flex1.Visibility = Visibility.Visible;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Flexum = "D";
                lbl_Recurvatum.RightActive = false;

                if (CurrentExam.Expl_Recurvatum == "D")
                {
                    CurrentExam.Expl_Recurvatum = "";
                }
                else if (CurrentExam.Expl_Recurvatum == "GD")
                {
                    CurrentExam.Expl_Recurvatum = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Recurvatum left toggle with the same four-way rule as flexum. Adding the left side
        /// removes flexum's left side and clears the flexum label's left mark.
        /// </summary>
        private void ucLeftRight_LRecurvatum(object sender)
        {
            if (CurrentExam.Expl_Recurvatum == "G")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Visible;
                jg_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Recurvatum = "";
            }
            else if (CurrentExam.Expl_Recurvatum == "GD")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Visible;
                jg_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Recurvatum = "D";
                lbl_Flexum.LeftActive = false;
            }
            else if (CurrentExam.Expl_Recurvatum == "D")
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Visible;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Visible;
                CurrentExam.Expl_Recurvatum = "GD";
                lbl_Flexum.LeftActive = false;

                if (CurrentExam.Expl_Flexum == "G")
                {
                    CurrentExam.Expl_Flexum = "";
                }
                else if (CurrentExam.Expl_Flexum == "GD")
                {
                    CurrentExam.Expl_Flexum = "D";
                }
            }
            else
            {
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Collapsed;
                jg_recurv.Visibility = Visibility.Visible;
                jg_flexum1.Visibility = Visibility.Collapsed;
                jg_norm1.Visibility = Visibility.Collapsed;
                jg_recurv1.Visibility = Visibility.Visible;
                CurrentExam.Expl_Recurvatum = "G";
                lbl_Flexum.LeftActive = false;

                if (CurrentExam.Expl_Flexum == "G")
                {
                    CurrentExam.Expl_Flexum = "";
                }
                else if (CurrentExam.Expl_Flexum == "GD")
                {
                    CurrentExam.Expl_Flexum = "D";
                }
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Recurvatum right toggle. Example: recurvatum "", flexum "GD"; a click gives recurvatum
        /// "D" and flexum "G", and the right knee shows the recurvatum drawing.
        /// </summary>
        private void ucLeftRight_RRecurvatum(object sender)
        {
            if (CurrentExam.Expl_Recurvatum == "D")
            {
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Visible;
                jd_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Recurvatum = "";
            }
            else if (CurrentExam.Expl_Recurvatum == "GD")
            {
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Visible;
                jd_recurv1.Visibility = Visibility.Collapsed;
                CurrentExam.Expl_Recurvatum = "G";
                lbl_Flexum.RightActive = false;
            }
            else if (CurrentExam.Expl_Recurvatum == "G")
            {
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Visible;
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Visible;
                CurrentExam.Expl_Recurvatum = "GD";
                lbl_Flexum.RightActive = false;

                if (CurrentExam.Expl_Flexum == "D")
                {
                    CurrentExam.Expl_Flexum = "";
                }
                else if (CurrentExam.Expl_Flexum == "GD")
                {
                    CurrentExam.Expl_Flexum = "G";
                }
            }
            else
            {
                jd_flex1.Visibility = Visibility.Collapsed;
                jd_norm1.Visibility = Visibility.Collapsed;
                jd_recurv1.Visibility = Visibility.Visible;
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Collapsed;
                jd_recurv.Visibility = Visibility.Visible;
                CurrentExam.Expl_Recurvatum = "D";
                lbl_Flexum.RightActive = false;

                if (CurrentExam.Expl_Flexum == "D")
                {
                    CurrentExam.Expl_Flexum = "";
                }
                else if (CurrentExam.Expl_Flexum == "GD")
                {
                    CurrentExam.Expl_Flexum = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// After confirmation, the drawings and toggles are reset. The record is then replaced by a
        /// new one that keeps only the exam ID, appointment ID, creator and creation date; every
        /// other field, including title and remarks, starts at its default.
        /// </summary>
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the user confirms with Yes.
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "init-exam"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                // Only the primary drawings are reset here; the "1"-suffixed copies keep their
                // current visibility until the next InitImages or toggle.
                pelvi_norme.Visibility = Visibility.Visible;
                pelvi_gauche.Visibility = Visibility.Collapsed;
                pelvi_droite.Visibility = Visibility.Collapsed;
                scapu_norm.Visibility = Visibility.Visible;
                scapu_gauche.Visibility = Visibility.Collapsed;
                scapu_droite.Visibility = Visibility.Collapsed;
                img_scap_post.Visibility = Visibility.Collapsed;
                img_scap_ante.Visibility = Visibility.Collapsed;
                bust_scap_ante.Visibility = Visibility.Collapsed;
                bust_scap_post.Visibility = Visibility.Collapsed;
                bust_norm.Visibility = Visibility.Visible;
                bas_retro.Visibility = Visibility.Collapsed;
                bassin_antev.Visibility = Visibility.Collapsed;
                bas_norm.Visibility = Visibility.Visible;
                img_bass_retr.Visibility = Visibility.Collapsed;
                img_bass_antv.Visibility = Visibility.Collapsed;
                jd_flex.Visibility = Visibility.Collapsed;
                jd_norm.Visibility = Visibility.Visible;
                jd_recurv.Visibility = Visibility.Collapsed;
                jg_flexum.Visibility = Visibility.Collapsed;
                jg_norm.Visibility = Visibility.Visible;
                jg_recurv.Visibility = Visibility.Collapsed;

                //masquer toutes les parties actives des checkbox
                ResetLeftRightControls(grdDessus);
                ResetLeftRightControls(grdLaterale);

                // The replacement keeps only identity, appointment and creation stamps. Its code
                // fields start at their defaults, so later toggles treat them as unset.
                var newExam = new EX_PlumbLine();
                newExam.Expl_ID = CurrentExam.Expl_ID;
                newExam.Expl_AppointmentID = CurrentExam.Expl_AppointmentID;
                newExam.Expl_CreatedBy = CurrentExam.Expl_CreatedBy;
                newExam.Expl_CreatedDate = CurrentExam.Expl_CreatedDate;

                // Clearing each box raises its TextChanged handler, which runs against the record
                // still held in CurrentExam, because the swap happens a few lines below.
                txtMesuresB1.Text = "";
                txtMesuresB2.Text = "";
                txtMesuresB3.Text = "";
                txtMesuresR1.Text = "";
                txtMesuresR2.Text = "";
                txtMesuresR3.Text = "";
                txtMesuresO1.Text = "";
                txtMesuresO2.Text = "";
                txtMesuresO3.Text = "";
                txtMesuresVE1.Text = "";
                txtMesuresVE2.Text = "";
                txtMesuresVE3.Text = "";
                txtMesuresVI1.Text = "";
                txtMesuresVI2.Text = "";
                txtMesuresVI3.Text = "";

                // Only from here on do handlers work on the blank record. The save below persists
                // it, replacing stored codes, measures, title and remarks.
                CurrentExam = newExam;

                UpdateAndSaveScreen();
            }
        }

        /// <summary>
        /// Walks the panel depth first and resets every ucLeftRight it finds. Controls inside
        /// containers that are not Panels (a Border, for example) are not reached.
        /// </summary>
        private void ResetLeftRightControls(Panel pnl)
        {
            foreach (object o in pnl.Children)
            {
                if (o is ucLeftRight)
                {
                    (o as ucLeftRight).Reset();
                }
                else if (o is Panel)
                {
                    ResetLeftRightControls(o as Panel);
                }
            }
        }

        /// <summary>
        /// Empty text is not written back here, so clearing this box keeps the previous stored
        /// value. This handler persists and captures only the layout, without stamping the updater,
        /// notifying the parent or locking.
        /// </summary>
        private void txtMesuresB1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtMesuresB1.Text))
            {
                CurrentExam.Expl_Norm_l1m1 = txtMesuresB1.Text;
            }

            CheckValidity(sender as TextBox);

            // Saves straight to the provider, so Expl_UpdatedBy and Expl_UpdatedDate stay
            // unchanged for this field.
            PodosatDataProvider.UpdatePlumbLineExamen(CurrentExam);
            ExamCore.SaveScreen(Layoutroot, ExamPath, Layoutroot.Width > 0 ? Layoutroot.Width : Layoutroot.ActualWidth, Layoutroot.Height > 0 ? Layoutroot.Height : Layoutroot.ActualHeight);
        }

        /// <summary>
        /// Reverts the box to lastModifiedText when, after loading, its text is non-empty and not a
        /// double. Example: "12" then typing "a" gives "12a", which fails to parse, so the text
        /// goes back to "12" and the caret moves to 2.
        /// </summary>
        private void CheckValidity(TextBox textBox)
        {
            double val;

            // Empty text passes, so a box can be cleared. Parsing uses the current culture, so the
            // accepted decimal separator follows the user's regional settings.
            if (loadCompleted && !string.IsNullOrEmpty(textBox.Text) && !double.TryParse(textBox.Text, out val))
            {
                // Assigning Text raises TextChanged again, and the handler then stores the
                // restored value over the invalid one it had just stored.
                textBox.Text = lastModifiedText;
                textBox.CaretIndex = textBox.Text.Length;
            }
        }

        /// <summary>
        /// Like B1, empty text is not written back; from B3 on, the handlers only check for null,
        /// so an emptied box stores "".
        /// </summary>
        private void txtMesuresB2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtMesuresB2.Text))
            {
                CurrentExam.Expl_Norm_l1m2 = txtMesuresB2.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Pattern shared by the remaining thirteen measure boxes: copy the text into the matching
        /// Expl_Norm field, validate, then go through UpdateAndSaveScreen.
        /// </summary>
        private void txtMesuresB3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresB3.Text != null)
            {
                CurrentExam.Expl_Norm_l1m3 = txtMesuresB3.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresR1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresR1.Text != null)
            {
                CurrentExam.Expl_Norm_l2m1 = txtMesuresR1.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresR2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresR2.Text != null)
            {
                CurrentExam.Expl_Norm_l2m2 = txtMesuresR2.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresR3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresR3.Text != null)
            {
                CurrentExam.Expl_Norm_l2m3 = txtMesuresR3.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresO1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresO1.Text != null)
            {
                CurrentExam.Expl_Norm_l3m1 = txtMesuresO1.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresO2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresO2.Text != null)
            {
                CurrentExam.Expl_Norm_l3m2 = txtMesuresO2.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresO3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresO3.Text != null)
            {
                CurrentExam.Expl_Norm_l3m3 = txtMesuresO3.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresVE1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresVE1.Text != null)
            {
                CurrentExam.Expl_Norm_l4m1 = txtMesuresVE1.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresVE2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresVE2.Text != null)
            {
                CurrentExam.Expl_Norm_l4m2 = txtMesuresVE2.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresVE3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresVE3.Text != null)
            {
                CurrentExam.Expl_Norm_l4m3 = txtMesuresVE3.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresVI1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresVI1.Text != null)
            {
                CurrentExam.Expl_Norm_l5m1 = txtMesuresVI1.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresVI2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresVI2.Text != null)
            {
                CurrentExam.Expl_Norm_l5m2 = txtMesuresVI2.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        private void txtMesuresVI3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMesuresVI3.Text != null)
            {
                CurrentExam.Expl_Norm_l5m3 = txtMesuresVI3.Text;
            }

            CheckValidity(sender as TextBox);

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// The parent opens this exam by ID; the control only passes the identifier on.
        /// </summary>
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyParent.OpenPlumblineExamFromShoeExamScreen(CurrentExam.Expl_ID);
        }

        /// <summary>
        /// Burger, clone and close options all hand off to the parent; clone passes this exam's ID
        /// and close names the "plumbline" comparison.
        /// </summary>
        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }

        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.ClonePlumblineExamination(CurrentExam.Expl_ID);
        }

        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("plumbline");
        }

        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The lock is read again at click time (this local hides the field), so a lock taken
            // after construction still blocks adding photos.
            string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);

            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            AddImageSelector();
        }

        /// <summary>
        /// The selector is placed over vbMain. Its close, camera and save events decide how it is
        /// removed and where the picture goes.
        /// </summary>
        private void AddImageSelector()
        {
            ucPhotoSelector ps = new ucPhotoSelector();
            ps.CloseClicked += Ps_CloseClicked;
            ps.CameraOpened += Ps_CameraOpened;
            ps.Saved += Ps_Saved;
            vbMain.Children.Add(ps);
        }

        /// <summary>
        /// The selector is swapped for the camera, and the typed description is carried over so it
        /// can be saved with the picture.
        /// </summary>
        private void Ps_CameraOpened(object sender)
        {
            vbMain.Children.Remove(sender as ucPhotoSelector);

            ucCamera cam = new PodosatControls.SecondaryControls.Camera.ucCamera((sender as ucPhotoSelector).Description);
            cam.ImageSaved += Cam_ImageSaved;
            vbMain.Children.Add(cam);
        }

        /// <summary>
        /// Stores a captured picture as Snapshot.jpg with Comment.txt in a new folder named after
        /// the current second, then removes the camera and refreshes thumbnails.
        /// </summary>
        private void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                // The folder name has a resolution of one second, e.g. 05_03_2024_14_07_09. Two
                // saves in the same second share a folder, and the second File.Copy throws because
                // Snapshot.jpg already exists; the catch logs it.
                string root = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(root);
                File.Copy(imagePath, root + "\\Snapshot.jpg");
                using (FileStream stream = new FileStream(root + "\\Comment.txt", FileMode.Create))
                {
                    // GetBytes returns only the encoded text; no byte-order mark is written to the
                    // file.
                    Byte[] info = new UTF8Encoding(true).GetBytes(desc);
                    stream.Write(info, 0, info.Length);
                }
                // Removes whatever was added to vbMain last, which is the camera control added in
                // Ps_CameraOpened.
                vbMain.Children.Remove(vbMain.Children[vbMain.Children.Count - 1]);
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "CameraImageSaved", false);

            }
        }

        /// <summary>
        /// Same storage layout as the camera path, but the source file and description come from
        /// the selector, which is removed from its parent before the comment is written.
        /// </summary>
        private void Ps_Saved(object sender)
        {
            try
            {
                string root = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(root);
                File.Copy((sender as ucPhotoSelector).FilePath, root + "\\Snapshot.jpg");
                ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);

                using (FileStream stream = new FileStream(root + "\\Comment.txt", FileMode.Create))
                {
                    Byte[] info = new UTF8Encoding(true).GetBytes((sender as ucPhotoSelector).Description);
                    stream.Write(info, 0, info.Length);
                }
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveSnapshotPlumbline", false);
            }
        }

        /// <summary>
        /// Rebuilds the thumbnails from disk each time, so a folder added by any path shows up.
        /// Folders without a Snapshot.jpg are skipped.
        /// </summary>
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();

            // Reads SnapshotRoot directly, so it needs UserControl_Loaded to have set that path
            // and created the folder.
            foreach (string dir in Directory.GetDirectories(SnapshotRoot))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    // The file name must match exactly, case included, because plain string
                    // equality is used.
                    if (Path.GetFileName(file) == "Snapshot.jpg")
                    {
                        Border brd = new Border();
                        brd.Width = 90;
                        brd.Height = 90;
                        brd.CornerRadius = new CornerRadius(5);
                        brd.Margin = new Thickness(10, 0, 0, 0);
                        brd.Background = ExamCore.GetImageSourceFromFile(file);
                        brd.Tag = file;
                        brd.Cursor = Cursors.Hand;
                        // Read-only instances put thumbnails in the horizontal summary strip with
                        // a left margin; full instances stack them in spImages with a top margin.
                        // Each stores the file path in Tag for the click handler.
                        if (ReadOnly)
                        {
                            spSummaryImages.Children.Add(brd);
                            brd.Margin = new Thickness(10, 0, 0, 0);
                            brd.MouseLeftButtonUp += Brd_MouseLeftButtonUp;
                        }
                        else
                        {
                            spImages.Children.Add(brd);
                            brd.MouseLeftButtonUp += Brd_MouseLeftButtonUp;
                            brd.Margin = new Thickness(0, 10, 0, 0);
                        }
                    }
                }
            }

            // Comparing needs at least two thumbnails in spImages: with 0 or 1 the compare icon is
            // hidden, with 2 it shows. In read-only mode spImages stays empty, so the icon stays
            // hidden.
            if (spImages.Children.Count <= 1)
            {
                imgCompare.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgCompare.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens a single-image comparator for the clicked thumbnail across both columns, replacing
        /// anything already shown in grdCompare.
        /// </summary>
        private void Brd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ucImageComparator uc = new ucImageComparator((sender as Border).Tag.ToString());
            Grid.SetColumnSpan(uc, 2);
            grdCompare.Children.Clear();
            uc.CloseClicked += Comp_CloseClicked;
            uc.CompareClicked += Comp_CompareClicked;
            uc.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(uc);
            brdImageCompare.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closing the viewer to take another photo, compare two pictures, or just close all empty
        /// grdCompare first, so only one viewer state exists at a time.
        /// </summary>
        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            AddImageSelector();
        }

        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            ShowComparatorPopup();
        }

        /// <summary>
        /// Refreshing after close brings in any snapshot saved while the viewer was open.
        /// </summary>
        private void Comp_CloseClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            RefreshSnapShots();
        }

        /// <summary>
        /// Removes the selector from whichever panel holds it, so this works wherever the selector
        /// was added.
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
        /// The popup lists the snapshots under SnapshotRoot and lets the user choose two; closing
        /// or saving empties brdPopup again.
        /// </summary>
        private void ShowComparatorPopup()
        {
            ucImageComparatorPopup uc = new ucImageComparatorPopup(SnapshotRoot);
            uc.CloseClicked += Ic_CloseClicked;
            uc.Saved += Ic_Saved;
            brdPopup.Child = uc;
            brdPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The two chosen images go side by side in columns 0 and 1, each wired to the same
        /// handlers as a single viewer, and the popup is then cleared.
        /// </summary>
        private void Ic_Saved(object sender)
        {
            grdCompare.Children.Clear();

            ucImageComparator uc = new ucImageComparator((sender as ucImageComparatorPopup).FirstImagePath);
            Grid.SetColumn(uc, 0);
            uc.Margin = new Thickness(0, 0, 5, 0);
            uc.CloseClicked += Comp_CloseClicked;
            uc.CompareClicked += Comp_CompareClicked;
            uc.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(uc);

            ucImageComparator uc2 = new ucImageComparator((sender as ucImageComparatorPopup).SecondImagePath);
            Grid.SetColumn(uc2, 1);
            uc2.CloseClicked += Comp_CloseClicked;
            uc2.CompareClicked += Comp_CompareClicked;
            uc2.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(uc2);

            brdImageCompare.Visibility = Visibility.Visible;

            brdPopup.Visibility = Visibility.Collapsed;
            brdPopup.Child = null;
        }

        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = Visibility.Collapsed;
            brdPopup.Child = null;
        }

        /// <summary>
        /// Persists the title directly, without screen capture or updater stamp. It also fires when
        /// the constructor fills the title.
        /// </summary>
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentExam.Ex_Title = txtTitle.Text;
            PodosatDataProvider.UpdatePlumbLineExamen(CurrentExam);
        }

        /// <summary>
        /// Clicking a drawing jumps to its tab: the shoulder drawing selects index 0, the left grid
        /// selects index 1.
        /// </summary>
        private void scapu_norm_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            tbTabs.SelectedIndex = 0;
        }

        private void grdLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            tbTabs.SelectedIndex = 1;
        }

        /// <summary>
        /// Only ucLeftRight controls inside a TabItem → ScrollViewer → StackPanel → WrapPanel chain
        /// are filled; anything nested differently is skipped.
        /// </summary>
        private void InitTexts()
        {
            //check emtpy data and make empty row one line height only
            foreach (TabItem item in tbTabs.Items)
            {
                if (item.Content is ScrollViewer && (item.Content as ScrollViewer).Content is StackPanel)
                {
                    foreach (object stackpnl in ((item.Content as ScrollViewer).Content as StackPanel).Children)
                    {
                        if (stackpnl is WrapPanel)
                        {
                            foreach (object ctrl in (stackpnl as WrapPanel).Children)
                            {
                                if (ctrl is ucLeftRight && (ctrl as ucLeftRight).Tag != null)
                                {
                                    string tagID = (ctrl as ucLeftRight).Tag.ToString();
                                    // The Tag must be an exact public property name of
                                    // EX_PlumbLine; GetProperty returns null for any other name
                                    // and the GetValue call then throws.
                                    object value = CurrentExam.GetType().GetProperty(tagID).GetValue(CurrentExam);
                                    if (value != null && value.ToString() != string.Empty)
                                    {
                                        (ctrl as ucLeftRight).Text = value.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            InitDisplay(EmptyExam);
        }

        /// <summary>
        /// Chooses the starting state of the show-all/hide-empty pair: non-empty exams start with
        /// empty labels hidden and the edit button offered.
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
        /// Writes the control's text into the EX_PlumbLine property named by its Tag, saves through
        /// UpdateAndSaveScreen, then puts focus back in the control's text box.
        /// </summary>
        private void CommentChanged(object sender)
        {
            string tagAttribute = (sender as ucLeftRight).Tag.ToString();
            string val = (sender as ucLeftRight).Text;
            CurrentExam.GetType().GetProperty(tagAttribute).SetValue(CurrentExam, val);
            UpdateAndSaveScreen();
            (sender as ucLeftRight).FocusTextBox();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditMode();
        }

        /// <summary>
        /// Shows every label, including empty ones, and swaps to the hide-empty button. Controls
        /// are enabled only when CanUpdate holds.
        /// </summary>
        private void EditMode()
        {
            btnSave.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Collapsed;
            ExamCore.HideShowEmptyLabels(false, tbTabs);
            if (CanUpdate)
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Hides empty labels and disables the sections, but shows the photo button again so
        /// pictures can still be added.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            btnSave.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Visible;
            ExamCore.HideShowEmptyLabels(true, tbTabs);
            DisableControls();
            imgPhoto.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// PreviewKeyDown fires before the key changes the text, so this keeps the value that
        /// CheckValidity restores if the change does not parse.
        /// </summary>
        private void txtMesures_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            lastModifiedText = (sender as TextBox).Text;
        }

        /// <summary>
        /// Opens the print window for this exam alone, with both extra arguments empty, and waits
        /// for it to close.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LanbeTo.ClientPart.PrintingWindow win = new LanbeTo.ClientPart.PrintingWindow("plumb-line-exam", CurrentExam.Expl_ID, "", "");
            win.ShowDialog();
        }

        /// <summary>
        /// Toggles the print/queue choice panel used in compare mode.
        /// </summary>
        private void ImgComparedPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ucChoice.Visibility == Visibility.Visible)
            {
                ucChoice.Visibility = Visibility.Collapsed;
            }
            else
            {
                ucChoice.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Comparison printing needs the exam-editions licence option; without it a version message
        /// is shown and nothing prints.
        /// </summary>
        private void ucChoice_PrintClicked(object sender)
        {
            if (!Tools.OptionAvailable(Tools.LicenceOptions.EditionDesExamens))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }

            //appel ha l'impression de CADELIO
            LanbeTo.ClientPart.PrintingWindow win = new LanbeTo.ClientPart.PrintingWindow("plumb-line-exam", CurrentExam.Expl_ID, string.Empty, ComparingExamID);
            win.ShowDialog();
            ucChoice.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Queues the comparison under the current appointment, using both exam IDs and dates, then
        /// confirms to the user and hides the choice panel.
        /// </summary>
        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (!Tools.OptionAvailable(Tools.LicenceOptions.EditionDesExamens))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }

            PodosatDataProvider.AddToQueue(Tools.CurrentAppointment.Appo_ID, "plumb-line-exam", CurrentExam.Expl_ID, ComparingExamID, CurrentExam.Expl_CreatedDate, ComparingExamDate);
            LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "compare-added"), Tools.ProductName, false);
            ucChoice.Visibility = Visibility.Collapsed;
        }

        #endregion Event Handlers

        #endregion Methods
    }
}
