using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>Whether the patient's file shows the remark (the user's last choice).</summary>
        public static bool ShowRemark { get; set; } = true;

        /// <summary>The consultation's page that leads the pages (the consultation tray): NextConsultationItem moves it on.</summary>
        public static object CurrentNavigationControl { get; set; }

        /// <summary>Opens the consultation's next page (the Next method of the consultation tray at work).</summary>
        public static void NextConsultationItem()
        {
            CurrentNavigationControl?.GetType().GetMethod("Next", Type.EmptyTypes)?.Invoke(CurrentNavigationControl, null);
        }

        /// <summary>
        /// Colours the indicator by the body mass index: under 18.5 blue, to 25 green, to 30 orange, above red.
        /// An index that isn't a number leaves it as it is.
        /// </summary>
        public static void SetImcColor(Border indicator, string imc)
        {
            if (!double.TryParse(imc.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return;
            indicator.Background = value < 18.5 ? Brushes.SteelBlue : value < 25 ? Brushes.Green : value < 30 ? Brushes.Orange : Brushes.Red;
        }

        /// <summary>Reads a date typed as digits (ddMMyyyy) in a date picker: from the eighth digit on, the picker takes that date.</summary>
        public static void SetDateFormat(object sender, KeyEventArgs e)
        {
            DatePicker dt = (DatePicker)sender;
            string digits = new string(dt.Text.Where(char.IsDigit).ToArray());
            if (digits.Length < 8) return;
            if (DateTime.TryParseExact(digits.Substring(0, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                dt.SelectedDate = date;
            else
                dt.Text = "";
        }
    }
}
