/*
 * Builds a menu entry as a border around an image stacked over a caption, and raises Click on a
 * left button release. The border's brush and thickness are bound to the item's own BorderBrush
 * and BorderThickness, so Active only has to change BorderBrush for the left band to show or
 * vanish.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using P7DataCenter;

namespace PodosatControls
{
    /// <summary>An entry of a PodosatVerticalMenu: an image over a caption (family "labels", code CaptionCode); a click raises Click.</summary>
    public class PodosatVerticalMenuItem : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        private readonly Image image = new Image { Width = 32, Height = 32, Margin = new Thickness(2) };
        private readonly TextBlock caption = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, TextWrapping = TextWrapping.Wrap, FontSize = 11 };
        private string captionCode;
        private bool active;

        public string CaptionCode
        {
            get => captionCode;
            // Where no caption is found for the code, the code itself is shown.
            set { captionCode = value; caption.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", value) ?? value; }
        }

        public string ImagePath
        {
            // A null or empty path clears the image instead of building a Uri from it.
            set => image.Source = string.IsNullOrEmpty(value) ? null : new BitmapImage(new System.Uri(value, System.UriKind.RelativeOrAbsolute));
        }

        public bool OnlyImage { set => caption.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }

        public bool Active
        {
            get => active;
            set { active = value; BorderBrush = active ? Tools.BorderActiveBrush : Brushes.Transparent; }
        }

        public PodosatVerticalMenuItem()
        {
            Cursor = Cursors.Hand;
            Width = 80;
            Padding = new Thickness(4);
            // Only the left side has thickness, so the active brush draws a 3-pixel band on the
            // entry's left edge.
            BorderThickness = new Thickness(3, 0, 0, 0);
            StackPanel panel = new StackPanel();
            panel.Children.Add(image);
            panel.Children.Add(caption);
            Border band = new Border { Background = Brushes.Transparent, Child = panel };
            band.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush") { Source = this });
            band.SetBinding(Border.BorderThicknessProperty, new System.Windows.Data.Binding("BorderThickness") { Source = this });
            Content = band;
            // Goes through the Active setter so BorderBrush starts transparent rather than unset.
            Active = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this);
        }
    }
}
