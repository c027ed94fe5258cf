using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for UndoItem.xaml
    /// </summary>
    public partial class UndoItem : UserControl
    {
        /// <summary>
        /// The amount is shown with one decimal in the current culture, so 2.35 shows as "2.4" or
        /// "2,4".
        /// </summary>
        public UndoItem(string code , double amount)
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            tbCorrectionAmunt.Text = string.Format("{0:N1}", amount);
            tbCorrectionType.Text = code;
        }
    }
}
