using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// A pathology mark on the pedicure diagram: a ring in the pathology's colour (StrokeColor) with its number
    /// (Index); its Size (1 to 3) sets the ring's share of the mark's width. SubExamID is the stored mark's ID and
    /// RemoveAfterMove says that the mark is stored.
    /// </summary>
    public class Circle : UserControl
    {
        private readonly Ellipse ring = new Ellipse { StrokeThickness = 3, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock number = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.Bold };
        private int size = 1;
        private int index;

        public string SubExamID { get; set; }
        public bool RemoveAfterMove { get; set; }

        public SolidColorBrush StrokeColor
        {
            get => (SolidColorBrush)ring.Stroke;
            set { ring.Stroke = value; number.Foreground = value; }
        }

        public int Size
        {
            get => size;
            set { size = value; Resize(); }
        }

        public int Index
        {
            get => index;
            set { index = value; number.Text = value > 0 ? value.ToString() : ""; }
        }

        // The colours of the pathologies, as their labels on the exam screen show them.
        public SolidColorBrush MycoseColor => Brush("#FF8E44AD");
        public SolidColorBrush PapillomeColor => Brush("#FF16A085");
        public SolidColorBrush VerrueColor => Brush("#FF2C3E50");
        public SolidColorBrush OeilPerdrixColor => Brush("#FFD35400");
        public SolidColorBrush OngleIncarneColor => Brush("#FFC0392B");
        public SolidColorBrush BiotriomycomeColor => Brush("#FFE74C3C");
        public SolidColorBrush CorColor => Brush("#FF2980B9");
        public SolidColorBrush DurillonColor => Brush("#FFF39C12");
        public SolidColorBrush InflamationColor => Brush("#FFE67E22");
        public SolidColorBrush InfectionColor => Brush("#FF27AE60");
        public SolidColorBrush KeratoseColor => Brush("#FF7F8C8D");

        public Circle()
        {
            Background = Brushes.Transparent;
            StrokeColor = new SolidColorBrush(Colors.Black);
            Grid grid = new Grid();
            grid.Children.Add(ring);
            grid.Children.Add(number);
            Content = grid;
            SizeChanged += (s, e) => Resize();
        }

        /// <summary>A new mark that looks like the model (size and colour).</summary>
        public Circle(Circle model) : this()
        {
            Width = model.Width;
            Height = model.Height;
            StrokeColor = model.StrokeColor;
            Size = model.Size;
        }

        private void Resize()
        {
            double full = double.IsNaN(Width) ? ActualWidth : Width;
            ring.Width = ring.Height = full * (size + 1) / 4;
        }

        private static SolidColorBrush Brush(string color)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }
    }
}
