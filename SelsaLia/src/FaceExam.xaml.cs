/*
 * Shows and edits the frontal body examination of an appointment as a WPF user control. The
 * constructor loads the exam by its ID or inserts a new EX_Body record, then fills the date
 * captions and images. The Loaded handler then builds the comment editor, creates the folders for
 * the exam's images and snapshots, saves a screen capture, and applies locking, rights, validation
 * and licence rules in that order. The ReadOnly, MakeBigger and CompareMode setters rearrange the
 * XAML elements directly. Saved comments and validations are written back through
 * UpdateAndSaveScreen.
 */
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Examinations;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SelsaLia
{
    /// <summary>
    /// Interaction logic for FaceExam.xaml
    /// </summary>
    public partial class FaceExam : UserControl
    {
        #region Attributes

        private bool _readOnly;

        /// <summary>
        /// MakeBigger and CompareMode both write grdLeft.RenderTransform, so whichever setter runs
        /// last decides the scale. For example, MakeBigger = true followed by CompareMode = false
        /// leaves a scale of 1.
        /// </summary>
        private bool _makeBigger;
        private bool _compareMode;
        #endregion

        #region Properties

        /// <summary>
        /// Setting true switches to the summary layout: tabs on the left, content shifted 405 px,
        /// photo and compare controls hidden, summary shown. Setting false only hides spOptions and
        /// leaves the other values as they were.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                if (value == true)
                {
                    brdTabs.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    brdTabs.CornerRadius = new CornerRadius(6, 0, 0, 6);
                    brdTabs.Margin = new System.Windows.Thickness(0);
                    Layoutroot.Margin = new Thickness(405, 0, 0, 0);
                    spOptions.Visibility = Visibility.Visible;
                    imgPhoto.Visibility = Visibility.Hidden;
                    spImages.Visibility = Visibility.Hidden;
                    brdImageCompare.Visibility = Visibility.Hidden;
                    imgCompare.Visibility = Visibility.Hidden;
                    btnReinit.Visibility = Visibility.Hidden;
                    grdSummary.Visibility = Visibility.Visible;
                    txtTitle.IsEnabled = false;
                }
                else
                {
                    spOptions.Visibility = Visibility.Hidden;
                }
            }
        }
        public string ComparingExamID { get; set; }
        public DateTime ComparingExamDate { get; set; }
        /// <summary>
        /// True scales grdLeft by 1.6 around its centre. False resets the scale to 1.
        /// </summary>
        public bool MakeBigger
        {
            get { return _makeBigger; }
            set
            {
                _makeBigger = value;
                if (value)
                {
                    grdLeft.RenderTransformOrigin = new Point(0.5, 0.5);
                    grdLeft.RenderTransform = new ScaleTransform(1.6, 1.6);
                }
                else
                {
                    grdLeft.RenderTransform = new ScaleTransform(1, 1);
                }
            }
        }
        /// <summary>
        /// True hides the photo and snapshot controls, shows the compared-print button and scales
        /// grdLeft by 1.5. False restores the photo controls, reloads the snapshots and resets the
        /// scale to 1.
        /// </summary>
        public bool CompareMode
        {
            get { return _compareMode; }
            set
            {
                _compareMode = value;
                if (value)
                {
                    imgPhoto.Visibility = Visibility.Hidden;
                    spImages.Visibility = Visibility.Hidden;
                    brdImageCompare.Visibility = Visibility.Hidden;
                    imgCompare.Visibility = Visibility.Hidden;
                    ImgComparedPrint.Visibility = Visibility.Visible;
                    grdLeft.RenderTransformOrigin = new Point(0.5, 0.5);
                    grdLeft.RenderTransform = new ScaleTransform(1.5, 1.5);
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;
                    RefreshSnapShots();
                    ImgComparedPrint.Visibility = Visibility.Hidden;
                    grdLeft.RenderTransform = new ScaleTransform(1, 1);
                }
            }
        }
        public string ExaminationID { get; set; }
        public EX_Body CurrentExam { get; set; }
        public MainControl MyParent { get; set; }
        public string ExamPath { get; set; }
        public string SnapshotRoot { get; set; }
        public bool EmptyExam { get; set; }

        public bool CanUpdate { get; set; }
        /// <summary>
        /// Set to true by the constructor when no exam could be loaded and a new record was
        /// inserted.
        /// </summary>
        private bool activateModifyOnLoad = false;

        /// <summary>
        /// Field initializers run before the constructor body, so this is computed from the current
        /// practitioner and appointment even before InitializeComponent. A non-empty result means
        /// the consultation is locked, and Loaded then makes the inputs read-only.
        /// </summary>
        private string lockedBy = P7DataCenter.PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
        #endregion

        #region Constructor

        public FaceExam(string _examID, MainControl myParent, bool readOnly)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the ReadOnly setter writes to named XAML
            // elements.
            ReadOnly = readOnly;
            MyParent = myParent;
            ExaminationID = _examID;

            // A null or empty ID skips the lookup, so the null check below creates a new exam.
            if (!string.IsNullOrEmpty(ExaminationID))
            {
                CurrentExam = P7DataCenter.PodosatDataProvider.GetBodyExamByID(ExaminationID);
            }

            // Also reached when an ID was given but no exam matched it.
            if (CurrentExam == null)
            {
                //il faut en créer un.
                CurrentExam = P7DataCenter.PodosatDataProvider.InsertBodyExamen(new P7DataCenter.EX_Body()
                {
                    Exbo_AppointmentID = PodosatControls.Tools.CurrentAppointment.Appo_ID,
                    Exbo_ID = Guid.NewGuid().ToString(),
                    Exbo_CreatedDate = DateTime.Now,
                    Exbo_CreatedBy = PodosatControls.Tools.CurrentPrat.Prac_ID
                });
                activateModifyOnLoad = true;
            }

            // Only an editable instance registers its exam as the parent's current exam.
            if (!readOnly) myParent.CurrentExamID = CurrentExam.Exbo_ID;

            // The exam's own appointment is read here, which may not be the current one. The first
            // caption shows that appointment's start date; the second shows the exam's creation
            // date.
            P7DataCenter.Appointment appo = P7DataCenter.PodosatDataProvider.GetAppointmentByID(CurrentExam.Exbo_AppointmentID);
            tbExamDate.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "captions", "ExaminationOf") + string.Format(PodosatControls.Tools.DateFormat, appo.Appo_StartDate);
            tbExamCreatedDate.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.Exbo_CreatedDate);

            InitImages();
            SetPositionOfLegImages();
            // On init les textes.
            InitTexts();

            MultiLanguageHelper.InitialiseUserInterface(grdMainContainer, "exam");

            // True only when the exam belongs to the current appointment. Exams from other
            // appointments stay visible, but Loaded hides the edit/save panel and makes the
            // comment editor read-only.
            CanUpdate = CurrentExam.Exbo_AppointmentID == PodosatControls.Tools.CurrentAppointment.Appo_ID;
        }

        #endregion

        #region Events


        /// <summary>
        /// Au premier chargement, on applique certaines restrictions, si nécessaire.
        /// Licenses
        /// Droit des utilisateurs sur les champs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            #region loaded

            // Any exception in this block is logged and swallowed, so ApplyRights,
            // ManageValidationRules and ApplyLicense below still run.
            try
            {
                #region fonctionnalit


                //Si le Patient est verouillé, on bloque la saisie.
                if (!string.IsNullOrEmpty(lockedBy))
                {
                    txtTitle.IsReadOnly = true;
                    nuIlmi.IsReadOnly = true;
                    CMBX.IsEnabled = false;
                }
                // WPF can raise Loaded more than once, for example when the control is re-added to
                // the tree. This check keeps a second comment editor from being added.
                if (grdInterrogatory.Children.Count == 0)
                {

                    // The editor opens read-only when the exam belongs to another appointment or
                    // the patient is locked.
                    ExamInterrogatory phraser = new ExamInterrogatory("face-exam", CurrentExam.Exbo_ID, CurrentExam.Exbo_Remarques_Front, !CanUpdate || !string.IsNullOrEmpty(lockedBy));
                    phraser.Saved += new ExamInterrogatory.SavedEventHandler(Phraser_Saved);

                    if (CurrentExam != null)
                        phraser.CommentPhrase = CurrentExam.Exbo_Remarques_Front;

                    grdInterrogatory.Children.Add(phraser);

                }
                #endregion
                //On initialise le chemin qui va recevoir les images de l'examen en cours.
                ExamPath = System.IO.Path.Combine(PodosatControls.Tools.AppointmentRoot, CurrentExam.Exbo_AppointmentID, "Examinations\\Front", CurrentExam.Exbo_ID) + @"\";
                // ExamPath is AppointmentRoot\<appointment ID>\Examinations\Front\<exam ID>\. Its
                // trailing backslash lets the snapshot folder be appended directly, giving
                // ...\<exam ID>\Snapshots\.
                SnapshotRoot = ExamPath + @"Snapshots\";



                // Each folder is created only when it is missing, so reopening an exam keeps its
                // existing files.
                if (!System.IO.Directory.Exists(ExamPath)) System.IO.Directory.CreateDirectory(ExamPath);
                if (!System.IO.Directory.Exists(SnapshotRoot)) System.IO.Directory.CreateDirectory(SnapshotRoot);

                if (!ReadOnly)
                    Keyboard.ClearFocus();

                // An unset (Auto) Width or Height is NaN, and NaN > 0 is false, so the rendered
                // ActualWidth or ActualHeight is used instead. An explicit Width of 800 would be
                // used as it is.
                CustomClasses.ExamCore.SaveScreen(Layoutroot, ExamPath, Layoutroot.Width > 0 ? Layoutroot.Width : Layoutroot.ActualWidth, Layoutroot.Height > 0 ? Layoutroot.Height : Layoutroot.ActualHeight);
                RefreshSnapShots();
                txtSummaryComment.Text = CurrentExam.Exbo_Remarques_Front;
                if (ReadOnly)
                {
                    InitSummary();
                }

                // Every item group is disabled first. Only a non-read-only instance then goes on
                // to EditMode.
                DisableControls();

                if (!CanUpdate)
                {
                    spEditSave.Visibility = Visibility.Hidden;
                }

                if (!ReadOnly)
                {
                    EditMode();
                }

                // The two buttons get the display captions "show-all-items" and "hide-empty-items"
                // in the current language.
                btnEdit.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "show-all-items");
                btnSave.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "hide-empty-items");

                PodosatControls.Helpers.ApplicationHelper.SetToolTip(imgPhoto);
                PodosatControls.Helpers.ApplicationHelper.SetToolTip(imgCompare);
                PodosatControls.Helpers.ApplicationHelper.SetToolTip(imgPrint);
                PodosatControls.Helpers.ApplicationHelper.SetToolTip(ImgComparedPrint);
                PodosatControls.Helpers.ApplicationHelper.SetToolTip(imgOpenExam);
                #endregion loaded
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "ExMarcheLoaded", false);
            }

            // Run in this order after the try block. ApplyLicense comes last, so a missing
            // Examinations licence disables the controls again even after EditMode.
            ApplyRights();

            ManageValidationRules();

            ApplyLicense();

        }

        /// <summary>
        /// Disables every item group when the Examinations licence option is not available.
        /// </summary>
        private void ApplyLicense()
        {
            if (!Tools.OptionAvailable(Tools.LicenceOptions.Examinations))
            {
                DisableControls();
            }
        }
        /// <summary>
        /// Shows the validator only when the exam's creator does not have the admin profile and the
        /// current user does. The tab border's bottom margin is raised to 45 to leave room for it.
        /// </summary>
        private void ManageValidationRules()
        {
            if (P7DataCenter.PodosatDataProvider.GetPractitionerByID(CurrentExam.Exbo_CreatedBy).Prac_ProfilID != Tools.AdminProfilID
                && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                brdTabs.Margin = new System.Windows.Thickness(brdTabs.Margin.Left, brdTabs.Margin.Top, brdTabs.Margin.Right, 45);
                cvValidator.Visibility = Visibility.Visible;
                cvValidator.CreatedUserID = CurrentExam.Exbo_CreatedBy;
                cvValidator.UpdatedUserID = CurrentExam.Exbo_UpdatedBy;
                cvValidator.ValidatedUserID = CurrentExam.Exbo_FrontalExamValidatedBy;
            }
        }

        /// <summary>
        /// Records the current practitioner and time as the frontal validation and persists them,
        /// then updates the validator display.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            CurrentExam.Exbo_FrontalExamValidatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Exbo_FrontalExamValidationtDate = DateTime.Now;
            UpdateAndSaveScreen();
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
        }


        /// <summary>
        /// On appelle une control Next, qui se charge d'appeller le next de l'examen.
        /// </summary>
        private void cvValidator_Next(object sender)
        {
            MyParent.Next();
        }

        /// <summary>
        /// Applique les régles de droit.
        /// </summary>
        private void ApplyRights()
        {

            // A missing screen right is handled the same way as a right without edit permission:
            // photo hidden and inputs disabled.
            ProfilScreenConfiguration right = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);
            if (right != null)
            {
                if (right.Screen_Edit == false)
                {
                    imgPhoto.Visibility = Visibility.Hidden;
                    txtInequality.IsEnabled = false;
                    CMBX.IsEnabled = false;
                    txtTitle.IsEnabled = false;
                }
            }
            else
            {
                imgPhoto.Visibility = Visibility.Hidden;
                txtInequality.IsEnabled = false;
                CMBX.IsEnabled = false;
                txtTitle.IsEnabled = false;
            }
        }

        /// <summary>
        /// Re-enables each item group and the title, photo, ILMI and combo box inputs. wpSummary is
        /// passed along with every group.
        /// </summary>
        private void EnableControls()
        {
            CustomClasses.ExamCore.EnableControls(wpSummary, wpSuperior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpInferior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMuscleSuperior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMuscleInferior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMuclePlantaire);
            txtTitle.IsEnabled = true;
            imgPhoto.Visibility = Visibility.Visible;
            nuIlmi.IsReadOnly = false;
            CMBX.IsEnabled = true;
        }

        /// <summary>
        /// Mirrors EnableControls, disabling the same groups and inputs.
        /// </summary>
        private void DisableControls()
        {
            CustomClasses.ExamCore.DisableControls(wpSummary, wpSuperior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpInferior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpMuscleSuperior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpMuscleInferior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpMuclePlantaire);
            txtTitle.IsEnabled = false;
            imgPhoto.Visibility = Visibility.Hidden;
            nuIlmi.IsReadOnly = true;
            CMBX.IsEnabled = false;


        }

        /// <summary>
        /// Builds the summary from the five item groups, each with its heading, into wpSummary.
        /// Loaded calls it only in read-only mode.
        /// </summary>
        private void InitSummary()
        {
            CustomClasses.ExamCore.CreateSummary(wpSummary, tbSuperior, wpSuperior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, tbInferior, wpInferior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, tbMuscleSuperior, wpMuscleSuperior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, tbMuscleInferior, wpMuscleInferior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, tbMusclePlantaire, wpMuclePlantaire);
        }

        /// <summary>
        /// The sender is the ExamInterrogatory created in Loaded. Its comment text replaces the
        /// exam's front remarks, and the exam is then saved.
        /// </summary>
        private void Phraser_Saved(object sender)
        {
            CurrentExam.Exbo_Remarques_Front = (sender as ExamInterrogatory).CommentPhrase;
            UpdateAndSaveScreen();
        }
        #endregion
    }
}
