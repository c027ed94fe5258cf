using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PodosatControls
{
    /// <summary>
    /// The program's on/off switch: a toggle mark and a label (its content, else its Uid). A click turns it
    /// over and raises Click with the button.
    /// </summary>
    public class PodosatOnOffButton : PodosatStateButton
    {
        public static readonly DependencyProperty OnProperty = DependencyProperty.Register("On", typeof(bool), typeof(PodosatOnOffButton), new PropertyMetadata(false));

        public bool On { get => (bool)GetValue(OnProperty); set => SetValue(OnProperty, value); }

        public PodosatOnOffButton() : base(OnProperty, grouped: false)
        {
            FrameworkElementFactory mark = new FrameworkElementFactory(typeof(ToggleButton));
            mark.SetValue(FrameworkElement.WidthProperty, 30.0);
            mark.SetValue(ContentControl.ContentProperty, "");
            ShowMarkAndLabel(mark);
        }
    }
}
