/*
 * A two-label switch. IsChecked moves the brdToggle indicator to column 0 (on) or column 1 (off)
 * and swaps the labels' text colours and backgrounds to match. Clicking the label of the inactive
 * side sets IsChecked and raises the parameterless Click event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour TorravexToggleButton.xaml
    /// </summary>
    public partial class TorravexToggleButton : UserControl
    {
        /// <summary>
        /// Shared text brushes. The active label takes onColor and the inactive one offColor.
        /// </summary>
        readonly SolidColorBrush offColor = new SolidColorBrush(Color.FromArgb(255, 111, 127, 149));
        readonly SolidColorBrush onColor = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

        public delegate void ClickEventHandler();

        /// <summary>
        /// Starts false, but the setter's layout is not applied until IsChecked is first assigned,
        /// so the start-up look comes from the XAML.
        /// </summary>
        bool _isChecked = false;

        public static readonly DependencyProperty OnTextProperty = DependencyProperty.Register("OnText", typeof(String), typeof(TorravexToggleButton));
        public string OnText
        {
            get
            {
                return (string)GetValue(OnTextProperty);
            }
            set
            {
                SetValue(OnTextProperty, value);
            }
        }

        public static readonly DependencyProperty OffTextProperty = DependencyProperty.Register("OffText", typeof(String), typeof(TorravexToggleButton));
        public string OffText
        {
            get
            {
                return (string)GetValue(OffTextProperty);
            }
            set
            {
                SetValue(OffTextProperty, value);
            }
        }

        public event ClickEventHandler Click;

        /// <summary>
        /// There is no change check, so every assignment lays the control out again. The label
        /// backgrounds are copied from brdToggle and brdBg as they are at that moment.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                if (_isChecked)
                {
                    Grid.SetColumn(brdToggle, 0);
                    lblOn.Foreground = onColor;
                    lblOff.Foreground = offColor;

                    lblOn.Background = brdToggle.Background;
                    lblOff.Background = brdBg.Background;
                }
                else
                {
                    Grid.SetColumn(brdToggle, 1);
                    lblOn.Foreground = offColor;
                    lblOff.Foreground = onColor;

                    lblOn.Background = brdBg.Background;
                    lblOff.Background = brdToggle.Background;
                }
            }
        }


        public TorravexToggleButton()
        {
            InitializeComponent();
        }

        private void lblOn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the side that is already active does nothing. With no Click subscriber the
            // state does not change either.
            if (!IsChecked)
            {
                if (Click != null)
                {
                    // The state is set before Click is invoked, so handlers read the new IsChecked
                    // value.
                    IsChecked = true;
                    Click.Invoke();
                }
            }
        }

        private void lblOff_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsChecked)
            {
                if (Click != null)
                {
                    IsChecked = false;
                    Click.Invoke();
                }
            }
        }
    }
}
