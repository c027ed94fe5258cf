/*
 * Integer spinner control whose label, bounds and current value are WPF dependency properties,
 * registered with defaults of "Label", 100, 0 and 42. The nullable CLR wrappers read and write
 * those int properties. The Value setter also raises ValueChanged, so each change made through the
 * wrapper notifies listeners, including the changes made by the up and down buttons. The click
 * handlers step Value by one and keep it within Minimum and Maximum.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrideVik.LIB
{
    /// <summary>
    /// Logique d'interaction pour TorravexNumericUpDown.xaml
    /// </summary>
    public partial class TorravexNumericUpDown : UserControl
    {
        public static readonly DependencyProperty LabelPropery = DependencyProperty.Register(nameof(Label), typeof(string), typeof(TorravexNumericUpDown), new PropertyMetadata("Label"));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(TorravexNumericUpDown), new PropertyMetadata(100));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(TorravexNumericUpDown), new PropertyMetadata(0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(TorravexNumericUpDown), new PropertyMetadata(42));

        public string Label
        {
            get { return (string)GetValue(LabelPropery); }
            set { SetValue(LabelPropery, value); }
        }

        public int? Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int? Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int? Value
        {
            get { return (int)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                // Raised after SetValue, so handlers read the new value. Changes that bypass this
                // wrapper do not raise it, such as a binding that writes the dependency property
                // directly.
                ValueChanged?.Invoke();
            }
        }

        public TorravexNumericUpDown()
        {
            InitializeComponent();
            if (Minimum == null)
                Minimum = 0;

            if (Maximum == null)
                Maximum = 100;
        }
        public delegate void ValueChangedEventHandler();
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Increments only while Value is below Maximum: with Maximum 100, a value of 99 becomes
        /// 100 and a further click leaves 100 unchanged. Value++ goes through the setter, so each
        /// step raises ValueChanged.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            if (Value == null)
                Value = Minimum;
            else if (Value < Maximum)
                Value++;
        }
        /// <summary>
        /// Mirrors btnUp_Click: decrements only while Value exceeds Minimum, so with Minimum 0 a
        /// value of 1 goes to 0 and stops there.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            if (Value == null)
                Value = Minimum;
            else if (Value > Minimum)
                Value--;
        }
    }
}
