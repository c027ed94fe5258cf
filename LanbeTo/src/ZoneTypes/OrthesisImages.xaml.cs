using System.Windows;
using System.Windows.Controls;

namespace LanbeTo.ZoneTypes
{
    /// <summary>
    /// Interaction logic for OrthesisImages.xaml
    /// </summary>
    public partial class OrthesisImages : UserControl
    {
        /// <summary>
        /// Placeholder zone showing only a label.
        /// </summary>
        public OrthesisImages()
        {
            InitializeComponent();
        }
    }
}
