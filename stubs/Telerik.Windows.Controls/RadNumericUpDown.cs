// Stand-in for Telerik's RadNumericUpDown: a text box holding a nullable number within
// Minimum..Maximum; ValueChanged is raised when the value changes.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// No up and down buttons or stepping here, unlike Telerik's control; the value changes only by
    /// typing or by code.
    /// </summary>
    public class RadNumericUpDown : RadRangeBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown),
            new PropertyMetadata(null, (d, e) => ((RadNumericUpDown)d).OnValueChanged((double?)e.OldValue, (double?)e.NewValue)));

        public double Minimum { get; set; } = double.MinValue;
        public double Maximum { get; set; } = double.MaxValue;

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value == null ? (double?)null : Math.Max(Minimum, Math.Min(Maximum, value.Value))); }
        }

        public RadNumericUpDown()
        {
            TextChanged += (s, e) =>
            {
                if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v)) Value = v;
                else if (string.IsNullOrWhiteSpace(Text)) Value = null;
            };
        }

        private void OnValueChanged(double? oldValue, double? newValue)
        {
            string text = newValue?.ToString(CultureInfo.CurrentCulture) ?? "";
            if (Text != text && !(double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v) && v == newValue)) Text = text;
            RaiseValueChanged(oldValue, newValue);
        }
    }
}
