/*
 * Asks for a paper format and closes, leaving "a3", "a4" or null in Result for the caller to read
 * afterwards.
 */
using System.Windows;

namespace PrideVik.LIB.Controls
{
    public partial class wndPrintingChoice : Window
    {
        /// <summary>
        /// Closing through the title bar skips these handlers, so Result keeps whatever it held
        /// before.
        /// </summary>
        public string Result { get; set; }

        public wndPrintingChoice()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = null;
            this.Close();
        }

        private void PrintA3_Click(object sender, RoutedEventArgs e)
        {
            this.Result = "a3";
            this.Close();
        }

        private void PrintA4_Click(object sender, RoutedEventArgs e)
        {
            this.Result = "a4";
            this.Close();
        }
    }
}
