/*
 * A toggle control that flips an on/off state each time its inner button is clicked and recolors
 * itself to match. When on it shows white text on a purple-blue fill, and when off the two colors
 * swap. The setter repaints only on a real change, and the click handler toggles the state before
 * raising Clicked with the control as sender.
 */
using System.Windows;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for AnatoolToggleButton.xaml
    /// </summary>
    public partial class AnatoolToggleButton
    : System.Windows.Controls.UserControl
    {
        public bool On
        {
            get
            { return _on; }
            set
            {
                // Because _on starts false, the constructor's On = false changes nothing and
                // leaves the colors set in the XAML markup.
                if (_on != value)
                {
                    _on = value;
                    if (_on)
                    {
                        tbDisplay.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        brdMain.Background = activeColor;
                    }
                    else
                    {
                        tbDisplay.Foreground = activeColor;
                        brdMain.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                }
            }
        }

        public AnatoolToggleButton(bool on)
        {
            InitializeComponent();
            On = on;
        }
        private bool _on;

        private System.Windows.Media.SolidColorBrush activeColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 111, 93, 245));

        public delegate void ClickedEventhandler(object sender);
        public event ClickedEventhandler Clicked;

        /// <summary>
        /// Subscribers read the new On value, since the state is flipped before Clicked is raised.
        /// </summary>
        private void btnClickMe_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            On = !On;
            if (Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
