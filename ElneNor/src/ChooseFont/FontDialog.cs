using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChooseFont
{
    /// <summary>The choice of a font: its family (Typeface) and size (FaceSize). ShowDialog answers true on OK.</summary>
    public class FontDialog : Window
    {
        private readonly ListBox families = new ListBox { Height = 250 };
        private readonly TextBox size = new TextBox { Width = 60, Margin = new Thickness(5, 0, 0, 0) };
        /// <summary>
        /// This typeface is used when the caller sets none.
        /// </summary>
        private Typeface typeface = new Typeface("Segoe UI");

        public Typeface Typeface
        {
            get { return typeface; }
            set
            {
                typeface = value;
                // If the family is not among the system fonts, nothing is selected. OK then keeps
                // the typeface exactly as set.
                families.SelectedItem = families.Items.Cast<FontFamily>().FirstOrDefault(f => f.Source == value.FontFamily.Source);
                families.ScrollIntoView(families.SelectedItem);
            }
        }

        public double FaceSize
        {
            // Text that is empty, does not parse in the current culture, or is zero or less gives
            // 12.
            get { return double.TryParse(size.Text, out double value) && value > 0 ? value : 12; }
            // Written in the current culture so the getter parses it back.
            set { size.Text = value.ToString(); }
        }

        public FontDialog()
        {
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            families.DisplayMemberPath = "Source";
            foreach (FontFamily family in Fonts.SystemFontFamilies.OrderBy(f => f.Source))
            {
                families.Items.Add(family);
            }
            StackPanel sizeRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 5) };
            sizeRow.Children.Add(new TextBlock { Text = "Taille", VerticalAlignment = VerticalAlignment.Center });
            sizeRow.Children.Add(size);
            Button ok = new Button { Content = "OK", Width = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) =>
            {
                if (families.SelectedItem is FontFamily family)
                    typeface = new Typeface(family, typeface.Style, typeface.Weight, typeface.Stretch);
                // Setting DialogResult closes the window and makes ShowDialog return true. Any
                // other close returns false.
                DialogResult = true;
            };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(families);
            panel.Children.Add(sizeRow);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
