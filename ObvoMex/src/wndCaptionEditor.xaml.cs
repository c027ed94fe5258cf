/*
 * Dialog that lists the captions of one family as caption lines, with one extra blank line at the
 * end for adding a new code, and rebuilds the list when that blank line is saved.
 */
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Personnalisation;
using System.Windows;
using System.Windows.Controls;

namespace ObvoMex
{
    /// <summary>
    /// Interaction logic for wndCaptionEditor.xaml
    /// </summary>
    public partial class wndCaptionEditor : Window
    {
        public wndCaptionEditor(string family)
        {
            InitializeComponent();
            this.Family = family;
        }
        public string Family { get; set; }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and reports true to the
            // caller.
            this.DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadCaptions();
        }

        private void Caption_Saved(object sender)
        {
            LoadCaptions();
        }

        /// <summary>
        /// Only the trailing blank line subscribes to Saved, so adding a caption rebuilds the list,
        /// while saving an existing line does not.
        /// </summary>
        void LoadCaptions()
        {
            dspCaptions.Items.Clear();
            foreach (var item in P7DataCenter.PodosatDataProvider.GetCaptionsByFamily(Family))
            {

                dspCaptions.AddItem(new CustomCaptionLine(Family, item.Capt_Code));
            }
            CustomCaptionLine line = new CustomCaptionLine(Family, "");
            line.Saved += Caption_Saved;
            dspCaptions.AddItem(line);

        }

        private void dspCaptions_OrderChanged(System.Windows.Controls.UIElementCollection items)
        {

        }
    }
}
