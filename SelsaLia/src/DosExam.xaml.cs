/*
 * Shows and edits one back examination (an EX_Body record) for an appointment. The constructor
 * loads the record by ID, or inserts a new one tied to the current appointment and practitioner,
 * and fills the header texts. The Loaded handler then builds the interrogatory panel, creates the
 * exam and snapshot folders and captures Layoutroot to disk when editable. It also switches
 * controls between summary, disabled and edit states. Lock, rights, validation and licence
 * restrictions are applied last, outside the try block, so they run even when loading fails. The
 * ReadOnly, MakeBigger and CompareMode setters change the layout directly whenever they are
 * assigned.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using P7DataCenter;
using PodosatControls;
using Telerik.Windows.Controls;
using PodosatLogManager;
using PodosatControls.SecondaryControls.Examinations;
using System.Windows.Markup;
using System.IO.Packaging;
using PodosatControls.Helpers;

namespace SelsaLia
{
    public partial class DosExam : UserControl
    {
        /// <summary>
        /// Set to true at the end of UserControl_Loaded, even when the try block there threw and
        /// was logged.
        /// </summary>
        bool loadCompleted = false;
        bool _readOnly = false;
        /// <summary>
        /// Setting true docks the tab border left with rounded left corners, shifts Layoutroot 405
        /// px right, hides the photo, compare and reinit controls, shows the summary grid and
        /// options, and disables the title. Setting false only collapses spOptions and does not
        /// restore the other elements.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                if (value)
                {
                    this.brdTabs.HorizontalAlignment = HorizontalAlignment.Left;
                    brdTabs.CornerRadius = new CornerRadius(6, 0, 0, 6);
                    this.brdTabs.Margin = new Thickness(0);
                    Layoutroot.Margin = new Thickness(405, 0, 0, 0);
                    this.spOptions.Visibility = Visibility.Visible;
                    this.imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    this.imgCompare.Visibility = Visibility.Collapsed;
                    btnReinit.Visibility = Visibility.Collapsed;
                    grdSummary.Visibility = Visibility.Visible;
                    txtTitle.IsEnabled = false;
                }
                else
                {
                    this.spOptions.Visibility = Visibility.Collapsed;
                }
            }
        }

        bool _makeBigger = false;
        /// <summary>
        /// Scales grdLeft by 1.6 around its centre. Turning it off resets the scale but leaves the
        /// origin as it was.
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
        bool _compareMode;
        public string ComparingExamID { get; set; }
        public DateTime ComparingExamDate { get; set; }
        /// <summary>
        /// Both this setter and MakeBigger replace grdLeft.RenderTransform, so whichever is
        /// assigned last decides the scale. For example, CompareMode true after MakeBigger true
        /// gives 1.5, not 1.6.
        /// </summary>
        public bool CompareMode
        {
            get { return _compareMode; }
            set
            {
                _compareMode = value;
                if (value)
                {
                    ImgComparedPrint.Visibility = Visibility.Visible;
                    imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    imgCompare.Visibility = Visibility.Collapsed;
                    grdLeft.RenderTransformOrigin = new Point(0.5, 0.5);
                    grdLeft.RenderTransform = new ScaleTransform(1.5, 1.5);
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;
                    ImgComparedPrint.Visibility = Visibility.Collapsed;
                    // Leaving compare mode reloads the snapshot strip that was made visible on the
                    // line above.
                    RefreshSnapShots();
                    grdLeft.RenderTransform = new ScaleTransform(1, 1);
                }
            }
        }
        public string ExaminationID { get; set; }
        public EX_Body CurrentExam { get; set; }
        public MainControl MyParent { get; set; }
        public string ExamPath { get; set; }
        public string SnapshotRoot { get; set; }
        public bool CanUpdate { get; set; }
        public bool EmptyExam { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so the screen rights and the lock
        /// holder are read once per instance, for the current appointment at construction time.
        /// </summary>
        ProfilScreenConfiguration editRight = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);
        /// <summary>
        /// A non-empty result means the consultation is locked, and UserControl_Loaded then makes
        /// the title, nuIlmi and CMBX read-only.
        /// </summary>
        string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
        /// <summary>
        /// Marks that the constructor had to insert a new exam record rather than load an existing
        /// one.
        /// </summary>
        bool activateModifyOnLoad = false;
        public DosExam(string _examID, MainControl myParent, bool readOnly)
        {
            InitializeComponent();
            ReadOnly = readOnly;
            this.MyParent = myParent;
            this.ExaminationID = _examID;
            // The lookup runs only when an ID was passed; a null or empty ID, or an ID with no
            // matching record, falls through to the insert below.
            if (!string.IsNullOrEmpty(this.ExaminationID))
            {
                CurrentExam = PodosatDataProvider.GetBodyExamByID(this.ExaminationID);
            }
            if (CurrentExam == null)
            {
                // The inserted record gets a fresh GUID, the current appointment and practitioner,
                // and the current time, and the value returned by the insert becomes CurrentExam.
                CurrentExam = PodosatDataProvider.InsertBodyExamen(new EX_Body()
                {
                    Exbo_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                    Exbo_ID = Guid.NewGuid().ToString(),
                    Exbo_CreatedDate = DateTime.Now,
                    Exbo_CreatedBy = Tools.CurrentPrat.Prac_ID
                });
                activateModifyOnLoad = true;
            }
            // Only an editable instance registers its exam ID with the parent, so read-only views
            // of other exams leave the parent's current exam unchanged.
            if (!readOnly)
            {
                this.MyParent.CurrentExamID = this.CurrentExam.Exbo_ID;
            }
            Appointment app = PodosatDataProvider.GetAppointmentByID(this.CurrentExam.Exbo_AppointmentID);
            // The heading shows the appointment's start date, looked up through the exam's own
            // appointment ID, which can differ from the current appointment.
            this.tbExamDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "ExaminationOf") + string.Format(Tools.DateFormat, app.Appo_StartDate);
            tbExamCreatedDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.Exbo_CreatedDate);
            InitImages();
            InitTexts();
            MultiLanguageHelper.InitialiseUserInterface(grdMainContainer, "exam");
            // CanUpdate is true only when the exam belongs to the current appointment. An exam
            // from an earlier appointment gets a read-only interrogatory and a hidden spEditSave
            // panel in UserControl_Loaded.
            this.CanUpdate = this.CurrentExam.Exbo_AppointmentID == Tools.CurrentAppointment.Appo_ID;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(this.lockedBy))
                {
                    this.txtTitle.IsReadOnly = true;
                    this.nuIlmi.IsReadOnly = true;
                    this.CMBX.IsEnabled = false;
                }
                // Loaded can fire again when the control is re-added to the visual tree; this
                // check stops a second interrogatory from being added.
                if (grdInterrogatory.Children.Count == 0)
                {
                    // The interrogatory is read-only when the exam belongs to another appointment
                    // or the consultation is locked; its Saved event copies the comment back and
                    // saves.
                    ExamInterrogatory ei = new ExamInterrogatory("back-exam", CurrentExam.Exbo_ID, CurrentExam.Exbo_Remarques_Back, !this.CanUpdate || !string.IsNullOrEmpty(lockedBy));
                    ei.Saved += Phraser_Saved;
                    if (CurrentExam != null)
                    {
                        ei.CommentPhrase = CurrentExam.Exbo_Remarques_Back;
                    }
                    grdInterrogatory.Children.Add(ei);
                }
                // The path is built as AppointmentRoot\<appointment ID>\Examinations\Back\<exam
                // ID>\. The trailing backslash lets SnapshotRoot be formed by plain concatenation.
                this.ExamPath = Path.Combine(Tools.AppointmentRoot, this.CurrentExam.Exbo_AppointmentID, @"Examinations\Back", this.CurrentExam.Exbo_ID) + "\\";
                this.SnapshotRoot = this.ExamPath + @"Snapshots\";
                if (!Directory.Exists(this.ExamPath))
                {
                    Directory.CreateDirectory(this.ExamPath);
                }
                if (!Directory.Exists(SnapshotRoot))
                {
                    Directory.CreateDirectory(SnapshotRoot);
                }
                if (!ReadOnly)
                {
                    // Focus is cleared before the screen is captured.
                    Keyboard.ClearFocus();
                    // An unset Width or Height is NaN, which fails the > 0 test, so the rendered
                    // ActualWidth or ActualHeight is used instead.
                    CustomClasses.ExamCore.SaveScreen(this.Layoutroot, this.ExamPath, this.Layoutroot.Width > 0 ? this.Layoutroot.Width : this.Layoutroot.ActualWidth, this.Layoutroot.Height > 0 ? this.Layoutroot.Height : this.Layoutroot.ActualHeight, "");
                }
                RefreshSnapShots();
                txtSummaryComment.Text = CurrentExam.Exbo_Remarques_Back;
                if (ReadOnly)
                {
                    InitSummary();
                }
                // All sections are disabled first; EditMode runs afterwards only for an editable
                // view.
                DisableControls();
                if (!CanUpdate)
                {
                    // Without update permission, the edit and save panel stays hidden.
                    this.spEditSave.Visibility = Visibility.Collapsed;
                }
                if (!ReadOnly)
                {
                    EditMode();
                }
                // The two buttons are relabelled with the show-all-items and hide-empty-items
                // captions.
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
                // The error is logged and not rethrown, so execution continues with the rights,
                // validation and licence steps below.
                LogManager.ParseError(ex, "ExMarcheLoaded", false);
            }
            this.loadCompleted = true;
            ApplyRights();
            ManageValidationRules();
            ApplyLicense();
        }

        private void ApplyLicense()
        {
            // Without the Examinations licence option, the same lockdown as DisableControls is
            // applied after everything else in UserControl_Loaded.
            if (!Tools.OptionAvailable(Tools.LicenceOptions.Examinations))
            {
                DisableControls();
            }
        }
        private void ManageValidationRules()
        {
            Practitioner createdPrat = PodosatDataProvider.GetPractitionerByID(CurrentExam.Exbo_CreatedBy);
            // The validator appears only when an administrator views an exam created by a
            // non-administrator. The tab border gets a 45 px bottom margin to leave room for it.
            if (createdPrat.Prac_ProfilID != Tools.AdminProfilID && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                brdTabs.Margin = new Thickness(brdTabs.Margin.Left, brdTabs.Margin.Top, brdTabs.Margin.Right, 45);
                this.cvValidator.Visibility = Visibility.Visible;
                cvValidator.CreatedUserID = this.CurrentExam.Exbo_CreatedBy;
                cvValidator.UpdatedUserID = this.CurrentExam.Exbo_UpdatedBy;
                cvValidator.ValidatedUserID = this.CurrentExam.Exbo_BackExamValidatedBy;
            }
        }
        private void cvValidator_Validated(object sender)
        {
            // Validation records the current practitioner and time on the exam and saves, then
            // updates the validator display to the new validator.
            CurrentExam.Exbo_BackExamValidatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Exbo_BackExamValidatedDate = DateTime.Now;
            this.UpdateAndSaveScreen();
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
        }

        private void cvValidator_Next(object sender)
        {
            MyParent.Next();
        }
        private void ApplyRights()
        {
            // Missing screen rights are treated the same as rights without Edit: the photo button
            // is hidden and the inequality, CMBX and title fields are disabled.
            if (editRight != null)
            {
                if (editRight.Screen_Edit == false)
                {
                    imgPhoto.Visibility = Visibility.Collapsed;
                    txtInequality.IsEnabled = false;
                    CMBX.IsEnabled = false;
                    txtTitle.IsEnabled = false;
                }
            }
            else
            {
                imgPhoto.Visibility = Visibility.Collapsed;
                txtInequality.IsEnabled = false;
                CMBX.IsEnabled = false;
                txtTitle.IsEnabled = false;
            }

        }

        private void DisableControls()
        {
            // Each section panel is handled together with wpSummary.
            CustomClasses.ExamCore.DisableControls(wpSummary, wpSuperior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpInferior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpMuscleSuperior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpMuscleInferior);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpMusclePlantaire);
            CustomClasses.ExamCore.DisableControls(wpSummary, wpPlantaire);
            txtTitle.IsEnabled = false;
            nuIlmi.IsReadOnly = true;
            imgPhoto.Visibility = Visibility.Collapsed;
            CMBX.IsEnabled = false;
        }

        private void EnableControls()
        {
            CustomClasses.ExamCore.EnableControls(wpSummary, wpSuperior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpInferior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMuscleSuperior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMuscleInferior);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMusclePlantaire);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpMusclePlantaire);
            CustomClasses.ExamCore.EnableControls(wpSummary, wpPlantaire);
            nuIlmi.IsReadOnly = false;
            imgPhoto.Visibility = Visibility.Visible;
            CMBX.IsEnabled = true;
            txtTitle.IsEnabled = true;
            imgPhoto.Visibility = Visibility.Visible;
        }

        private void InitSummary()
        {

            // The summary is built from the superior, inferior and three muscle sections, each
            // paired with its own caption element.
            CustomClasses.ExamCore.CreateSummary(wpSummary, this.tbSuperior, wpSuperior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, this.tbInferior, wpInferior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, this.lblMuscleSupreior, wpMuscleSuperior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, this.lblMuscleInferior, wpMuscleInferior);
            CustomClasses.ExamCore.CreateSummary(wpSummary, this.lblMusclePlantaire, wpMusclePlantaire);
        }
        private void Phraser_Saved(object sender)
        {
            // The interrogatory's comment replaces the back remarks on the exam before the exam
            // and screen are saved.
            CurrentExam.Exbo_Remarques_Back = (sender as PodosatControls.SecondaryControls.Examinations.ExamInterrogatory).CommentPhrase;
            UpdateAndSaveScreen();
        }
    }
}
