/*
 * Handles comment editing, switching between edit and save modes, edit/save button visibility per
 * tab, the nuIlmi numeric value, and printing or queuing single and compared exam reports. Comment
 * and numeric changes write into CurrentExam, call UpdateAndSaveScreen, then return focus to the
 * edited control. Compared printing and queuing both pass ComparingExamID and run only when
 * OptionAvailable(30) is true.
 */
using LanbeTo.ClientPart;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Examinations;
using PodosatLogManager;
using SelsaLia.CustomClasses;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelsaLia
{
    /// <summary>
    /// Interaction logic for DosExam.xaml
    /// </summary>
    public partial class DosExam : UserControl
    {
        #region Comments

        /// <summary>
        /// Uses the sender's Tag as the name of a CurrentExam property and sets it by reflection to
        /// the control's text. A Tag that matches no public property makes GetProperty return null,
        /// so the SetValue call throws.
        /// </summary>
        private void CommentChanged(object sender)
        {
            // Changes raised before loadCompleted is set are ignored, so filling the controls
            // during load neither writes back nor saves.
            if (loadCompleted)
            {
                string fieldName = (sender as ucLeftRight).Tag.ToString();
                string value = (sender as ucLeftRight).Text;

                CurrentExam.GetType().GetProperty(fieldName).SetValue(CurrentExam, value);

                UpdateAndSaveScreen();

                (sender as ucLeftRight).FocusTextBox(); 
            }
        }

        #endregion

        #region Edit / Save

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        { 
            EditMode(); 
        }

        private void EditMode()
        {
            btnSave.Visibility = System.Windows.Visibility.Visible;
            btnEdit.Visibility = System.Windows.Visibility.Collapsed;

            // Called with false here and with true in btnSave_Click, so the two modes treat the
            // empty labels in tbTabs differently.
            ExamCore.HideShowEmptyLabels(false, tbTabs);

            // Without CanUpdate the buttons still swap, but the controls stay disabled.
            if (CanUpdate)
            {
                EnableControls();
            } 
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            btnSave.Visibility = System.Windows.Visibility.Collapsed;
            btnEdit.Visibility = System.Windows.Visibility.Visible;

            ExamCore.HideShowEmptyLabels(true, tbTabs);
             
            DisableControls();
            // imgPhoto is made visible after DisableControls has run.
            imgPhoto.Visibility = Visibility.Visible; 
        }

        #endregion

        #region Tab Selecting

        private void tbTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The last tab hides the edit/save buttons, and every other tab shows them.
            if ((sender as TabControl).SelectedIndex == (sender as TabControl).Items.Count - 1)
                spEditSave.Visibility = Visibility.Collapsed;
            else
                spEditSave.Visibility = Visibility.Visible;
        }

        #endregion

        #region İlmi Basıklık

        private void RadNumericUpDown_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            // The null check covers the event arriving before nuIlmi is assigned. A cleared box
            // stores an empty string; otherwise the value's ToString is stored, so 2.5 becomes
            // "2.5" under the current culture.
            if (nuIlmi != null)
            {
                if (nuIlmi.Value.HasValue)
                    CurrentExam.Exbo_Inequality = nuIlmi.Value.Value.ToString();
                else
                    CurrentExam.Exbo_Inequality = string.Empty; 
            }
            
            // UpdateAndSaveScreen runs even when nuIlmi is null.
            UpdateAndSaveScreen(); 
            if (nuIlmi != null)
                nuIlmi.Focus();

        }

        #endregion 

        #region Printing

        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Prints only the current exam. The fourth argument is empty here, while the compared
            // print passes ComparingExamID in that slot.
            PrintingWindow pWindow = new PrintingWindow("back-exam", CurrentExam.Exbo_ID, string.Empty, string.Empty);
            pWindow.ShowDialog();  
        }

        private void ImgComparedPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the ucChoice panel, which raises the print and add-to-queue events handled
            // below.
            if (ucChoice.Visibility == Visibility.Visible)
                ucChoice.Visibility = Visibility.Collapsed;
            else
                ucChoice.Visibility = Visibility.Visible;
        }

        private void ucChoice_PrintClicked(object sender)
        {
            // When the option is unavailable, only the version message is shown and nothing
            // prints.
            if (!PodosatControls.Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false); 
            }
            else
            {
                PrintingWindow pWindow = new PrintingWindow("back-exam", CurrentExam.Exbo_ID, string.Empty, ComparingExamID);
                pWindow.ShowDialog();

                // The choice panel is closed only after the modal window returns.
                ucChoice.Visibility = Visibility.Collapsed;
            } 
        }

        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (!PodosatControls.Tools.OptionAvailable(30))
            {
               LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false); 
            }
            else
            {
                // Queues the comparison under the current appointment with both exam IDs and both
                // dates, then confirms it with the "compare-added" caption.
                PodosatDataProvider.AddToQueue(Tools.CurrentAppointment.Appo_ID, "back-exam", CurrentExam.Exbo_ID, ComparingExamID, CurrentExam.Exbo_CreatedDate, ComparingExamDate);

                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "compare-added"), Tools.ProductName, false);
                ucChoice.Visibility = Visibility.Collapsed;
            } 
        }

        #endregion

    }
}
