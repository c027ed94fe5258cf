/*
 * Provides a search-and-edit page for translated captions: typing in the editable combo box first
 * looks for a match among the captions already loaded, and if none is found it waits one second,
 * then asks the data provider for captions matching the typed text. KeyDown stops the timer and
 * KeyUp either selects a local match or restarts it, so the server search runs only after a pause
 * in typing. Choosing a caption copies its family, code and 13 language texts into the text boxes.
 * Saving writes the edited language texts back into the selected caption object, stores it and
 * reloads the shared caption list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static PodosatControls.Tools;

namespace ObvoMex
{
    /// <summary>
    /// Interaction logic for TranslationPage.xaml
    /// </summary>
    public partial class TranslationPage : UserControl
    {
        /// <summary>
        /// Delays the server search; it is stopped on every key press and only restarted by KeyUp
        /// when no loaded caption matches.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Starts empty, so until StartSearch has run once, KeyUp can find no local match and
        /// always falls through to the timer.
        /// </summary>
        private List<P7DataCenter.CustomCaption> captionSource = new List<P7DataCenter.CustomCaption>();
        public TranslationPage()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            // With a one-second interval, typing "abcd" and then pausing starts the server search
            // about one second after the last key is released.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += Timer_Tick;

            // The drop-down shows each caption in the current UI language; for example, a language
            // of "fr" gives the path "Capt_FR".
            cmbSearch.DisplayMemberPath = "Capt_" + CurrentLanguage.ToUpper();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The work is queued at Background priority, so it runs after pending input and
            // rendering on the UI dispatcher.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    // Stopping first makes each pause trigger a single search rather than one per
                    // second.
                    timer.Stop();
                    prgWait.Visibility = Visibility.Collapsed;
                    StartSearch();
                }));

        }

        private void cmbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            timer.Stop();
        }

        /// <summary>
        /// A null selection, such as after StartSearch clears ItemsSource, empties every text box
        /// and hides Save, so Save is shown only when a caption is selected.
        /// </summary>
        private void cmbSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbSearch.SelectedItem != null)
            {
                btnSave.Visibility = Visibility.Visible;
                var caption = cmbSearch.SelectedItem as P7DataCenter.CustomCaption;
                txtFamily.Text = caption.Capt_Family;
                txtCode.Text = caption.Capt_Code;
                txtFR.Text = caption.Capt_FR;
                txtEN.Text = caption.Capt_EN;
                txtCH.Text = caption.Capt_CH;
                txtES.Text = caption.Capt_ES;
                txtCS.Text = caption.Capt_CS;
                txtDE.Text = caption.Capt_DE;
                txtNL.Text = caption.Capt_NL;
                txtIT.Text = caption.Capt_IT;
                txtPT.Text = caption.Capt_PT;
                txtTR.Text = caption.Capt_TR;
                txtJA.Text = caption.Capt_JA;
            }
            else
            {
                ClearTextboxes();
                btnSave.Visibility = Visibility.Collapsed;
            }
        }
        private void ClearTextboxes()
        {
            txtFamily.Text = "";
            txtCode.Text = "";
            txtFR.Text = "";
            txtEN.Text = "";
            txtCH.Text = "";
            txtES.Text = "";
            txtCS.Text = "";
            txtDE.Text = "";
            txtNL.Text = "";
            txtIT.Text = "";
            txtPT.Text = "";
            txtTR.Text = "";
            txtJA.Text = "";
        }

        private void cmbSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Searching needs at least three characters; shorter text cancels any pending search
            // and hides the wait indicator.
            if (cmbSearch.Text.Length > 2)
            {
                // Takes the first loaded caption whose text in any language contains the typed
                // text, using ordinal, case-sensitive matching and skipping null fields.
                var elem = captionSource.Where(ro => (ro.Capt_FR != null && ro.Capt_FR.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_EN != null && ro.Capt_EN.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_ES != null && ro.Capt_ES.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_CH != null && ro.Capt_CH.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_CS != null && ro.Capt_CS.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_DE != null && ro.Capt_DE.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_NL != null && ro.Capt_NL.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_IT != null && ro.Capt_IT.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_JA != null && ro.Capt_JA.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_TR != null && ro.Capt_TR.Contains(cmbSearch.Text)) ||
                                                 (ro.Capt_PT != null && ro.Capt_PT.Contains(cmbSearch.Text))
                                                        ).FirstOrDefault();
                if (elem != null)
                {
                    // Setting the selection fills the text boxes through
                    // cmbSearch_SelectionChanged, and stopping the timer cancels the pending
                    // server search.
                    cmbSearch.SelectedItem = elem;
                    prgWait.Visibility = Visibility.Collapsed;
                    timer.Stop();
                }
                else
                {
                    prgWait.Visibility = Visibility.Visible;
                    timer.Start();
                }
            }
            else
            {
                timer.Stop();
                prgWait.Visibility = Visibility.Collapsed;
            }
        }
        private void StartSearch()
        {
            try
            {
                // The length is checked again because the text may have changed since the timer
                // was started.
                if (cmbSearch.Text.Length > 2)
                {
                    captionSource = P7DataCenter.PodosatDataProvider.GetCaptionsByText(cmbSearch.Text.ToLower());
                    // Results also replace captionSource, so later key presses filter locally
                    // against this latest server result.
                    cmbSearch.ItemsSource = captionSource;
                    cmbSearch.IsDropDownOpen = true;
                    // Looks up the template's editable text box and moves the caret to its end
                    // after the list is replaced, so the user keeps typing after the existing
                    // text.
                    TextBox textBox = (TextBox)cmbSearch.Template.FindName("PART_EditableTextBox", cmbSearch);
                    if (textBox != null && textBox.Text.Length > 0)
                    {
                        textBox.CaretIndex = textBox.Text.Length;
                    }
                }
                else
                {
                    cmbSearch.IsDropDownOpen = false;
                    cmbSearch.ItemsSource = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the method name and not rethrown, so a failed search
                // leaves the page usable.
                PodosatLogManager.LogManager.ParseError(ex, "StartSearch", false);
            }
        }

        /// <summary>
        /// Copies the 11 language texts back into the selected caption object; the family and code
        /// boxes are not written back.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_FR = txtFR.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_EN = txtEN.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_ES = txtES.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_IT = txtIT.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_PT = txtPT.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_CH = txtCH.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_NL = txtNL.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_DE = txtDE.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_JA = txtJA.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_TR = txtTR.Text;
            (cmbSearch.SelectedItem as P7DataCenter.CustomCaption).Capt_CS = txtCS.Text;
            P7DataCenter.PodosatDataProvider.UpdateCaption(cmbSearch.SelectedItem as P7DataCenter.CustomCaption);
            // Reloads the shared caption list in the current language so that other controls
            // reading it see the saved text.
            PodosatControls.Tools.CaptionList = P7DataCenter.PodosatDataProvider.GetAllCaptions(PodosatControls.Tools.CurrentLanguage);
            // The confirmation text is itself a caption, looked up by the family "messages" and
            // the code "caption-saved".
            PodosatLogManager.LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "caption-saved"), PodosatControls.Tools.ProductName, false);
        }
    }
}
