using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls
{
    /// <summary>
    /// The program's on/off switch: a toggle mark and a label (its content, else its Uid). A click turns it
    /// over and raises Click with the button.
    /// </summary>
    public class PodosatOnOffButton : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        public static readonly DependencyProperty OnProperty = DependencyProperty.Register("On", typeof(bool), typeof(PodosatOnOffButton), new PropertyMetadata(false));

        public bool On { get => (bool)GetValue(OnProperty); set => SetValue(OnProperty, value); }

        public PodosatOnOffButton()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            FrameworkElementFactory mark = new FrameworkElementFactory(typeof(ToggleButton));
            mark.SetValue(UIElement.IsHitTestVisibleProperty, false);
            mark.SetValue(FrameworkElement.WidthProperty, 30.0);
            mark.SetValue(ContentControl.ContentProperty, "");
            mark.SetBinding(ToggleButton.IsCheckedProperty, new Binding("On") { RelativeSource = RelativeSource.TemplatedParent });
            FrameworkElementFactory label = new FrameworkElementFactory(typeof(ContentPresenter));
            label.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            label.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(mark);
            panel.AppendChild(label);
            Template = new ControlTemplate(typeof(PodosatOnOffButton)) { VisualTree = panel };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == UidProperty && (Content == null || Equals(Content, e.OldValue)))
            {
                Content = e.NewValue;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            On = !On;
            Click?.Invoke(this);
        }
    }
}
