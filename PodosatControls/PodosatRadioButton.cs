using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls
{
    /// <summary>
    /// The program's radio button: a mark and a label (its content, else its Uid). A click checks it,
    /// unchecks the other PodosatRadioButtons of the same panel and raises Click with the button.
    /// </summary>
    public class PodosatRadioButton : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(PodosatRadioButton), new PropertyMetadata(false));

        public bool Checked { get => (bool)GetValue(CheckedProperty); set => SetValue(CheckedProperty, value); }

        /// <summary>The value that the button stands for.</summary>
        public string Code { get; set; }

        public PodosatRadioButton()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            FrameworkElementFactory mark = new FrameworkElementFactory(typeof(RadioButton));
            mark.SetValue(UIElement.IsHitTestVisibleProperty, false);
            mark.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            mark.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Checked") { RelativeSource = RelativeSource.TemplatedParent });
            FrameworkElementFactory label = new FrameworkElementFactory(typeof(ContentPresenter));
            label.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            label.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(mark);
            panel.AppendChild(label);
            Template = new ControlTemplate(typeof(PodosatRadioButton)) { VisualTree = panel };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The Uid is the label where no other content was given.
            if (e.Property == UidProperty && (Content == null || Equals(Content, e.OldValue)))
            {
                Content = e.NewValue;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Checked = true;
            if (Parent is Panel group)
            {
                foreach (PodosatRadioButton other in group.Children.OfType<PodosatRadioButton>().Where(ro => ro != this))
                {
                    other.Checked = false;
                }
            }
            Click?.Invoke(this);
        }
    }
}
