/*
 * A custom message window that shows a caption and a message and offers either a yes/no choice or
 * a single close button. The yes and no handlers report the answer through DialogResult. The close
 * button and the cancel image just close the window without setting it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for TorravexMessageBox.xaml
    /// </summary>
    public partial class TorravexMessageBox : Window
    {
        public TorravexMessageBox(string caption, string message, bool dialog)
        {
            InitializeComponent();
            tbMessageBoxCaption.Text = caption;
            tbMessageBoxMessage.Text = message;
            // When dialog is true, the buttons keep the visibility the XAML markup gives them.
            if (!dialog)
            {
                btnMessageBoxClose.Visibility = System.Windows.Visibility.Visible;
                btnMessageBoxNo.Visibility = System.Windows.Visibility.Collapsed;
                btnMessageBoxYes.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        private void btnMessageBoxNo_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, but on a window opened
            // with Show it throws.
            this.DialogResult = false;
        }
        private void imgMessageBoxCancel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        private void btnMessageBoxYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        private void btnMessageBoxClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
