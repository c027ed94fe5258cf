/*
 * Hosts one pedicure examination view (PedicurieExam) in brdMainContent, a slide-in history panel
 * (secondBorder) listing earlier exams, and a comparison pane (brdCompare). On load, the control
 * shows the last pedicure exam of the current appointment. The new-exam button and the left menu
 * replace the hosted exam through AddPedicuryExam. Clicking a history entry puts a read-only exam
 * in brdCompare, moves the main exam to grid column 1 and sets its CompareMode, and
 * CloseComparison and OpenHistoryExtern undo that layout. CurrentExamID is shared by the menu, the
 * history query and cloning, and license options gate creating and comparing exams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Examinations;
using PodosatControls.SecondaryControls.Pedicury;
using PodosatLogManager;
using static P7DataCenter.PodosatDataProvider;
using static PodosatControls.Tools;

namespace PodosatPedicuryModul
{
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Set by the menu click and by OpenPedicuryExamFromShoeExamScreen; the history query
        /// receives it, and cloning uses it as the target exam.
        /// </summary>
        public string CurrentExamID { get; set; }
        public ExamType CurrentExamType { get; set; }

        public MainControl()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "exam-main");
        }

        // Top level buttons click...
        private void btnNewExam_Click(object sender, RoutedEventArgs e)
        {
            // Both the pedicure application option and the examination table option must be
            // available; otherwise a version message is shown and no exam view is created.
            if (!OptionAvailable((int)LicApplication.ExamPedicurie) || !OptionAvailable((int)LicDatabase.TableExamination_Spec))
            {
                ShowVersionMessageBox();
                return;
            }
            // The empty ID is the same value UserControl_Loaded checks for when the appointment
            // has no exam yet.
            AddPedicuryExam(string.Empty);
            CloseHistory();
        }

        // Left menu main button click management...
        private void MainMenu_MenuClick(object sender)
        {
            CloseHistory();
            // Clearing the comparison pane and returning to column 0 means a menu switch never
            // leaves the comparison layout in place.
            brdCompare.Child = null;
            Grid.SetColumn(brdMainContent, 0);
            if ((sender as PodosatControls.SecondaryControls.Examinations.MenuItem).Name == "btnPedicury")
            {
                CurrentExamID = GetLastPedicurieExam(CurrentAppointment.Appo_ID);
                AddPedicuryExam(CurrentExamID);
                CurrentExamType = ExamType.Spec;
                tbSelectedExam.Text = GetCaptionByFamilyAndCode(CurrentLanguage, "labels", "lblPedicurieMenu");
            }
        }

        #region Burger
        /// <summary>
        /// Read once, when the control is constructed; UserControl_Loaded hides the new-exam button
        /// from it.
        /// </summary>
        ProfilScreenConfiguration right = GetScreenRight(Tools.ScreenTypes.Spec);
        private void burgerClick(object sender, RoutedEventArgs e)
        {
            OpenHistory();
        }

        private void OpenHistory()
        {
            // The panel takes a third of the main border's current width, and the main margin is
            // pushed right by that width plus 14; for example, an ActualWidth of 900 gives a
            // 300-wide panel and a left margin of 314.
            secondBorder.Width = mainBorder.ActualWidth / 3;
            secondBorder.Visibility = Visibility.Visible;
            mainBorder.Margin = new Thickness(
                secondBorder.Width + 14,
                mainBorder.Margin.Top,
                mainBorder.Margin.Right,
                mainBorder.Margin.Bottom);
            LoadHistory();
        }

        private void imbCloseBurger_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseHistory();
        }
        #endregion

        public void CloseHistory()
        {
            // Restores the fixed left margin of 72 and hides the comparison pane, but leaves its
            // child in place.
            secondBorder.Visibility = Visibility.Hidden;
            mainBorder.Margin = new Thickness(
                72,
                mainBorder.Margin.Top,
                mainBorder.Margin.Right,
                mainBorder.Margin.Bottom);
            brdCompare.Visibility = Visibility.Hidden;
        }

        private void LoadHistory()
        {
            // The list is rebuilt from scratch on each call, including after a deletion, so
            // entries are not duplicated.
            spPreviousExaminations.Children.Clear();

            // ****** GROUP EXAMS FOR EACH APPOINTMENT *********
            List<ExaminationHistoryVM> groupedExams = GetExaminationHistory(CurrentPatient.Pati_ID, ExamType.Spec, CurrentExamID);
            string appID = "";
            // Groups without exams add nothing.
            foreach (ExaminationHistoryVM group in groupedExams.Where(ro => ro.ExaminationList.Count > 0))
            {
                foreach (ExaminationVM exam in group.ExaminationList)
                {
                    // Navigation follows position within the appointment's list: with 3 exams, the
                    // first has next only, the middle has both, and the last has previous only.
                    bool enableNext = group.ExaminationList.IndexOf(exam) < group.ExaminationList.Count - 1;
                    bool enablePrev = group.ExaminationList.IndexOf(exam) > 0;

                    oldExams oExams = new oldExams(exam.ExamID, group.Date.Value, exam.ExamDate, exam.Comment, ExamType.Spec, enableNext, enablePrev, exam.Title);

                    oExams.Deleted += Oe_Deleted;

                    // appID holds the previous entry's appointment, so the first exam of each
                    // appointment block gets a 10-unit top gap and the following ones get 1.
                    if (appID != group.AppointmentID)
                    {
                        oExams.Margin = new Thickness(0, 10, 0, 0);
                    }
                    else
                    {
                        oExams.Margin = new Thickness(0, 1, 0, 0);
                    }
                    spPreviousExaminations.Children.Add(oExams);

                    oExams.Clicked += Oe_Clicked;

                    appID = group.AppointmentID;
                }
            }
        }

        /// <summary>
        /// Rebuilds the history after a deletion and hides the comparison pane.
        /// </summary>
        private void Oe_Deleted(oldExams sender)
        {
            LoadHistory();
            brdCompare.Visibility = Visibility.Hidden;
        }

        // Previous exams history management...
        private void Oe_Clicked(oldExams sender)
        {
            // Comparing also needs the profile-management feature on top of the two creation
            // options.
            if (!OptionAvailable((int)LicApplication.ExamPedicurie) || !OptionAvailable((int)LicDatabase.TableExamination_Spec) || !OptionAvailable((int)LicFeature.ProfilManagement))
            {
                ShowVersionMessageBox();
                return;
            }

            Grid.SetColumn(brdMainContent, 1);

            // The third argument is the readOnly flag, as in AddPedicuryExam, so the compared exam
            // cannot be edited.
            PedicurieExam comparedExam = new PedicurieExam(sender.ExamID, this, true);
            brdCompare.Child = comparedExam;
            (brdMainContent.Child as PedicurieExam).CompareMode = true;
            (brdMainContent.Child as PedicurieExam).ComparingExamID = sender.ExamID;
            (brdMainContent.Child as PedicurieExam).ComparingExamDate = sender.ExamDate;
            // CloseHistory resets the margin to 72 and hides brdCompare, so the three following
            // lines must come after it to zero the margin and show the pane again.
            CloseHistory();
            mainBorder.Margin = new Thickness(0);
            mainBorder.BorderThickness = new Thickness(0);
            brdCompare.Visibility = Visibility.Visible;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-empty ID means the appointment already has a pedicure exam, and the menu
            // button is then shown semi-active.
            string shoeID = GetLastPedicurieExam(CurrentAppointment.Appo_ID);
            AddPedicuryExam(shoeID);
            if (!string.IsNullOrEmpty(shoeID))
            {
                mExamens.SemiActivateButton("btnPedicury");
            }

            // The button is hidden when there are no rights or Screen_Create is explicitly false;
            // when Screen_Create has no value, the button stays visible.
            if (right == null ||
                (right.Screen_Create.HasValue && !right.Screen_Create.Value))
            {
                btnNewExam.Visibility = Visibility.Hidden;
            }
            ApplyLicense();

            ApplicationHelper.SetToolTip(btn_OpenBurger);
            ApplicationHelper.SetToolTip(btnClose);
            ApplicationHelper.SetToolTip(imgCloseBurger);
        }

        private void ApplyLicense()
        {
            // Only the application option is checked here; when it is missing, the banner shows
            // VersionMessage.
            if (!OptionAvailable((int)LicApplication.ExamPedicurie))
            {
                grdLicenseInfo.Visibility = Visibility.Visible;
                tbLicenseInfo.Text = VersionMessage;
            }
            else
            {
                grdLicenseInfo.Visibility = Visibility.Hidden;
            }
        }

        public void CloseComparison(string examType)
        {
            CloseHistory();
            brdCompare.Child = null;
            brdCompare.InvalidateVisual();
            Grid.SetColumn(brdMainContent, 0);

            // Only "pedicury" turns CompareMode off; for any other value the hosted exam keeps it.
            if (examType == "pedicury")
            {
                (brdMainContent.Child as PedicurieExam).CompareMode = false;
            }
            brdCompare.Visibility = Visibility.Hidden;
        }

        public void OpenHistoryExtern()
        {
            OpenHistory();
            brdCompare.Child = null;
            brdCompare.InvalidateVisual();
            Grid.SetColumn(brdMainContent, 0);
            brdCompare.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Replaces the hosted exam, hides the history and third panels, and shows the burger
        /// button; the left margin is not reset here, which is why callers also call CloseHistory.
        /// </summary>
        public void AddPedicuryExam(string shoeID, bool readOnly = false)
        {
            // Left menu management...
            brdMainContent.Child = null;
            brdMainContent.InvalidateVisual();
            BorderBurger2.Visibility = Visibility.Visible;

            PedicurieExam exam = new PedicurieExam(shoeID, this,readOnly);
            brdMainContent.Child = exam;

            secondBorder.Visibility = Visibility.Hidden;
            thirdBorder.Visibility = Visibility.Hidden;
            btn_OpenBurger.Visibility = Visibility.Visible;
        }

        private void thirdClose_Click(object sender, RoutedEventArgs e)
        {
            thirdBorder.Visibility = Visibility.Hidden;
        }

        internal void ClonePedicuriyExamination(string fromID)
        {
            // Cloning is allowed only when the current exam belongs to the current appointment,
            // and it needs a Yes confirmation. It copies fromID into CurrentExamID for the current
            // practitioner and reopens the exam on success; a false result shows the
            // unexpected-error message.
            if (PodosatDataProvider.GetPedicurieExamByID(CurrentExamID).Exsp_AppointmentID == CurrentAppointment.Appo_ID)
            {
                if (LogManager.TorravexMessageBox(GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "clon-exam"), "Cadélio", true) == MessageBoxResult.Yes)
                {
                    if (PodosatDataProvider.ClonePedicuryExamination(fromID, CurrentExamID, CurrentPrat.Prac_ID))
                    {
                        OpenPedicuryExamFromShoeExamScreen(CurrentExamID);
                    }
                    else
                    {
                        LogManager.TorravexMessageBox(UnExpectedErrorMessage, ProductName, false);
                    }
                }
            }
            else
            {
                LogManager.TorravexMessageBox(GetCaptionByFamilyAndCode(CurrentLanguage,"messages","can-not-clone-exam"), ProductName, false);
            }
        }

        /// <summary>
        /// Tears down history and comparison and updates CurrentExamID before the exam is rebuilt,
        /// so later clones and history queries target it.
        /// </summary>
        public void OpenPedicuryExamFromShoeExamScreen(string examID)
        {
            CloseHistory();
            CurrentExamID = examID;
            brdCompare.Child = null;
            AddPedicuryExam(examID);
            Grid.SetColumn(brdMainContent, 0);
        }

    }
}
