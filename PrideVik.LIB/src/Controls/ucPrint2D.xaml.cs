/*
 * Shows two images side by side with the same caption under each, inside a Grid that hosts it.
 * Cancelling hides that Grid instead of removing the control, and the A4 button opens the system
 * print dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB.Controls
{
    public partial class ucPrint2D : UserControl
    {
        public ucPrint2D()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the parent Grid, so the control must sit directly in a Grid. It stays loaded and
        /// reappears when that Grid is made visible again.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Grid).Visibility = Visibility.Hidden;
        }

        private void PrintA4_Click(object sender, RoutedEventArgs e)
        {
            var pd = new PrintDialog();
            System.Drawing.Printing.PrinterSettings printers = new System.Drawing.Printing.PrinterSettings();
            var w = pd.PrintableAreaWidth;
            if (pd.ShowDialog() == true)
            {
                pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);
            }
        }

        private void PrintA3_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Both paths must be absolute URIs. If the left one throws, the right image is never set,
        /// and the error goes to ParseError.
        /// </summary>
        public void LoadImages(string bmpLeft, string bmpRight, string displayMessage, bool a3)
        {
            try
            { 
                imgLeft.Source = new BitmapImage(new Uri(bmpLeft, UriKind.Absolute));
                imgRight.Source = new BitmapImage(new Uri(bmpRight, UriKind.Absolute));
                tbPatientLeft.Text = tbPatientRight.Text = displayMessage;
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "LoadImages", true);
            }
        }
    }
}
