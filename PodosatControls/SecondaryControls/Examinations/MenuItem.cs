/*
 * Draws a menu entry through a template built in code: a Border whose thickness, brush and padding
 * are bound to the control's own, holding a ContentPresenter. Setting On switches between bold
 * text with the active band colour and normal text with a transparent band. A left-button release
 * raises Click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>An entry of a page's left menu: its label (content), shown as active while On; a click raises Click.</summary>
    public class MenuItem : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        private bool on;

        public bool On
        {
            get => on;
            set { on = value; FontWeight = on ? FontWeights.Bold : FontWeights.Normal; BorderBrush = on ? Tools.BorderActiveBrush : Brushes.Transparent; }
        }

        public MenuItem()
        {
            Cursor = Cursors.Hand;
            Padding = new Thickness(10, 6, 10, 6);
            // Only the left edge has a width, so the active brush shows as a 3-unit band on the
            // left side.
            BorderThickness = new Thickness(3, 0, 0, 0);
            FrameworkElementFactory band = new FrameworkElementFactory(typeof(Border));
            band.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            band.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            band.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            // A transparent rather than null background lets the whole padded area take mouse
            // hits, not only the text.
            band.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            band.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(MenuItem)) { VisualTree = band };
            On = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this);
        }
    }
}
