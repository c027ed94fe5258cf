using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Torravex2D
{
    /// <summary>The choice of the drawing colour: a click on a colour chooses it (SelectedColor) and closes.</summary>
    public class wndColor : Window
    {
        private static readonly string[] Palette = { "#FF000000", "#FFFFFFFF", "#FFFF0000", "#FF00A000", "#FF0000FF", "#FFFFFF00", "#FFFF8000", "#FF800080", "#FF00FFFF", "#FFFF00FF", "#FF808080", "#FF804000" };

        private readonly UniformGrid swatches = new UniformGrid { Columns = 4, Margin = new Thickness(10) };

        /// <summary>The colour chosen; none where the window was closed without a choice.</summary>
        public Color? SelectedColor { get; private set; }

        public wndColor()
        {
            Width = 260;
            Height = 220;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            foreach (string code in Palette)
            {
                Color color = (Color)ColorConverter.ConvertFromString(code);
                Button swatch = new Button { Background = new SolidColorBrush(color), Margin = new Thickness(3), Tag = color, BorderThickness = new Thickness(2) };
                swatch.Click += (s, e) =>
                {
                    SelectedColor = color;
                    Close();
                };
                swatches.Children.Add(swatch);
            }
            Content = swatches;
        }

        /// <summary>Marks the colour in use.</summary>
        public void SetColor(Color color)
        {
            foreach (Button swatch in swatches.Children)
            {
                swatch.BorderBrush = (Color)swatch.Tag == color ? Brushes.Blue : Brushes.Transparent;
            }
        }
    }
}
