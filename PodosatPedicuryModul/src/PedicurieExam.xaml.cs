/*
 * Runs the pedicure examination screen. It loads or creates the EX_Pedicurie record for an
 * appointment, lets the user drag pathology markers (Circle elements) onto the feet canvas, and
 * keeps per-pathology comments, notes, title and photo snapshots. The constructor settles
 * CurrentExam. UserControl_Loaded then builds the paths, interrogatory, thumbnails, markers and
 * texts, and applies access rights. A drag shares state across three handlers: a mouse-down sets
 * draggedItem and draggingCircle, brdRoot_PreviewMouseMove moves the circle, and
 * piedsRcv_PreviewMouseLeftButtonUp inserts, updates or deletes the stored row. Title and comment
 * edits are saved on each change, and several save paths lock the consultation when no lock was
 * found at construction.
 */
using PodosatLogManager;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SelsaLia.CustomClasses;
using P7DataCenter;
using System.Windows.Media.TextFormatting;
using System.Windows.Documents;
using PodosatControls.SecondaryControls.Examinations;
using PodosatControls.SecondaryControls.Camera;
using System.IO;
using System.ComponentModel;
using PodosatControls.SecondaryControls.Pedicury;
using LanbeTo.ClientPart;
using PodosatControls.Helpers;

namespace PodosatPedicuryModul
{
    public partial class PedicurieExam : UserControl
    {
        #region constructor and properties

        /// <summary>
        /// The circle being dragged. It is either a new one built from a palette item, or an
        /// existing marker on piedsRcv. It stays set after the drop.
        /// </summary>
        private Circle draggingCircle;
        private Point itemRelativePosition;
        /// <summary>
        /// A non-null value means a drag is in progress; the move and drop handlers test it. For an
        /// existing marker it only holds a new empty ucPedicuriePathologie as a flag. The drop
        /// handler resets it to null.
        /// </summary>
        private ucPedicuriePathologie draggedItem;
        private Point translation;
        private bool isDragging = false;
        /// <summary>
        /// Passed to the constructor; when it is null or empty, or no exam has that ID, a new exam
        /// is inserted.
        /// </summary>
        public string ExaminationID { get; set; } = null;
        public string ExaminationIDSub { get; set; } = null;
        /// <summary>
        /// The record every handler edits and saves. btnReinit_Click replaces the whole object.
        /// </summary>
        public EX_Pedicurie CurrentExam { get; set; }
        /// <summary>
        /// The exam ID and date of the compared exam, read only by the compared print and queue
        /// actions.
        /// </summary>
        public string ComparingExamID { get; set; } = null;
        public DateTime ComparingExamDate { get; set; }
        /// <summary>
        /// True gives the summary layout: the options and summary grid are shown, the photo,
        /// compare, reset and bin elements are hidden, and the viewbox moves right. False shows
        /// only the bin and hides the options, resetting the margin; elements that true hid keep
        /// their state.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;

                if (value == true)
                {

                    brdTabs.HorizontalAlignment = HorizontalAlignment.Left;
                    brdTabs.CornerRadius = new CornerRadius(6, 0, 0, 6);
                    brdTabs.Margin = new Thickness(0);

                    spOptions.Visibility = Visibility.Visible;
                    imgPhoto.Visibility = Visibility.Hidden;
                    spImages.Visibility = Visibility.Hidden;
                    brdImageCompare.Visibility = Visibility.Hidden;
                    imgCompare.Visibility = Visibility.Hidden;
                    btnReinit.Visibility = Visibility.Hidden;
                    grdSummary.Visibility = Visibility.Visible;
                    vbMain.Margin = new Thickness(200, 0, -180, 0);
                    garbage.Visibility = Visibility.Hidden;
                    txtTitle.IsEnabled = false;

                }
                else
                {
                    spOptions.Visibility = Visibility.Hidden;
                    vbMain.Margin = new Thickness(0, 0, 410, 0);
                    garbage.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// True shows the compared-print icon and hides the photo tools. False shows them again and
        /// rebuilds the thumbnails, which needs SnapshotRoot, set only in UserControl_Loaded.
        /// </summary>
        public bool CompareMode
        {
            get { return _compareMode; }
            set
            {
                _compareMode = value;
                if (value == true)
                {
                    ImgComparedPrint.Visibility = Visibility.Visible;
                    imgPhoto.Visibility = Visibility.Hidden;
                    spImages.Visibility = Visibility.Hidden;
                    brdImageCompare.Visibility = Visibility.Hidden;
                    imgCompare.Visibility = Visibility.Hidden;
                    garbage.SetValue(Canvas.LeftProperty, (double)670);
                    garbage.Width = 80;
                    garbage.Height = 80;
                    vbMain.Margin = new Thickness(-180, 0, 200, 0);
                    garbage.SetValue(Canvas.LeftProperty, (double)670);
                    garbage.Width = 60;
                    garbage.Height = 60;
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;
                    vbMain.Margin = new Thickness(0, 0, 410, 0);
                    garbage.SetValue(Canvas.LeftProperty, (double)720);
                    garbage.Width = 50;
                    garbage.Height = 50;
                    RefreshSnapShots();
                }

            }
        }
        /// <summary>
        /// Receives the current exam ID and handles opening, cloning, history and closing the
        /// comparison.
        /// </summary>
        public MainControl MyParent { get; set; }
        /// <summary>
        /// Set in UserControl_Loaded as AppointmentRoot\&lt;appointment
        /// ID&gt;\Examinations\Pedicure\&lt;exam ID&gt;\ with a trailing backslash. SnapshotRoot
        /// appends Snapshots\ to it.
        /// </summary>
        public string ExamPath { get; set; } = null;
        public string SnapshotRoot { get; set; } = null;
        /// <summary>
        /// True only when the exam belongs to the current appointment. It gates marker dragging
        /// and, through DisableControls, the title and photo button.
        /// </summary>
        public bool CanUpdate { get; set; } = false;

        private bool _readOnly = false;
        private bool _compareMode = false;
        /// <summary>
        /// Screen rights. A null value, or Screen_Edit false, hides the bin and photo button and
        /// blocks palette drags.
        /// </summary>
        private ProfilScreenConfiguration right = Tools.GetScreenRight(Tools.ScreenTypes.PodosatScreen4);
        private BitmapImage imgMycose = new BitmapImage(new Uri(@"/PodosatPedicuryModul;component/Images/imgMycose.png", UriKind.Relative));
        private SolidColorBrush inactifColor = new SolidColorBrush(Color.FromRgb(236, 239, 242));
        /// <summary>
        /// Cleared by a double-click so that the next mouse move doesn't move the circle; every
        /// move then sets it back to true.
        /// </summary>
        private bool canMove = true;
        /// <summary>
        /// Read once, when the control is built. A non-empty value makes the title and
        /// interrogatory read-only and skips the LockConsultation calls. The photo and drag
        /// handlers query LockedBy again at click time.
        /// </summary>
        private string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);

        public PedicurieExam(string _examID, MainControl myParent, bool readOnly)
        {
            InitializeComponent();

            ExaminationID = _examID;

            // Each comment's caption code is "lbl_" plus its element name without "_Comment"; for
            // example, Durillon_Comment reads lbl_Durillon. The summary copies strip "_Comment1"
            // instead.
            foreach (PedicuryComment item in spComments.Children)
            {
                item.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lbl_" + item.Name.Replace("_Comment", ""));
                item.Count = 0;
            }

            foreach (PedicuryComment item in spComments_Summary.Children)
            {
                item.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lbl_" + item.Name.Replace("_Comment1", ""));
                item.Count = 0;
            }

            // The ReadOnly setter changes named elements, so it has to run after
            // InitializeComponent.
            ReadOnly = readOnly;
            MyParent = myParent;
            ExaminationID = _examID;
            if (!string.IsNullOrEmpty(ExaminationID))
            {
                CurrentExam = PodosatDataProvider.GetPedicurieExamByID(ExaminationID);
            }
            // Reached on a missing ID or a failed lookup. The inserted exam belongs to the current
            // appointment, gets a new GUID, and the returned record becomes CurrentExam.
            if (CurrentExam == null)
            {
                CurrentExam = PodosatDataProvider.InsertPedicurieExamen(new EX_Pedicurie()
                {
                    Exsp_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                    Exsp_ID = Guid.NewGuid().ToString(),
                    Exsp_CreatedDate = DateTime.Now,
                    Exsp_CreatedBy = Tools.CurrentPrat.Prac_ID
                });
            }
            // Only the editable view registers itself as the parent's current exam, so a read-only
            // summary doesn't take that place.
            if (!readOnly)
            {
                MyParent.CurrentExamID = CurrentExam.Exsp_ID;
            }

            {
                // Uses the date of the exam's own appointment, which can differ from the current
                // one when an older exam is shown.
                var appointment = PodosatDataProvider.GetAppointmentByID(CurrentExam.Exsp_AppointmentID);
                tbExamDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "ExaminationOf") + string.Format(Tools.DateFormat, appointment.Appo_StartDate);
            }

            tbExamCreatedDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.Exsp_CreatedDate);

            openFunction();

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "exam");

            // An exam opened from another appointment stays view-only: dragging and editing check
            // this flag.
            CanUpdate = CurrentExam.Exsp_AppointmentID == Tools.CurrentAppointment.Appo_ID;

        }
        #endregion

        #region ui functions
        /// <summary>
        /// The steps run in order. The paths must exist before RefreshSnapShots, and LoadTexts runs
        /// after LoadExistingPoints, which blanks comments with no markers, so stored texts are
        /// written back afterwards.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!String.IsNullOrEmpty(lockedBy))
                {
                    txtTitle.IsReadOnly = true;
                }

                // charger le titre de l'examen
                txtTitle.Text = CurrentExam.Ex_Title;

                // démarage de l'interro
                if (grdInterrogatory.Children.Count == 0)
                {
                    // The interrogatory is read-only when the exam can't be updated or the
                    // consultation is locked. The Children.Count test keeps a second Loaded from
                    // adding another one.
                    var mainInterro = new ExamInterrogatory("pedicury-exam", this.CurrentExam.Exsp_ID, this.CurrentExam.Exsp_Notes, !this.CanUpdate || !String.IsNullOrEmpty(lockedBy));
                    mainInterro.Saved += Phraser_Saved;

                    if (CurrentExam != null)
                    {
                        mainInterro.CommentPhrase = CurrentExam.Exsp_Notes;
                    }

                    grdInterrogatory.Children.Add(mainInterro);
                }

                // For example, appointment A1 and exam E1 give
                // <AppointmentRoot>\A1\Examinations\Pedicure\E1\.
                ExamPath = Path.Combine(Tools.AppointmentRoot, CurrentExam.Exsp_AppointmentID, @"Examinations\Pedicure", CurrentExam.Exsp_ID) + @"\";
                SnapshotRoot = ExamPath + @"Snapshots\";

                // Directory.CreateDirectory also makes missing parents, so the second check only
                // matters when ExamPath already existed without Snapshots.
                if (!Directory.Exists(ExamPath))
                {
                    Directory.CreateDirectory(ExamPath);
                }
                if (!Directory.Exists(SnapshotRoot))
                {
                    Directory.CreateDirectory(SnapshotRoot);
                }

                // An unset Width is NaN, which fails the > 0 test, so the rendered ActualWidth and
                // ActualHeight are used instead.
                if (!ReadOnly)
                    ExamCore.SaveScreen(piedsRcv, ExamPath, piedsRcv.Width > 0 ? piedsRcv.Width : piedsRcv.ActualWidth, piedsRcv.Height > 0 ? piedsRcv.Height : piedsRcv.ActualHeight, "");

                RefreshSnapShots();
                txtSummaryComment.Text = CurrentExam.Exsp_Notes;

                // Only the read-only layout shows the summary grid, so only that layout fills it.
                if (ReadOnly)
                    InitSummary();

                LoadExistingPoints();

                LoadTexts();

                if (!CanUpdate)
                {
                    DisableControls();
                }

                ApplicationHelper.SetToolTip(imgPhoto);
                ApplicationHelper.SetToolTip(imgCompare);
                ApplicationHelper.SetToolTip(imgPrint);
                ApplicationHelper.SetToolTip(ImgComparedPrint);
                ApplicationHelper.SetToolTip(imgOpenExam);
            }
            catch (Exception ex)
            {
                // The error is logged, and the rights checks below still run.
                LogManager.ParseError(ex, "ExMarcheLoaded");
            }

            // gestion des droits d'accès, sur la modification dans l'écran
            if (right == null || right.Screen_Edit == false)
            {
                garbage.Visibility = Visibility.Hidden;
            }

            if (right == null || right.Screen_Edit == false)
            {
                this.imgPhoto.Visibility = Visibility.Hidden;
                DisableControls();
            }
            ManageValidationRules();
        }
        #endregion

        #region validation
        /// <summary>
        /// The validator panel appears only when the current practitioner has the admin profile and
        /// the exam's creator does not. The 45 bottom margin leaves room for it.
        /// </summary>
        private void ManageValidationRules()
        {
            if (PodosatDataProvider.GetPractitionerByID(CurrentExam.Exsp_CreatedBy).Prac_ProfilID != Tools.AdminProfilID &&
                Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                brdTabs.Margin = new Thickness(brdTabs.Margin.Left, brdTabs.Margin.Top, brdTabs.Margin.Right, 45);
                cvValidator.Visibility = Visibility.Visible;
                cvValidator.CreatedUserID = CurrentExam.Exsp_CreatedBy;
                cvValidator.UpdatedUserID = CurrentExam.UpdatedBy;
                cvValidator.ValidatedUserID = CurrentExam.ValidatedBy;
            }
        }

        /// <summary>
        /// Records the current practitioner as validator with the current time, saves, and locks
        /// the consultation when it wasn't locked at construction.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            CurrentExam.ValidatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.ValidationDate = DateTime.Now;
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;

            PodosatDataProvider.UpdatePedicurieExamen(CurrentExam, Tools.CurrentPrat.Prac_ID);

            if (String.IsNullOrEmpty(lockedBy))
            {
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }
        }

        private void cvValidator_Next(object sender)
        {
            Tools.NextConsultationItem();
        }
        #endregion


        /// <summary>
        /// Each comment's Tag must name a property of EX_Pedicurie, which is read through
        /// reflection; a null value leaves the comment's text unchanged.
        /// </summary>
        private void LoadTexts()
        {
            foreach (var item in spComments.Children)
            {
                var tag = (item as PedicuryComment).Tag.ToString();
                var value = CurrentExam.GetType().GetProperty(tag).GetValue(CurrentExam);

                if (value != null)
                {
                    (item as PedicuryComment).Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// Called when the exam can't be updated or edit rights are missing. It also runs at load,
        /// so markers stay visible but inert.
        /// </summary>
        private void DisableControls()
        {
            txtTitle.IsEnabled = false;
            imgPhoto.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Rebuilds every marker from the stored rows: it zeroes the counts, removes the Circle
        /// children, adds one circle per row, and blanks each comment that ended with zero markers.
        /// </summary>
        private void LoadExistingPoints()
        {
            foreach (var item in spComments.Children)
            {
                (item as PedicuryComment).Count = 0;
            }


            // The circles are gathered first, because removing children while enumerating the same
            // collection would throw.
            List<Circle> toDelete = new List<Circle>();
            foreach (Object obj in piedsRcv.Children)
            {
                if (obj is Circle)
                {
                    toDelete.Add((Circle)obj);
                }
            }

            foreach (Circle item in toDelete)
            {
                piedsRcv.Children.Remove(item);
            }


            foreach (var item in PodosatDataProvider.GetSubPedicurieExamByID(CurrentExam.Exsp_ID))
            {
                AddExistingPoint(item);
            }


            foreach (var item in spComments.Children)
            {
                if ((item as PedicuryComment).Count == 0)
                {
                    (item as PedicuryComment).Text = string.Empty;
                    (item as PedicuryComment).ResetText();
                }
            }
        }

        /// <summary>
        /// Builds one marker from a stored row. The row's image name picks the matching
        /// "&lt;name&gt;_Comment" counter to increment and the stroke colour; a name outside the
        /// list below keeps the circle's default stroke.
        /// </summary>
        private void AddExistingPoint(EX_SubPedicurie item)
        {

            var circle = new Circle(circleBotriomycome);

            foreach (var def in spComments.Children)
            {
                if (item.Exsp_ImageName + "_Comment" == (def as FrameworkElement).Name)
                {
                    (def as PedicuryComment).Count++;
                }
            }

            // The Tag keeps the image name, which the drop handler uses to find the comment
            // counter and, for new markers, to store the row.
            circle.Tag = item.Exsp_ImageName;

            if (item.Exsp_ImageName == "Biotriomycome")
            {
                circle.StrokeColor = circle.BiotriomycomeColor;
            }
            else if (item.Exsp_ImageName == "Core")
            {
                circle.StrokeColor = circle.CorColor;
            }
            else if (item.Exsp_ImageName == "Durillon")
            {
                circle.StrokeColor = circle.DurillonColor;
            }
            else if (item.Exsp_ImageName == "Inflamation")
            {
                circle.StrokeColor = circle.InflamationColor;
            }
            else if (item.Exsp_ImageName == "Infection")
            {
                circle.StrokeColor = circle.InfectionColor;
            }
            else if (item.Exsp_ImageName == "Keratose")
            {
                circle.StrokeColor = circle.KeratoseColor;
            }
            else if (item.Exsp_ImageName == "Mycose")
            {
                circle.StrokeColor = circle.MycoseColor;
            }
            else if (item.Exsp_ImageName == "Papillome")
            {
                circle.StrokeColor = circle.PapillomeColor;
            }
            else if (item.Exsp_ImageName == "Verrue")
            {
                circle.StrokeColor = circle.VerrueColor;
            }
            else if (item.Exsp_ImageName == "OeilPerdrix")
            {
                circle.StrokeColor = circle.OeilPerdrixColor;
            }
            else if (item.Exsp_ImageName == "OngleIncarne")
            {
                circle.StrokeColor = circle.OngleIncarneColor;
            }



            // The stored X and Y are the circle's canvas left and top, as written by the drop
            // handler.
            var point = new Point(Convert.ToDouble(item.Exsp_XValue), Convert.ToDouble(item.Exsp_YValue));
            circle.SubExamID = item.Exsp_ID;
            circle.Width = 36;
            circle.Height = 36;
            // RemoveAfterMove true marks a circle that already has a stored row, so a drop updates
            // its position instead of inserting.
            circle.RemoveAfterMove = true;
            this.piedsRcv.Children.Add(circle);
            Canvas.SetTop(circle, point.Y);
            Canvas.SetLeft(circle, point.X);
            if (item.Exsp_Size.HasValue)
            {
                circle.Size = item.Exsp_Size.Value;
            }
            if (item.Exsp_Index.HasValue)
            {
                circle.Index = item.Exsp_Index.Value;
            }
            // Only dragging and double-click are wired here. Palette circles get the same handlers
            // when they are dropped.
            circle.MouseLeftButtonDown += new MouseButtonEventHandler(DraggingCircle_MouseLeftButtonDown);
            circle.MouseDoubleClick += new MouseButtonEventHandler(_circle_MouseDoubleClick);
        }

        /// <summary>
        /// Cycles the marker size 1, 2, 3, back to 1; any other size stays as is. The circle then
        /// goes back to its stored position, undoing any move from the clicks before, and that
        /// position is saved with the new size.
        /// </summary>
        private void _circle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            canMove = false;
            if ((sender as Circle).Size == 1)
            {
                (sender as Circle).Size = 2;

            }
            else if ((sender as Circle).Size == 2)
            {
                (sender as Circle).Size = 3;
            }
            else if ((sender as Circle).Size == 3)
            {
                (sender as Circle).Size = 1;
            }
            EX_SubPedicurie item = PodosatDataProvider.GetSubPedicurieLineByID((sender as Circle).SubExamID);
            Canvas.SetLeft(sender as Circle, (double)item.Exsp_XValue);
            Canvas.SetTop(sender as Circle, (double)item.Exsp_YValue);
            PodosatDataProvider.UpdateSubPedicurieExamen((sender as Circle).SubExamID, (int)item.Exsp_XValue, (int)item.Exsp_YValue, (sender as Circle).Size);
        }

        /// <summary>
        /// Fills the read-only summary: texts come through the same reflection rule as LoadTexts, a
        /// pathology tile is shown only when a stored point has its Tag, and each visible comment
        /// shows its point count.
        /// </summary>
        private void InitSummary()
        {
            foreach (PedicuryComment item in spComments_Summary.Children)
            {
                var tag = item.Tag.ToString();
                var value = CurrentExam.GetType().GetProperty(tag).GetValue(CurrentExam);

                if (value != null)
                {
                    item.Text = value.ToString();
                }
            }


            var points = PodosatDataProvider.GetSubPedicurieExamByID(CurrentExam.Exsp_ID);
            foreach (ucPedicuriePathologie pp in wpPathologies_Summary.Children)
            {
                if (points.Any(ro => ro.Exsp_ImageName == pp.Tag.ToString()))
                {
                    pp.Visibility = Visibility.Visible;
                }
                else
                {
                    pp.Visibility = Visibility.Hidden;
                }
            }
            foreach (PedicuryComment pc in spComments_Summary.Children)
            {

                pc.Enabled = false;
                if (pc.Visibility == Visibility.Visible)
                {
                    // The count compares point image names with the comment name minus
                    // "_Comment1"; for example, three Mycose rows give Mycose_Comment1 a count of
                    // 3.
                    var count = points.Count(ro => ro.Exsp_ImageName == pc.Name.Replace("_Comment1", ""));
                    pc.Count = count;
                }
            }
        }
        private void Phraser_Saved(Object sender)
        {
            // The notes are saved at once, and the consultation locked, as the other exams do.
            CurrentExam.Exsp_Notes = (sender as ExamInterrogatory).CommentPhrase;
            PodosatDataProvider.UpdatePedicurieExamen(CurrentExam, Tools.CurrentPrat.Prac_ID);
            if (String.IsNullOrEmpty(lockedBy))
            {
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }
        }

        private void openFunction()
        {

        }
        /// <summary>
        /// The confirmation runs through TorravexMessageBox; only a Yes answer resets and saves the
        /// exam.
        /// </summary>
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {

            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "init-exam"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                // The replacement keeps the ID, appointment, creator and creation date. Every
                // other field, title and notes included, takes its default before being saved.
                var newExam = new EX_Pedicurie();
                newExam.Exsp_ID = CurrentExam.Exsp_ID;
                newExam.Exsp_AppointmentID = CurrentExam.Exsp_AppointmentID;
                newExam.Exsp_CreatedBy = CurrentExam.Exsp_CreatedBy;
                newExam.Exsp_CreatedDate = CurrentExam.Exsp_CreatedDate;
                CurrentExam = newExam;


                // These three comment fields are stored as empty strings rather than left at the
                // new object's defaults.
                CurrentExam.Exsp_Botriomycome = "";
                CurrentExam.Exsp_Cor = "";
                CurrentExam.Exsp_Durillon = "";

                PodosatDataProvider.UpdatePedicurieExamen(CurrentExam, Tools.CurrentPrat.Prac_ID);

                if (String.IsNullOrEmpty(lockedBy))
                {
                    PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
                }
            }
        }

        /// <summary>
        /// The next four handlers only forward to MyParent, passing the current exam ID where one
        /// is needed.
        /// </summary>
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyParent.OpenPedicuryExamFromShoeExamScreen(CurrentExam.Exsp_ID);

        }

        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }

        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.ClonePedicuriyExamination(CurrentExam.Exsp_ID);
        }

        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("pedicury");
        }

        /// <summary>
        /// The lock is read again at click time, so a lock taken after construction still blocks
        /// adding a photo and shows its message.
        /// </summary>
        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var locked = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!String.IsNullOrEmpty(locked))
            {
                LogManager.TorravexMessageBox(locked, Tools.ProductName, false);
                return;
            }
            AddImageSelector();
        }

        /// <summary>
        /// The selector is an overlay on Layoutroot; closing, opening the camera and saving are
        /// each handled by the methods below.
        /// </summary>
        private void AddImageSelector()
        {
            var ps = new ucPhotoSelector();
            ps.CloseClicked += Ps_CloseClicked;
            ps.CameraOpened += Ps_CameraOpened;
            ps.Saved += Ps_Saved;
            Layoutroot.Children.Add(ps);
        }

        /// <summary>
        /// The camera replaces the selector and inherits its description text.
        /// </summary>
        private void Ps_CameraOpened(object sender)
        {
            Layoutroot.Children.Remove(sender as ucPhotoSelector);
            var cam = new ucCamera((sender as ucPhotoSelector).Description);
            cam.DescriptionText = (sender as ucPhotoSelector).Description;
            cam.ImageSaved += Cam_ImageSaved;
            Layoutroot.Children.Add(cam);
        }

        /// <summary>
        /// Stores a camera image like Ps_Saved does: a folder named
        /// day_month_year_hour_minute_second holds Snapshot.jpg and a UTF-8 Comment.txt. Two saves
        /// in the same second reuse the folder, the copy throws because the file exists, and the
        /// error is logged.
        /// </summary>
        private void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                var path = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(path);
                File.Copy(imagePath, path + @"\Snapshot.jpg");
                using (FileStream fs = new FileStream(path + @"\Comment.txt", FileMode.Create))
                {
                    byte[] descBytes = UTF8Encoding.UTF8.GetBytes(desc);
                    fs.Write(descBytes, 0, descBytes.Length);
                }
                // Removes the last child of Layoutroot, which is the camera when nothing was added
                // after it.
                Layoutroot.Children.Remove(Layoutroot.Children[Layoutroot.Children.Count - 1]);
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "CameraImageSaved");
            }
        }

        /// <summary>
        /// Copies the chosen file into a new timestamped snapshot folder, removes the selector from
        /// its parent panel, writes the description and rebuilds the thumbnails.
        /// </summary>
        private void Ps_Saved(object sender)
        {
            try
            {
                var path = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(path);
                File.Copy((sender as ucPhotoSelector).FilePath, path + @"\Snapshot.jpg");
                ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
                using (FileStream fs = new FileStream(path + @"\Comment.txt", FileMode.Create))
                {
                    byte[] desc = UTF8Encoding.UTF8.GetBytes((sender as ucPhotoSelector).Description);
                    fs.Write(desc, 0, desc.Length);
                }
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveSnapshotShoes");
            }
        }

        /// <summary>
        /// Makes one 90 by 90 thumbnail per snapshot folder that holds a Snapshot.jpg, keeping the
        /// file path in its Tag. Read-only mode fills the summary strip; otherwise the side strip
        /// is filled.
        /// </summary>
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();
            foreach (var item in Directory.GetDirectories(SnapshotRoot))
            {
                foreach (var ss in Directory.GetFiles(item))
                {
                    if (Path.GetFileName(ss) == "Snapshot.jpg")
                    {
                        Border brd = new Border();
                        brd.Width = 90;
                        brd.Height = 90;
                        brd.CornerRadius = new CornerRadius(5);
                        brd.Margin = new Thickness(10, 0, 0, 0);
                        brd.Background = ExamCore.GetImageSourceFromFile(ss);
                        brd.Tag = ss;
                        brd.Cursor = Cursors.Hand;
                        if (ReadOnly)
                        {
                            spSummaryImages.Children.Add(brd);
                            brd.MouseLeftButtonUp += Brd_MouseLeftButtonUp;
                            brd.Margin = new Thickness(10, 0, 0, 0);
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
            // Comparing needs two images, so the icon is shown only when the side strip holds at
            // least two. In read-only mode that strip stays empty, so the icon is hidden.
            if (spImages.Children.Count <= 1)
            {
                imgCompare.Visibility = Visibility.Hidden;
            }
            else
            {
                imgCompare.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens one comparator spanning both columns for the clicked snapshot and replaces any
        /// comparator already shown.
        /// </summary>
        private void Brd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var comparator = new ucImageComparator((sender as Border).Tag.ToString());
            Grid.SetColumnSpan(comparator, 2);
            grdCompare.Children.Clear();
            comparator.CloseClicked += Comp_CloseClicked;
            comparator.CompareClicked += Comp_CompareClicked;
            comparator.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(comparator);
            brdImageCompare.Visibility = Visibility.Visible;
        }

        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            AddImageSelector();
        }

        /// <summary>
        /// The comparator panel closes before the two-image picker opens.
        /// </summary>
        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            ShowComparatorPopup();
        }

        /// <summary>
        /// Rebuilds the thumbnails when the comparator closes, so changes made while it was open
        /// show up.
        /// </summary>
        private void Comp_CloseClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            RefreshSnapShots();
        }

        private void Ps_CloseClicked(object sender)
        {
            ((sender as ucPhotoSelector).Parent as Panel).Children.Remove((sender as ucPhotoSelector));
        }

        private void imgCompare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowComparatorPopup();
        }

        /// <summary>
        /// The popup lists snapshots under SnapshotRoot; on save, Ic_Saved gets the two chosen
        /// paths.
        /// </summary>
        private void ShowComparatorPopup()
        {
            var cpop = new ucImageComparatorPopup(SnapshotRoot);
            cpop.CloseClicked += Ic_CloseClicked;
            cpop.Saved += Ic_Saved;
            brdPopup.Child = cpop;
            brdPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Puts the two chosen images side by side in columns 0 and 1, each with the same handlers
        /// as a single comparator, then closes the popup.
        /// </summary>
        private void Ic_Saved(object sender)
        {
            grdCompare.Children.Clear();
            var comp1 = new ucImageComparator((sender as ucImageComparatorPopup).FirstImagePath);
            Grid.SetColumn(comp1, 0);
            comp1.Margin = new Thickness(0, 0, 5, 0);
            comp1.CloseClicked += Comp_CloseClicked;
            comp1.CompareClicked += Comp_CompareClicked;
            comp1.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(comp1);
            var comp2 = new ucImageComparator((sender as ucImageComparatorPopup).SecondImagePath);
            Grid.SetColumn(comp2, 1);
            comp2.CloseClicked += Comp_CloseClicked;
            comp2.CompareClicked += Comp_CompareClicked;
            comp2.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(comp2);
            brdImageCompare.Visibility = Visibility.Visible;
            brdPopup.Visibility = Visibility.Hidden;
            brdPopup.Child = null;

        }

        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = Visibility.Hidden;
            brdPopup.Child = null;
        }

        /// <summary>
        /// Saves the whole record on every text change. Loaded's assignment of the stored title can
        /// trigger one save of the same value.
        /// </summary>
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentExam.Ex_Title = txtTitle.Text;
            PodosatDataProvider.UpdatePedicurieExamen(CurrentExam, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Finishes a drag. A marker that already has a row gets its new left and top saved; a new
        /// marker is inserted and gets its ID and index, and its comment count goes up. A release
        /// inside the bin then deletes the row and rebuilds every marker.
        /// </summary>
        private void piedsRcv_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.draggedItem != null)
            {
                this.draggedItem = null;
                this.piedsRcv.ReleaseMouseCapture();
                e.Handled = true;
                if (draggingCircle.RemoveAfterMove)
                {
                    // The position is truncated to whole pixels; for example, left 82.7 is stored
                    // as 82.
                    PodosatDataProvider.UpdateSubPedicurieExamen(draggingCircle.SubExamID, (int)Canvas.GetLeft(draggingCircle), (int)Canvas.GetTop(draggingCircle));
                }
                else
                {
                    var item = new EX_SubPedicurie { Exsp_ExamID = CurrentExam.Exsp_ID };
                    item.Exsp_ID = Guid.NewGuid().ToString();
                    item.Exsp_ImageName = draggingCircle.Tag.ToString();
                    item.Exsp_XValue = (int)Canvas.GetLeft(draggingCircle);
                    item.Exsp_YValue = (int)Canvas.GetTop(draggingCircle);
                    var res = PodosatDataProvider.InsertSubPedicurieExamen(item, Tools.CurrentPrat.Prac_ID);
                    draggingCircle.SubExamID = res.Exsp_ID;
                    draggingCircle.RemoveAfterMove = true;
                    // The index is assigned by the insert and read from the returned row.
                    draggingCircle.Index = (int)res.Exsp_Index;
                    foreach (var def in spComments.Children)
                    {
                        if ((draggingCircle.Tag).ToString() + "_Comment" == (def as FrameworkElement).Name)
                        {
                            (def as PedicuryComment).Count++;
                        }
                    }
                }

                //
                // If the circle is in the bin, delete it and the legend entry
                //
                Point p = e.GetPosition(garbage);
                // Position is relative to the bin canvas, so a release point inside its width and
                // height counts as a drop in the bin.
                if (p.X > 0 && p.Y > 0 && p.X < garbage.ActualWidth && p.Y < garbage.ActualHeight)
                {
                    // A palette circle dropped straight on the bin is inserted above and deleted
                    // here. LoadExistingPoints then recounts from the stored rows.
                    PodosatDataProvider.DeleteSubPedicurieExamen(draggingCircle.SubExamID);
                    piedsRcv.Children.Remove(draggingCircle);
                    foreach (var def in spComments.Children)
                    {
                        if ((draggingCircle.Tag).ToString() + "_Comment" == (def as FrameworkElement).Name)
                        {
                            (def as PedicuryComment).Count--;
                        }
                    }
                    LoadExistingPoints();
                }
                // Removing before adding leaves exactly one handler of each kind; removal matches
                // because delegates on the same method and target compare equal. Circles just
                // dropped from the palette get their handlers here.
                draggingCircle.MouseLeftButtonDown -= new MouseButtonEventHandler(DraggingCircle_MouseLeftButtonDown);
                draggingCircle.MouseLeftButtonDown += new MouseButtonEventHandler(DraggingCircle_MouseLeftButtonDown);
                draggingCircle.MouseDoubleClick -= new MouseButtonEventHandler(_circle_MouseDoubleClick);
                draggingCircle.MouseDoubleClick += new MouseButtonEventHandler(_circle_MouseDoubleClick);
                if (String.IsNullOrEmpty(lockedBy))
                {
                    PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
                }
            }
        }

        /// <summary>
        /// Starts moving an existing marker only when the consultation isn't locked by another
        /// user, rights exist with edit allowed, the view isn't read-only and the exam can be
        /// updated.
        /// </summary>
        private void DraggingCircle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var locked = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!String.IsNullOrEmpty(locked))
            {
                LogManager.TorravexMessageBox(locked, Tools.ProductName, false);
                return;
            }
            switch (right != null)
            {
                case true:
                    {
                        // Screen_Edit is nullable, and GetValueOrDefault treats null as no edit
                        // right.
                        if (right.Screen_Edit.GetValueOrDefault() & !ReadOnly)
                        {
                            if (CanUpdate)
                            {
                                this.draggedItem = new ucPedicuriePathologie();
                                this.draggingCircle = sender as Circle;
                            }
                        }

                        break;
                    }
            }

        }

        private void piedsRcv_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Starts a drag from a palette tile. A new 36 by 36 circle takes the tile's border colour
        /// and Tag and is placed at -500, -500, off view, until the first mouse move centres it
        /// under the pointer.
        /// </summary>
        private void Pathologie_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var locked = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!String.IsNullOrEmpty(locked))
            {
                LogManager.TorravexMessageBox(locked, Tools.ProductName, false);
                return;
            }
            if (right == null || right.Screen_Edit == false)
            {
                return;
            }
            if (!CanUpdate)
                return;
            this.draggedItem = (ucPedicuriePathologie)sender;
            this.itemRelativePosition = e.GetPosition(this.draggedItem);
            this.draggingCircle = new Circle(circleBotriomycome);
            draggingCircle.Width = draggingCircle.Height = 36;
            // The cast requires the tile's BorderBrush to be a SolidColorBrush.
            draggingCircle.StrokeColor = (SolidColorBrush)this.draggedItem.BorderBrush;
            draggingCircle.Tag = this.draggedItem.Tag;
            this.piedsRcv.Children.Add(this.draggingCircle);
            Canvas.SetLeft(this.draggingCircle, -500);
            Canvas.SetTop(this.draggingCircle, -500);
            e.Handled = true;
        }
        /// <summary>
        /// Writes the text through reflection into the property named by the comment's Tag, which
        /// must be a string property, then saves the whole record.
        /// </summary>
        private void Comment_TextChanged(object sender)
        {
            var tag = (sender as PedicuryComment).Tag.ToString();
            var text = (sender as PedicuryComment).Text;
            CurrentExam.GetType().GetProperty(tag).SetValue(CurrentExam, text);
            PodosatDataProvider.UpdatePedicurieExamen(CurrentExam, Tools.CurrentPrat.Prac_ID);
        }

        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var printedit = new PrintingWindow("pedi-pedi", CurrentExam.Exsp_ID, "", "");
            printedit.ShowDialog();
        }

        /// <summary>
        /// Toggles the panel offering to print the comparison or add it to the queue.
        /// </summary>
        private void ImgComparedPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ucChoice.Visibility == Visibility.Visible)
            {
                ucChoice.Visibility = Visibility.Hidden;
            }
            else
            {
                ucChoice.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Both choice actions require Tools.OptionAvailable(30); without it they show the version
        /// message and keep the panel open.
        /// </summary>
        private void ucChoice_PrintClicked(object sender)
        {
            if (!Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            PrintingWindow printingWindow = new PrintingWindow("pedi-pedi", CurrentExam.Exsp_ID, string.Empty, ComparingExamID);
            printingWindow.ShowDialog();
            ucChoice.Visibility = Visibility.Hidden;
        }

        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (!Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            // Queues the current and compared exams with their dates, under the current
            // appointment.
            PodosatDataProvider.AddToQueue(Tools.CurrentAppointment.Appo_ID, "pedi-pedi", CurrentExam.Exsp_ID, ComparingExamID, CurrentExam.Exsp_CreatedDate, ComparingExamDate);
            LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "compare-added"), Tools.ProductName, false);
            ucChoice.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Centres the dragged circle on the pointer while a drag is in progress. A 36-pixel circle
        /// with the pointer at (100, 80) gets left 82 and top 62; ActualWidth serves for both axes
        /// because the circle is square.
        /// </summary>
        private void brdRoot_PreviewMouseMove(object sender, MouseEventArgs e)
        {          

            if (draggedItem == null)
            {      
                return;
            }

            if (canMove)
            {
                var position = e.GetPosition(piedsRcv);
                // Capturing keeps mouse events on the canvas even outside it, until the drop
                // handler releases the capture.
                this.piedsRcv.CaptureMouse();
                Canvas.SetLeft(draggingCircle, position.X - draggingCircle.ActualWidth / 2);
                Canvas.SetTop(draggingCircle, position.Y - draggingCircle.ActualWidth / 2);
                e.Handled = true;
            }
            // Reset after every move, so a double-click skips only a single move.
            canMove = true;
        }
    }
}
