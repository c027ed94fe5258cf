using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace PodosatControls
{
    /// <summary>A number box with − and + buttons (step 1, from Minimum up to Maximum); Value is null while the box is empty.</summary>
    public class TelderexNumericUpDown : UserControl
    {
        private readonly TextBox txtValue = new TextBox { MinWidth = 40, VerticalContentAlignment = VerticalAlignment.Center };
        private double? value;

        // Whole-number bounds: the takings screen sets them from rounded amounts and compares them with decimal amounts.
        public int Minimum { get; set; } = 0;
        public int Maximum { get; set; } = int.MaxValue;

        /// <summary>Raised when Value changes, from the buttons, typing or code.</summary>
        public event System.Action ValueChanged;

        public double? Value
        {
            get => value;
            set
            {
                double? old = this.value;
                this.value = value.HasValue ? System.Math.Min(Maximum, System.Math.Max(Minimum, value.Value)) : (double?)null;
                string text = this.value.HasValue ? this.value.Value.ToString(CultureInfo.CurrentCulture) : "";
                if (txtValue.Text != text) txtValue.Text = text;
                if (old != this.value) ValueChanged?.Invoke();
            }
        }

        public TelderexNumericUpDown()
        {
            Button minus = new Button { Content = "−", MinWidth = 20 };
            Button plus = new Button { Content = "+", MinWidth = 20 };
            minus.Click += (s, e) => Value = (Value ?? 0) - 1;
            plus.Click += (s, e) => Value = (Value ?? 0) + 1;
            txtValue.TextChanged += (s, e) =>
            {
                double? old = value;
                value = double.TryParse(txtValue.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out double typed) ? typed : (double?)null;
                if (old != value) ValueChanged?.Invoke();
            };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(minus);
            panel.Children.Add(txtValue);
            panel.Children.Add(plus);
            Content = panel;
        }
    }
}
