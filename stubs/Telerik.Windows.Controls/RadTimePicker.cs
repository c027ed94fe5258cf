// Stand-in for Telerik's RadTimePicker: a WPF TextBox that holds a time of day as HH:mm.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadTimePicker : TextBox
    {
        private DateTime? selectedValue;

        /// <summary>The date and time picked; the text shows its time, and typing a time sets it (today's date).</summary>
        public DateTime? SelectedValue
        {
            get => selectedValue;
            set
            {
                selectedValue = value;
                string text = value.HasValue ? value.Value.ToString("HH:mm", CultureInfo.InvariantCulture) : "";
                if (Text != text) Text = text;
            }
        }

        /// <summary>The time of day of SelectedValue.</summary>
        public TimeSpan? SelectedTime => selectedValue?.TimeOfDay;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (TimeSpan.TryParseExact(Text, new[] { @"hh\:mm", @"h\:mm" }, CultureInfo.InvariantCulture, out TimeSpan time))
                selectedValue = (selectedValue ?? DateTime.Today).Date.Add(time);
            else if (Text.Length == 0)
                selectedValue = null;
        }
    }
}
