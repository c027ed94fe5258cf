/*
 * Shows one examination at a time for the current appointment in brdMainContent, switching among
 * six exam kinds from the side menu and keeping CurrentExamType and CurrentExamID in step with
 * what is shown. On load it opens the first exam kind the profile leaves enabled, then marks menu
 * buttons for kinds that already have a saved exam and applies rights and license display. A
 * history panel (secondBorder) lists earlier exams of the current kind. Clicking one puts a second
 * exam control into brdCompare, moves the main exam to grid column 1 and switches it into compare
 * mode until CloseComparison undoes this. Exam controls receive this control in their
 * constructors, and the Open, Clone, ExamDone and CloseComparison methods rebuild or reset the
 * view around them.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Examinations;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelsaLia
{
    /// <summary>
    /// Main examination control
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Last exam viewed
        /// </summary>
        public PodosatDataProvider.ExamType CurrentExamType { get; set; }

        /// <summary>
        /// InitializeComponent must run first so that Layoutroot and its children exist before
        /// MultiLanguageHelper applies the "exam-main" captions to them.
        /// </summary>
        public MainControl()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "exam-main");
        }

        /// <summary>
        /// ID of the exam whose control is in the main area. It is set by the menu and by the
        /// Open*From* methods, sent as the reference when loading history, and used as the target
        /// when cloning. The new-exam button does not change it.
        /// </summary>
        public string CurrentExamID { get; set; }

        /// <summary>
        /// Called when the main menu is clicked
        /// </summary>
        private void MainMenu_MenuClick(object sender)
        {
            // The history panel and any comparison are dropped and the main exam returns to column
            // 0 before another kind is loaded, so a comparison from the previous kind never stays
            // beside the new exam.
            CloseHistory();
            brdCompare.Child = null;
            Grid.SetColumn(this.brdMainContent, 0);
            // The menu item's Name selects the kind. A name not listed here leaves the exam, type
            // and title unchanged, although history and comparison have already been cleared
            // above.
            switch ((sender as PodosatControls.SecondaryControls.Examinations.MenuItem).Name)
            {
                case "btnWalking":
                    {
                        // Loads the latest walking exam of the current appointment. The kind is
                        // then stored in CurrentExamType, which the new-exam button and the
                        // history list read, and the title comes from the "labels" caption family
                        // in the current language.
                        CurrentExamID = PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID);
                        AddWalkingExam(CurrentExamID);

                        CurrentExamType = PodosatDataProvider.ExamType.WALKING;
                        tbSelectedExam.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblExamDeLaMarche");
                        break;
                    }

                case "btnShoes":
                    {
                        CurrentExamID = PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                        AddShoeExam(CurrentExamID);
                        CurrentExamType = PodosatDataProvider.ExamType.SHOES;
                        tbSelectedExam.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblChaussureCaption");
                        break;
                    }

                case "btnPodoscopy":
                    {
                        CurrentExamID = PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID);
                        AddPodoscopicExam(CurrentExamID);
                        CurrentExamType = PodosatDataProvider.ExamType.PODOSCOPIC;
                        tbSelectedExam.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblExamPodoscopique");
                        break;
                    }

                case "btnBack":
                    {
                        // Back and front share one body-exam record, so both cases fetch the ID
                        // with GetLastBodyExam. Only the control differs: DosExam here and
                        // FaceExam in the next case.
                        CurrentExamID = PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                        AddBackExam(CurrentExamID);
                        CurrentExamType = PodosatDataProvider.ExamType.BACK;
                        tbSelectedExam.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblExamDosCaption");
                        break;
                    }

                case "btnFront":
                    {
                        CurrentExamID = PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                        AddFrontExam(CurrentExamID);
                        CurrentExamType = PodosatDataProvider.ExamType.FRONT;
                        tbSelectedExam.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblExamofFace");
                        break;
                    }

                case "btnPlumbLine":
                    {
                        CurrentExamID = PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                        AddPlumblineExam(CurrentExamID);
                        CurrentExamType = PodosatDataProvider.ExamType.PLUMB;
                        tbSelectedExam.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblExamFilaPlomb");
                        break;
                    }
            }
        }

        /// <summary>
        /// When a compare closed is clicked, the border is collapsed
        /// </summary>
        private void thirdClose_Click(object sender, RoutedEventArgs e)
        {
            thirdBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Creating a blank exam needs options 12 and 37. If either is missing, the version message
        /// box is shown and nothing changes.
        /// </summary>
        private void btnNewExam_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable(12) || !Tools.OptionAvailable(37))
            {
                Tools.ShowVersionMessageBox();
                return;
            }

            // Each case opens an exam with an empty ID for the stored kind. CloseHistory follows
            // because the Add methods collapse the history panel but leave mainBorder's widened
            // left margin, which CloseHistory resets to 72. UNKNOWN does nothing.
            switch (CurrentExamType)
            {
                case PodosatDataProvider.ExamType.WALKING:
                    AddWalkingExam(string.Empty);
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.SHOES:
                    AddShoeExam(string.Empty);
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.FRONT:
                    AddFrontExam(string.Empty);
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.BACK:
                    AddBackExam(string.Empty);
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.PODOSCOPIC:
                    AddPodoscopicExam(string.Empty);
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.PLUMB:
                    AddPlumblineExam(string.Empty);
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.UNKNOWN:
                default:
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Walks the "disponible-examinations" captions in the order the provider returns them.
            // A caption counts as enabled when the practitioner's profile has no parameter for its
            // code, or when the value is "true" in any letter case.
            foreach (CustomCaption cc in PodosatDataProvider.GetCaptionsByFamily("disponible-examinations"))
            {
                Parameter param = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, cc.Capt_Code);
                // Captions whose value is anything other than "true" are skipped. Every branch
                // inside breaks, so only the first enabled caption is acted on, and if its code
                // matches none of the six nothing is opened. Example: walking=false, shoes=true,
                // back=true opens only the shoe exam.
                if (param == null || param.Param_Value.ToLower() == "true")
                {
                    if (cc.Capt_Code == "walking")
                    {
                        string examID = PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID);
                        AddWalkingExam(examID);
                        // After the exam control is in place, the matching menu button is clicked
                        // through mExamens, using the same name that MainMenu_MenuClick switches
                        // on.
                        mExamens.ClickButton("btnWalking");
                        break;
                    }
                    else if (cc.Capt_Code == "shoes")
                    {
                        string examID = PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                        AddShoeExam(examID);
                        mExamens.ClickButton("btnShoes");
                        break;
                    }
                    else if (cc.Capt_Code == "frontal")
                    {
                        string examID = PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                        AddFrontExam(examID);
                        mExamens.ClickButton("btnFront");
                        break;
                    }
                    else if (cc.Capt_Code == "podoscopy")
                    {
                        string examID = PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID);
                        AddPodoscopicExam(examID);
                        mExamens.ClickButton("btnPodoscopy");
                        break;
                    }
                    else if (cc.Capt_Code == "plumbline")
                    {
                        string examID = PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                        AddPlumblineExam(examID);
                        mExamens.ClickButton("btnPlumbLine");
                        break;
                    }
                    else if (cc.Capt_Code == "back")
                    {
                        string examID = PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                        AddBackExam(examID);
                        mExamens.ClickButton("btnBack");
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // These run whether or not an exam was opened. Buttons are marked for kinds with saved
            // exams, then the new-exam button and the license banner are set, and finally tooltips
            // are attached.
            SemiActivateButtons();
            ApplyRights();
            ApplyLicense();
            ApplicationHelper.SetToolTip(btn_OpenBurger);
            ApplicationHelper.SetToolTip(btnClose);
            ApplicationHelper.SetToolTip(imbCloseBurger);
        }

        private void ApplyLicense()
        {
            // Option 12 also gates btnNewExam_Click and Oe_Clicked. When it is missing, this
            // screen shows a banner with Tools.VersionMessage.
            if (!Tools.OptionAvailable(12))
            {
                grdLicenseInfo.Visibility = Visibility.Visible;
                tbLicenseInfo.Text = Tools.VersionMessage;
            }
            else
            {
                grdLicenseInfo.Visibility = Visibility.Collapsed;
            }
        }

        public void Next()
        {
            // Forwards to the menu control; mExamens decides which move it makes.
            mExamens.Next();
        }

        private void ApplyRights()
        {
            // With no configuration for the examinations screen, or one without the create right,
            // the new-exam button is hidden. Nothing in this control makes it visible again.
            ProfilScreenConfiguration psc = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);
            if (psc == null || psc.Screen_Create == false)
            {
                btnNewExam.Visibility = Visibility.Collapsed;
            }
        }

        private void SemiActivateButtons()
        {
            // Queries the latest exam of each kind for the current appointment, and a non-empty ID
            // semi-activates that kind's button. A single body exam marks both BACK and FRONT.
            if (!string.IsNullOrEmpty(PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID)))
            {
                mExamens.SemiActivate(PodosatDataProvider.ExamType.WALKING);
            }

            if (!string.IsNullOrEmpty(PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID)))
            {
                mExamens.SemiActivate(PodosatDataProvider.ExamType.BACK);
                mExamens.SemiActivate(PodosatDataProvider.ExamType.FRONT);
            }

            if (!string.IsNullOrEmpty(PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID)))
            {
                mExamens.SemiActivate(PodosatDataProvider.ExamType.PLUMB);
            }

            if (!string.IsNullOrEmpty(PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID)))
            {
                mExamens.SemiActivate(PodosatDataProvider.ExamType.PODOSCOPIC);
            }

            if (!string.IsNullOrEmpty(PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID)))
            {
                mExamens.SemiActivate(PodosatDataProvider.ExamType.SHOES);
            }
        }

        private void burgerClick(object sender, RoutedEventArgs e)
        {
            OpenHistory();
        }

        private void OpenHistory()
        {
            // The panel takes a third of mainBorder's rendered width, and mainBorder is pushed
            // right by that width plus 14. Example: an ActualWidth of 900 gives a 300-wide panel
            // and a left margin of 314.
            secondBorder.Width = mainBorder.ActualWidth / 3;
            secondBorder.Visibility = Visibility.Visible;
            mainBorder.Margin = new Thickness(secondBorder.Width + 14, mainBorder.Margin.Top, mainBorder.Margin.Right, mainBorder.Margin.Bottom);
            // The list is rebuilt each time the panel opens, so it reflects CurrentExamType and
            // CurrentExamID at that moment.
            LoadHistory();

            // Opening the history takes shoe, plumb-line, back and front controls out of compare
            // mode.
            if (brdMainContent.Child is ShoesExam)
            {
                (brdMainContent.Child as ShoesExam).CompareMode = false;
            }
            else if (brdMainContent.Child is PlumbLineExam)
            {
                (brdMainContent.Child as PlumbLineExam).CompareMode = false;
            }
            else if (brdMainContent.Child is DosExam)
            {
                (brdMainContent.Child as DosExam).CompareMode = false;
            }
            else if (brdMainContent.Child is FaceExam)
            {
                (brdMainContent.Child as FaceExam).CompareMode = false;
            }
        }

        private void imbCloseBurger_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseHistory();
        }

        public void CloseHistory()
        {
            // Restores the fixed left margin of 72 used when the panel is closed; the other three
            // margin sides are kept.
            secondBorder.Visibility = Visibility.Collapsed;
            mainBorder.Margin = new Thickness(72, mainBorder.Margin.Top, mainBorder.Margin.Right, mainBorder.Margin.Bottom);
        }

        private void LoadHistory()
        {
            // Cards are cleared first, so repeated calls, including the reload after a deletion,
            // never stack duplicates.
            spPreviousExaminations.Children.Clear();
            // Only groups with at least one exam are shown. Each group carries a Date, an
            // AppointmentID and its own exam list.
            List<ExaminationHistoryVM> res = PodosatDataProvider.GetExaminationHistory(Tools.CurrentPatient.Pati_ID, CurrentExamType, CurrentExamID);
            string appointmentID = "";
            foreach (var item in res.Where(ro => ro.ExaminationList.Count > 0))
            {
                foreach (var exam in item.ExaminationList)
                {
                    // The offset flags depend on the exam's position in its group: all but the
                    // last get a left offset, and all but the first get a right offset. Example
                    // with three exams: first (true, false), middle (true, true), last (false,
                    // true). A lone exam gets (false, false).
                    bool withLeftOffset = item.ExaminationList.IndexOf(exam) < item.ExaminationList.Count - 1;
                    bool withRightOffset = item.ExaminationList.IndexOf(exam) > 0;
                    oldExams oe = new oldExams(exam.ExamID, item.Date.Value, exam.ExamDate, exam.Comment, CurrentExamType, withLeftOffset, withRightOffset, exam.Title, true);
                    oe.Deleted += new oldExams.DeletedEventHandler(Oe_Deleted);
                    // appointmentID holds the previous card's appointment. The first card of a new
                    // appointment gets a 10-unit top gap and later cards of the same appointment
                    // get 1, which groups them visually.
                    if (appointmentID != item.AppointmentID)
                    {
                        oe.Margin = new Thickness(0, 10, 0, 0);
                    }
                    else
                    {
                        oe.Margin = new Thickness(0, 1, 0, 0);
                    }
                    spPreviousExaminations.Children.Add(oe);
                    oe.Clicked += new oldExams.ClickedEventHandler(Oe_Clicked);
                    appointmentID = item.AppointmentID;
                }
            }
        }

        private void Oe_Deleted(oldExams sender)
        {
            // A deleted card triggers a full reload of the list from the provider.
            LoadHistory();
        }

        private void Oe_Clicked(PodosatControls.SecondaryControls.Examinations.oldExams sender)
        {
            // Comparing needs options 12, 37 and 38. Without all three, the version box is shown
            // and the layout is untouched.
            if (!Tools.OptionAvailable(12) || !Tools.OptionAvailable(37) || !Tools.OptionAvailable(38))
            {
                Tools.ShowVersionMessageBox();
                return;
            }

            switch (CurrentExamType)
            {
                case PodosatDataProvider.ExamType.WALKING:
                    // Each case moves the shown exam to column 1 and builds the chosen earlier
                    // exam with a third argument of true, the parameter the Add methods pass as
                    // readOnly. That control goes into brdCompare, and the shown exam is told
                    // which exam and date it is compared with. The cast expects brdMainContent to
                    // hold a control of the kind in CurrentExamType.
                    Grid.SetColumn(this.brdMainContent, 1);
                    MarcheExam me = new MarcheExam(sender.ExamID, this, true);
                    (brdMainContent.Child as MarcheExam).CompareMode = true;
                    (brdMainContent.Child as MarcheExam).ComparingExamID = sender.ExamID;
                    (brdMainContent.Child as MarcheExam).ComparingExamDate = sender.ExamDate;
                    brdCompare.Child = me;
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.SHOES:
                    Grid.SetColumn(this.brdMainContent, 1);
                    ShoesExam se = new ShoesExam(sender.ExamID, this, true);
                    brdCompare.Child = se;
                    (brdMainContent.Child as ShoesExam).CompareMode = true;
                    (brdMainContent.Child as ShoesExam).ComparingExamID = sender.ExamID;
                    (brdMainContent.Child as ShoesExam).ComparingExamDate = sender.ExamDate;
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.FRONT:
                    Grid.SetColumn(this.brdMainContent, 1);
                    FaceExam fe = new FaceExam(sender.ExamID, this, true);
                    // Front and back comparisons also set MakeBigger on the compared control; the
                    // other kinds do not.
                    fe.MakeBigger = true;
                    brdCompare.Child = fe;
                    (brdMainContent.Child as FaceExam).CompareMode = true;
                    (brdMainContent.Child as FaceExam).ComparingExamID = sender.ExamID;
                    (brdMainContent.Child as FaceExam).ComparingExamDate = sender.ExamDate;
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.BACK:
                    Grid.SetColumn(this.brdMainContent, 1);
                    DosExam de = new DosExam(sender.ExamID, this, true);
                    de.MakeBigger = true;
                    brdCompare.Child = de;
                    (brdMainContent.Child as DosExam).CompareMode = true;
                    (brdMainContent.Child as DosExam).ComparingExamID = sender.ExamID;
                    (brdMainContent.Child as DosExam).ComparingExamDate = sender.ExamDate;
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.PLUMB:
                    Grid.SetColumn(this.brdMainContent, 1);
                    PlumbLineExam ple = new PlumbLineExam(sender.ExamID, this, true);
                    brdCompare.Child = ple;
                    (brdMainContent.Child as PlumbLineExam).CompareMode = true;
                    (brdMainContent.Child as PlumbLineExam).ComparingExamID = sender.ExamID;
                    (brdMainContent.Child as PlumbLineExam).ComparingExamDate = sender.ExamDate;
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.PODOSCOPIC:
                    Grid.SetColumn(this.brdMainContent, 1);
                    PodoscopyExam pe = new PodoscopyExam(sender.ExamID, this, true);
                    brdCompare.Child = pe;
                    (brdMainContent.Child as PodoscopyExam).CompareMode = true;
                    (brdMainContent.Child as PodoscopyExam).ComparingExamID = sender.ExamID;
                    (brdMainContent.Child as PodoscopyExam).ComparingExamDate = sender.ExamDate;
                    CloseHistory();
                    break;

                case PodosatDataProvider.ExamType.UNKNOWN:
                default:
                    break;
            }
            // This runs after the switch, so it overrides the left margin of 72 that CloseHistory
            // set in each case. While comparing, margin and border thickness are both 0; this also
            // applies for UNKNOWN.
            mainBorder.Margin = new Thickness(0);
            mainBorder.BorderThickness = new Thickness(0);
        }

        public void ExamDone(PodosatDataProvider.ExamType et)
        {
            // Marks the given kind's menu button semi-active. SemiActivateButtons gives the same
            // state at load to kinds that already have a saved exam.
            mExamens.SemiActivate(et);
        }

        public void CloseComparison(string examType)
        {
            // Closing the history resets mainBorder's left margin to 72. The compared control is
            // then removed, InvalidateVisual asks WPF to re-render the empty border, and the main
            // exam returns to column 0.
            CloseHistory();
            brdCompare.Child = null;
            brdCompare.InvalidateVisual();

            Grid.SetColumn(this.brdMainContent, 0);

            // The main exam leaves compare mode according to the control actually shown, for
            // each of the six exam kinds.
            if (brdMainContent.Child is MarcheExam)
                (brdMainContent.Child as MarcheExam).CompareMode = false;
            else if (brdMainContent.Child is ShoesExam)
                (brdMainContent.Child as ShoesExam).CompareMode = false;
            else if (brdMainContent.Child is PodoscopyExam)
                (brdMainContent.Child as PodoscopyExam).CompareMode = false;
            else if (brdMainContent.Child is PlumbLineExam)
                (brdMainContent.Child as PlumbLineExam).CompareMode = false;
            else if (brdMainContent.Child is DosExam)
                (brdMainContent.Child as DosExam).CompareMode = false;
            else if (brdMainContent.Child is FaceExam)
                (brdMainContent.Child as FaceExam).CompareMode = false;
        }

        public void OpenHistoryExtern()
        {
            // Opens the history panel and drops any comparison, returning the main exam to column
            // 0.
            OpenHistory();
            brdCompare.Child = null;
            brdCompare.InvalidateVisual();

            Grid.SetColumn(this.brdMainContent, 0);
        }

        public void AddWalkingExam(string walkingID, bool readOnly = false)
        {
            // The old control is detached before the new one is built, so the border never holds
            // two. The burger border and open button are shown and secondBorder and thirdBorder
            // are collapsed; every Add method repeats these steps for its own control. readOnly
            // defaults to false.
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;
            MarcheExam me = new MarcheExam(walkingID, this, readOnly);
            brdMainContent.Child = me;
            secondBorder.Visibility = Visibility.Collapsed;
            thirdBorder.Visibility = Visibility.Collapsed;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        public void OpenWalkingExamFromWalkingExamScreen(string examID)
        {
            // Reloads a given walking exam: history closed, CurrentExamID updated, comparison
            // removed, control rebuilt and returned to column 0. The clone method calls this after
            // a successful copy so the copied data is shown.
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddWalkingExam(examID);
            Grid.SetColumn(this.brdMainContent, 0);
        }

        internal void CloneWalkingExamination(string fromID)
        {
            // Cloning writes into the exam now shown, so it is allowed only when that exam belongs
            // to the current appointment; otherwise the "can-not-clone-exam" message appears. The
            // record checked is found by CurrentExamID, not by fromID.
            if (PodosatDataProvider.GetMarcheExamByID(CurrentExamID).Exma_AppointmentID == Tools.CurrentAppointment.Appo_ID)
            {
                // The user must answer Yes; any other answer leaves the data alone. The provider
                // copies fromID into CurrentExamID under the current practitioner. A false result
                // shows the generic unexpected-error message.
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.CloneWalkingExamination(fromID, CurrentExamID, Tools.CurrentPrat.Prac_ID))
                    {
                        OpenWalkingExamFromWalkingExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-clone-exam"), Tools.ProductName);
            }
        }

        public void AddShoeExam(string shoeID, bool readOnly = false)
        {
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;
            ShoesExam me = new ShoesExam(shoeID, this, readOnly);
            brdMainContent.Child = me;
            secondBorder.Visibility = Visibility.Collapsed;
            thirdBorder.Visibility = Visibility.Collapsed;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        public void OpenShoeExamFromShoeExamScreen(string examID)
        {
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddShoeExam(examID);
            Grid.SetColumn(this.brdMainContent, 0);
        }

        internal void CloneShoeExamination(string fromID)
        {
            // Same flow as walking cloning, using the shoe record's appointment ID and the shoe
            // clone and reopen methods.
            if (PodosatDataProvider.GetShoeExamByID(CurrentExamID).Exsh_AppointmentID == Tools.CurrentAppointment.Appo_ID)
            {
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.CloneShoeExamination(fromID, CurrentExamID, Tools.CurrentPrat.Prac_ID))
                    {
                        OpenShoeExamFromShoeExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-clone-exam"), Tools.ProductName);
            }
        }

        /// <summary>
        /// Same steps as AddWalkingExam with a PodoscopyExam; shoeID carries the podoscopy exam's
        /// ID.
        /// </summary>
        public void AddPodoscopicExam(string shoeID, bool readOnly = false)
        {
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;
            PodoscopyExam me = new PodoscopyExam(shoeID, this, readOnly);
            brdMainContent.Child = me;
            secondBorder.Visibility = Visibility.Collapsed;
            thirdBorder.Visibility = Visibility.Collapsed;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        internal void ClonePodoscopicExamination(string fromID)
        {
            // Same check and confirmation as the other clone methods, applied to the podoscopy
            // record. Success reopens through OpenPodoscopicExamFromShoeExamScreen.
            if (PodosatDataProvider.GetPodoscopyExamByID(CurrentExamID).Expo_AppointmentID == Tools.CurrentAppointment.Appo_ID)
            {
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.ClonePodoscopicExamination(fromID, CurrentExamID, Tools.CurrentPrat.Prac_ID))
                    {
                        OpenPodoscopicExamFromShoeExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-clone-exam"), Tools.ProductName);
            }
        }

        public void OpenPodoscopicExamFromShoeExamScreen(string examID)
        {
            // Reloads a podoscopy exam the way OpenWalkingExamFromWalkingExamScreen reloads a
            // walking one.
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddPodoscopicExam(examID);
            Grid.SetColumn(this.brdMainContent, 0);
        }

        public void AddPlumblineExam(string shoeID, bool readOnly = false)
        {
            // PlumbLineExam variant of AddWalkingExam; shoeID here is the plumb-line exam's ID.
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;
            PlumbLineExam me = new PlumbLineExam(shoeID, this, readOnly);
            brdMainContent.Child = me;
            secondBorder.Visibility = Visibility.Collapsed;
            thirdBorder.Visibility = Visibility.Collapsed;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        internal void ClonePlumblineExamination(string fromID)
        {
            // Plumb-line variant of the clone flow: checks the plumb-line record's appointment,
            // asks for confirmation, clones and reopens.
            if (PodosatDataProvider.GetPlumbLineExamByID(CurrentExamID).Expl_AppointmentID == Tools.CurrentAppointment.Appo_ID)
            {
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.ClonePlumblineExamination(fromID, CurrentExamID, Tools.CurrentPrat.Prac_ID))
                    {
                        OpenPlumblineExamFromShoeExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-clone-exam"), Tools.ProductName);
            }
        }

        public void OpenPlumblineExamFromShoeExamScreen(string examID)
        {
            // Reopens a plumb-line exam by ID, resetting history, comparison and column like the
            // other Open methods.
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddPlumblineExam(examID);
            Grid.SetColumn(this.brdMainContent, 0);
        }

        public void AddBackExam(string examID, bool readOnly = false)
        {
            // DosExam variant of the Add methods. The ID is a body-exam ID, shared with the front
            // view.
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;
            DosExam me = new DosExam(examID, this, readOnly);
            brdMainContent.Child = me;
            secondBorder.Visibility = Visibility.Collapsed;
            thirdBorder.Visibility = Visibility.Collapsed;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        internal void CloneBackExamination(string fromID)
        {
            // Back and front both check and clone the body-exam record, so cloning from either
            // view copies the same record; only the view reopened afterwards differs.
            if (PodosatDataProvider.GetBodyExamByID(CurrentExamID).Exbo_AppointmentID == Tools.CurrentAppointment.Appo_ID)
            {
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.CloneBodyExamination(fromID, CurrentExamID, Tools.CurrentPrat.Prac_ID))
                    {
                        OpenBackExamFromBackExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-clone-exam"), Tools.ProductName);
            }
        }

        public void OpenBackExamFromBackExamScreen(string examID)
        {
            // Reopens the body exam in the back view.
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddBackExam(examID);
            Grid.SetColumn(this.brdMainContent, 0);
        }

        public void AddFrontExam(string examID, bool readOnly = false)
        {
            // FaceExam variant; it takes the same body-exam ID as AddBackExam.
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;
            FaceExam me = new FaceExam(examID, this, readOnly);
            brdMainContent.Child = me;
            secondBorder.Visibility = Visibility.Collapsed;
            thirdBorder.Visibility = Visibility.Collapsed;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        internal void CloneFrontExamination(string fromID)
        {
            // Front variant of the body-exam clone; success reopens the front view.
            if (PodosatDataProvider.GetBodyExamByID(CurrentExamID).Exbo_AppointmentID == Tools.CurrentAppointment.Appo_ID)
            {
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.CloneBodyExamination(fromID, CurrentExamID, Tools.CurrentPrat.Prac_ID))
                    {
                        OpenFrontExamFromFrontExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-clone-exam"), Tools.ProductName);
            }
        }

        public void OpenFrontExamFromFrontExamScreen(string examID)
        {
            // Reopens the body exam in the front view, resetting history, comparison and column.
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddFrontExam(examID);
            Grid.SetColumn(this.brdMainContent, 0);
        }
    }
}
