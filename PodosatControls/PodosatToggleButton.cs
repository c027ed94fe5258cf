using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace PodosatControls
{
    /// <summary>
    /// The program's toggle button: a button that stays pressed while Checked, labelled with its content (else
    /// its Uid). A click turns Checked over and raises Click with the button.
    /// </summary>
    public class PodosatToggleButton : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(PodosatToggleButton), new PropertyMetadata(false));

        public bool Checked { get => (bool)GetValue(CheckedProperty); set => SetValue(CheckedProperty, value); }

        public PodosatToggleButton()
        {
            Cursor = Cursors.Hand;
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(ToggleButton));
            button.SetValue(UIElement.IsHitTestVisibleProperty, false);
            button.SetValue(Control.PaddingProperty, new Thickness(10, 4, 10, 4));
            button.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Checked") { RelativeSource = RelativeSource.TemplatedParent });
            button.SetBinding(ContentControl.ContentProperty, new Binding("Content") { RelativeSource = RelativeSource.TemplatedParent });
            Template = new ControlTemplate(typeof(PodosatToggleButton)) { VisualTree = button };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == UidProperty && (Content == null || Equals(Content, e.OldValue)))
                Content = e.NewValue;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Checked = !Checked;
            Click?.Invoke(this);
        }
    }
}
