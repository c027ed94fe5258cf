/*
 * Runs a protocoled-examination screen for the current appointment. On load it builds header
 * presenters from the data provider, lists the patient's other appointments as history items,
 * collapses the history panel, and applies edit rights, validator display and licensing. Clicking
 * a header fills the question stack with child presenters and stores its ID in selectedHeaderID.
 * Each child score change refreshes that header's score and coefficient, records the current
 * practitioner as updater and locks the consultation. The reset button uses selectedHeaderID to
 * decide between resetting every examination and only the selected one.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.ProtocoloedExaminations;
using PodosatControls.SecondaryControls.Validation;
using static PodosatControls.Tools;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatProtocoledExaminations
{
    public partial class ucMain : UserControl
    {
        public string PatientID { get; set; }
        /// <summary>
        /// Passed to each child presenter created in Header_Click; collapsing and expanding both
        /// reset it, and every shown child, to Default.
        /// </summary>
        public PEChildPresenterDisplayMode Mode { get; set; } = PEChildPresenterDisplayMode.Default;

        /// <summary>
        /// Kept in step with spHeaders.Children: LoadHeaders clears both and refills them together.
        /// </summary>
        private List<EPHeaderPresenter> headerPresenters = new List<EPHeaderPresenter>();
        /// <summary>
        /// Null means no header chosen, which makes btnReinit_Click reset all examinations; set by
        /// Header_Click and cleared by every LoadHeaders call.
        /// </summary>
        private string selectedHeaderID;

        /// <summary>
        /// Read once at construction; ApplyRights treats null the same as a missing edit right.
        /// </summary>
        private ProfilScreenConfiguration right = Tools.GetScreenRight(ScreenTypes.ProtocoledExaminations);
        /// <summary>
        /// Filled only while empty, so it keeps the ActualWidth values captured on the first header
        /// click even after headers are reloaded.
        /// </summary>
        private List<double> headerWidths = new List<double>();

        public ucMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Headers are loaded before CollapseHistory so ReinitHeaders has presenters to walk.
        /// ManageValidationRules runs after collapsing and changes only brdRight's bottom margin,
        /// so the collapsed left offset of 490 survives.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "ProtocoledExamensMain");
            LoadHeaders();
            ShowHistory();
            CollapseHistory();
            ApplyRights();
            ManageValidationRules();
            ApplyLicense();
            ApplicationHelper.SetToolTip(imgCloseHistory);
            ApplicationHelper.SetToolTip(imgPrint);
        }

        /// <summary>
        /// Without option 14 the licence message is shown and the reset button hidden; LoadHeaders
        /// also leaves headers without click or print handlers in that case.
        /// </summary>
        private void ApplyLicense()
        {
            if (!Tools.OptionAvailable(14))
            {
                grdLicenseInfo.Visibility = Visibility.Visible;
                tbLicenseInfo.Text = Tools.VersionMessage;
                btnReinit.Visibility = Visibility.Hidden;
                return;
            }
            grdLicenseInfo.Visibility = Visibility.Hidden;
        }

        private void ManageValidationRules()
        {
            // The creator null check short-circuits before the practitioner lookup. The validator
            // appears only when a non-admin created the exam and the current user has the admin
            // profile; the bottom margin of 65 leaves room for it under brdRight.
            if (Tools.CurrentAppointment.Appo_ProtocoledExamICreatedBy != null && PodosatDataProvider.GetPractitionerByID(Tools.CurrentAppointment.Appo_ProtocoledExamICreatedBy).Prac_ProfilID != Tools.AdminProfilID
                && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                brdRight.Margin = new Thickness(brdRight.Margin.Left, brdRight.Margin.Top, brdRight.Margin.Right, 65);
                cvValidator.Visibility = Visibility.Visible;
                cvValidator.CreatedUserID = Tools.CurrentAppointment.Appo_ProtocoledExamICreatedBy;
                cvValidator.UpdatedUserID = Tools.CurrentAppointment.Appo_ProtocoledExamUpdatedBy;
                cvValidator.ValidatedUserID = Tools.CurrentAppointment.Appo_ProtocoloedExamValidatedBy;
            }
        }

        /// <summary>
        /// Writes the current practitioner into the validator slot, passing an empty updater, then
        /// reloads CurrentAppointment so later reads of its creator, updater and validator IDs see
        /// the stored values.
        /// </summary>
        private void cvValidator_Validated(Object sender)
        {
            PodosatDataProvider.UpdateAppointmentValidation(Tools.CurrentAppointment.Appo_ID, string.Empty, Tools.CurrentPrat.Prac_ID);
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
            Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(Tools.CurrentAppointment.Appo_ID);
        }

        private void cvValidator_Next(object sender)
        {
            Tools.NextConsultationItem();
        }

        /// <summary>
        /// Hides the reset border when rights are missing or Screen_Edit is false; otherwise its
        /// visibility is left unchanged.
        /// </summary>
        private void ApplyRights()
        {
            if (right == null || right.Screen_Edit == false)
            {
                brdReset.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Collapsed layout: the left panel is 50 wide and the middle and right borders start at 75
        /// and 490. brdRight's bottom margin is 65 when the validator is visible and 10 otherwise.
        /// </summary>
        private void CollapseHistory()
        {
            brdLeft.Width = 50;
            brdRight.Margin = new Thickness(490, 10, 10, cvValidator.Visibility == Visibility.Visible ? 65 : 10);
            brdMiddle.Margin = new Thickness(75, 10, 10, 10);
            tbPreviousExamens.Visibility = Visibility.Hidden;
            imgBurger.Margin = new Thickness(0, 8, 8, 0);
            svHistoryItems.Visibility = Visibility.Hidden;
            ReinitHeaders();
            brdHistory.Visibility = Visibility.Hidden;
            imgCloseHistory.Visibility = Visibility.Hidden;
            imgBurger.Visibility = Visibility.Visible;
            Mode = PEChildPresenterDisplayMode.Default;
            foreach (EPChildPresenter child in spQuestions.Children)
            {
                child.Mode = PEChildPresenterDisplayMode.Default;
            }
        }

        /// <summary>
        /// Each offset moves by the left panel's extra width: 400 - 50 = 350, so 490 becomes 840
        /// and 75 becomes 425. A NaN width lets the stretched header viewer size itself.
        /// </summary>
        private void ExpandHistory()
        {
            brdLeft.Width = 400;
            brdRight.Margin = new Thickness(840, 10, 10, cvValidator.Visibility == Visibility.Visible ? 65 : 10);
            brdMiddle.Margin = new Thickness(425, 10, 10, 10);
            tbPreviousExamens.Visibility = Visibility.Visible;
            imgBurger.Margin = new Thickness(0, 8, 8, 0);
            svHistoryItems.Visibility = Visibility.Visible;
            swHeaders.HorizontalAlignment = HorizontalAlignment.Stretch;
            swHeaders.Width = double.NaN;
            ReinitHeaders();
            Mode = PEChildPresenterDisplayMode.Default;
            foreach (EPChildPresenter child in spQuestions.Children)
            {
                child.Mode = PEChildPresenterDisplayMode.Default;
            }
        }

        /// <summary>
        /// Clears Active on every header while remembering the last active one, then reactivates
        /// only that one. If several were active, only the last in child order stays active.
        /// </summary>
        private void ReinitHeaders()
        {
            swHeaders.Visibility = Visibility.Visible;
            swHeaders.Margin = new Thickness(0, 0, 0, 10);

            EPHeaderPresenter activeHeader = null;

            foreach (EPHeaderPresenter child in spHeaders.Children)
            {
                if (child.Active) activeHeader = child;
                child.Active = false;
            }

            if (activeHeader != null) activeHeader.Active = true;


        }

        /// <summary>
        /// svHistoryItems is hidden again here, overriding the visibility ExpandHistory just set,
        /// while brdHistory and the close icon replace the burger icon.
        /// </summary>
        private void imgBurger_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExpandHistory();
            brdHistory.Visibility = Visibility.Visible;
            svHistoryItems.Visibility = Visibility.Hidden;
            imgBurger.Visibility = Visibility.Hidden;
            imgCloseHistory.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fetches the current patient's appointments, passing the current appointment ID. Each one
        /// becomes a HistoryPresenter whose NeedsRefresh event reloads the headers.
        /// </summary>
        private void ShowHistory()
        {
            var appointments = PodosatDataProvider.GetAppointmensOfPatient(Tools.CurrentPatient.Pati_ID, Tools.CurrentAppointment.Appo_ID);
            foreach (var appointment in appointments)
            {
                HistoryPresenter hp = new HistoryPresenter(appointment.Appo_ID);
                hp.Margin = new Thickness(10, 5, 10, 5);
                hp.NeedsRefresh += Hp_NeedsRefresh;
                spHistory.Children.Add(hp);
            }
        }

        /// <summary>
        /// Reloading headers also clears selectedHeaderID; the question stack is left as it is.
        /// </summary>
        private void Hp_NeedsRefresh(object sender)
        {
            LoadHeaders();
        }

        /// <summary>
        /// Builds every header presenter from scratch, so earlier Active states and handlers on the
        /// old presenters are dropped.
        /// </summary>
        private void LoadHeaders()
        {
            var headers = PodosatDataProvider.GetEPHeaders(Tools.CurrentLanguage, Tools.CurrentAppointment.Appo_ID);

            headerPresenters.Clear();
            spHeaders.Children.Clear();

            foreach (var header in headers)
            {
                // Colours follow header position, falling back to the first colour past the
                // palette's end: with three colours, headers 0–2 get colours 0–2 and header 3 gets
                // colour 0.
                String color = Tools.StaticColors[0];
                if (headers.IndexOf(header) < Tools.StaticColors.Count) color = Tools.StaticColors[headers.IndexOf(header)];
                EPHeaderPresenter hp = new EPHeaderPresenter(header, color);
                if (Tools.OptionAvailable(14))
                {
                    hp.Click += Header_Click;
                    hp.Print += Header_Print;
                }
                spHeaders.Children.Add(hp);
                headerPresenters.Add(hp);
            }
            // The presenters were just recreated, so no header counts as selected.
            selectedHeaderID = null;
        }

        /// <summary>
        /// Opens a modal print window for the header's code and blocks until it is closed.
        /// </summary>
        private void Header_Print(string code)
        {
            LanbeTo.ClientPart.PrintingWindow pw = new LanbeTo.ClientPart.PrintingWindow(code, string.Empty,
                string.Empty, "");
            pw.ShowDialog();
        }

        private void Header_Click(object sender)
        {
            if (headerWidths.Count == 0)
            {
                foreach (EPHeaderPresenter header in spHeaders.Children)
                {
                    headerWidths.Add(header.ActualWidth);
                }
            }

            // Callers pass an EPHeaderPresenter; btnReinit_Click also calls this directly after
            // reloading headers.
            var hp = sender as EPHeaderPresenter;

            var children = PodosatDataProvider.GetEPChildren(Tools.CurrentLanguage, hp.HeaderID);
            spQuestions.Children.Clear();

            foreach (var child in children)
            {
                // Children get the current Mode so new questions match the panel's display state.
                EPChildPresenter cp = new EPChildPresenter(child, Mode);
                cp.ScoreChanged += Cp_ScoreChanged;
                spQuestions.Children.Add(cp);
            }
            tbCurrentExamen.Text = hp.Display;
            selectedHeaderID = hp.HeaderID;
            (sender as EPHeaderPresenter).Active = true;
            scvQuestions.ScrollToTop();
        }

        /// <summary>
        /// The header ID comes from the changed child's data, so score and coefficient are
        /// refreshed on that header even when another one is shown.
        /// </summary>
        private void Cp_ScoreChanged(object sender)
        {
            GetScore((sender as EPChildPresenter).CurrentChild.Prec_HeaderID);
            GetCoef((sender as EPChildPresenter).CurrentChild.Prec_HeaderID);
            // Records the current practitioner as updater with an empty validator argument,
            // mirrors this in the validator control, then locks the consultation.
            PodosatDataProvider.UpdateAppointmentValidation(Tools.CurrentAppointment.Appo_ID, Tools.CurrentPrat.Prac_ID, string.Empty);
            cvValidator.UpdatedUserID = Tools.CurrentPrat.Prac_ID;
            PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        private void GetCoef(string headerID)
        {
            String coef = PodosatDataProvider.GetResponseCoef(headerID, Tools.CurrentAppointment.Appo_ID);
            // There is no early exit, so every header with a matching ID receives the coefficient.
            foreach (EPHeaderPresenter hp in spHeaders.Children)
            {
                if (hp.HeaderID == headerID)
                {
                    hp.AnswerCoef = coef;
                }
            }
        }

        private void GetScore(string headerID)
        {
            var score = PodosatDataProvider.GetCalculatedScoreOfEPHeader(headerID, Tools.CurrentAppointment.Appo_ID);

            // Every header with a matching ID receives the recalculated score, as in GetCoef.
            foreach (EPHeaderPresenter hp in spHeaders.Children)
            {
                if (hp.HeaderID == headerID)
                {
                    hp.CalculatedScore = score;
                }
            }
        }

        private void brdMiddle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// CollapseHistory then hides svHistoryItems again, so the collapsed layout is the final
        /// state.
        /// </summary>
        private void imgCloseHistory_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            brdHistory.Visibility = Visibility.Hidden;
            svHistoryItems.Visibility = Visibility.Visible;
            imgCloseHistory.Visibility = Visibility.Hidden;
            imgBurger.Visibility = Visibility.Visible;
            CollapseHistory();
        }

        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            // With no header selected, the reset passes a null or empty ID and the
            // all-examinations message is shown.
            if (string.IsNullOrEmpty(selectedHeaderID))
            {
                var rep = LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "resetAllExaminations"), "Cadélio", true);
                if (rep == MessageBoxResult.Yes)
                {
                    PodosatDataProvider.ResetProtocoledExamination(Tools.CurrentAppointment.Appo_ID, selectedHeaderID);
                    LoadHeaders();
                    // After a full reset the first header is opened so the question stack shows
                    // fresh data.
                    Header_Click(spHeaders.Children[0] as EPHeaderPresenter);
                    PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
                    return;
                }
            }
            else
            {
                var rep = LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "resetSelectedExamination"), "Cadélio", true);
                if (rep == MessageBoxResult.Yes)
                {
                    // The ID is copied because LoadHeaders clears selectedHeaderID.
                    var headerID = selectedHeaderID;
                    PodosatDataProvider.ResetProtocoledExamination(Tools.CurrentAppointment.Appo_ID, selectedHeaderID);
                    LoadHeaders();
                    PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
                    // The new presenters are searched by ID to reopen the examination that was
                    // just reset.
                    foreach (EPHeaderPresenter header in spHeaders.Children)
                    {
                        if (header.HeaderID == headerID)
                        {
                            Header_Click(header);
                            return;
                        }
                    }
                }
            }
        }

        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the fixed code "all-protocoled" to print every examination in one modal window.
            LanbeTo.ClientPart.PrintingWindow pw = new LanbeTo.ClientPart.PrintingWindow("all-protocoled", string.Empty,
                             string.Empty, "");
            pw.ShowDialog();
        }
    }
}
