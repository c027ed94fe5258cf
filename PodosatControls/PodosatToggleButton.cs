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
    public class PodosatToggleButton : PodosatStateButton
    {
        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(PodosatToggleButton), new PropertyMetadata(false));

        public bool Checked { get => (bool)GetValue(CheckedProperty); set => SetValue(CheckedProperty, value); }

        public PodosatToggleButton() : base(CheckedProperty, grouped: false)
        {
            Cursor = Cursors.Hand;
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(ToggleButton));
            button.SetValue(UIElement.IsHitTestVisibleProperty, false);
            button.SetValue(Control.PaddingProperty, new Thickness(10, 4, 10, 4));
            button.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Checked") { RelativeSource = RelativeSource.TemplatedParent });
            button.SetBinding(ContentControl.ContentProperty, new Binding("Content") { RelativeSource = RelativeSource.TemplatedParent });
            Template = new ControlTemplate(typeof(PodosatToggleButton)) { VisualTree = button };
        }
    }
}
