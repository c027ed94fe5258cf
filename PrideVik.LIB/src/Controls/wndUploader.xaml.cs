using System.Windows;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour wndUploader.xaml
    /// </summary>
    public partial class wndUploader : Window
    {
        /// <summary>
        /// Shows a busy indicator that is always busy; the caller must close this window when the
        /// upload ends.
        /// </summary>
        public wndUploader()
        {
            InitializeComponent();
        }
    }
}
