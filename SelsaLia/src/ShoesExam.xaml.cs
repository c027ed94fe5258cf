/*
 * Shows and edits one shoe examination record (EX_Shoe) as a WPF user control. The constructor
 * loads the record or inserts a new one, and the Loaded handler builds the shoe-type, brand, model
 * and insole choice buttons from the data provider. Each side-specific finding is kept on the
 * record as a string code: "G" goes with the Left/_PG images, "D" with the Right/_PD images, "GD"
 * with both and "" with none. The paired left/right click handlers change that code, show or hide
 * the matching images on both copies of the drawing (names with and without the 2 suffix), and
 * remove the same side from the competing findings of the same group. Most changes end in
 * UpdateAndSaveScreen, which stamps and writes the record, captures the drawing panels to image
 * files, reports the exam to the parent and may lock the consultation. Photos sit in timestamped
 * subfolders of SnapshotRoot and are listed again as thumbnails after each change.
 */
using P7DataCenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using PodosatControls;
using PodosatControls.SecondaryControls;
using PodosatControls.SecondaryControls.Camera;
using PodosatControls.SecondaryControls.Examinations;
using PodosatLogManager;
using static PodosatControls.Tools;
using SelsaLia.CustomClasses;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Personnalisation;
using LanbeTo.ClientPart;


namespace SelsaLia
{
	/// <summary>
	/// Interaction logic for ShoesExam.xaml
	/// </summary>
	public partial class ShoesExam : UserControl
    {
        /// <summary>
        /// Backing field for ReadOnly; it is false until the constructor assigns it, so
        /// TabControl_SelectionChanged treats the control as editable while the XAML is still
        /// loading.
        /// </summary>
        private bool _readOnly = false;

        /// <summary>
        /// Switches between the editing layout and the read-only summary layout. Setting true moves
        /// the tab border and content to the left, hides the photo, thumbnail, comparison and
        /// reinit controls, shows the option bar and the summary grid, and swaps spShoes for its
        /// copy spShoes2. Setting false only hides the option bar and swaps the two drawing panels
        /// back; margins, hidden images and opacities changed by a previous true are left as they
        /// are.
        /// </summary>
        public bool ReadOnly
        {
            get { return this._readOnly; }
            set
            {
                this._readOnly = value;
                // The setter runs from the constructor right after InitializeComponent, so every
                // named element it touches already exists at that point.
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

                    // TabControl_SelectionChanged dims two of the three drawing grids, but it
                    // returns at once in read-only mode, so the opacities must be reset to full
                    // here or a dimmed grid would stay dimmed in the summary.
                    grdMiddle.Opacity = 1;
                    grdLeft.Opacity = 1;
                    grdRight.Opacity = 1;

                    // The title stays disabled in read-only mode; DisableControls and ApplyRights
                    // also disable it, and EnableControls is the only method here that turns it
                    // back on.
                    txtTitle.IsEnabled = false;

                    grdMiddle2.Opacity = 1;
                    grdLeft2.Opacity = 1;
                    grdRight2.Opacity = 1;

                    // The copy of the drawing in spShoes2 uses the images with the 2 suffix, which
                    // the finding handlers and InitImages update together with the originals, so
                    // both copies always show the same findings.
                    spShoes.Visibility = Visibility.Collapsed;
                    spShoes2.Visibility = Visibility.Visible;
                    spEditSave.Visibility = Visibility.Collapsed;
                }
                else
                {
                    spOptions.Visibility = Visibility.Collapsed;
                    spShoes.Visibility = Visibility.Visible;
                    spShoes2.Visibility = Visibility.Collapsed;
                    
                }
            }
        }


        /// <summary>
        /// Switches the layout used when this exam is shown next to another one for comparison.
        /// Setting true shows the compared-print icon, hides the photo and thumbnail controls,
        /// resets all six drawing grids to full opacity and shows spShoes2. Setting false shows the
        /// photo controls again, rebuilds the thumbnails and hides the compared-print icon.
        /// </summary>
        public bool CompareMode
        {
            get { return this._compareMode; }
            set
            {
                this._compareMode = value;
                if (value)
                {
                    ImgComparedPrint.Visibility = Visibility.Visible;
                    imgPhoto.Visibility = Visibility.Collapsed;
                    spImages.Visibility = Visibility.Collapsed;
                    brdImageCompare.Visibility = Visibility.Collapsed;
                    imgCompare.Visibility = Visibility.Collapsed;

                    grdMiddle.Opacity = 1;
                    grdLeft.Opacity = 1;
                    grdRight.Opacity = 1;

                    grdMiddle2.Opacity = 1;
                    grdLeft2.Opacity = 1;
                    grdRight2.Opacity = 1;

                    spShoes.Visibility = Visibility.Collapsed;
                    spShoes2.Visibility = Visibility.Visible;
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;
                    // RefreshSnapShots reads SnapshotRoot, which only UserControl_Loaded sets;
                    // Directory.GetDirectories throws on a null path, so setting CompareMode to
                    // false is only meaningful once the control has loaded.
                    RefreshSnapShots();

                    spShoes.Visibility = Visibility.Visible;
                    spShoes2.Visibility = Visibility.Collapsed;
                    ImgComparedPrint.Visibility = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Identifier of the exam this one is compared with; it is passed to the printing window
        /// and to the print queue by the ucChoice handlers.
        /// </summary>
        public string ComparingExamID { get; set; }
        /// <summary>
        /// Creation time of the compared exam; sent to the print queue together with this exam's
        /// own creation time.
        /// </summary>
        public DateTime ComparingExamDate { get; set; }
        public string ExaminationID { get; set; }
        /// <summary>
        /// The record every handler reads and writes. It is set in the constructor and replaced by
        /// a fresh instance in btnReinit_Click, so code must always read it through this property
        /// rather than keep an earlier reference.
        /// </summary>
        public EX_Shoe CurrentExam { get; set; }
        public MainControl MyParent { get; set; }
        /// <summary>
        /// Folder of this exam, ending with a separator; set in UserControl_Loaded and used as the
        /// destination of every screen capture.
        /// </summary>
        public string ExamPath { get; set; }
        /// <summary>
        /// Folder holding one subfolder per saved photo; set in UserControl_Loaded, after which
        /// RefreshSnapShots and the photo-saving handlers may run.
        /// </summary>
        public string SnapshotRoot { get; set; }
        /// <summary>
        /// True only when the exam belongs to the current appointment. It decides whether EditMode
        /// enables the controls, whether the edit/save buttons are shown and, through the
        /// interrogatory, whether notes can change.
        /// </summary>
        public bool CanUpdate { get; set; }
        /// <summary>
        /// Read once by InitTexts, which runs inside the constructor, so only its value at
        /// construction time chooses which of btnEdit and btnSave is shown first.
        /// </summary>
        public bool EmptyExam { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so this lock status is read once,
        /// when the instance is created. LoadShoeInformations gives it to the type, insole and
        /// brand buttons, and UpdateAndSaveScreen tests it before locking; the click handlers read
        /// a fresh value into a local of the same name instead.
        /// </summary>
        private string lockedBy = PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);

        private SolidColorBrush inactifColor = new SolidColorBrush(Color.FromRgb(236, 239, 242));
        /// <summary>
        /// Set to true only when the constructor had to insert a new record because none was found
        /// for the given identifier.
        /// </summary>
        private bool activateModifyOnLoad;
        private bool _compareMode = false;

        /// <summary>
        /// Loads or creates the record, then fills everything that depends on it. The order
        /// matters: ReadOnly needs the elements made by InitializeComponent, and InitImages,
        /// InitTexts and the date captions all need CurrentExam, so the record must be resolved
        /// before any of them run.
        /// </summary>
        public ShoesExam(string _examID, MainControl myParent, bool readOnly)
        {
            this.InitializeComponent();
            this.ReadOnly = readOnly;

            MyParent = myParent;
            ExaminationID = _examID;
            // An empty identifier skips the lookup; a lookup that returns null also ends in the
            // creation branch below.
            if (!string.IsNullOrEmpty(ExaminationID)) CurrentExam = PodosatDataProvider.GetShoeExamByID(ExaminationID);
            if (CurrentExam == null)
            {
                // The new record is tied to the current appointment and practitioner and gets a
                // new GUID string as identifier; CurrentExam takes whatever InsertShoeExamen
                // returns.
                CurrentExam = PodosatDataProvider.InsertShoeExamen(new EX_Shoe()
                {
                    Exsh_AppointmentID = CurrentAppointment.Appo_ID,
                    Exsh_ID = Guid.NewGuid().ToString(),
                    Exsh_CreatedDate = DateTime.Now,
                    Exsh_CreatedBy = CurrentPrat.Prac_ID
                });
                this.activateModifyOnLoad = true;
            }

            // Only an editable view registers itself as the parent's current exam, so opening a
            // read-only summary does not change which exam the parent is working on.
            if (!readOnly)
                MyParent.CurrentExamID = CurrentExam.Exsh_ID;
            // The appointment is looked up from the exam, not taken from CurrentAppointment, so an
            // exam from an earlier appointment shows that appointment's start date.
            var app = PodosatDataProvider.GetAppointmentByID(CurrentExam.Exsh_AppointmentID);
            // The caption text is followed directly by the formatted date, with no separator added
            // here; any space must come from the caption itself.
            tbExamDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "captions", "ExaminationOf") + string.Format(Tools.DateFormat, app.Appo_StartDate);
            tbExamCreatedDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.Exsh_CreatedDate);
            // InitImages restores the drawing and title from the stored codes; InitTexts then
            // fills the side comments and chooses the edit or save button.
            InitImages();
            // MultiLanguageHelper runs after the texts are filled, over the whole vbMain tree with
            // the "exam" family.
            InitTexts();
            MultiLanguageHelper.InitialiseUserInterface(vbMain, "exam");
            // Example: an exam created under appointment A opened while the current appointment is
            // B gives false, so EditMode will not enable the controls and UserControl_Loaded hides
            // the edit/save buttons.
            this.CanUpdate = CurrentExam.Exsh_AppointmentID == CurrentAppointment.Appo_ID;
        }

        /// <summary>
        /// Builds the parts that need the live tree or the file system: choice buttons, the
        /// interrogatory, the exam folders, the first capture, thumbnails and the summary. Any
        /// exception inside the try block is logged and the rest of that block is skipped, but
        /// ApplyRights, ManageValidationRules and ApplyLicense after it always run. Because
        /// DisableControls runs before EditMode and ApplyLicense runs last, a missing licence
        /// option leaves the controls disabled even in edit mode.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs first so that InitSummary, further down, finds the choice buttons already
                // in their panels.
                LoadShoeInformations();

                // A fresh lock status is read here for the title and the interrogatory, separate
                // from the field read at construction.
                string lockedBy = P7DataCenter.PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);
                if(!string.IsNullOrEmpty(lockedBy))
                    txtTitle.IsReadOnly = true;

                // Loaded can fire again when the control re-enters the visual tree; the child
                // count check keeps a second interrogatory from being added.
                if (grdInterrogatory.Children.Count == 0)
                {
                    // The last argument is true when the exam belongs to another appointment or
                    // the consultation is locked by someone else.
                    var phraser = new ExamInterrogatory("shoe-exam", CurrentExam.Exsh_ID, CurrentExam.Exsh_Notes, !this.CanUpdate || !string.IsNullOrEmpty(lockedBy));
                    phraser.Saved += Phraser_Saved;
                    // The notes are passed both to the constructor and to CommentPhrase;
                    // Phraser_Saved later reads CommentPhrase back into the record.
                    if (CurrentExam != null) phraser.CommentPhrase = CurrentExam.Exsh_Notes;
                    grdInterrogatory.Children.Add(phraser);
                }
                // The folder is keyed by the exam's appointment ID and the exam ID. The trailing
                // separator is needed because Snapshots\ and the capture folders are appended by
                // plain concatenation. Example: root\A1\Examinations\Shoes\E1\ and
                // root\A1\Examinations\Shoes\E1\Snapshots\.
                ExamPath = Path.Combine(PodosatControls.Tools.AppointmentRoot, CurrentExam.Exsh_AppointmentID, @"Examinations\Shoes", CurrentExam.Exsh_ID) + "\\";
                SnapshotRoot = ExamPath + "Snapshots\\";
                
                // Directory.CreateDirectory also creates missing parent folders and does nothing
                // when the folder exists, so both calls are safe to repeat on every load.
                if (!Directory.Exists(ExamPath))
                    Directory.CreateDirectory(ExamPath);
                if (!Directory.Exists(SnapshotRoot))
                    Directory.CreateDirectory(SnapshotRoot);

                // Only an editable view refreshes the whole-drawing capture (empty name) when it
                // loads; a read-only summary never writes to the exam folder here.
                if (!this.ReadOnly)
                {
                    
                        // Focus is cleared and a new measure pass is requested before the capture,
                        // the same preparation UpdateAndSaveScreen makes before its own captures.
                        Keyboard.ClearFocus();
                        spShoes.InvalidateMeasure();
                        
                        // An unset Width is NaN and NaN > 0 is false, so the actual rendered size
                        // is used instead; for example Width NaN with ActualWidth 800 captures at
                        // 800.
                        ExamCore.SaveScreen(spShoes, ExamPath, spShoes.Width > 0 ? spShoes.Width : spShoes.ActualWidth, spShoes.Height > 0 ? spShoes.Height : spShoes.ActualHeight, "");
                    
                }
                // Must follow the folder creation above, because RefreshSnapShots lists the
                // subfolders of SnapshotRoot.
                RefreshSnapShots();

                txtSummaryComment.Text = CurrentExam.Exsh_Notes;
                // The summary is built from the choice panels filled by LoadShoeInformations and
                // from the four finding panels, and only in read-only mode.
                if (ReadOnly) InitSummary();

                // Everything starts disabled; EditMode below re-enables it only for editable views
                // whose exam belongs to the current appointment.
                DisableControls();

                if (!this.CanUpdate)
                {
                    // An exam from another appointment cannot be edited, so the buttons that
                    // toggle edit/summary display are hidden entirely.
                    spEditSave.Visibility = Visibility.Collapsed;
                }

                if (!this.ReadOnly)
                {
                    this.EditMode();
                }
                // btnEdit calls EditMode, which shows every label, so it gets the "show-all-items"
                // caption; btnSave hides the empty labels and gets "hide-empty-items".
                btnEdit.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "display", "show-all-items");
                btnSave.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "display", "hide-empty-items");

                ApplicationHelper.SetToolTip(imgPhoto);
                ApplicationHelper.SetToolTip(imgCompare);
                ApplicationHelper.SetToolTip(imgPrint);
                ApplicationHelper.SetToolTip(ImgComparedPrint);
                ApplicationHelper.SetToolTip(imgOpenExam);
            }
            catch (Exception ex)
            {
                // The error is logged without being rethrown, so a failure while loading leaves a
                // partly built screen rather than closing the control.
                LogManager.ParseError(ex, "ExMarcheLoaded", false);
            }
            // Rights, validation and licence are applied after the try block so they still run
            // when loading failed part way.
            ApplyRights();
            ManageValidationRules();
            ApplyLicense();
        }

        /// <summary>
        /// When licence option 12 is not available the finding panels and title are disabled and
        /// the photo icon hidden, whatever EditMode did before.
        /// </summary>
        private void ApplyLicense()
        {
            if (!OptionAvailable(12))
                DisableControls();
        }

        #region Validation

        /// <summary>
        /// Shows the validation bar only when the current practitioner has the admin profile and
        /// the exam's creator does not; in every other case the bar is collapsed. The tab border's
        /// bottom margin is raised to 45 so the bar does not cover it.
        /// </summary>
        private void ManageValidationRules()
        {          
            // GetPractitionerByID is called with the creator's ID and its result is dereferenced
            // directly, so the creator must still exist as a practitioner.
            if (PodosatDataProvider.GetPractitionerByID(CurrentExam.Exsh_CreatedBy).Prac_ProfilID != AdminProfilID &&
                CurrentPrat.Prac_ProfilID == AdminProfilID)
            {
                this.brdTabs.Margin = new Thickness(this.brdTabs.Margin.Left, this.brdTabs.Margin.Top, this.brdTabs.Margin.Right, 45);
                this.cvValidator.Visibility = Visibility.Visible;
                // The validator receives the three user IDs currently on the record; after a
                // validation, cvValidator_Validated updates only the validated ID.
                this.cvValidator.CreatedUserID = CurrentExam.Exsh_CreatedBy;
                this.cvValidator.UpdatedUserID = CurrentExam.Exsh_UpdatedBy;
                this.cvValidator.ValidatedUserID = CurrentExam.ValidatedBy;
            }
            else
            {
                this.cvValidator.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Records the current practitioner and time as validator, then saves through
        /// UpdateAndSaveScreen, which also stamps the updater, refreshes the captures and may lock
        /// the consultation.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            CurrentExam.ValidatedBy = CurrentPrat.Prac_ID;
            CurrentExam.ValidationDate = DateTime.Now;
            UpdateAndSaveScreen();
            // The validator display is updated only after the save call has returned.
            this.cvValidator.ValidatedUserID = CurrentPrat.Prac_ID;
        }

        /// <summary>
        /// Moving on from the validation bar is left entirely to the parent control.
        /// </summary>
        private void cvValidator_Next(object sender)
        {
            MyParent.Next();
        }

        #endregion

        #region LOADED

        /// <summary>
        /// A missing screen configuration is treated like a configuration without edit right: the
        /// photo icon, title and summary comment are disabled.
        /// </summary>
        private void ApplyRights()
        {
            ProfilScreenConfiguration psc = GetScreenRight(ScreenTypes.Examinations);
            if (psc == null || psc.Screen_Edit == false)
            {
                imgPhoto.Visibility = Visibility.Collapsed;
                txtTitle.IsEnabled = false;
                txtSummaryComment.IsEnabled = false;
            }
        }

        #endregion

        #region LOAD DATA

        /// <summary>
        /// Fills the shoe-type, insole-type and brand panels with one radio-style button per entry,
        /// marks the entry stored on the record as active, and fills the models of the stored
        /// brand. Every button gets the lock status read at construction and a click handler that
        /// writes the choice back.
        /// </summary>
        private void LoadShoeInformations()
        {
            // These lists are cleared first so that a repeated Loaded does not duplicate buttons.
            // wpShoeModels is cleared where the exam's brand fills it below.
            this.wpShoeTypes.Children.Clear();
            this.wpInsoleTypes.Children.Clear();
            this.wpShoeBrands.Children.Clear();

            List<CustomCaption> captShoeTypes = PodosatDataProvider.GetCaptionsByFamily("Shoe_Type");
            List<Ex_ShoeBrands> brands = PodosatDataProvider.GetAllBrands();
            List<CustomCaption> captInsoleTypes = PodosatDataProvider.GetCaptionsByFamily("Insole_Type");

            foreach (CustomCaption cap in captShoeTypes)
            {
                // The caption text is read by reflection from the property named "Capt_" plus the
                // upper-cased language, e.g. language "fr" reads Capt_FR. A language without such
                // a property makes GetProperty return null and the call throw, which ends the try
                // block in UserControl_Loaded.
                object capt = cap.GetType().GetProperty("Capt_" + CurrentLanguage.ToUpper()).GetValue(cap);
				// A null caption is shown as "?" instead of leaving the button without text.
				PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton crb = new PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton(cap.Capt_Code, capt != null ? capt.ToString() : "?");
                crb.LockedBy = lockedBy;
                // The comparison is on the caption code, so a record holding a code that is no
                // longer in the family simply has no active button.
                if (this.CurrentExam.ShoeType == cap.Capt_Code)
                    crb.Active = true;
                crb.Click += Crb_Click;
                this.wpShoeTypes.Children.Add(crb);
            }

            // Same pattern as the shoe types, but the buttons write to InsoleType through
            // CrbInsole_Click.
            foreach (CustomCaption cap in captInsoleTypes)
            {
                object capt = cap.GetType().GetProperty("Capt_" + CurrentLanguage.ToUpper()).GetValue(cap);
                PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton crb = new PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton(cap.Capt_Code, capt != null ? capt.ToString() : "?");
                crb.LockedBy = lockedBy;
                if (this.CurrentExam.InsoleType == cap.Capt_Code)
                    crb.Active = true;
                crb.Click += CrbInsole_Click;
                this.wpInsoleTypes.Children.Add(crb);
            }

            // Brands come from their own table, so the button ID and label are the brand's ID and
            // name rather than a caption code.
            foreach (Ex_ShoeBrands b in brands)
            {
                PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton crb = new PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton(b.Brand_ID, b.Brand_Name);
                crb.LockedBy = lockedBy;
                if (this.CurrentExam.Brand == b.Brand_ID)
                {
                    crb.Active = true;
                    // The selected brand's models are shown as CrbBrand_Click shows them, but
                    // without its UpdateAndSaveScreen, so loading does not stamp and save the
                    // record, capture the views or lock the consultation.
                    this.wpShoeModels.Children.Clear();
                    FillModels(b.Brand_ID);
                    this.wpShoeModels.Visibility = Visibility.Visible;
                    this.lblModelUpper.Visibility = Visibility.Visible;
                }
                crb.Click += CrbBrand_Click;
                this.wpShoeBrands.Children.Add(crb);
            }

        }

        /// <summary>
        /// Sets or clears the brand when a brand button is clicked. When the consultation is locked
        /// the message is shown and nothing changes. Otherwise the model panel is emptied, and if
        /// the clicked button is now active the record takes its ID and the panel is filled with
        /// that brand's models; if not, the brand is set to null and the model row is hidden. The
        /// change is then saved.
        /// </summary>
        private void CrbBrand_Click(object sender)
        {
            // The lock status is read again at click time, so a lock taken after the screen was
            // built is still honoured here.
            string lockedBy = PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);
            // When the consultation is locked, the message is shown and the brand and its models
            // are left unchanged.
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, ProductName, false);
                return;
            }
            // Emptying the panel first makes the new brand's models replace the old ones instead
            // of being appended after them.
            this.wpShoeModels.Children.Clear();
            if ((sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).Active)
            {
                CurrentExam.Brand = (sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).ID;
                // FillModels marks a model active only if CurrentExam.Model matches one of the new
                // brand's model IDs.
                FillModels(CurrentExam.Brand);
                this.wpShoeModels.Visibility = Visibility.Visible;
                this.lblModelUpper.Visibility = Visibility.Visible;
            }
            else
            {
                this.wpShoeModels.Children.Clear();
                CurrentExam.Brand = null;
                this.wpShoeModels.Visibility = Visibility.Collapsed;
                this.lblModelUpper.Visibility = Visibility.Collapsed;
            }

            UpdateAndSaveScreen();

        }

        /// <summary>
        /// Appends one button per model of the given brand, marking the record's model as active.
        /// It does not clear the panel itself; both callers empty wpShoeModels first.
        /// </summary>
        private void FillModels(string brand)
        {
            // Read at fill time, so the model buttons get a fresher lock status than the brand
            // buttons created from the field.
            string lockedBy = PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);

            List<Ex_ShoeModels> models = PodosatDataProvider.GetAllModels(brand);
            foreach (Ex_ShoeModels b in models)
            {
                PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton crb = new PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton(b.Model_ID, b.Model_Name);
                crb.LockedBy = lockedBy;
                if (this.CurrentExam.Model == b.Model_ID)
                    crb.Active = true;
                crb.Click += CrbModel_Click;
                this.wpShoeModels.Children.Add(crb);
            }
        }

        /// <summary>
        /// Stores the clicked model's ID or null and saves. Unlike the other choice handlers it
        /// does not read the lock itself; its buttons were given the LockedBy value in FillModels.
        /// </summary>
        private void CrbModel_Click(object sender)
        {
            if ((sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).Active)
            {
                CurrentExam.Model = (sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).ID;
            }
            else
            {
                CurrentExam.Model = null;
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Same flow as Crb_Click for the insole type: stop with a message when locked, otherwise
        /// store the button's ID when it is active or null when not, then save.
        /// </summary>
        private void CrbInsole_Click(object sender)
    {
        string lockedBy = PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);
        if (!string.IsNullOrEmpty(lockedBy))
        {
            LogManager.TorravexMessageBox(lockedBy, ProductName, false);
            return;
        }
        // Active is read after the click, so it reflects the button's new state: a click that
        // deselects the current insole type stores null.
        if ((sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).Active)
        {
            CurrentExam.InsoleType = (sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).ID;
        }
        else
        {
            CurrentExam.InsoleType = null;
        }
        UpdateAndSaveScreen();
    }

    /// <summary>
    /// Stores the shoe type from the clicked button, or null when the click leaves it inactive,
    /// after the same lock check as the other choice handlers, and saves.
    /// </summary>
    private void Crb_Click(object sender)
        {
            string lockedBy = PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, ProductName, false);
                return;
            }
            if ((sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).Active)
            {
                CurrentExam.ShoeType = (sender as PodosatControls.SecondaryControls.Personnalisation.CustomRadioButton).ID;
            }
            else
            {
                CurrentExam.ShoeType = null;
            }
            UpdateAndSaveScreen();
        }       

        #endregion

        #region OPEN

        /// <summary>
        /// Re-enables the four finding panels through ExamCore with the summary panel, the title
        /// and the photo icon; called only from EditMode when CanUpdate is true.
        /// </summary>
        private void EnableControls()
        {
            ExamCore.EnableControls(this.wpSummary, wpUpper);
            ExamCore.EnableControls(this.wpSummary, wpLower);
            ExamCore.EnableControls(this.wpSummary, wpTopView);
            ExamCore.EnableControls(this.wpSummary, wpBackView);
            txtTitle.IsEnabled = true;
            imgPhoto.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The counterpart of EnableControls; UserControl_Loaded, ApplyLicense and btnSave_Click
        /// call it, and btnSave_Click shows the photo icon again afterwards.
        /// </summary>
        private void DisableControls()
        {
            ExamCore.DisableControls(this.wpSummary, wpUpper);
            ExamCore.DisableControls(this.wpSummary, wpLower);
            ExamCore.DisableControls(this.wpSummary, wpTopView);
            ExamCore.DisableControls(this.wpSummary, wpBackView);
            txtTitle.IsEnabled = false;
            imgPhoto.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region SUMMARY

        /// <summary>
        /// Builds the read-only summary in wpSummary: first the shoe type, brand and insole from
        /// the choice panels, then the four groups of findings, in that order.
        /// </summary>
        private void InitSummary()
        {
            ExamCore.CreateSummaryShoeTypes(this.wpSummary, this.lblShoeTypeUpper, wpShoeTypes);
            ExamCore.CreateSummaryShoeTypes(this.wpSummary, this.lblBrandUpper, wpShoeBrands);
            ExamCore.CreateSummaryShoeTypes(this.wpSummary, this.lblSoleTypeUpper, wpInsoleTypes);

            ExamCore.CreateSummary(this.wpSummary, this.tbUpper, wpUpper);
            ExamCore.CreateSummary(this.wpSummary, this.tbLower, wpLower);
            ExamCore.CreateSummary(this.wpSummary, this.tbTopView, wpTopView);
            ExamCore.CreateSummary(this.wpSummary, this.tbBackView, wpBackView);
        }

        /// <summary>
        /// Copies the interrogatory's comment into the record's notes and saves; the interrogatory
        /// is passed as sender and must be an ExamInterrogatory.
        /// </summary>
        void Phraser_Saved(object sender)
        {
            CurrentExam.Exsh_Notes = (sender as ExamInterrogatory).CommentPhrase;
            UpdateAndSaveScreen();
        }

        #endregion

        #region SCREEN

        /// <summary>
        /// Restores the title and the drawing from the record's nine finding codes. The findings
        /// are processed in a fixed order and later ones in the same group override image
        /// visibility set by earlier ones; for example Supination "G" followed by Medial "G" leaves
        /// only the left medial image visible. An empty code hides that finding's images, while
        /// null or any other value matches no branch and leaves the XAML defaults.
        /// </summary>
        private void InitImages()
        {
            this.txtTitle.Text = CurrentExam.Ex_Title;

            // "G" touches only the _PG images and the left half of the label, "D" only the _PD
            // images and the right half, and "GD" both; each branch sets the original and the copy
            // with the 2 suffix.
            if (CurrentExam.Exsh_Supination == "G")
            {
                img_Supination_PG.Visibility = Visibility.Visible;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Collapsed;

                img_Supination_PG2.Visibility = Visibility.Visible;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                lbl_Supination.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Supination == "D")
            {
                img_Supination_PD.Visibility = Visibility.Visible;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Collapsed;

                img_Supination_PD2.Visibility = Visibility.Visible;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                lbl_Supination.RightActive = true;
            }
            else if (CurrentExam.Exsh_Supination == "GD")
            {
                img_Supination_PG.Visibility = Visibility.Visible;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Collapsed;

                img_Supination_PD.Visibility = Visibility.Visible;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Collapsed;

                img_Supination_PG2.Visibility = Visibility.Visible;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;

                img_Supination_PD2.Visibility = Visibility.Visible;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                lbl_Supination.RightActive = true;
                lbl_Supination.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Supination == "")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Supination_PD.Visibility = Visibility.Collapsed;

                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
            }

            // Medial, supination and pronation share the same image slots on each side, so a
            // medial code collapses the supination and pronation images of the same side.
            if (CurrentExam.Exsh_Medial == "G")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Visible;
                img_Pronation_PG.Visibility = Visibility.Collapsed;

                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Visible;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                lbl_Medial.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Medial == "D")
            {
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Visible;
                img_Pronation_PD.Visibility = Visibility.Collapsed;

                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Visible;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                lbl_Medial.RightActive = true;
            }
            else if (CurrentExam.Exsh_Medial == "GD")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Visible;
                img_Pronation_PG.Visibility = Visibility.Collapsed;

                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Visible;
                img_Pronation_PD.Visibility = Visibility.Collapsed;

                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Visible;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;

                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Visible;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                lbl_Medial.RightActive = true;
                lbl_Medial.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Medial == "")
            {
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Collapsed;

                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;

            }

            // Pronation is processed last of its group, so its image wins over the other two if
            // the stored codes overlap on a side.
            if (CurrentExam.Exsh_Pronation == "G")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Visible;

                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Visible;
                lbl_Pronation.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Pronation == "D")
            {
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Visible;

                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Visible;
                lbl_Pronation.RightActive = true;
            }
            else if (CurrentExam.Exsh_Pronation == "GD")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Visible;

                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Visible;

                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Visible;

                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Visible;
                lbl_Pronation.RightActive = true;
                lbl_Pronation.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Pronation == "")
            {
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Collapsed;

                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;

            }

            // The three lower findings form a second group with their own image slots on each
            // side, handled the same way as supination, medial and pronation.
            if (CurrentExam.Exsh_InterneBas == "G")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Visible;

                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Visible;
                lbl_InterneBas.LeftActive = true;
            }
            else if (CurrentExam.Exsh_InterneBas == "D")
            {
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Visible;

                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Visible;
                lbl_InterneBas.RightActive = true;
            }
            else if (CurrentExam.Exsh_InterneBas == "GD")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Visible;

                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Visible;

                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Visible;

                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Visible;
                lbl_InterneBas.RightActive = true;
                lbl_InterneBas.LeftActive = true;
            }
            else if (CurrentExam.Exsh_InterneBas == "")
            {
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;

                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;

            }

            if (CurrentExam.Exsh_MedialBas == "G")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Visible;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;

                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Visible;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                lbl_MedialBas.LeftActive = true;
            }
            else if (CurrentExam.Exsh_MedialBas == "D")
            {
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Visible;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;

                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Visible;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                lbl_MedialBas.RightActive = true;
            }
            else if (CurrentExam.Exsh_MedialBas == "GD")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Visible;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;

                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Visible;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;

                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Visible;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;

                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Visible;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                lbl_MedialBas.RightActive = true;
                lbl_MedialBas.LeftActive = true;
            }
            else if (CurrentExam.Exsh_MedialBas == "")
            {
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;

                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;

            }

            // External lower is last of the lower group, so its image wins over the internal and
            // medial lower images where codes overlap.
            if (CurrentExam.Exsh_ExterneBas == "G")
            {
                img_ExterneBas_PG.Visibility = Visibility.Visible;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;

                img_ExterneBas_PG2.Visibility = Visibility.Visible;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                lbl_ExterneBas.LeftActive = true;
            }
            else if (CurrentExam.Exsh_ExterneBas == "D")
            {
                img_ExterneBas_PD.Visibility = Visibility.Visible;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;

                img_ExterneBas_PD2.Visibility = Visibility.Visible;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                lbl_ExterneBas.RightActive = true;
            }
            else if (CurrentExam.Exsh_ExterneBas == "GD")
            {
                img_ExterneBas_PG.Visibility = Visibility.Visible;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;

                img_ExterneBas_PD.Visibility = Visibility.Visible;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;

                img_ExterneBas_PG2.Visibility = Visibility.Visible;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;

                img_ExterneBas_PD2.Visibility = Visibility.Visible;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                lbl_ExterneBas.RightActive = true;
                lbl_ExterneBas.LeftActive = true;
            }
            else if (CurrentExam.Exsh_ExterneBas == "")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;

                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;

            }

            // Internal and external rotation use separate intern, normal and extern foot images
            // per side; a code hides the normal foot of its side and shows the matching image.
            if (CurrentExam.Exsh_Interne == "G")
            {
                imgInternFootLeft.Visibility = Visibility.Visible;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Collapsed;

                imgInternFootLeft2.Visibility = Visibility.Visible;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                lbl_DosInterne.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Interne == "D")
            {
                imgInternFootRight.Visibility = Visibility.Visible;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Collapsed;

                imgInternFootRight2.Visibility = Visibility.Visible;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                lbl_DosInterne.RightActive = true;
            }
            else if (CurrentExam.Exsh_Interne == "GD")
            {
                imgInternFootLeft.Visibility = Visibility.Visible;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Collapsed;

                imgInternFootRight.Visibility = Visibility.Visible;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Collapsed;

                imgInternFootLeft2.Visibility = Visibility.Visible;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;

                imgInternFootRight2.Visibility = Visibility.Visible;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                lbl_DosInterne.RightActive = true;
                lbl_DosInterne.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Interne == "")
            {
                // The empty branch hides only the intern images and does not show the normal foot
                // again, which keeps whatever visibility the XAML gives it.
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgInternFootRight.Visibility = Visibility.Collapsed;

                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgInternFootRight2.Visibility = Visibility.Collapsed;

            }

            if (CurrentExam.Exsh_Externe == "G")
            {
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Visible;

                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Visible;
                lbl_DosExterne.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Externe == "D")
            {
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Visible;

                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Visible;
                lbl_DosExterne.RightActive = true;
            }
            else if (CurrentExam.Exsh_Externe == "GD")
            {
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Visible;

                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Visible;

                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Visible;

                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Visible;
                lbl_DosExterne.RightActive = true;
                lbl_DosExterne.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Externe == "")
            {
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Collapsed;

                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;

            }

            // The upper finding has no competing finding, so its branches only show images and
            // never collapse others.
            if (CurrentExam.Exsh_Empeigne == "G")
            {
                img_Empeigne_PG.Visibility = Visibility.Visible;

                img_Empeigne_PG2.Visibility = Visibility.Visible;

                lbl_Empeigne.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Empeigne == "D")
            {
                img_Empeigne_PD.Visibility = Visibility.Visible;

                img_Empeigne_PD2.Visibility = Visibility.Visible;

                lbl_Empeigne.RightActive = true;
            }
            else if (CurrentExam.Exsh_Empeigne == "GD")
            {
                img_Empeigne_PG.Visibility = Visibility.Visible;
                img_Empeigne_PD.Visibility = Visibility.Visible;

                img_Empeigne_PG2.Visibility = Visibility.Visible;
                img_Empeigne_PD2.Visibility = Visibility.Visible;
                lbl_Empeigne.RightActive = true;
                lbl_Empeigne.LeftActive = true;
            }
            else if (CurrentExam.Exsh_Empeigne == "")
            {
                img_Empeigne_PG.Visibility = Visibility.Collapsed;
                img_Empeigne_PD.Visibility = Visibility.Collapsed;

                img_Empeigne_PG2.Visibility = Visibility.Collapsed;
                img_Empeigne_PD2.Visibility = Visibility.Collapsed;

            }

            // The two counter findings share the image slots of each side, so one code collapses
            // the other's image on the same side.
            if (CurrentExam.Exsh_CExtern == "G")
            {
                img_CExtern_PG.Visibility = Visibility.Visible;
                img_CIntern_PG.Visibility = Visibility.Collapsed;

                img_CExtern_PG2.Visibility = Visibility.Visible;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;
                lbl_ContrefortExt.LeftActive = true;
            }
            else if (CurrentExam.Exsh_CExtern == "D")
            {
                img_CExtern_PD.Visibility = Visibility.Visible;
                img_CIntern_PD.Visibility = Visibility.Collapsed;

                img_CExtern_PD2.Visibility = Visibility.Visible;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;
                lbl_ContrefortExt.RightActive = true;
            }
            else if (CurrentExam.Exsh_CExtern == "GD")
            {
                img_CExtern_PG.Visibility = Visibility.Visible;
                img_CIntern_PG.Visibility = Visibility.Collapsed;

                img_CExtern_PD.Visibility = Visibility.Visible;
                img_CIntern_PD.Visibility = Visibility.Collapsed;

                img_CExtern_PG2.Visibility = Visibility.Visible;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;

                img_CExtern_PD2.Visibility = Visibility.Visible;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;
                lbl_ContrefortExt.RightActive = true;
                lbl_ContrefortExt.LeftActive = true;
            }
            else if (CurrentExam.Exsh_CExtern == "")
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CExtern_PD.Visibility = Visibility.Collapsed;

                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                img_CExtern_PD2.Visibility = Visibility.Collapsed;

            }

            // Internal counter is processed after the external one and wins where both codes name
            // the same side.
            if (CurrentExam.Exsh_CIntern == "G")
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG.Visibility = Visibility.Visible;

                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Visible;
                lbl_ContrefortInt.LeftActive = true;
            }
            else if (CurrentExam.Exsh_CIntern == "D")
            {
                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD.Visibility = Visibility.Visible;

                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Visible;
                lbl_ContrefortInt.RightActive = true;
            }
            else if (CurrentExam.Exsh_CIntern == "GD")
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG.Visibility = Visibility.Visible;

                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD.Visibility = Visibility.Visible;

                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Visible;

                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Visible;
                lbl_ContrefortInt.RightActive = true;
                lbl_ContrefortInt.LeftActive = true;
            }
            else if (CurrentExam.Exsh_CIntern == "")
            {
                img_CIntern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PD.Visibility = Visibility.Collapsed;

                img_CIntern_PG2.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;

            }
        }

        #endregion

        #region TABS

        /// <summary>
        /// Highlights the part of the shoe drawing that matches the selected tab by dimming the
        /// other two grids (0.3, or 0.4 for the back tab); any other tab shows all three at full
        /// opacity. Read-only views keep full opacity. The edit/save buttons are hidden on the last
        /// tab and shown on the others.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabcontrol = sender as TabControl;
            var selectedTab = tabcontrol.SelectedValue as TabItem;
            // The early return happens after the selected tab is read but before any opacity
            // changes, so the read-only layout keeps the full opacity set by the ReadOnly and
            // CompareMode setters.
            if (ReadOnly)
                return;

            if (selectedTab.Name == "tabItemDessous")
            {
                grdLeft.Opacity = 1;
                grdMiddle.Opacity = 0.3;
                grdRight.Opacity = 0.3;

                grdLeft2.Opacity = 1;
                grdMiddle2.Opacity = 0.3;
                grdRight2.Opacity = 0.3;
            }
            else if (selectedTab.Name == "tabItemDessus")
            {
                grdMiddle.Opacity = 1;
                grdLeft.Opacity = 0.3;
                grdRight.Opacity = 0.3;

                grdMiddle2.Opacity = 1;
                grdLeft2.Opacity = 0.3;
                grdRight2.Opacity = 0.3;
            }
            else if (selectedTab.Name == "tabItemDos")
            {
                grdRight.Opacity = 1;
                grdLeft.Opacity = 0.4;
                grdMiddle.Opacity = 0.4;

                grdRight2.Opacity = 1;
                grdLeft2.Opacity = 0.4;
                grdMiddle2.Opacity = 0.4;
            }
            else
            {
                grdRight.Opacity = 1;
                grdLeft.Opacity = 1;
                grdMiddle.Opacity = 1;

                grdRight2.Opacity = 1;
                grdLeft2.Opacity = 1;
                grdMiddle2.Opacity = 1;
            }

            // The null check covers a selection change raised while the XAML is still being
            // loaded, before spEditSave is assigned.
            if (spEditSave != null)
            {
                // Example: with five tabs, index 4 is the last and hides the buttons, indexes 0 to
                // 3 show them.
                if (tabcontrol.SelectedIndex == tabcontrol.Items.Count - 1)
                {
                    spEditSave.Visibility = Visibility.Collapsed;
                }
                else
                {
                    spEditSave.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region BUTTONS
        /// <summary>
        /// Clears the whole exam after a yes/no confirmation; any other answer leaves everything
        /// unchanged. All finding images are hidden on both drawings, the normal feet are shown,
        /// every ucLeftRight in the three finding grids is reset, and the record is replaced and
        /// saved.
        /// </summary>
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "init-exam"),
            "Cadélio", true) == MessageBoxResult.Yes)
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;

                imgInternFootLeft.Visibility = Visibility.Collapsed;
                // The normal foot images are the only ones made visible, so the rotation drawing
                // returns to its neutral state instead of showing no foot at all.
                imgNormalFootLeft.Visibility = Visibility.Visible;
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Visible;
                imgExternFootRight.Visibility = Visibility.Collapsed;

                img_Empeigne_PG.Visibility = Visibility.Collapsed;
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG.Visibility = Visibility.Collapsed;
                img_Empeigne_PD.Visibility = Visibility.Collapsed;
                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD.Visibility = Visibility.Collapsed;

                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;

                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Visible;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Visible;
                imgExternFootRight2.Visibility = Visibility.Collapsed;

                img_Empeigne_PG2.Visibility = Visibility.Collapsed;
                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;
                img_Empeigne_PD2.Visibility = Visibility.Collapsed;
                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;

                // The reset walks nested panels, so left/right controls placed in inner panels of
                // these grids are reached too.
                this.ResetLeftRightControls(this.grdDessous);
                this.ResetLeftRightControls(this.grdDessus);
                this.ResetLeftRightControls(this.grdDos);

                // The record is replaced by a fresh one that keeps only the ID, the
                // appointment, the creator and creation date. Title, notes, shoe type, brand, model, insole,
                // side comments and the validation fields all go back to their defaults when it is
                // saved below.
                CurrentExam = new EX_Shoe()
                {
                    Exsh_ID = CurrentExam.Exsh_ID,
                    Exsh_AppointmentID = CurrentExam.Exsh_AppointmentID,
                    Exsh_CreatedBy = CurrentExam.Exsh_CreatedBy,
                    Exsh_CreatedDate = CurrentExam.Exsh_CreatedDate,
                };

                // Saving the fresh record also overwrites the captures with the cleared drawing
                // and notifies the parent, as any other change would.
                UpdateAndSaveScreen();
            }
        }

        /// <summary>
        /// Chooses which of the two display buttons is shown: an empty exam shows btnSave,
        /// otherwise btnEdit.
        /// </summary>
        private void InitDisplay(bool empty)
        {
            if (empty)
            {
                btnEdit.Visibility = Visibility.Collapsed;
                btnSave.Visibility = Visibility.Visible;
            }
            else
            {
                btnSave.Visibility = Visibility.Collapsed;
                btnEdit.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region SAVE

        /// <summary>
        /// The single path for saving a change: stamp the updater and time, write the record, clear
        /// focus, capture the whole drawing and its three parts to files in ExamPath, report the
        /// shoe exam as done to the parent, then lock the consultation if it was not locked. The
        /// record is written before the captures, so a failed capture still leaves the data saved.
        /// ExamPath must already be set by UserControl_Loaded.
        /// </summary>
        private void UpdateAndSaveScreen()
        {
            CurrentExam.Exsh_UpdatedBy = CurrentPrat.Prac_ID;
            CurrentExam.Exsh_UpdatedDate = DateTime.Now;
            PodosatDataProvider.UpdateShoeExamen(CurrentExam);

            // Keyboard focus is cleared before capturing; callers that want focus back afterwards,
            // such as CommentChanged, restore it themselves.
            Keyboard.ClearFocus();
            // The empty name is the whole-drawing capture also taken in UserControl_Loaded; the
            // three named captures are the left, middle and right grids.
            SaveElementScreen(spShoes, "");
            SaveElementScreen(grdLeft, "Chaussure_Partie1");
            SaveElementScreen(grdMiddle, "Chaussure_Partie2");
            SaveElementScreen(grdRight, "Chaussure_Partie3");

            MyParent.ExamDone(PodosatDataProvider.ExamType.Shoe);

            // This tests the lockedBy field read at construction, not a fresh value, so the
            // decision to lock is based on the state when the control was created.
            if (string.IsNullOrEmpty(lockedBy))
                PodosatDataProvider.LockConsultation(CurrentPrat.Prac_ID, CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Captures one element to ExamPath under the given name, using the explicit Width and
        /// Height when they are positive and the rendered size otherwise; an unset size is NaN,
        /// which fails the &gt; 0 test.
        /// </summary>
        private void SaveElementScreen(FrameworkElement element, string name)
        {
            double width = element.Width > 0 ? element.Width : element.ActualWidth;
            double height = element.Height > 0 ? element.Height : element.ActualHeight;
            ExamCore.SaveScreen(element, ExamPath, width, height, name);
        }

        #endregion

        #region LEFTRIGHT

        /// <summary>
        /// Resets every ucLeftRight found in the panel and in any nested Panel. Only Panel children
        /// are searched, so a left/right control inside a Border or other non-Panel container is
        /// not reached.
        /// </summary>
        private void ResetLeftRightControls(Panel pnl)
        {
            foreach (object item in pnl.Children)
            {
                if (item is ucLeftRight)
                {
                    (item as ucLeftRight).Reset();
                }
                else if (item is Panel)
                {
                    ResetLeftRightControls(item as Panel);
                }
            }
        }

        /// <summary>
        /// Toggles the left side of supination. The code goes G to empty, GD to D, D to GD, and
        /// anything else (empty or null) to G. When the left side is added it is removed from
        /// medial and pronation, so only one of the three findings holds the left side; for example
        /// Supination "" with Medial "GD" becomes Supination "G" and Medial "D". Only _PG images
        /// change.
        /// </summary>
        private void ucLeftRight_LSupination(object sender)
        {
            if (CurrentExam.Exsh_Supination == "G")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Supination_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Supination = "";
            }
            else if (CurrentExam.Exsh_Supination == "GD")
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Supination_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Supination = "D";
            }
            else if (CurrentExam.Exsh_Supination == "D")
            {
                // Adding the left side to a right-only code shows the left supination image and
                // collapses the left medial and pronation images, which share the slot.
                img_Supination_PG.Visibility = Visibility.Visible;
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Supination_PG2.Visibility = Visibility.Visible;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Supination = "GD";
                if (CurrentExam.Exsh_Medial == "G")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "D";
                }
                if (CurrentExam.Exsh_Pronation == "G")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "D";
                }
            }
            else
            {
                // This branch also covers a null code, so a record saved before this finding was
                // ever set starts from G.
                img_Supination_PG.Visibility = Visibility.Visible;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Supination_PG2.Visibility = Visibility.Visible;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_Supination = "G";
                if (CurrentExam.Exsh_Medial == "G")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "D";
                }
                if (CurrentExam.Exsh_Pronation == "G")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "D";
                }
            }
            // Each toggle saves immediately, with the captures and parent notification that
            // UpdateAndSaveScreen performs.
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left handler for the right side: D to empty, GD to G, G to GD, anything
        /// else to D. Adding the right side removes it from medial and pronation; for example
        /// Pronation "GD" becomes "G" and Medial "D" becomes "". Only _PD images change.
        /// </summary>
        private void ucLeftRight_RSupination(object sender)
        {
            if (CurrentExam.Exsh_Supination == "D")
            {
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Supination = "";
            }
            else if (CurrentExam.Exsh_Supination == "GD")
            {
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Supination = "G";
            }
            else if (CurrentExam.Exsh_Supination == "G")
            {
                img_Supination_PD.Visibility = Visibility.Visible;
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Visible;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Supination = "GD";
                if (CurrentExam.Exsh_Medial == "D")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "G";
                }
                if (CurrentExam.Exsh_Pronation == "D")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "G";
                }
            }
            else
            {
                img_Supination_PD.Visibility = Visibility.Visible;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Visible;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_Supination = "D";
                if (CurrentExam.Exsh_Medial == "D")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "G";
                }
                if (CurrentExam.Exsh_Pronation == "D")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the left side of medial with the same transitions as supination: G to empty, GD
        /// to D, D to GD, else G. Adding the left side removes it from supination and pronation;
        /// for example Supination "G" and Pronation "GD" become "" and "D". The left medial image
        /// is shown and the other two left images collapsed.
        /// </summary>
        private void ucLeftRight_LMedial(object sender)
        {
            if (CurrentExam.Exsh_Medial == "G")
            {
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Medial = "";
            }
            else if (CurrentExam.Exsh_Medial == "GD")
            {
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Medial = "D";
            }
            else if (CurrentExam.Exsh_Medial == "D")
            {
                img_Medial_PG.Visibility = Visibility.Visible;
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Visible;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                img_Supination_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Medial = "GD";
                if (CurrentExam.Exsh_Supination == "G")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "D";
                }
                if (CurrentExam.Exsh_Pronation == "G")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "D";
                }
            }
            else
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Visible;
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Visible;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_Medial = "G";
                if (CurrentExam.Exsh_Supination == "G")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "D";
                }
                if (CurrentExam.Exsh_Pronation == "G")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side medial toggle: D to empty, GD to G, G to GD, else D. Adding the right side
        /// clears it from supination and pronation, e.g. Supination "GD" becomes "G" and Pronation
        /// "D" becomes "".
        /// </summary>
        private void ucLeftRight_RMedial(object sender)
        {
            if (CurrentExam.Exsh_Medial == "D")
            {
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Medial = "";
            }
            else if (CurrentExam.Exsh_Medial == "GD")
            {
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Medial = "G";
            }
            else if (CurrentExam.Exsh_Medial == "G")
            {
                img_Medial_PD.Visibility = Visibility.Visible;
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Visible;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Medial = "GD";
                if (CurrentExam.Exsh_Supination == "D")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "G";
                }
                if (CurrentExam.Exsh_Pronation == "D")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "G";
                }
            }
            else
            {
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Visible;
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Visible;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_Medial = "D";
                if (CurrentExam.Exsh_Supination == "D")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "G";
                }
                if (CurrentExam.Exsh_Pronation == "D")
                {
                    CurrentExam.Exsh_Pronation = "";
                }
                else if (CurrentExam.Exsh_Pronation == "GD")
                {
                    CurrentExam.Exsh_Pronation = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side pronation toggle: G to empty, GD to D, D to GD, else G. Adding the left side
        /// clears it from supination and medial, e.g. Medial "GD" becomes "D"; the left pronation
        /// image is shown and the left supination and medial images collapsed.
        /// </summary>
        private void ucLeftRight_LPronation(object sender)
        {
            if (CurrentExam.Exsh_Pronation == "G")
            {
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Pronation = "";
            }
            else if (CurrentExam.Exsh_Pronation == "GD")
            {
                img_Pronation_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Pronation = "D";
            }
            else if (CurrentExam.Exsh_Pronation == "D")
            {
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Visible;
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Visible;
                img_Supination_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Pronation = "GD";
                if (CurrentExam.Exsh_Supination == "G")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "D";
                }
                if (CurrentExam.Exsh_Medial == "G")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "D";
                }
            }
            else
            {
                img_Supination_PG.Visibility = Visibility.Collapsed;
                img_Medial_PG.Visibility = Visibility.Collapsed;
                img_Pronation_PG.Visibility = Visibility.Visible;
                img_Supination_PG2.Visibility = Visibility.Collapsed;
                img_Medial_PG2.Visibility = Visibility.Collapsed;
                img_Pronation_PG2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_Pronation = "G";
                if (CurrentExam.Exsh_Supination == "G")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "D";
                }
                if (CurrentExam.Exsh_Medial == "G")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side pronation toggle: D to empty, GD to G, G to GD, else D. Adding the right side
        /// clears it from supination and medial, e.g. Supination "D" becomes "" and Medial "GD"
        /// becomes "G".
        /// </summary>
        private void ucLeftRight_RPronation(object sender)
        {
            if (CurrentExam.Exsh_Pronation == "D")
            {
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Pronation = "";
            }
            else if (CurrentExam.Exsh_Pronation == "GD")
            {
                img_Pronation_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Pronation = "G";
            }
            else if (CurrentExam.Exsh_Pronation == "G")
            {
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Visible;
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Visible;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Pronation = "GD";
                if (CurrentExam.Exsh_Supination == "D")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "G";
                }
                if (CurrentExam.Exsh_Medial == "D")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "G";
                }
            }
            else
            {
                img_Supination_PD.Visibility = Visibility.Collapsed;
                img_Medial_PD.Visibility = Visibility.Collapsed;
                img_Pronation_PD.Visibility = Visibility.Visible;
                img_Supination_PD2.Visibility = Visibility.Collapsed;
                img_Medial_PD2.Visibility = Visibility.Collapsed;
                img_Pronation_PD2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_Pronation = "D";
                if (CurrentExam.Exsh_Supination == "D")
                {
                    CurrentExam.Exsh_Supination = "";
                }
                else if (CurrentExam.Exsh_Supination == "GD")
                {
                    CurrentExam.Exsh_Supination = "G";
                }
                if (CurrentExam.Exsh_Medial == "D")
                {
                    CurrentExam.Exsh_Medial = "";
                }
                else if (CurrentExam.Exsh_Medial == "GD")
                {
                    CurrentExam.Exsh_Medial = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for the internal lower finding: G to empty, GD to D, D to GD, else G.
        /// Adding the left side removes it from the external and medial lower findings, which share
        /// the lower image slot; e.g. ExterneBas "GD" becomes "D" and MedialBas "G" becomes "".
        /// </summary>
        private void ucLeftRight_LInterneBas(object sender)
        {
            if (CurrentExam.Exsh_InterneBas == "G")
            {
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_InterneBas = "";
            }
            else if (CurrentExam.Exsh_InterneBas == "GD")
            {
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_InterneBas = "D";
            }
            else if (CurrentExam.Exsh_InterneBas == "D")
            {
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Visible;
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Visible;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_InterneBas = "GD";
                if (CurrentExam.Exsh_ExterneBas == "G")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "D";
                }
                if (CurrentExam.Exsh_MedialBas == "G")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "D";
                }
            }
            else
            {
                img_InterneBas_PG.Visibility = Visibility.Visible;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Visible;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_InterneBas = "G";
                if (CurrentExam.Exsh_ExterneBas == "G")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "D";
                }
                if (CurrentExam.Exsh_MedialBas == "G")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for the internal lower finding: D to empty, GD to G, G to GD, else D.
        /// Adding the right side clears it from the external and medial lower findings, e.g.
        /// MedialBas "GD" becomes "G".
        /// </summary>
        private void ucLeftRight_RInterneBas(object sender)
        {
            if (CurrentExam.Exsh_InterneBas == "D")
            {
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_InterneBas = "";
            }
            else if (CurrentExam.Exsh_InterneBas == "GD")
            {
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_InterneBas = "G";
            }
            else if (CurrentExam.Exsh_InterneBas == "G")
            {
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Visible;
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Visible;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_InterneBas = "GD";
                if (CurrentExam.Exsh_ExterneBas == "D")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "G";
                }
                if (CurrentExam.Exsh_MedialBas == "D")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "G";
                }
            }
            else
            {
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Visible;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_InterneBas = "D";
                if (CurrentExam.Exsh_ExterneBas == "D")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "G";
                }
                if (CurrentExam.Exsh_MedialBas == "D")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for the medial lower finding: G to empty, GD to D, D to GD, else G.
        /// Adding the left side clears it from the external and internal lower findings, e.g.
        /// InterneBas "G" becomes "" and ExterneBas "GD" becomes "D".
        /// </summary>
        private void ucLeftRight_LMedialBas(object sender)
        {
            if (CurrentExam.Exsh_MedialBas == "G")
            {
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "";
            }
            else if (CurrentExam.Exsh_MedialBas == "GD")
            {
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "D";
            }
            else if (CurrentExam.Exsh_MedialBas == "D")
            {
                img_MedialBas_PG.Visibility = Visibility.Visible;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Visible;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "GD";
                if (CurrentExam.Exsh_ExterneBas == "G")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "D";
                }
                if (CurrentExam.Exsh_InterneBas == "G")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "D";
                }
            }
            else
            {
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Visible;
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Visible;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "G";
                if (CurrentExam.Exsh_ExterneBas == "G")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "D";
                }
                if (CurrentExam.Exsh_InterneBas == "G")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for the medial lower finding: D to empty, GD to G, G to GD, else D.
        /// Adding the right side clears it from the external and internal lower findings, e.g.
        /// ExterneBas "D" becomes "".
        /// </summary>
        private void ucLeftRight_RMedialBas(object sender)
        {
            if (CurrentExam.Exsh_MedialBas == "D")
            {
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "";
            }
            else if (CurrentExam.Exsh_MedialBas == "GD")
            {
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "G";
            }
            else if (CurrentExam.Exsh_MedialBas == "G")
            {
                img_MedialBas_PD.Visibility = Visibility.Visible;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Visible;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_MedialBas = "GD";
                if (CurrentExam.Exsh_ExterneBas == "D")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "G";
                }
                if (CurrentExam.Exsh_InterneBas == "D")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "G";
                }
            }
            else
            {
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_MedialBas_PD.Visibility = Visibility.Visible;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                img_MedialBas_PD2.Visibility = Visibility.Visible;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_MedialBas = "D";
                if (CurrentExam.Exsh_ExterneBas == "D")
                {
                    CurrentExam.Exsh_ExterneBas = "";
                }
                else if (CurrentExam.Exsh_ExterneBas == "GD")
                {
                    CurrentExam.Exsh_ExterneBas = "G";
                }
                if (CurrentExam.Exsh_InterneBas == "D")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for the external lower finding: G to empty, GD to D, D to GD, else G.
        /// Adding the left side clears it from the medial and internal lower findings, e.g.
        /// MedialBas "GD" becomes "D" and InterneBas "G" becomes "".
        /// </summary>
        private void ucLeftRight_LExterneBas(object sender)
        {
            if (CurrentExam.Exsh_ExterneBas == "G")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_ExterneBas = "";
            }
            else if (CurrentExam.Exsh_ExterneBas == "GD")
            {
                img_ExterneBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_ExterneBas = "D";
            }
            else if (CurrentExam.Exsh_ExterneBas == "D")
            {
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG.Visibility = Visibility.Visible;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_ExterneBas = "GD";
                if (CurrentExam.Exsh_MedialBas == "G")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "D";
                }
                if (CurrentExam.Exsh_InterneBas == "G")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "D";
                }
            }
            else
            {
                img_InterneBas_PG.Visibility = Visibility.Collapsed;
                img_MedialBas_PG.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG.Visibility = Visibility.Visible;
                img_InterneBas_PG2.Visibility = Visibility.Collapsed;
                img_MedialBas_PG2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PG2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_ExterneBas = "G";
                if (CurrentExam.Exsh_MedialBas == "G")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "D";
                }
                if (CurrentExam.Exsh_InterneBas == "G")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for the external lower finding: D to empty, GD to G, G to GD, else D.
        /// Adding the right side clears it from the medial and internal lower findings, e.g.
        /// InterneBas "GD" becomes "G".
        /// </summary>
        private void ucLeftRight_RExterneBas(object sender)
        {
            if (CurrentExam.Exsh_ExterneBas == "D")
            {
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_ExterneBas = "";
            }
            else if (CurrentExam.Exsh_ExterneBas == "GD")
            {
                img_ExterneBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_ExterneBas = "G";
            }
            else if (CurrentExam.Exsh_ExterneBas == "G")
            {
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD.Visibility = Visibility.Visible;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_ExterneBas = "GD";
                if (CurrentExam.Exsh_MedialBas == "D")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "G";
                }
                if (CurrentExam.Exsh_InterneBas == "D")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "G";
                }
            }
            else
            {
                img_ExterneBas_PD.Visibility = Visibility.Visible;
                img_MedialBas_PD.Visibility = Visibility.Collapsed;
                img_InterneBas_PD.Visibility = Visibility.Collapsed;
                img_ExterneBas_PD2.Visibility = Visibility.Visible;
                img_MedialBas_PD2.Visibility = Visibility.Collapsed;
                img_InterneBas_PD2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_ExterneBas = "D";
                if (CurrentExam.Exsh_MedialBas == "D")
                {
                    CurrentExam.Exsh_MedialBas = "";
                }
                else if (CurrentExam.Exsh_MedialBas == "GD")
                {
                    CurrentExam.Exsh_MedialBas = "G";
                }
                if (CurrentExam.Exsh_InterneBas == "D")
                {
                    CurrentExam.Exsh_InterneBas = "";
                }
                else if (CurrentExam.Exsh_InterneBas == "GD")
                {
                    CurrentExam.Exsh_InterneBas = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for internal rotation: G to empty, GD to D, D to GD, else G. Removing
        /// the left side shows the normal left foot again; adding it hides the normal and extern
        /// left feet and removes the left side from external rotation, e.g. Externe "GD" becomes
        /// "D".
        /// </summary>
        private void ucLeftRight_LInterne(object sender)
        {
            if (CurrentExam.Exsh_Interne == "G")
            {
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Visible;
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Visible;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Interne = "";
            }
            else if (CurrentExam.Exsh_Interne == "GD")
            {
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Visible;
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Visible;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Interne = "D";
            }
            else if (CurrentExam.Exsh_Interne == "D")
            {
                imgInternFootLeft.Visibility = Visibility.Visible;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgInternFootLeft2.Visibility = Visibility.Visible;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Interne = "GD";
                if (CurrentExam.Exsh_Externe == "G")
                {
                    CurrentExam.Exsh_Externe = "";
                }
                else if (CurrentExam.Exsh_Externe == "GD")
                {
                    CurrentExam.Exsh_Externe = "D";
                }
            }
            else
            {
                imgInternFootLeft.Visibility = Visibility.Visible;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgInternFootLeft2.Visibility = Visibility.Visible;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_Interne = "G";
                if (CurrentExam.Exsh_Externe == "G")
                {
                    CurrentExam.Exsh_Externe = "";
                }
                else if (CurrentExam.Exsh_Externe == "GD")
                {
                    CurrentExam.Exsh_Externe = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for internal rotation: D to empty, GD to G, G to GD, else D. Removing
        /// restores the normal right foot; adding clears the right side from external rotation,
        /// e.g. Externe "D" becomes "".
        /// </summary>
        private void ucLeftRight_RInterne(object sender)
        {
            if (CurrentExam.Exsh_Interne == "D")
            {
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Visible;
                imgExternFootRight.Visibility = Visibility.Collapsed;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Visible;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Interne = "";
            }
            else if (CurrentExam.Exsh_Interne == "GD")
            {
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Visible;
                imgExternFootRight.Visibility = Visibility.Collapsed;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Visible;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Interne = "G";
            }
            else if (CurrentExam.Exsh_Interne == "G")
            {
                imgInternFootRight.Visibility = Visibility.Visible;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Collapsed;
                imgInternFootRight2.Visibility = Visibility.Visible;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Interne = "GD";
                if (CurrentExam.Exsh_Externe == "D")
                {
                    CurrentExam.Exsh_Externe = "";
                }
                else if (CurrentExam.Exsh_Externe == "GD")
                {
                    CurrentExam.Exsh_Externe = "G";
                }
            }
            else
            {
                imgInternFootRight.Visibility = Visibility.Visible;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Collapsed;
                imgInternFootRight2.Visibility = Visibility.Visible;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_Interne = "D";
                if (CurrentExam.Exsh_Externe == "D")
                {
                    CurrentExam.Exsh_Externe = "";
                }
                else if (CurrentExam.Exsh_Externe == "GD")
                {
                    CurrentExam.Exsh_Externe = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for external rotation: G to empty, GD to D, D to GD, else G. Removing
        /// restores the normal left foot; adding shows the extern left foot and clears the left
        /// side from internal rotation, e.g. Interne "GD" becomes "D".
        /// </summary>
        private void ucLeftRight_LExterne(object sender)
        {
            if (CurrentExam.Exsh_Externe == "G")
            {
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Visible;
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Visible;
                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Externe = "";
            }
            else if (CurrentExam.Exsh_Externe == "GD")
            {
                imgExternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Visible;
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Visible;
                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Externe = "D";
            }
            else if (CurrentExam.Exsh_Externe == "D")
            {
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Visible;
                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_Externe = "GD";
                if (CurrentExam.Exsh_Interne == "G")
                {
                    CurrentExam.Exsh_Interne = "";
                }
                else if (CurrentExam.Exsh_Interne == "GD")
                {
                    CurrentExam.Exsh_Interne = "D";
                }
            }
            else
            {
                imgInternFootLeft.Visibility = Visibility.Collapsed;
                imgNormalFootLeft.Visibility = Visibility.Collapsed;
                imgExternFootLeft.Visibility = Visibility.Visible;
                imgInternFootLeft2.Visibility = Visibility.Collapsed;
                imgNormalFootLeft2.Visibility = Visibility.Collapsed;
                imgExternFootLeft2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_Externe = "G";
                if (CurrentExam.Exsh_Interne == "G")
                {
                    CurrentExam.Exsh_Interne = "";
                }
                else if (CurrentExam.Exsh_Interne == "GD")
                {
                    CurrentExam.Exsh_Interne = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for external rotation: D to empty, GD to G, G to GD, else D. Removing
        /// restores the normal right foot; adding clears the right side from internal rotation,
        /// e.g. Interne "G" stays "G" while Interne "GD" becomes "G".
        /// </summary>
        private void ucLeftRight_RExterne(object sender)
        {
            if (CurrentExam.Exsh_Externe == "D")
            {
                imgExternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Visible;
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Visible;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Externe = "";
            }
            else if (CurrentExam.Exsh_Externe == "GD")
            {
                imgExternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Visible;
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Visible;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Externe = "G";
            }
            else if (CurrentExam.Exsh_Externe == "G")
            {
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Visible;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_Externe = "GD";
                if (CurrentExam.Exsh_Interne == "D")
                {
                    CurrentExam.Exsh_Interne = "";
                }
                else if (CurrentExam.Exsh_Interne == "GD")
                {
                    CurrentExam.Exsh_Interne = "G";
                }
            }
            else
            {
                imgInternFootRight.Visibility = Visibility.Collapsed;
                imgNormalFootRight.Visibility = Visibility.Collapsed;
                imgExternFootRight.Visibility = Visibility.Visible;
                imgInternFootRight2.Visibility = Visibility.Collapsed;
                imgNormalFootRight2.Visibility = Visibility.Collapsed;
                imgExternFootRight2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_Externe = "D";
                if (CurrentExam.Exsh_Interne == "D")
                {
                    CurrentExam.Exsh_Interne = "";
                }
                else if (CurrentExam.Exsh_Interne == "GD")
                {
                    CurrentExam.Exsh_Interne = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for the upper finding: G to empty, GD to D, D to GD, else G. No other
        /// finding competes for this image, so nothing else on the record changes.
        /// </summary>
        private void ucLeftRight_LEmpeigne(object sender)
        {
            if (img_Empeigne_PG.Visibility == Visibility.Visible)
            {
                img_Empeigne_PG.Visibility = Visibility.Collapsed;
                img_Empeigne_PG2.Visibility = Visibility.Collapsed;
            }
            else
            {
                img_Empeigne_PG.Visibility = Visibility.Visible;
                img_Empeigne_PG2.Visibility = Visibility.Visible;
            }

            // Whatever the visibility switch above did, each branch here sets the left upper
            // images again from the stored code, so the final visibility follows Exsh_Empeigne.
            if (CurrentExam.Exsh_Empeigne == "G")
            {
                img_Empeigne_PG.Visibility = Visibility.Collapsed;
                img_Empeigne_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Empeigne = "";
            }
            else if (CurrentExam.Exsh_Empeigne == "GD")
            {
                img_Empeigne_PG.Visibility = Visibility.Collapsed;
                img_Empeigne_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Empeigne = "D";
            }
            else if (CurrentExam.Exsh_Empeigne == "D")
            {
                img_Empeigne_PG.Visibility = Visibility.Visible;
                img_Empeigne_PG2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_Empeigne = "GD";
            }
            else
            {
                img_Empeigne_PG.Visibility = Visibility.Visible;
                img_Empeigne_PG2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_Empeigne = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for the upper finding: D to empty, GD to G, G to GD, else D; only the
        /// right upper images and the stored code change.
        /// </summary>
        private void ucLeftRight_REmpeigne(object sender)
        {
            if (CurrentExam.Exsh_Empeigne == "D")
            {
                img_Empeigne_PD.Visibility = Visibility.Collapsed;
                img_Empeigne_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Empeigne = "";               
            }
            else if (CurrentExam.Exsh_Empeigne == "GD")
            {
                img_Empeigne_PD.Visibility = Visibility.Collapsed;
                img_Empeigne_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_Empeigne = "G";
            }
            else if (CurrentExam.Exsh_Empeigne == "G")
            {
                img_Empeigne_PD.Visibility = Visibility.Visible;
                img_Empeigne_PD2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_Empeigne = "GD";
            }
            else
            {
                img_Empeigne_PD.Visibility = Visibility.Visible;
                img_Empeigne_PD2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_Empeigne = "D";
               
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for the external counter: G to empty, GD to D, D to GD, else G. Adding
        /// the left side hides the left internal counter image and removes the left side from
        /// Exsh_CIntern, e.g. "GD" becomes "D".
        /// </summary>
        private void ucLeftRight_LContrefortExt(object sender)
        {
            if (CurrentExam.Exsh_CExtern == "G")
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CExtern = "";
            }
            else if (CurrentExam.Exsh_CExtern == "GD")
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CExtern = "D";
            }
            else if (CurrentExam.Exsh_CExtern == "D")
            {
                img_CExtern_PG.Visibility = Visibility.Visible;
                img_CIntern_PG.Visibility = Visibility.Collapsed;
                img_CExtern_PG2.Visibility = Visibility.Visible;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CExtern = "GD";
                if (CurrentExam.Exsh_CIntern == "G")
                {
                    CurrentExam.Exsh_CIntern = "";
                }
                else if (CurrentExam.Exsh_CIntern == "GD")
                {
                    CurrentExam.Exsh_CIntern = "D";
                }
            }
            else
            {
                img_CExtern_PG.Visibility = Visibility.Visible;
                img_CIntern_PG.Visibility = Visibility.Collapsed;
                img_CExtern_PG2.Visibility = Visibility.Visible;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_CExtern = "G";
                if (CurrentExam.Exsh_CIntern == "G")
                {
                    CurrentExam.Exsh_CIntern = "";
                }
                else if (CurrentExam.Exsh_CIntern == "GD")
                {
                    CurrentExam.Exsh_CIntern = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for the external counter: D to empty, GD to G, G to GD, else D. Adding
        /// the right side clears it from the internal counter, e.g. Exsh_CIntern "D" becomes "".
        /// </summary>
        private void ucLeftRight_RContrefortExt(object sender)
        {
            if (CurrentExam.Exsh_CExtern == "D")
            {
                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CExtern = "";
            }
            else if (CurrentExam.Exsh_CExtern == "GD")
            {
                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CExtern = "G";
            }
            else if (CurrentExam.Exsh_CExtern == "G")
            {
                img_CExtern_PD.Visibility = Visibility.Visible;
                img_CIntern_PD.Visibility = Visibility.Collapsed;
                img_CExtern_PD2.Visibility = Visibility.Visible;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CExtern = "GD";
                if (CurrentExam.Exsh_CIntern == "D")
                {
                    CurrentExam.Exsh_CIntern = "";
                }
                else if (CurrentExam.Exsh_CIntern == "GD")
                {
                    CurrentExam.Exsh_CIntern = "G";
                }
            }
            else
            {
                img_CExtern_PD.Visibility = Visibility.Visible;
                img_CIntern_PD.Visibility = Visibility.Collapsed;
                img_CExtern_PD2.Visibility = Visibility.Visible;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;

                CurrentExam.Exsh_CExtern = "D";
                if (CurrentExam.Exsh_CIntern == "D")
                {
                    CurrentExam.Exsh_CIntern = "";
                }
                else if (CurrentExam.Exsh_CIntern == "GD")
                {
                    CurrentExam.Exsh_CIntern = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left-side toggle for the internal counter: G to empty, GD to D, D to GD, else G. Adding
        /// the left side hides the left external counter image and clears the left side from
        /// Exsh_CExtern, e.g. "G" becomes "".
        /// </summary>
        private void ucLeftRight_LContrefortInt(object sender)
        {
            if (CurrentExam.Exsh_CIntern == "G")
            {
                img_CIntern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CIntern = "";
            }
            else if (CurrentExam.Exsh_CIntern == "GD")
            {
                img_CIntern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CIntern = "D";
            }
            else if (CurrentExam.Exsh_CIntern == "D")
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG.Visibility = Visibility.Visible;
                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_CIntern = "GD";
                if (CurrentExam.Exsh_CExtern == "G")
                {
                    CurrentExam.Exsh_CExtern = "";
                }
                else if (CurrentExam.Exsh_CExtern == "GD")
                {
                    CurrentExam.Exsh_CExtern = "D";
                }
            }
            else
            {
                img_CExtern_PG.Visibility = Visibility.Collapsed;
                img_CIntern_PG.Visibility = Visibility.Visible;
                img_CExtern_PG2.Visibility = Visibility.Collapsed;
                img_CIntern_PG2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_CIntern = "G";
                if (CurrentExam.Exsh_CExtern == "G")
                {
                    CurrentExam.Exsh_CExtern = "";
                }
                else if (CurrentExam.Exsh_CExtern == "GD")
                {
                    CurrentExam.Exsh_CExtern = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side toggle for the internal counter: D to empty, GD to G, G to GD, else D. Adding
        /// the right side clears it from the external counter, e.g. Exsh_CExtern "GD" becomes "G".
        /// </summary>
        private void ucLeftRight_RContrefortInt(object sender)
        {
            if (CurrentExam.Exsh_CIntern == "D")
            {
                img_CIntern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CIntern = "";
            }
            else if (CurrentExam.Exsh_CIntern == "GD")
            {
                img_CIntern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Collapsed;
                CurrentExam.Exsh_CIntern = "G";
            }
            else if (CurrentExam.Exsh_CIntern == "G")
            {
                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD.Visibility = Visibility.Visible;
                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Visible;
                CurrentExam.Exsh_CIntern = "GD";
                if (CurrentExam.Exsh_CExtern == "D")
                {
                    CurrentExam.Exsh_CExtern = "";
                }
                else if (CurrentExam.Exsh_CExtern == "GD")
                {
                    CurrentExam.Exsh_CExtern = "G";
                }
            }
            else
            {
                img_CExtern_PD.Visibility = Visibility.Collapsed;
                img_CIntern_PD.Visibility = Visibility.Visible;
                img_CExtern_PD2.Visibility = Visibility.Collapsed;
                img_CIntern_PD2.Visibility = Visibility.Visible;

                CurrentExam.Exsh_CIntern = "D";
                if (CurrentExam.Exsh_CExtern == "D")
                {
                    CurrentExam.Exsh_CExtern = "";
                }
                else if (CurrentExam.Exsh_CExtern == "GD")
                {
                    CurrentExam.Exsh_CExtern = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        #endregion

        #region OTHER

        /// <summary>
        /// Asks the parent to open this exam by its ID; the navigation itself is done by the
        /// parent.
        /// </summary>
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           MyParent.OpenShoeExamFromShoeExamScreen(CurrentExam.Exsh_ID);
        }

        /// <summary>
        /// The option bar's menu button opens the parent's history view.
        /// </summary>
        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }

        /// <summary>
        /// Cloning is delegated to the parent with this exam's ID.
        /// </summary>
        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.CloneShoeExamination(CurrentExam.Exsh_ID);
        }

        /// <summary>
        /// Closing from the option bar ends the shoe comparison in the parent.
        /// </summary>
        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("shoe");
        }

        /// <summary>
        /// Opens the photo selector unless the consultation is locked by someone else, in which
        /// case the lock message is shown instead.
        /// </summary>
        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string lockedBy = PodosatDataProvider.LockedBy(CurrentPrat.Prac_ID, "consultation", CurrentAppointment.Appo_ID, CurrentLanguage);
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, ProductName, false);
                return;
            }
            AddImageSelector();
        }

        /// <summary>
        /// Overlays a photo selector on vbMain. Its three events decide what happens next: closing
        /// removes it, opening the camera replaces it with a camera view, and saving stores the
        /// chosen file as a snapshot.
        /// </summary>
        private void AddImageSelector()
        {
            ucPhotoSelector ps = new ucPhotoSelector();
            ps.CloseClicked += Ps_CloseClicked;
            ps.CameraOpened += Ps_CameraOpened;
            ps.Saved += Ps_Saved;
            this.vbMain.Children.Add(ps);

        }

        /// <summary>
        /// The selector is removed before the camera is added, and its Description is handed to the
        /// camera so the comment survives the switch.
        /// </summary>
        private void Ps_CameraOpened(object sender)
        {
            this.vbMain.Children.Remove(sender as ucPhotoSelector);

            // Cam_ImageSaved later removes the last child of vbMain, which is this camera as long
            // as nothing else has been added after it.
            ucCamera cam = new ucCamera((sender as ucPhotoSelector).Description);
            cam.ImageSaved += Cam_ImageSaved;
            this.vbMain.Children.Add(cam);
        }

        /// <summary>
        /// Stores a photo taken with the camera in a new subfolder of SnapshotRoot named from the
        /// current time, as day, month, year, hour, minute and second separated by underscores. The
        /// image is copied as Snapshot.jpg and the description written as UTF-8 Comment.txt only
        /// when it is not empty. Two photos saved within the same second map to the same folder;
        /// File.Copy without overwrite then throws, and the error is logged.
        /// </summary>
        void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                string newPath = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(newPath);
                File.Copy(imagePath, newPath + "\\Snapshot.jpg");
                if (!string.IsNullOrEmpty(desc))
                {
                    using (FileStream fs = new FileStream(newPath + "\\Comment.txt", FileMode.Create))
                    {
                        byte[] buffer = Encoding.UTF8.GetBytes(desc);
                        fs.Write(buffer, 0, buffer.Length);
                    }
                }

                // The camera is the last child added to vbMain, so removing the last child closes
                // it before the thumbnails are rebuilt.
                this.vbMain.Children.Remove(this.vbMain.Children[this.vbMain.Children.Count - 1]);

                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "CameraImageSaved", false);
            }
        }

        /// <summary>
        /// Stores a file chosen in the photo selector the same way as a camera photo: a timestamped
        /// subfolder with Snapshot.jpg and Comment.txt. Unlike the camera path, Comment.txt is
        /// always written, even with an empty description. Any failure is logged and the thumbnails
        /// are not refreshed.
        /// </summary>
        void Ps_Saved(object sender)
        {
            try
            {
                string newPath = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(newPath);
                // The selector is removed from its parent panel only after the copy succeeds; if
                // the copy throws, the selector stays open.
                File.Copy((sender as ucPhotoSelector).FilePath, newPath + "\\Snapshot.jpg");

                ((sender as ucPhotoSelector).Parent as Panel).Children.Remove((sender as ucPhotoSelector));

                using (FileStream fs = new FileStream(newPath + "\\Comment.txt", FileMode.Create))
                {
                    byte[] buffer = Encoding.UTF8.GetBytes((sender as ucPhotoSelector).Description);
                    fs.Write(buffer, 0, buffer.Length);
                }

                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveSnapshotShoes", false);
            }

        }

        /// <summary>
        /// Rebuilds the thumbnail lists from disk: each subfolder of SnapshotRoot that holds a file
        /// named exactly Snapshot.jpg gives one 90 by 90 rounded thumbnail whose Tag is the image
        /// path. Thumbnails go to the summary strip in read-only mode and to the side list
        /// otherwise, in the order Directory.GetDirectories returns the folders. Both lists are
        /// emptied first, so calling it again never duplicates thumbnails.
        /// </summary>
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();
            foreach (var pathFile in Directory.GetDirectories(SnapshotRoot))
            {
                foreach (var currentFilePath in Directory.GetFiles(pathFile))
                {
                    // The name test is exact, so the Comment.txt beside the image and any other
                    // file in the folder are ignored.
                    if (Path.GetFileName(currentFilePath) == "Snapshot.jpg")
                    {
                        Border brd = new Border();
                        brd.Width = 90;
                        brd.Height = 90;
                        brd.CornerRadius = new CornerRadius(5);
                        brd.Margin = new Thickness(10, 0, 0, 0);
                        brd.Background = ExamCore.GetImageSourceFromFile(currentFilePath);
                        brd.Tag = currentFilePath;
                        brd.Cursor = Cursors.Hand;

                        // The margin decides the spacing: read-only thumbnails are spaced 10 apart
                        // from the left, editing thumbnails 10 apart from the top.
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

            // Comparing needs at least two photos, so the compare icon is hidden with zero or one
            // thumbnail and shown again with two or more. In read-only mode the thumbnails
            // go to spSummaryImages and spImages stays empty, so the icon is always hidden there.
            if (spImages.Children.Count <= 1) { imgCompare.Visibility = Visibility.Collapsed; }
            else { imgCompare.Visibility = Visibility.Visible; }
        }

        /// <summary>
        /// Opens a single-photo viewer for the clicked thumbnail spanning both columns of the
        /// comparison grid, replacing any viewer already there. The path comes from the thumbnail's
        /// Tag set in RefreshSnapShots.
        /// </summary>
        private void Brd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ucImageComparator comp = new ucImageComparator((sender as Border).Tag.ToString());
            Grid.SetColumnSpan(comp, 2);
            grdCompare.Children.Clear();
            comp.CloseClicked += Comp_CloseClicked;
            comp.CompareClicked += Comp_CompareClicked;
            comp.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(comp);
            brdImageCompare.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes the viewer and opens the photo selector, so a new photo can be added from the
        /// viewer.
        /// </summary>
        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            AddImageSelector();
        }

        /// <summary>
        /// Closes the viewer and opens the popup where two photos are picked for side-by-side
        /// comparison.
        /// </summary>
        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            ShowComparatorPopup();
        }

        /// <summary>
        /// Closing the viewer also rebuilds the thumbnails.
        /// </summary>
        private void Comp_CloseClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Collapsed;
            RefreshSnapShots();
        }

        /// <summary>
        /// The selector is detached from whatever panel holds it, not assumed to be vbMain.
        /// </summary>
        private void Ps_CloseClicked(object sender)
        {
            ((sender as ucPhotoSelector).Parent as Panel).Children.Remove((sender as ucPhotoSelector));
        }

        /// <summary>
        /// The compare icon is only visible when RefreshSnapShots found at least two photos in the
        /// editing list.
        /// </summary>
        private void imgCompare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowComparatorPopup();
        }

        /// <summary>
        /// Shows a popup listing the photos under SnapshotRoot; Ic_Saved receives the two chosen
        /// paths and Ic_CloseClicked dismisses it.
        /// </summary>
        private void ShowComparatorPopup()
        {
            ucImageComparatorPopup ic = new ucImageComparatorPopup(SnapshotRoot);
            ic.CloseClicked += Ic_CloseClicked;
            ic.Saved += Ic_Saved;
            brdPopup.Child = ic;
            brdPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Places two viewers side by side, the first photo in column 0 with a 5-unit right margin
        /// and the second in column 1, then hides and empties the popup. Each viewer gets the same
        /// three handlers as a single viewer, so closing either one clears both.
        /// </summary>
        private void Ic_Saved(object sender)
        {
            grdCompare.Children.Clear();
            ucImageComparator comp = new ucImageComparator((sender as ucImageComparatorPopup).FirstImagePath);
            Grid.SetColumn(comp, 0);
            comp.Margin = new Thickness(0, 0, 5, 0);
            comp.CloseClicked += Comp_CloseClicked;
            comp.CompareClicked += Comp_CompareClicked;
            comp.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(comp);
            ucImageComparator comp2 = new ucImageComparator((sender as ucImageComparatorPopup).SecondImagePath);
            Grid.SetColumn(comp2, 1);
            comp2.CloseClicked += Comp_CloseClicked;
            comp2.CompareClicked += Comp_CompareClicked;
            comp2.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(comp2);
            brdImageCompare.Visibility = Visibility.Visible;
            brdPopup.Visibility = Visibility.Collapsed;
            brdPopup.Child = null;
        }

        /// <summary>
        /// The popup's child is dropped as well as hidden, so the next ShowComparatorPopup always
        /// builds a new one.
        /// </summary>
        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = Visibility.Collapsed;
            brdPopup.Child = null;
        }
        #endregion

        #region TEXT

        /// <summary>
        /// Writes the title to the record on every text change, directly through UpdateShoeExamen:
        /// the update stamp, captures, parent notification and locking of UpdateAndSaveScreen are
        /// not applied. TextChanged also fires when InitImages assigns the stored title in the
        /// constructor, so that assignment writes the record once as well.
        /// </summary>
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentExam.Ex_Title = txtTitle.Text;
            PodosatDataProvider.UpdateShoeExamen(CurrentExam);
        }

        #endregion

        #region TABS

        /// <summary>
        /// These drawing images act as shortcuts to tabs: the sole to index 1, the top to index 2
        /// and either foot to index 3.
        /// </summary>
        private void imgChaussureDessous_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.tbTabs.SelectedIndex = 1;
        }

        private void imgChaussureDessus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.tbTabs.SelectedIndex = 2;
        }

        private void imgNormalFootRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.tbTabs.SelectedIndex = 3;
        }

        /// <summary>
        /// Both feet lead to the same tab, index 3.
        /// </summary>
        private void imgNormalFootLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.tbTabs.SelectedIndex = 3;
        }

        #endregion

        #region TEXTES

        /// <summary>
        /// Fills the side comments from the record. Only ucLeftRight controls found in a WrapPanel
        /// directly inside a tab's ScrollViewer and StackPanel are reached, and only those with a
        /// Tag; deeper nesting is not searched. The Tag must name a public property of EX_Shoe,
        /// otherwise GetProperty returns null and the call throws, here inside the constructor.
        /// Null or empty values are skipped and the control keeps its XAML text.
        /// </summary>
        private void InitTexts()
        {
            foreach (TabItem item in this.tbTabs.Items)
            {
                if (item.Content is ScrollViewer && (item.Content as ScrollViewer).Content is StackPanel)
                {
                    foreach (var pnls in ((item.Content as ScrollViewer).Content as StackPanel).Children)
                    {
                        if (pnls is WrapPanel)
                        {
                            foreach (var child in (pnls as WrapPanel).Children)
                            {
                                if (child is ucLeftRight && (child as ucLeftRight).Tag != null)
                                {
                                    string prop = (child as ucLeftRight).Tag.ToString();
                                    object val = CurrentExam.GetType().GetProperty(prop).GetValue(CurrentExam);
                                    if (val != null && val.ToString() != string.Empty)
                                    {
                                        (child as ucLeftRight).Text = val.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The display buttons are chosen at the end, from EmptyExam as it stands while the
            // constructor runs.
            this.InitDisplay(EmptyExam);
        }

        /// <summary>
        /// Writes a side comment back to the record property named by the control's Tag, saves, and
        /// then puts focus back into the control's text box because UpdateAndSaveScreen clears
        /// keyboard focus before capturing; without that, typing would stop after each save.
        /// </summary>
        private void CommentChanged(object sender)
        {
            string prop = (sender as ucLeftRight).Tag.ToString();
            string newval = (sender as ucLeftRight).Text;

            CurrentExam.GetType().GetProperty(prop).SetValue(CurrentExam, newval);
            UpdateAndSaveScreen();
            (sender as ucLeftRight).FocusTextBox();
        }

        #endregion

        #region EDIT-SAVE

        /// <summary>
        /// The edit button only switches the display mode; EditMode decides whether controls are
        /// really enabled.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditMode();
        }

        /// <summary>
        /// Shows every label, including empty ones, and swaps btnEdit for btnSave. The controls are
        /// enabled only when CanUpdate is true, so an exam from another appointment shows all
        /// labels but stays disabled.
        /// </summary>
        public void EditMode()
            {
                this.btnSave.Visibility = Visibility.Visible;
                this.btnEdit.Visibility = Visibility.Collapsed;

                ExamCore.HideShowEmptyLabels(false, this.tbTabs);

                if (this.CanUpdate)
                    EnableControls();
            }

            /// <summary>
            /// Returns to the compact display: empty labels hidden, controls disabled, btnSave
            /// swapped for btnEdit. The photo icon is shown again after DisableControls hid it, so
            /// photos can still be added in this display.
            /// </summary>
            private void btnSave_Click(object sender, RoutedEventArgs e)
            {
                this.btnSave.Visibility = Visibility.Collapsed;
                this.btnEdit.Visibility = Visibility.Visible;

                ExamCore.HideShowEmptyLabels(true, this.tbTabs);

                DisableControls();
                imgPhoto.Visibility = Visibility.Visible;
            }
        #endregion

        #region PRINTING

        /// <summary>
        /// Opens the printing window modally for this exam alone; the last two arguments are empty,
        /// unlike the compared printing below.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PrintingWindow win = new PrintingWindow("shoe-exam", CurrentExam.Exsh_ID , "", "");
            win.ShowDialog();
        }

        /// <summary>
        /// The compared-print icon only shows or hides the choice panel; the printing itself starts
        /// from the panel's own buttons.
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
        /// When licence option 30 is not available the version message is shown and nothing prints.
        /// Otherwise the printing window opens modally with both exam IDs, and the panel is hidden
        /// after the window closes.
        /// </summary>
        private void ucChoice_PrintClicked(object sender)
        {
            if (!OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(VersionMessage, ProductName, false);
                return;
            }

            PrintingWindow win = new PrintingWindow("shoe-exam", CurrentExam.Exsh_ID , string.Empty, ComparingExamID);
            win.ShowDialog();
            ucChoice.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Behind the same licence option 30 check, queues this exam and the compared exam with
        /// both creation times for the current appointment, confirms with a message and hides the
        /// panel.
        /// </summary>
        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (!OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(VersionMessage, ProductName, false);
                return;
            }

            PodosatDataProvider.AddToQueue(CurrentAppointment.Appo_ID, "shoe-exam", CurrentExam.Exsh_ID, ComparingExamID, CurrentExam.Exsh_CreatedDate, ComparingExamDate);
            LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "compare-added"), ProductName, false);
            ucChoice.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
