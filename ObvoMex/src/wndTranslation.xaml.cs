/*
 * Window for editing every caption of one family, listed alphabetically in the current language,
 * with a trailing blank line for adding a new code. Each line reloads the whole list when it is
 * saved. On closing, it refills the combo box it was opened from and restores that combo box's
 * earlier selection.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Personnalisation;
using System.Windows;
using System.Windows.Controls;
using static PodosatControls.Tools;

namespace ObvoMex
{
    /// <summary>
    /// Interaction logic for wndTranslation.xaml
    /// </summary>
    public partial class wndTranslation : Window
    {
        public wndTranslation(string family, ComboBox cmb)
        {
            InitializeComponent();
            this.Family = family;
            this.CurrentCombobox = cmb;
            // Captured before any editing so the selection can be restored after the combo box is
            // refilled on closing.
            this.CurrentValue = cmb.SelectedValue;
        }
        public string Family { get; set; }
        public ComboBox CurrentCombobox { get; set; }
        public object CurrentValue { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadContents();
        }
        void LoadContents()
        {
            dspContent.Children.Clear();
            // Each line subscribes to Saved, so saving any caption, new or existing, rebuilds the
            // list with its sorted order and new blank line.
            foreach (var item in P7DataCenter.PodosatDataProvider.GetCaptionsByFamilyAlphabetique(Family, PodosatControls.Tools.CurrentLanguage))
            {
                CustomCaptionLine line = new CustomCaptionLine(item.Capt_Family, item.Capt_Code);
                line.Saved += Caption_Saved;
                dspContent.Children.Add(line);
            }
            CustomCaptionLine line1 = new CustomCaptionLine(Family, "");
            line1.Saved += Caption_Saved;
            dspContent.Children.Add(line1);
        }

        private void Caption_Saved(object sender)
        {
            LoadContents();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Refilling the combo box shows captions added or renamed here, and then the selected
            // value captured in the constructor is put back.
            MultiLanguageHelper.FillCombobox(CurrentCombobox, Family, "", true, false);
            CurrentCombobox.SelectedValue = CurrentValue;
        }
    }
}
