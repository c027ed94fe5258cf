/*
 * A button with an On state that paints its own brushes. In the default "toggle" behaviour every
 * click flips On. In "radio" behaviour a click turns it on and clears the other buttons of the
 * same group in the same parent panel. The Click event is raised after the state has changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for OnOffButton.xaml
    /// </summary>
    public partial class OnOffButton : UserControl, INotifyPropertyChanged
    {
        public delegate void ClickEventHandler(object sender);
        public event ClickEventHandler Click;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts false. Because the On setter repaints only on a change, the look until On is
        /// first set comes from the XAML.
        /// </summary>
        private bool _on;

        /// <summary>
        /// The property is registered as "ClickBehavior" and defaults to "toggle". Any value other
        /// than "radio" takes the toggle path in btnClickMe_Click.
        /// </summary>
        public static readonly DependencyProperty ClickBeaviorProperty = DependencyProperty.Register("ClickBehavior", typeof(string), typeof(OnOffButton), new PropertyMetadata("toggle"));
        public string ClickBeavior
        {
            get
            {
                return (string)GetValue(ClickBeaviorProperty);
            }
            set
            {
                SetValue(ClickBeaviorProperty, value);
            }
        }

        /// <summary>
        /// Defaults to an empty string, so in radio mode all buttons that have no group set count
        /// as one group.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(OnOffButton), new PropertyMetadata(""));
        public string GroupName
        {
            get
            {
                return (string)GetValue(GroupNameProperty);
            }
            set
            {
                SetValue(GroupNameProperty, value);
            }
        }

        public bool On
        {
            get { return _on; }
            set
            {
                // Setting the current value again is a no-op, and no new brushes are created.
                if (_on != value)
                {
                    _on = value;
                    // When on, the border and background use the same colour with a different text
                    // colour. When off, the text and border share a colour on a white background.
                    if (value)
                    {
                        tbDisplay.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                        brdBg.BorderBrush = new SolidColorBrush(Color.FromRgb(111, 93, 245));
                        brdBg.Background = new SolidColorBrush(Color.FromRgb(111, 93, 245));
                    }
                    else
                    {
                        tbDisplay.Foreground = new SolidColorBrush(Color.FromRgb(182, 191, 205));
                        brdBg.BorderBrush = new SolidColorBrush(Color.FromRgb(182, 191, 205));
                        brdBg.Background = new SolidColorBrush(Colors.White);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes tbDisplay.Text directly, and keeps no value of its own.
        /// </summary>
        public string DisplayText
        {
            get
            {
                return tbDisplay.Text;
            }
            set
            {
                tbDisplay.Text = value;
            }
        }

        public OnOffButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Notifies the Xaml of a change in property value.
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnClickMe_Click(object sender, RoutedEventArgs e)
        {
            // In radio mode, clicking a button that is already on does nothing, so it cannot be
            // switched off by clicking. Only siblings in the direct parent are cleared, which
            // requires that parent to be a Panel. Only this button itself is skipped, so
            // grouped buttons may share a name or have none.
            if (ClickBeavior == "radio")
            {
                if (!On)
                {
                    foreach (object o in (this.Parent as Panel).Children)
                    {
                        if (o is OnOffButton && (o as OnOffButton).GroupName == this.GroupName && !ReferenceEquals(o, this))
                            (o as OnOffButton).On = false;
                    }
                    // On is false at this point, so this always switches it on.
                    On = !On;
                    if (Click != null) Click(this);
                }
            }
            else
            {
                // Toggle mode flips on every click and raises Click each time.
                On = !On;
                if (Click != null) Click(this);
            }
        }
    }
}
