/*
 * Hosts one podoscopic examination. It loads or creates an EXPodoscopic row, shows its findings as
 * foot-diagram images and ucLeftRight labels, and saves every change through PodosatDataProvider.
 * Each finding field holds a side code: "G" for left, "D" for right, "GD" for both, and any other
 * value for none. Click handlers step that code through a fixed cycle, then call
 * UpdateAndSaveScreen, which stamps, saves, captures the screen, notifies MyParent and requests
 * the consultation lock. The constructor fills CurrentExam, and UserControl_Loaded then sets
 * ExamPath and SnapshotRoot, which the snapshot and comparison code need.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PodosatControls;
using PodosatControls.SecondaryControls.Examinations;
using System.Reflection;
using System.ComponentModel;
using PodosatLogManager;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using SelsaLia.CustomClasses;
using System.Data;
using PodosatControls.Helpers;
using P7DataCenter;
using LanbeTo.ClientPart;
using PodosatControls.SecondaryControls.Validation;

#endregion

namespace SelsaLia
{
    /// <summary>
    ///     Interaction logic for PodoscopyExam.xaml
    /// </summary>
    public partial class PodoscopyExam : UserControl
    {
        #region FIELDS & PROPERTIES

        /// <summary>
        /// Backing value for ReadOnly. RefreshSnapShots also reads it to choose between the summary
        /// strip and the side strip for thumbnails.
        /// </summary>
        bool _readOnly;
        /// <summary>
        /// True switches to the summary layout: tabs docked left, options shown, and photo,
        /// snapshot strip, comparison viewer and reset button hidden. The summary grid is shown and
        /// the title is locked. False only hides spOptions, so elements hidden by an earlier true
        /// stay hidden. The constructor sets this right after InitializeComponent, so every named
        /// element already exists.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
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
        /// <summary>
        /// Identifier of the other exam in a comparison. The ucChoice handlers pass it to printing
        /// and to the print queue. Nothing in this class assigns it, so the host must set it before
        /// those buttons are used.
        /// </summary>
        public string ComparingExamID
        {
            get;
            set;
        }
        /// <summary>
        /// Date sent with ComparingExamID to AddToQueue. If it is never assigned it stays
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ComparingExamDate
        {
            get;
            set;
        }

        /// <summary>
        /// Backing value for CompareMode.
        /// </summary>
        bool _compareMode;
        /// <summary>
        /// True hides the photo button, the snapshot strip and the comparison viewers, and shows
        /// the compared-print button. False restores the photo button and strip and rebuilds the
        /// thumbnails. The false branch calls RefreshSnapShots, which lists SnapshotRoot, so
        /// UserControl_Loaded must already have set that path. With a null path
        /// Directory.GetDirectories throws.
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
                    ImgComparedPrint.Visibility = Visibility.Visible; imgPhoto.Visibility = Visibility.Hidden;
                    spImages.Visibility = Visibility.Hidden; brdImageCompare.Visibility = Visibility.Hidden; imgCompare.Visibility = Visibility.Hidden;
                    LayoutRoot.Margin = new Thickness(0, 0, 405, 0);
                }
                else
                {
                    imgPhoto.Visibility = Visibility.Visible;
                    spImages.Visibility = Visibility.Visible;
                    LayoutRoot.Margin = new Thickness(200, 40, 700, 40);
                    // RefreshSnapShots may make imgCompare visible when two or more thumbnails
                    // exist. The next line hides it again, so leaving compare mode always ends
                    // with the compare button hidden.
                    RefreshSnapShots();
                    imgCompare.Visibility = Visibility.Hidden;
                }
            }
        }


        /// <summary>
        /// Identifier given to the constructor. If it is empty, or no row matches it, the
        /// constructor creates a new exam instead.
        /// </summary>
        public string ExaminationID
        {
            get;
            set;
        }

        /// <summary>
        /// The record every handler reads and edits in place. UpdateAndSaveScreen persists it, and
        /// btnReinit_Click replaces it with a blank object that keeps the same id.
        /// </summary>
        public EXPodoscopic CurrentExam
        {
            get;
            set;
        }

        /// <summary>
        /// Host screen. It receives the current exam id, exam-done notices and navigation requests,
        /// and it handles cloning, history and closing a comparison.
        /// </summary>
        public MainControl MyParent
        {
            get;
            set;
        }

        /// <summary>
        /// Folder of this exam, ending with a backslash, built in UserControl_Loaded. Screen
        /// captures are written here.
        /// </summary>
        public string ExamPath
        {
            get;
            set;
        }

        /// <summary>
        /// The Snapshots\ subfolder of ExamPath. Each stored photo gets its own timestamped child
        /// folder inside it.
        /// </summary>
        public string SnapshotRoot
        {
            get;
            set;
        }
        /// <summary>
        /// True only when the exam belongs to the current appointment. It decides whether controls
        /// are enabled, whether the edit/save buttons show and whether the interrogatory accepts
        /// edits.
        /// </summary>
        public bool CanUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Read by InitTexts to choose the initial button set in InitDisplay.
        /// </summary>
        public bool EmptyExam
        {
            get;
            set;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this is computed once as the
        /// object is created and never refreshed. A non-empty string is the lock message: it makes
        /// the title and interrogatory read-only and stops UpdateAndSaveScreen from requesting the
        /// lock.
        /// </summary>
        string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
        #endregion

        /// <summary>
        /// Loads the exam named by _examID. If the id is empty or the lookup returns nothing, it
        /// inserts a new exam for the current appointment with a fresh GUID, creator and creation
        /// time. Only an editable instance registers its id with MyParent. InitImages and InitTexts
        /// read CurrentExam, so they must run after it is loaded. CanUpdate is computed last by
        /// comparing the exam's appointment with the current one.
        /// </summary>
        public PodoscopyExam(string _examID, MainControl myParent, bool readOnly)
        {
            InitializeComponent();
            ReadOnly = readOnly;
            MyParent = myParent;
            ExaminationID = _examID;
            if (!string.IsNullOrEmpty(ExaminationID))
            {
                CurrentExam = PodosatDataProvider.GetPodoscopyExamByID(ExaminationID);
            }
            // Null here covers both cases: no id was given, or the id matched no row.
            if (CurrentExam == null)
            {
                // The new row is linked to the current appointment, not to whatever appointment a
                // missing id might have referred to.
                CurrentExam = PodosatDataProvider.InsertPodoscopyExamen(new EXPodoscopic()
                {
                    Expo_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                    Expo_ID = Guid.NewGuid().ToString(),
                    Expo_CreatedDate = DateTime.Now,
                    Expo_CreatedBy = Tools.CurrentPrat.Prac_ID
                });
                // Marks that this instance had to create the exam row itself.
                activateModifyOnLoad = true;
            }
            // A read-only instance leaves the parent's current exam id as it was.
            if (!readOnly)
            {
                MyParent.CurrentExamID = CurrentExam.Expo_ID;
            }


            // The appointment is looked up by the exam's own appointment id, so an exam from an
            // earlier appointment shows that appointment's date, not today's.
            var appointment = PodosatDataProvider.GetAppointmentByID(CurrentExam.Expo_AppointmentID);
            tbExamDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "ExaminationOf") + string.Format(Tools.DateFormat, appointment.Appo_StartDate);
            tbExamCreatedDate.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "modified-date") + string.Format(Tools.DateTimeFormat, CurrentExam.Expo_CreatedDate);
            InitImages();
            InitTexts();
            // Runs after the texts are filled, and translates the captions inside vbMain using the
            // exam family.
            MultiLanguageHelper.InitialiseUserInterface(vbMain, "exam");
            // Example: an exam created under an earlier appointment and opened during a new one
            // gives false. Loaded then hides the edit/save buttons and EditMode never enables the
            // controls.
            CanUpdate = CurrentExam.Expo_AppointmentID == Tools.CurrentAppointment.Appo_ID;
        }

        //AUTORUN EVENTS
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Everything in this handler depends on CurrentExam from the constructor. Any
            // exception inside the try is logged under a fixed tag, and the rest of the try is
            // skipped. ApplyRights, ManageValidationRules and ApplyLicense after the catch still
            // run.
            try
            {

                // Uses the lock message captured at construction, not a fresh query.
                if (!string.IsNullOrEmpty(lockedBy))
                {
                    txtTitle.IsReadOnly = true;
                }
                // WPF can raise Loaded again when the control re-enters the visual tree. Checking
                // for existing children keeps a single interrogatory and a single Saved
                // subscription.
                if (grdInterrogatory.Children.Count == 0)
                {
                    // The interrogatory is read-only when the exam belongs to another appointment
                    // or the consultation was locked. Its Saved event copies the comment back
                    // through Phraser_Saved.
                    var examInterrogation = new ExamInterrogatory("podoscopy-exam", CurrentExam.Expo_ID, CurrentExam.Expo_Remarques, !CanUpdate || !string.IsNullOrEmpty(lockedBy));
                    examInterrogation.Saved += Phraser_Saved;
                    if (CurrentExam != null)
                    {
                        examInterrogation.CommentPhrase = CurrentExam.Expo_Remarques;
                    }
                    grdInterrogatory.Children.Add(examInterrogation);
                }
                // Example: for appointment id A and exam id E the path is
                // AppointmentRoot\A\Examinations\Podoscopic\E\. The trailing backslash lets later
                // code append names by plain concatenation, as SnapshotRoot does on the next line.
                ExamPath = Path.Combine(Tools.AppointmentRoot, CurrentExam.Expo_AppointmentID, @"Examinations\Podoscopic", CurrentExam.Expo_ID) + "\\";
                SnapshotRoot = ExamPath + @"Snapshots\";
                // Directory.CreateDirectory also creates any missing parent folders, so the
                // appointment folders need not exist beforehand.
                if (!Directory.Exists(ExamPath))
                {
                    Directory.CreateDirectory(ExamPath);
                }
                if (!Directory.Exists(SnapshotRoot))
                {
                    Directory.CreateDirectory(SnapshotRoot);
                }
                // Only an editable instance drops keyboard focus before the first capture.
                if (!ReadOnly)
                {
                    Keyboard.ClearFocus();
                }
                // An unset Width is NaN, and NaN > 0 is false, so the measured ActualWidth is
                // used; the same holds for Height. This first capture is of LayoutRoot, while
                // later edits capture grdLayout.
                SelsaLia.CustomClasses.ExamCore.SaveScreen(LayoutRoot, ExamPath, LayoutRoot.Width > 0 ? LayoutRoot.Width : LayoutRoot.ActualWidth, LayoutRoot.Height > 0 ? LayoutRoot.Height : LayoutRoot.ActualHeight, "");
                // Needs SnapshotRoot, which was set just above.
                RefreshSnapShots();

                // The summary comment box shows the stored remarks in every mode.
                txtSummaryComment.Text = CurrentExam.Expo_Remarques;
                if (ReadOnly)
                {
                    InitSummary();
                }
                // Controls start disabled in every mode. EditMode below enables them again only
                // for an editable instance whose CanUpdate is true.
                DisableControls();
                if (!CanUpdate)
                {
                    spEditSave.Visibility = Visibility.Hidden;
                }
                // A read-only instance stays in the compact view, with empty items hidden by
                // InitDisplay.
                if (!ReadOnly)
                {
                    EditMode();
                }
                // btnEdit leads to EditMode, which shows all items, and btnSave hides the empty
                // ones. Both captions come from the display family.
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
                LogManager.ParseError(ex, "ExMarcheLoaded", false);
            }
            // These three calls run even after a failure in the try block. ApplyLicense comes
            // last, so when the option is missing it disables controls after EditMode may have
            // enabled them.
            ApplyRights();
            ManageValidationRules();
            ApplyLicense();
        }

        /// <summary>
        /// Locks the findings, title and photo button whenever Tools.OptionAvailable(12) reports
        /// false.
        /// </summary>
        private void ApplyLicense()
        {
            if (!Tools.OptionAvailable(12))
            {
                DisableControls();
            }
        }

        /// <summary>
        /// Shows the validation bar only when the exam's creator does not have the admin profile
        /// and the current practitioner does. The bottom margin of brdTabs grows to 45 to leave
        /// space for the bar. GetPractitionerByID must return a practitioner for Expo_CreatedBy,
        /// because its profile is read without a check.
        /// </summary>
        private void ManageValidationRules()
        {
            if (PodosatDataProvider.GetPractitionerByID(CurrentExam.Expo_CreatedBy).Prac_ProfilID != Tools.AdminProfilID && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                brdTabs.Margin = new Thickness(brdTabs.Margin.Left, brdTabs.Margin.Top, brdTabs.Margin.Right, 45);
                cvValidator.Visibility = Visibility.Visible;
                cvValidator.CreatedUserID = CurrentExam.Expo_CreatedBy;
                cvValidator.UpdatedUserID = CurrentExam.Expo_UpdatedBy;
                cvValidator.ValidatedUserID = CurrentExam.ValidatedBy;
            }
        }

        /// <summary>
        /// Records the current practitioner and time as validator, then saves through
        /// UpdateAndSaveScreen, which also stamps the update fields and captures the screen.
        /// Finally it updates the bar so it shows the new validator.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            CurrentExam.ValidatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.ValidationDate = DateTime.Now;
            UpdateAndSaveScreen();
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
        }

        /// <summary>
        /// Hands the move to the next step over to MyParent.
        /// </summary>
        private void cvValidator_Next(object sender)
        {
            MyParent.Next();
        }

        /// <summary>
        /// A missing screen configuration counts the same as having no edit right: the photo button
        /// is hidden and the title is locked. Nothing here enables anything, so it only narrows
        /// what Loaded set up.
        /// </summary>
        private void ApplyRights()
        {
            ProfilScreenConfiguration profilScreenConfiguration = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);
            if (profilScreenConfiguration == null || profilScreenConfiguration.Screen_Edit == false)
            {
                imgPhoto.Visibility = Visibility.Hidden;
                txtTitle.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables the three finding panels, the title and the photo button. Each ExamCore call
        /// also receives wpSummary along with one panel.
        /// </summary>
        private void EnableControls()
        {
            ExamCore.EnableControls(wpSummary, wpToes);
            ExamCore.EnableControls(wpSummary, wpRepartitions);
            ExamCore.EnableControls(wpSummary, wpPostural);
            txtTitle.IsEnabled = true;
            imgPhoto.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Mirror of EnableControls. It is called on load, by btnSave_Click and by ApplyLicense,
        /// and it also hides the photo button.
        /// </summary>
        private void DisableControls()
        {
            ExamCore.DisableControls(wpSummary, wpToes);
            ExamCore.DisableControls(wpSummary, wpRepartitions);
            ExamCore.DisableControls(wpSummary, wpPostural);
            txtTitle.IsEnabled = false;
            imgPhoto.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds summary content in wpSummary from each finding panel and its tab header. Loaded
        /// calls it only when ReadOnly is true.
        /// </summary>
        private void InitSummary()
        {
            ExamCore.CreateSummary(wpSummary, tbToes, wpToes);
            ExamCore.CreateSummary(wpSummary, tbRepartitions, wpRepartitions);
            ExamCore.CreateSummary(wpSummary, tbPostural, wpPostural);
        }
        /// <summary>
        /// Copies the interrogatory comment into Expo_Remarques and saves. The sender must be the
        /// ExamInterrogatory subscribed in Loaded, or the cast gives null.
        /// </summary>
        private void Phraser_Saved(object sender)
        {
            CurrentExam.Expo_Remarques = (sender as ExamInterrogatory).CommentPhrase;
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Sets the title, then maps each side code to visuals. "G" shows the _G1 image and sets
        /// LeftActive, "D" shows the _D1 image and sets RightActive, and "GD" does both. Any other
        /// value, null or empty included, hides both images. The G and D branches only switch
        /// things on and leave the other side as it was.
        /// </summary>
        private void InitImages()
        {
            txtTitle.Text = CurrentExam.Ex_Title;
            if (CurrentExam.Expo_N1 == "G")
            {
                img_N1_G1.Visibility = Visibility.Visible;
                lbl_1.LeftActive = true;
            }
            else if (CurrentExam.Expo_N1 == "D")
            {
                img_N1_D1.Visibility = Visibility.Visible;
                lbl_1.RightActive = true;
            }
            else if (CurrentExam.Expo_N1 == "GD")
            {
                img_N1_G1.Visibility = Visibility.Visible;
                img_N1_D1.Visibility = Visibility.Visible;
                lbl_1.RightActive = true;
                lbl_1.LeftActive = true;
            }
            else
            {
                img_N1_G1.Visibility = Visibility.Hidden;
                img_N1_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_N2 == "G")
            {
                img_N2_G1.Visibility = Visibility.Visible;
                lbl_2.LeftActive = true;
            }
            else if (CurrentExam.Expo_N2 == "D")
            {
                img_N2_D1.Visibility = Visibility.Visible;
                lbl_2.RightActive = true;
            }
            else if (CurrentExam.Expo_N2 == "GD")
            {
                img_N2_G1.Visibility = Visibility.Visible;
                img_N2_D1.Visibility = Visibility.Visible;
                lbl_2.RightActive = true;
                lbl_2.LeftActive = true;
            }
            else
            {
                img_N2_G1.Visibility = Visibility.Hidden;
                img_N2_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_N3 == "G")
            {
                img_N3_G1.Visibility = Visibility.Visible;
                lbl_3.LeftActive = true;
            }
            else if (CurrentExam.Expo_N3 == "D")
            {
                img_N3_D1.Visibility = Visibility.Visible;
                lbl_3.RightActive = true;
            }
            else if (CurrentExam.Expo_N3 == "GD")
            {
                img_N3_G1.Visibility = Visibility.Visible;
                img_N3_D1.Visibility = Visibility.Visible;
                lbl_3.RightActive = true;
                lbl_3.LeftActive = true;
            }
            else
            {
                img_N3_G1.Visibility = Visibility.Hidden;
                img_N3_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_N4 == "G")
            {
                img_N4_G1.Visibility = Visibility.Visible;
                lbl_4.LeftActive = true;
            }
            else if (CurrentExam.Expo_N4 == "D")
            {
                img_N4_D1.Visibility = Visibility.Visible;
                lbl_4.RightActive = true;
            }
            else if (CurrentExam.Expo_N4 == "GD")
            {
                img_N4_G1.Visibility = Visibility.Visible;
                img_N4_D1.Visibility = Visibility.Visible;
                lbl_4.RightActive = true;
                lbl_4.LeftActive = true;
            }
            else
            {
                img_N4_G1.Visibility = Visibility.Hidden;
                img_N4_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_N5 == "G")
            {
                img_N5_G1.Visibility = Visibility.Visible;
                lbl_5.LeftActive = true;
            }
            else if (CurrentExam.Expo_N5 == "D")
            {
                img_N5_D1.Visibility = Visibility.Visible;
                lbl_5.RightActive = true;
            }
            else if (CurrentExam.Expo_N5 == "GD")
            {
                img_N5_G1.Visibility = Visibility.Visible;
                img_N5_D1.Visibility = Visibility.Visible;
                lbl_5.RightActive = true;
                lbl_5.LeftActive = true;
            }
            else
            {
                img_N5_G1.Visibility = Visibility.Hidden;
                img_N5_D1.Visibility = Visibility.Hidden;
            }
            // The posterior heel, anterior heel and hallux fields use the same mapping as the N
            // fields above.
            if (CurrentExam.Expo_TalonPosterieur == "G")
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Visible;
                lbl_TalonPosterieur.LeftActive = true;
            }
            else if (CurrentExam.Expo_TalonPosterieur == "D")
            {
                img_TalonPosterieur_D1.Visibility = Visibility.Visible;
                lbl_TalonPosterieur.RightActive = true;
            }
            else if (CurrentExam.Expo_TalonPosterieur == "GD")
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Visible;
                img_TalonPosterieur_D1.Visibility = Visibility.Visible;
                lbl_TalonPosterieur.RightActive = true;
                lbl_TalonPosterieur.LeftActive = true;
            }
            else
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Hidden;
                img_TalonPosterieur_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_Talonanterieur == "G")
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Visible;
                lbl_TalonAnterieur.LeftActive = true;
            }
            else if (CurrentExam.Expo_Talonanterieur == "D")
            {
                img_TalonAnterieur_D1.Visibility = Visibility.Visible;
                lbl_TalonAnterieur.RightActive = true;
            }
            else if (CurrentExam.Expo_Talonanterieur == "GD")
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Visible;
                img_TalonAnterieur_D1.Visibility = Visibility.Visible;
                lbl_TalonAnterieur.RightActive = true;
                lbl_TalonAnterieur.LeftActive = true;
            }
            else
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Hidden;
                img_TalonAnterieur_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_Hallux == "G")
            {
                img_Hallux_G1.Visibility = Visibility.Visible;
                lbl_Hallux.LeftActive = true;
            }
            else if (CurrentExam.Expo_Hallux == "D")
            {
                img_Hallux_D1.Visibility = Visibility.Visible;
                lbl_Hallux.RightActive = true;
            }
            else if (CurrentExam.Expo_Hallux == "GD")
            {
                img_Hallux_G1.Visibility = Visibility.Visible;
                img_Hallux_D1.Visibility = Visibility.Visible;
                lbl_Hallux.RightActive = true;
                lbl_Hallux.LeftActive = true;
            }
            else
            {
                img_Hallux_G1.Visibility = Visibility.Hidden;
                img_Hallux_D1.Visibility = Visibility.Hidden;
            }
            // Causatif, Adaptatif and Mixte have labels only and no images. When the code is
            // unset, their else branch explicitly clears both label flags.
            if (CurrentExam.Expo_Causatif == "G")
            {
                lbl_Causatif.LeftActive = true;
            }
            else if (CurrentExam.Expo_Causatif == "D")
            {
                lbl_Causatif.RightActive = true;
            }
            else if (CurrentExam.Expo_Causatif == "GD")
            {
                lbl_Causatif.RightActive = true;
                lbl_Causatif.LeftActive = true;
            }
            else
            {
                lbl_Causatif.RightActive = false;
                lbl_Causatif.LeftActive = false;
            }
            if (CurrentExam.Expo_Adaptatif == "G")
            {
                lbl_Adaptatif.LeftActive = true;
            }
            else if (CurrentExam.Expo_Adaptatif == "D")
            {
                lbl_Adaptatif.RightActive = true;
            }
            else if (CurrentExam.Expo_Adaptatif == "GD")
            {
                lbl_Adaptatif.RightActive = true;
                lbl_Adaptatif.LeftActive = true;
            }
            else
            {
                lbl_Adaptatif.RightActive = false;
                lbl_Adaptatif.LeftActive = false;
            }
            if (CurrentExam.Expo_Mixte == "G")
            {
                lbl_Mixte.LeftActive = true;
            }
            else if (CurrentExam.Expo_Mixte == "D")
            {
                lbl_Mixte.RightActive = true;
            }
            else if (CurrentExam.Expo_Mixte == "GD")
            {
                lbl_Mixte.RightActive = true;
                lbl_Mixte.LeftActive = true;
            }
            else
            {
                lbl_Mixte.RightActive = false;
                lbl_Mixte.LeftActive = false;
            }
            // I14, I13, I23 and I33 form one group per side. The click handlers below keep each
            // side in at most one of the four, so codes written only by them show at most one _G1
            // and one _D1 image here.
            if (CurrentExam.Expo_I14 == "G")
            {
                img_I14_G1.Visibility = Visibility.Visible;
                lbl_I14.LeftActive = true;
            }
            else if (CurrentExam.Expo_I14 == "D")
            {
                img_I14_D1.Visibility = Visibility.Visible;
                lbl_I14.RightActive = true;
            }
            else if (CurrentExam.Expo_I14 == "GD")
            {
                img_I14_G1.Visibility = Visibility.Visible;
                img_I14_D1.Visibility = Visibility.Visible;
                lbl_I14.RightActive = true;
                lbl_I14.LeftActive = true;
            }
            else
            {
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I14_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_I13 == "G")
            {
                img_I13_G1.Visibility = Visibility.Visible;
                lbl_I13.LeftActive = true;
            }
            else if (CurrentExam.Expo_I13 == "D")
            {
                img_I13_D1.Visibility = Visibility.Visible;
                lbl_I13.RightActive = true;
            }
            else if (CurrentExam.Expo_I13 == "GD")
            {
                img_I13_G1.Visibility = Visibility.Visible;
                img_I13_D1.Visibility = Visibility.Visible;
                lbl_I13.RightActive = true;
                lbl_I13.LeftActive = true;
            }
            else
            {
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Hidden;
            }
            if (CurrentExam.Expo_I23 == "G")
            {
                img_I23_G1.Visibility = Visibility.Visible;
                lbl_I23.LeftActive = true;
            }
            else if (CurrentExam.Expo_I23 == "D")
            {
                img_I23_D1.Visibility = Visibility.Visible;
                lbl_I23.RightActive = true;
            }
            else if (CurrentExam.Expo_I23 == "GD")
            {
                img_I23_G1.Visibility = Visibility.Visible;
                img_I23_D1.Visibility = Visibility.Visible;
                lbl_I23.RightActive = true;
                lbl_I23.LeftActive = true;
            }
            else
            {
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Hidden;
            }

            if (CurrentExam.Expo_I33 == "G")
            {
                img_I33_G1.Visibility = Visibility.Visible;
                lbl_I33.LeftActive = true;
            }
            else if (CurrentExam.Expo_I33 == "D")
            {
                img_I33_D1.Visibility = Visibility.Visible;
                lbl_I33.RightActive = true;
            }
            else if (CurrentExam.Expo_I33 == "GD")
            {
                img_I33_G1.Visibility = Visibility.Visible;
                img_I33_D1.Visibility = Visibility.Visible;
                lbl_I33.RightActive = true;
                lbl_I33.LeftActive = true;
            }
            else
            {
                img_I33_G1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Hidden;
            }
        }

        //CLIC ON BTN REINIT===> INITIALISATION DU SCREEN
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation with a localized message; any answer other than Yes leaves the
            // exam untouched. On Yes it hides every finding image and resets all ucLeftRight
            // controls in the three panels. It then replaces CurrentExam with a blank record,
            // saves it and captures the screen again.
            if (LogManager.CapronMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "init-exam"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                img_N1_G1.Visibility = Visibility.Hidden;
                img_N1_D1.Visibility = Visibility.Hidden;
                img_N2_G1.Visibility = Visibility.Hidden;
                img_N2_D1.Visibility = Visibility.Hidden;
                img_N3_G1.Visibility = Visibility.Hidden;
                img_N3_D1.Visibility = Visibility.Hidden;
                img_N4_G1.Visibility = Visibility.Hidden;
                img_N4_D1.Visibility = Visibility.Hidden;
                img_N5_G1.Visibility = Visibility.Hidden;
                img_N5_D1.Visibility = Visibility.Hidden;

                img_TalonAnterieur_G1.Visibility = Visibility.Hidden;
                img_TalonAnterieur_D1.Visibility = Visibility.Hidden;
                img_Hallux_G1.Visibility = Visibility.Hidden;
                img_Hallux_D1.Visibility = Visibility.Hidden;
                img_TalonPosterieur_D1.Visibility = Visibility.Hidden;
                img_TalonPosterieur_G1.Visibility = Visibility.Hidden;

                img_I33_D1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I14_G1.Visibility = Visibility.Hidden;

                img_Hallux_G1.Visibility = Visibility.Hidden;
                img_Hallux_D1.Visibility = Visibility.Hidden;
                // The recursive walk also resets ucLeftRight controls placed in nested panels.
                ResetLeftRightControls(wpToes);
                ResetLeftRightControls(wpRepartitions);
                ResetLeftRightControls(wpPostural);

                // Only the ID, the appointment ID, the creator and creation date are carried over. Every other
                // field, title, remarks and findings included, starts at its default and is stored that way by
                // the next call.
                CurrentExam = new EXPodoscopic
                            {
                                Expo_ID = CurrentExam.Expo_ID,
                                Expo_AppointmentID = CurrentExam.Expo_AppointmentID,
                                Expo_CreatedBy = CurrentExam.Expo_CreatedBy,
                                Expo_CreatedDate = CurrentExam.Expo_CreatedDate
                            };
                // The id is kept, so this overwrites the existing row with the blank record and
                // captures grdLayout. The next lines then capture LayoutRoot again, as the load
                // step does.
                UpdateAndSaveScreen();
                Keyboard.ClearFocus();
                SelsaLia.CustomClasses.ExamCore.SaveScreen(LayoutRoot, ExamPath, LayoutRoot.Width > 0 ? LayoutRoot.Width : LayoutRoot.ActualWidth, LayoutRoot.Height > 0 ? LayoutRoot.Height : LayoutRoot.ActualHeight, "");
            }
        }

        /// <summary>
        /// Depth-first walk over a panel tree. ucLeftRight controls are reset and nested Panels are
        /// searched. Anything else is skipped, including controls wrapped in a container that is
        /// not a Panel, such as a Border.
        /// </summary>
        private void ResetLeftRightControls(Panel pnl)
        {
            foreach (object control in pnl.Children)
            {
                if (control is ucLeftRight)
                {
                    (control as ucLeftRight).Reset();
                }
                else if (control is Panel)
                {
                    ResetLeftRightControls(control as Panel);
                }
            }
        }

        #region REPARTITIONS

        #region CHARGE SUPPORT DUAL

        //INDICATEUR CAUSATIF
        private void btnLArrowCausatif_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnRArrowCausatif_Click(object sender, RoutedEventArgs e)
        {
        }

        //INDICATEUR ADAPTATIF
        private void btnLArrowAdaptatif_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnRArrow_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #endregion

        #region EVENTS

        #region CLIC SUR LA MATRICE ANATOMIQUE=> UTILISE CONTROL POUR GERER LEFT RIGHT
        /// <summary>
        /// Left toggle for the anterior heel field. "G" becomes "" and "GD" becomes "D", clearing
        /// the left side; "D" becomes "GD" and any other value becomes "G", adding it. Only the
        /// left image changes, so the right image keeps matching the right half of the code.
        /// Example: "" → left → "G" → right → "GD" → left → "D".
        /// </summary>
        private void ucLeftRight_LeftClicked(object sender)
        {
            if (CurrentExam.Expo_Talonanterieur == "G")
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Talonanterieur = "";
            }
            else if (CurrentExam.Expo_Talonanterieur == "D")
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Talonanterieur = "GD";
            }
            else if (CurrentExam.Expo_Talonanterieur == "GD")
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Talonanterieur = "D";
            }
            else
            {
                img_TalonAnterieur_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Talonanterieur = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side mirror of the previous handler. "D" becomes "", "GD" becomes "G", "G" becomes
        /// "GD" and any other value becomes "D". Only img_TalonAnterieur_D1 is toggled before the
        /// save.
        /// </summary>
        private void ucLeftRight_RightClicked(object sender)
        {
            if (CurrentExam.Expo_Talonanterieur == "D")
            {
                img_TalonAnterieur_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Talonanterieur = "";
            }
            else if (CurrentExam.Expo_Talonanterieur == "G")
            {
                img_TalonAnterieur_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Talonanterieur = "GD";
            }
            else if (CurrentExam.Expo_Talonanterieur == "GD")
            {
                img_TalonAnterieur_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Talonanterieur = "G";
            }
            else
            {
                img_TalonAnterieur_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Talonanterieur = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Same left cycle for Expo_Hallux. Example: a null field is not "G", "D" or "GD", so one
        /// click makes it "G" and shows img_Hallux_G1.
        /// </summary>
        private void ucLeftRight_LHalluxValgus(object sender)
        {
            if (CurrentExam.Expo_Hallux == "G")
            {
                img_Hallux_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Hallux = "";
            }
            else if (CurrentExam.Expo_Hallux == "D")
            {
                img_Hallux_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Hallux = "GD";
            }
            else if (CurrentExam.Expo_Hallux == "GD")
            {
                img_Hallux_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Hallux = "D";
            }
            else
            {
                img_Hallux_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Hallux = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right cycle for Expo_Hallux. Example: "GD" → click → "G"; the right image hides and the
        /// left one stays.
        /// </summary>
        private void ucLeftRight_RHalluxValgus(object sender)
        {
            if (CurrentExam.Expo_Hallux == "D")
            {

                img_Hallux_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Hallux = "";
            }
            else if (CurrentExam.Expo_Hallux == "G")
            {
                img_Hallux_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Hallux = "GD";
            }
            else if (CurrentExam.Expo_Hallux == "GD")
            {
                img_Hallux_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_Hallux = "G";
            }
            else
            {
                img_Hallux_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_Hallux = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_N1, with the same cycle. Example: "GD" → click → "D": the left
        /// image hides, the right one stays visible, and the saved code now means right only.
        /// </summary>
        private void ucLeftRight_L1(object sender)
        {
            if (CurrentExam.Expo_N1 == "G")
            {
                img_N1_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N1 = "";
            }
            else if (CurrentExam.Expo_N1 == "D")
            {
                img_N1_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N1 = "GD";
            }
            else if (CurrentExam.Expo_N1 == "GD")
            {
                img_N1_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N1 = "D";
            }
            else
            {
                img_N1_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N1 = "G";
            }
            UpdateAndSaveScreen();

        }

        /// <summary>
        /// Right toggle for Expo_N1. Example: "G" → click → "GD", which shows img_N1_D1 next to the
        /// already visible left image.
        /// </summary>
        private void ucLeftRight_R1(object sender)
        {
            if (CurrentExam.Expo_N1 == "D")
            {
                img_N1_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N1 = "";
            }
            else if (CurrentExam.Expo_N1 == "G")
            {
                img_N1_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N1 = "GD";
            }
            else if (CurrentExam.Expo_N1 == "GD")
            {
                img_N1_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N1 = "G";
            }
            else
            {
                img_N1_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N1 = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_N2, with the same cycle as ucLeftRight_L1. Every path ends with
        /// UpdateAndSaveScreen, so each click is one database write and one screen capture.
        /// </summary>
        private void ucLeftRight_L2(object sender)
        {
            if (CurrentExam.Expo_N2 == "G")
            {
                img_N2_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N2 = "";
            }
            else if (CurrentExam.Expo_N2 == "D")
            {
                img_N2_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N2 = "GD";
            }
            else if (CurrentExam.Expo_N2 == "GD")
            {
                img_N2_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N2 = "D";
            }
            else
            {
                img_N2_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N2 = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_N2. Example: "D" → click → "", hiding img_N2_D1.
        /// </summary>
        private void ucLeftRight_R2(object sender)
        {
            if (CurrentExam.Expo_N2 == "D")
            {
                img_N2_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N2 = "";
            }
            else if (CurrentExam.Expo_N2 == "G")
            {
                img_N2_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N2 = "GD";
            }
            else if (CurrentExam.Expo_N2 == "GD")
            {
                img_N2_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N2 = "G";
            }
            else
            {
                img_N2_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N2 = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_N3. Example: "" → click → "G", showing img_N3_G1.
        /// </summary>
        private void ucLeftRight_L3(object sender)
        {
            if (CurrentExam.Expo_N3 == "G")
            {
                img_N3_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N3 = "";
            }
            else if (CurrentExam.Expo_N3 == "D")
            {
                img_N3_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N3 = "GD";
            }
            else if (CurrentExam.Expo_N3 == "GD")
            {
                img_N3_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N3 = "D";
            }
            else
            {
                img_N3_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N3 = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_N3. Example: "GD" → click → "G", hiding only img_N3_D1.
        /// </summary>
        private void ucLeftRight_R3(object sender)
        {
            if (CurrentExam.Expo_N3 == "D")
            {
                img_N3_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N3 = "";
            }
            else if (CurrentExam.Expo_N3 == "G")
            {
                img_N3_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N3 = "GD";
            }
            else if (CurrentExam.Expo_N3 == "GD")
            {
                img_N3_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N3 = "G";
            }
            else
            {
                img_N3_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N3 = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_N4, with the same four-state cycle. An unexpected stored value is
        /// treated as empty and becomes "G".
        /// </summary>
        private void ucLeftRight_L4(object sender)
        {
            if (CurrentExam.Expo_N4 == "G")
            {
                img_N4_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N4 = "";
            }
            else if (CurrentExam.Expo_N4 == "D")
            {
                img_N4_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N4 = "GD";
            }
            else if (CurrentExam.Expo_N4 == "GD")
            {
                img_N4_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N4 = "D";
            }
            else
            {
                img_N4_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N4 = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_N4. An unexpected stored value is treated as empty and becomes
        /// "D".
        /// </summary>
        private void ucLeftRight_R4(object sender)
        {
            if (CurrentExam.Expo_N4 == "D")
            {
                img_N4_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N4 = "";
            }
            else if (CurrentExam.Expo_N4 == "G")
            {
                img_N4_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N4 = "GD";
            }
            else if (CurrentExam.Expo_N4 == "GD")
            {
                img_N4_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N4 = "G";
            }
            else
            {
                img_N4_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N4 = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_N5. Example: "D" → click → "GD", showing img_N5_G1 while img_N5_D1
        /// stays.
        /// </summary>
        private void ucLeftRight_L5(object sender)
        {
            if (CurrentExam.Expo_N5 == "G")
            {
                img_N5_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N5 = "";
            }
            else if (CurrentExam.Expo_N5 == "D")
            {
                img_N5_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N5 = "GD";
            }
            else if (CurrentExam.Expo_N5 == "GD")
            {
                img_N5_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N5 = "D";
            }
            else
            {
                img_N5_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N5 = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_N5. Example: "G" → click → "GD", showing img_N5_D1 while img_N5_G1
        /// stays.
        /// </summary>
        private void ucLeftRight_R5(object sender)
        {
            if (CurrentExam.Expo_N5 == "D")
            {
                img_N5_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N5 = "";
            }
            else if (CurrentExam.Expo_N5 == "G")
            {
                img_N5_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N5 = "GD";
            }
            else if (CurrentExam.Expo_N5 == "GD")
            {
                img_N5_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_N5 = "G";
            }
            else
            {
                img_N5_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_N5 = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for I14, keeping the left side exclusive across I14, I13, I23 and I33.
        /// Clearing ("G" → "", "GD" → "D") touches only I14. Adding the left side ("D" → "GD",
        /// other → "G") also hides the other three left images and strips "G" from their codes: "G"
        /// → "", "GD" → "D", while "D" and "" stay. Example: I14 "", I13 "GD", I23 "G" → click →
        /// I14 "G", I13 "D", I23 "".
        /// </summary>
        private void ucLeftRight_LI14(object sender)
        {
            if (CurrentExam.Expo_I14 == "G")
            {
                img_I14_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "";
            }
            else if (CurrentExam.Expo_I14 == "GD")
            {
                img_I14_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "D";
            }
            else if (CurrentExam.Expo_I14 == "D")
            {
                img_I14_G1.Visibility = Visibility.Visible;
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "GD";
                if (CurrentExam.Expo_I13 == "G")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "D";
                }

                if (CurrentExam.Expo_I23 == "G")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "D";
                }

                if (CurrentExam.Expo_I33 == "G")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "D";
                }
            }
            else
            {
                // Same exclusivity as the branch above; only the new I14 code differs.
                img_I14_G1.Visibility = Visibility.Visible;
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "G";
                if (CurrentExam.Expo_I13 == "G")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "D";
                }

                if (CurrentExam.Expo_I23 == "G")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "D";
                }

                if (CurrentExam.Expo_I33 == "G")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side version for I14. Adding "D" hides the other three _D1 images and removes "D"
        /// from their codes ("D" → "", "GD" → "G"), and their left sides are untouched. Example:
        /// I14 "G", I33 "GD" → click → I14 "GD", I33 "G".
        /// </summary>
        private void ucLeftRight_RI14(object sender)
        {
            if (CurrentExam.Expo_I14 == "D")
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "";
            }
            else if (CurrentExam.Expo_I14 == "GD")
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "G";
            }
            else if (CurrentExam.Expo_I14 == "G")
            {
                img_I14_D1.Visibility = Visibility.Visible;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "GD";
                if (CurrentExam.Expo_I13 == "D")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "G";
                }

                if (CurrentExam.Expo_I23 == "D")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "G";
                }

                if (CurrentExam.Expo_I33 == "D")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "G";
                }
            }
            else
            {
                // Empty or unknown I14 becomes "D" with the same clearing of the other three right
                // sides.
                img_I14_D1.Visibility = Visibility.Visible;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I14 = "D";
                if (CurrentExam.Expo_I13 == "D")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "G";
                }

                if (CurrentExam.Expo_I23 == "D")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "G";
                }

                if (CurrentExam.Expo_I33 == "D")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for I13. Clearing affects only I13. Gaining the left side hides the left
        /// images of I14, I23 and I33 and strips "G" from their codes, as in ucLeftRight_LI14.
        /// Example: I14 "G", I13 "" → click → I13 "G", I14 "".
        /// </summary>
        private void ucLeftRight_LI13(object sender)
        {
            if (CurrentExam.Expo_I13 == "G")
            {
                img_I13_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "";
            }
            else if (CurrentExam.Expo_I13 == "GD")
            {
                img_I13_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "D";
            }
            else if (CurrentExam.Expo_I13 == "D")
            {
                img_I13_G1.Visibility = Visibility.Visible;
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "GD";
                if (CurrentExam.Expo_I14 == "G")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "D";
                }

                if (CurrentExam.Expo_I23 == "G")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "D";
                }

                if (CurrentExam.Expo_I33 == "G")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "D";
                }
            }
            else
            {
                // Empty or unknown I13 becomes "G"; the other three lose their left side.
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I13_G1.Visibility = Visibility.Visible;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "G";
                if (CurrentExam.Expo_I14 == "G")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "D";
                }

                if (CurrentExam.Expo_I23 == "G")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "D";
                }

                if (CurrentExam.Expo_I33 == "G")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for I13. Gaining the right side hides the _D1 images of I14, I23 and I33
        /// and turns their "D" into "" and "GD" into "G". Example: I13 "G", I23 "D" → click → I13
        /// "GD", I23 "".
        /// </summary>
        private void ucLeftRight_RI13(object sender)
        {
            if (CurrentExam.Expo_I13 == "D")
            {
                img_I13_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "";
            }
            else if (CurrentExam.Expo_I13 == "GD")
            {
                img_I13_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "G";
            }
            else if (CurrentExam.Expo_I13 == "G")
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Visible;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "GD";
                if (CurrentExam.Expo_I14 == "D")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "G";
                }

                if (CurrentExam.Expo_I23 == "D")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "G";
                }

                if (CurrentExam.Expo_I33 == "D")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "G";
                }
            }
            else
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Visible;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I13 = "D";
                if (CurrentExam.Expo_I14 == "D")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "G";
                }

                if (CurrentExam.Expo_I23 == "D")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "G";
                }

                if (CurrentExam.Expo_I33 == "D")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "G";
                }
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Shared save step for every finding change. It stamps UpdatedBy and UpdatedDate, writes
        /// the record, drops keyboard focus, captures grdLayout into ExamPath and tells MyParent
        /// that a podoscopic exam was done. It needs ExamPath from UserControl_Loaded. A caller
        /// that wants the caret back must refocus afterwards, as CommentChanged does.
        /// </summary>
        private void UpdateAndSaveScreen()
        {
            CurrentExam.Expo_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Expo_UpdatedDate = DateTime.Now;
            PodosatDataProvider.UpdatePodoscopyExamen(CurrentExam);
            Keyboard.ClearFocus();
            SelsaLia.CustomClasses.ExamCore.SaveScreen(grdLayout, ExamPath, grdLayout.Width > 0 ? grdLayout.Width : grdLayout.ActualWidth, grdLayout.Height > 0 ? grdLayout.Height : grdLayout.ActualHeight, "");
            MyParent.ExamDone(PodosatDataProvider.ExamType.Podoscopic);
            // Tests the lock message captured at construction. So whenever the consultation was
            // free when this control was created, every save requests the lock again.
            if (string.IsNullOrEmpty(lockedBy))
            {
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }
        }

        /// <summary>
        /// Left toggle for I23 with the group's left exclusivity. Example: I23 "D", I14 "GD" →
        /// click → I23 "GD", I14 "D", and img_I14_G1 hides.
        /// </summary>
        private void ucLeftRight_LI23(object sender)
        {
            if (CurrentExam.Expo_I23 == "G")
            {
                img_I23_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "";
            }
            else if (CurrentExam.Expo_I23 == "GD")
            {
                img_I23_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "D";
            }
            else if (CurrentExam.Expo_I23 == "D")
            {
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Visible;
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "GD";
                if (CurrentExam.Expo_I14 == "G")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "D";
                }
                if (CurrentExam.Expo_I13 == "G")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "D";
                }
                if (CurrentExam.Expo_I33 == "G")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "D";
                }
            }
            else
            {
                // Empty or unknown I23 becomes "G"; I14, I13 and I33 lose their left side.
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Visible;
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "G";
                if (CurrentExam.Expo_I14 == "G")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "D";
                }
                if (CurrentExam.Expo_I13 == "G")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "D";
                }

                if (CurrentExam.Expo_I33 == "G")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for I23 with the group's right exclusivity. Example: I23 "", I13 "D", I33
        /// "GD" → click → I23 "D", I13 "", I33 "G".
        /// </summary>
        private void ucLeftRight_RI23(object sender)
        {
            if (CurrentExam.Expo_I23 == "D")
            {
                img_I23_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "";
            }
            else if (CurrentExam.Expo_I23 == "GD")
            {
                img_I23_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "G";
            }
            else if (CurrentExam.Expo_I23 == "G")
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Visible;
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "GD";
                if (CurrentExam.Expo_I14 == "D")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "G";
                }
                if (CurrentExam.Expo_I13 == "D")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "G";
                }
                if (CurrentExam.Expo_I33 == "D")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "G";
                }
            }
            else
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Visible;
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I23 = "D";
                if (CurrentExam.Expo_I14 == "D")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "G";
                }
                if (CurrentExam.Expo_I13 == "D")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "G";
                }
                if (CurrentExam.Expo_I33 == "D")
                {
                    CurrentExam.Expo_I33 = "";
                }
                else if (CurrentExam.Expo_I33 == "GD")
                {
                    CurrentExam.Expo_I33 = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for I33. Gaining the left side clears it from I14, I13 and I23 and hides
        /// their _G1 images. Clearing ("G" → "", "GD" → "D") affects I33 alone.
        /// </summary>
        private void ucLeftRight_LI33(object sender)
        {
            if (CurrentExam.Expo_I33 == "G")
            {
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I33 = "";
            }
            else if (CurrentExam.Expo_I33 == "GD")
            {
                img_I33_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I33 = "D";
            }
            else if (CurrentExam.Expo_I33 == "D")
            {
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_I33 = "GD";
                if (CurrentExam.Expo_I14 == "G")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "D";
                }
                if (CurrentExam.Expo_I13 == "G")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "D";
                }
                if (CurrentExam.Expo_I23 == "G")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "D";
                }
            }
            else
            {
                // Empty or unknown I33 becomes "G"; the other three lose their left side.
                img_I14_G1.Visibility = Visibility.Hidden;
                img_I13_G1.Visibility = Visibility.Hidden;
                img_I23_G1.Visibility = Visibility.Hidden;
                img_I33_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_I33 = "G";
                if (CurrentExam.Expo_I14 == "G")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "D";
                }
                if (CurrentExam.Expo_I13 == "G")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "D";
                }
                if (CurrentExam.Expo_I23 == "G")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "D";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for I33. Example: I33 "G", I14 "D", I13 "GD" → click → I33 "GD", I14 "",
        /// I13 "G", with only img_I33_D1 visible among the right images of the group.
        /// </summary>
        private void ucLeftRight_RI33(object sender)
        {
            if (CurrentExam.Expo_I33 == "D")
            {
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I33 = "";
            }
            else if (CurrentExam.Expo_I33 == "GD")
            {
                img_I33_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_I33 = "G";
            }
            else if (CurrentExam.Expo_I33 == "G")
            {
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_I33 = "GD";
                if (CurrentExam.Expo_I14 == "D")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "G";
                }
                if (CurrentExam.Expo_I13 == "D")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "G";
                }
                if (CurrentExam.Expo_I23 == "D")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "G";
                }
            }
            else
            {
                // Empty or unknown I33 becomes "D"; the other three lose their right side.
                img_I14_D1.Visibility = Visibility.Hidden;
                img_I13_D1.Visibility = Visibility.Hidden;
                img_I23_D1.Visibility = Visibility.Hidden;
                img_I33_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_I33 = "D";

                if (CurrentExam.Expo_I14 == "D")
                {
                    CurrentExam.Expo_I14 = "";
                }
                else if (CurrentExam.Expo_I14 == "GD")
                {
                    CurrentExam.Expo_I14 = "G";
                }
                if (CurrentExam.Expo_I13 == "D")
                {
                    CurrentExam.Expo_I13 = "";
                }
                else if (CurrentExam.Expo_I13 == "GD")
                {
                    CurrentExam.Expo_I13 = "G";
                }
                if (CurrentExam.Expo_I23 == "D")
                {
                    CurrentExam.Expo_I23 = "";
                }
                else if (CurrentExam.Expo_I23 == "GD")
                {
                    CurrentExam.Expo_I23 = "G";
                }
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for the posterior heel field, with the standard cycle. Example: "GD" → click
        /// → "D".
        /// </summary>
        private void ucLeftRight_LTalonPost(object sender)
        {
            if (CurrentExam.Expo_TalonPosterieur == "G")
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_TalonPosterieur = "";
            }
            else if (CurrentExam.Expo_TalonPosterieur == "D")
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_TalonPosterieur = "GD";
            }
            else if (CurrentExam.Expo_TalonPosterieur == "GD")
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_TalonPosterieur = "D";
            }
            else
            {
                img_TalonPosterieur_G1.Visibility = Visibility.Visible;
                CurrentExam.Expo_TalonPosterieur = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for the posterior heel field. Example: "D" → click → "", hiding
        /// img_TalonPosterieur_D1.
        /// </summary>
        private void ucLeftRight_RTalonPost(object sender)
        {
            if (CurrentExam.Expo_TalonPosterieur == "D")
            {
                img_TalonPosterieur_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_TalonPosterieur = "";
            }
            else if (CurrentExam.Expo_TalonPosterieur == "G")
            {
                img_TalonPosterieur_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_TalonPosterieur = "GD";
            }
            else if (CurrentExam.Expo_TalonPosterieur == "GD")
            {
                img_TalonPosterieur_D1.Visibility = Visibility.Hidden;
                CurrentExam.Expo_TalonPosterieur = "G";
            }
            else
            {
                img_TalonPosterieur_D1.Visibility = Visibility.Visible;
                CurrentExam.Expo_TalonPosterieur = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_Causatif. This field has no image, so only the stored code changes
        /// before the save. Example: "" → "G" → (right) "GD".
        /// </summary>
        private void ucLeftRight_LCausatif(object sender)
        {
            if (CurrentExam.Expo_Causatif == "G")
            {
                CurrentExam.Expo_Causatif = "";
            }
            else if (CurrentExam.Expo_Causatif == "D")
            {
                CurrentExam.Expo_Causatif = "GD";
            }
            else if (CurrentExam.Expo_Causatif == "GD")
            {
                CurrentExam.Expo_Causatif = "D";
            }
            else
            {
                CurrentExam.Expo_Causatif = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_Causatif, using the mirror cycle on the stored code only.
        /// </summary>
        private void ucLeftRight_RCausatif(object sender)
        {
            if (CurrentExam.Expo_Causatif == "D")
            {
                CurrentExam.Expo_Causatif = "";
            }
            else if (CurrentExam.Expo_Causatif == "G")
            {
                CurrentExam.Expo_Causatif = "GD";
            }
            else if (CurrentExam.Expo_Causatif == "GD")
            {
                CurrentExam.Expo_Causatif = "G";
            }
            else
            {
                CurrentExam.Expo_Causatif = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_Adaptatif, changing the stored code only. Example: "D" → click →
        /// "GD".
        /// </summary>
        private void ucLeftRight_LAdaptatif(object sender)
        {
            if (CurrentExam.Expo_Adaptatif == "G")
            {
                CurrentExam.Expo_Adaptatif = "";
            }
            else if (CurrentExam.Expo_Adaptatif == "D")
            {
                CurrentExam.Expo_Adaptatif = "GD";
            }
            else if (CurrentExam.Expo_Adaptatif == "GD")
            {
                CurrentExam.Expo_Adaptatif = "D";
            }
            else
            {
                CurrentExam.Expo_Adaptatif = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_Adaptatif. Example: "GD" → click → "G".
        /// </summary>
        private void ucLeftRight_RAdaptatif(object sender)
        {
            if (CurrentExam.Expo_Adaptatif == "D")
            {
                CurrentExam.Expo_Adaptatif = "";
            }
            else if (CurrentExam.Expo_Adaptatif == "G")
            {
                CurrentExam.Expo_Adaptatif = "GD";
            }
            else if (CurrentExam.Expo_Adaptatif == "GD")
            {
                CurrentExam.Expo_Adaptatif = "G";
            }
            else
            {
                CurrentExam.Expo_Adaptatif = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Expo_Mixte, changing the stored code only. Example: "G" → click → "".
        /// </summary>
        private void ucLeftRight_LMixte(object sender)
        {
            if (CurrentExam.Expo_Mixte == "G")
            {
                CurrentExam.Expo_Mixte = "";
            }
            else if (CurrentExam.Expo_Mixte == "D")
            {
                CurrentExam.Expo_Mixte = "GD";
            }
            else if (CurrentExam.Expo_Mixte == "GD")
            {
                CurrentExam.Expo_Mixte = "D";
            }
            else
            {
                CurrentExam.Expo_Mixte = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Expo_Mixte. An unexpected stored value is treated as empty and becomes
        /// "D".
        /// </summary>
        private void ucLeftRight_RMixte(object sender)
        {
            if (CurrentExam.Expo_Mixte == "D")
            {
                CurrentExam.Expo_Mixte = "";
            }
            else if (CurrentExam.Expo_Mixte == "G")
            {
                CurrentExam.Expo_Mixte = "GD";
            }
            else if (CurrentExam.Expo_Mixte == "GD")
            {
                CurrentExam.Expo_Mixte = "G";
            }
            else
            {
                CurrentExam.Expo_Mixte = "D";
            }
            UpdateAndSaveScreen();
        }
        #endregion

        /// <summary>
        /// Asks MyParent to open this exam by its id.
        /// </summary>
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyParent.OpenPodoscopicExamFromShoeExamScreen(CurrentExam.Expo_ID);
        }

        /// <summary>
        /// Asks MyParent to open the external history view.
        /// </summary>
        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }

        /// <summary>
        /// Asks MyParent to clone this exam by its id.
        /// </summary>
        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.ClonePodoscopicExamination(CurrentExam.Expo_ID);
        }
        /// <summary>
        /// Asks MyParent to close the comparison for the podoscopic type.
        /// </summary>
        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("podoscopic");
        }

        /// <summary>
        /// Queries the lock again, in a local that shadows the field, so a lock taken after
        /// construction still blocks adding photos. The lock message itself is shown to the user.
        /// </summary>
        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.CapronMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }
            AddImageSelector();
        }

        #region SNAPSHOOTS
        /// <summary>
        /// Overlays a ucPhotoSelector on vbMain. Its three events lead to the camera, to storing a
        /// picked file, or to simply closing it.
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
        /// Swaps the selector for a camera control seeded with the selector's description. The
        /// sender must be that selector. It is removed from vbMain before its Description is read,
        /// which still works because the object stays referenced by sender.
        /// </summary>
        private void Ps_CameraOpened(object sender)
        {
            vbMain.Children.Remove(sender as ucPhotoSelector);
            PodosatControls.SecondaryControls.Camera.ucCamera cam = new PodosatControls.SecondaryControls.Camera.ucCamera((sender as ucPhotoSelector).Description);
            cam.ImageSaved += Cam_ImageSaved;
            vbMain.Children.Add(cam);
        }

        /// <summary>
        /// Stores a camera photo as a new snapshot and closes the camera. The file is copied as
        /// Snapshot.jpg into a new timestamped folder, and desc is written to Comment.txt. Any
        /// failure is logged and the camera stays open, because removal comes after the copy.
        /// </summary>
        private void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                // The folder name is the local time as dd_MM_yyyy_HH_mm_ss. Two saves in the same
                // second share a folder, and File.Copy then throws because Snapshot.jpg already
                // exists.
                string newSnapRoot = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(newSnapRoot);
                File.Copy(imagePath, newSnapRoot + @"\Snapshot.jpg");
                using (FileStream fs = new FileStream(newSnapRoot + @"\Comment.txt", FileMode.Create))
                {
                    // Encoding.UTF8.GetBytes writes no byte-order mark, so the file holds only the
                    // encoded text. An empty desc gives an empty file, and a null desc throws and
                    // is logged.
                    byte[] r = Encoding.UTF8.GetBytes(desc);
                    fs.Write(r, 0, r.Length);
                }
                // Removes whatever is last in vbMain. That is the camera added by Ps_CameraOpened,
                // as long as nothing else was added after it.
                vbMain.Children.Remove(vbMain.Children[vbMain.Children.Count - 1]);
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "CameraImageSaved", false);
            }
        }

        /// <summary>
        /// Stores a file picked in the selector with the same layout as Cam_ImageSaved: timestamped
        /// folder, Snapshot.jpg and Comment.txt. The selector is removed before Comment.txt is
        /// written, so a failure while writing leaves a photo folder without a comment and the
        /// selector already closed.
        /// </summary>
        private void Ps_Saved(object sender)
        {
            try
            {
                string newSnapRoot = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(newSnapRoot);
                File.Copy((sender as ucPhotoSelector).FilePath, newSnapRoot + @"\Snapshot.jpg");
                ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
                using (FileStream fs = new FileStream(newSnapRoot + @"\Comment.txt", FileMode.Create))
                {
                    byte[] r = Encoding.UTF8.GetBytes((sender as ucPhotoSelector).Description);
                    fs.Write(r, 0, r.Length);
                }
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveSnapshotPodoscopic", false);
            }
        }

        /// <summary>
        /// Rebuilds both thumbnail strips from disk. Each child folder of SnapshotRoot that holds
        /// Snapshot.jpg gives one 90×90 rounded border, and its Tag keeps the file path for
        /// Brd_MouseLeftButtonUp. Read-only instances fill only spSummaryImages and others only
        /// spImages. Directory.GetDirectories returns folders in no guaranteed order, so thumbnails
        /// are not sorted by date.
        /// </summary>
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();
            foreach (var directory in Directory.GetDirectories(SnapshotRoot))
            {
                foreach (var fi in Directory.GetFiles(directory))
                {
                    // Exact name match; other files such as Comment.txt are ignored.
                    if (Path.GetFileName(fi) == "Snapshot.jpg")
                    {
                        Border brd = new Border()
                        {
                            Width = 90,
                            Height = 90,
                            CornerRadius = new CornerRadius(5),
                            Margin = new Thickness(10, 0, 0, 0),
                            Background = ExamCore.GetImageSourceFromFile(fi),
                            Tag = fi,
                            Cursor = Cursors.Hand
                        };
                        if (ReadOnly == true)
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
            // Comparison needs two photos, so with 0 or 1 thumbnails in spImages the compare
            // button is hidden. A read-only instance never fills spImages, so there it is always
            // hidden.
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
        /// Opens one comparator on the clicked photo spanning both columns of grdCompare and
        /// replacing whatever was shown. The path comes from the Tag set in RefreshSnapShots.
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
        /// Closes the viewer and opens the photo selector in its place.
        /// </summary>
        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            AddImageSelector();
        }

        /// <summary>
        /// Closes the single viewer and opens the two-photo picker.
        /// </summary>
        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            ShowComparatorPopup();
        }

        /// <summary>
        /// Closes the viewer and rebuilds the thumbnails so the strips match the folders on disk
        /// again.
        /// </summary>
        private void Comp_CloseClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            RefreshSnapShots();
        }

        /// <summary>
        /// Removes the selector from whichever panel holds it. The sender must be a ucPhotoSelector
        /// whose parent is a Panel.
        /// </summary>
        private void Ps_CloseClicked(object sender)
        {
            ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
        }
        #endregion

        private void imgCompare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowComparatorPopup();
        }

        /// <summary>
        /// Hosts a two-photo picker built over SnapshotRoot in brdPopup. Ic_Saved or
        /// Ic_CloseClicked hides it and releases it.
        /// </summary>
        private void ShowComparatorPopup()
        {
            var pop = new ucImageComparatorPopup(SnapshotRoot);
            pop.CloseClicked += Ic_CloseClicked;
            pop.Saved += Ic_Saved;
            brdPopup.Child = pop;
            brdPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the two chosen photos side by side. FirstImagePath goes in column 0 with a 5-pixel
        /// right gap, and SecondImagePath in column 1. Each is wired to the same handlers as a
        /// single viewer, so closing either one clears both. The popup is then hidden and its child
        /// released.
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
        /// <summary>
        /// Hides the popup and drops its content, so the next ShowComparatorPopup starts with a
        /// fresh picker.
        /// </summary>
        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = Visibility.Hidden;
            brdPopup.Child = null;
        }

        /// <summary>
        /// Saves the title on every text change, with no update stamps, screen capture or lock
        /// request, unlike UpdateAndSaveScreen.
        /// </summary>
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentExam.Ex_Title = txtTitle.Text;
            PodosatDataProvider.UpdatePodoscopyExamen(CurrentExam);
        }

        /// <summary>
        /// Fills ucLeftRight texts from CurrentExam by reflection. The walk follows exactly tab →
        /// ScrollViewer → StackPanel → WrapPanel → ucLeftRight, and controls placed any other way
        /// are skipped. A control's Tag must name a property of EXPodoscopic: GetProperty returns
        /// null for an unknown name, and the GetValue call then throws. Null or empty values leave
        /// the control's text unchanged.
        /// </summary>
        private void InitTexts()
        {
            foreach (TabItem ti in tbTabs.Items)
            {
                if (ti.Content is ScrollViewer)
                {
                    if ((ti.Content as ScrollViewer).Content is StackPanel)
                    {
                        foreach (UIElement uie in ((ti.Content as ScrollViewer).Content as StackPanel).Children)
                        {
                            if (uie is WrapPanel)
                            {
                                foreach (UIElement wpUIE in (uie as WrapPanel).Children)
                                {
                                    if (wpUIE is ucLeftRight)
                                    {
                                        if ((wpUIE as ucLeftRight).Tag != null)
                                        {
                                            string field = (wpUIE as ucLeftRight).Tag.ToString();
                                            var value = (typeof(EXPodoscopic)).GetProperty(field).GetValue(CurrentExam);
                                            if(value != null)
                                            {
                                                if (value.ToString() != string.Empty)
                                                {
                                                    (wpUIE as ucLeftRight).Text = value.ToString();
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }
            // Chooses the initial button set once the texts are filled.
            InitDisplay(EmptyExam);
        }

        /// <summary>
        /// When empty is true it shows btnSave (hide empty items) and leaves the labels as they
        /// are. When it is false it shows btnEdit (show all items) and hides empty labels through
        /// ExamCore.
        /// </summary>
        private void InitDisplay(bool empty)
        {
            if (empty == true)
            {
                btnSave.Visibility = Visibility.Visible;
                btnEdit.Visibility = Visibility.Hidden;
            }
            else
            {
                btnEdit.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Hidden;
                ExamCore.HideShowEmptyLabels(true, tbTabs);
            }
        }

        /// <summary>
        /// Writes a ucLeftRight's text into the EXPodoscopic property named by its Tag, then saves.
        /// That property must exist and accept a string, or reflection throws. UpdateAndSaveScreen
        /// clears keyboard focus, so FocusTextBox is called afterwards to put the caret back in the
        /// box.
        /// </summary>
        private void CommentChanged(object sender)
        {
            string field = (sender as ucLeftRight).Tag.ToString();
            string comment = (sender as ucLeftRight).Text;
            (typeof(EXPodoscopic)).GetProperty(field).SetValue(CurrentExam, comment, null);
            UpdateAndSaveScreen();
            (sender as ucLeftRight).FocusTextBox();
        }

        /// <summary>
        /// Switches to the full view through EditMode.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditMode();
        }

        /// <summary>
        /// Shows all items, empty ones included, and swaps in the hide-empty button. Controls are
        /// enabled only when CanUpdate is true, so an exam from another appointment can be browsed
        /// in full but not changed.
        /// </summary>
        private void EditMode()
        {
            btnSave.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Hidden;
            ExamCore.HideShowEmptyLabels(false, tbTabs);
            if (CanUpdate == true)
            {
                EnableControls();
            }
        }
        /// <summary>
        /// Returns to the compact view, with empty items hidden and controls disabled. The photo
        /// button is shown again after DisableControls hides it, so photos can still be added while
        /// the findings are locked.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            btnSave.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Visible;
            ExamCore.HideShowEmptyLabels(true, tbTabs);
            DisableControls();
            imgPhoto.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The edit/save buttons are hidden on the last tab and shown on every other tab.
        /// </summary>
        private void tbTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as TabControl).SelectedIndex == (sender as TabControl).Items.Count - 1)
            {
                spEditSave.Visibility = Visibility.Hidden;
            }
            else
            {
                spEditSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens a modal print window for this exam alone; the two empty strings mean no comparing
        /// exam.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PrintingWindow prw = new PrintingWindow("podoscopic-exam", CurrentExam.Expo_ID, "", "");
            prw.ShowDialog();
        }

        /// <summary>
        /// Toggles the panel offering print or add-to-queue for the comparison.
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
        /// Shows the version message and stops when Tools.OptionAvailable(30) is false. Otherwise
        /// it prints this exam with ComparingExamID. ShowDialog is modal, so the choice panel hides
        /// only after the print window closes.
        /// </summary>
        private void ucChoice_PrintClicked(object sender)
        {
            if (Tools.OptionAvailable(30) == false)
            {
                LogManager.CapronMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            PrintingWindow prw = new PrintingWindow("podoscopic-exam", CurrentExam.Expo_ID, string.Empty, ComparingExamID);
            prw.ShowDialog();
            ucChoice.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Under the same option check, it queues a comparison print of both exams with their dates
        /// and confirms with a localized message. ComparingExamDate is DateTime.MinValue if it was
        /// never set.
        /// </summary>
        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (Tools.OptionAvailable(30) == false)
            {
                LogManager.CapronMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            PodosatDataProvider.AddToQueue(Tools.CurrentAppointment.Appo_ID, "podoscopic-exam", CurrentExam.Expo_ID, ComparingExamID, CurrentExam.Expo_CreatedDate, ComparingExamDate);
            LogManager.CapronMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "compare-added"), Tools.ProductName, false);
            ucChoice.Visibility = Visibility.Hidden;

        }
        /// <summary>
        /// Set to true by the constructor when it had to insert a new exam.
        /// </summary>
        private bool activateModifyOnLoad;
        #endregion
    }
}
