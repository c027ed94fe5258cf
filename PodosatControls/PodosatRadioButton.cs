using System.Windows;
using System.Windows.Controls;

namespace PodosatControls
{
    /// <summary>
    /// The program's radio button: a mark and a label (its content, else its Uid). A click checks it,
    /// unchecks the other PodosatRadioButtons of the same panel and raises Click with the button.
    /// </summary>
    public class PodosatRadioButton : PodosatStateButton
    {
        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(PodosatRadioButton), new PropertyMetadata(false));

        public bool Checked { get => (bool)GetValue(CheckedProperty); set => SetValue(CheckedProperty, value); }

        /// <summary>The value that the button stands for.</summary>
        public string Code { get; set; }

        public PodosatRadioButton() : base(CheckedProperty, grouped: true)
        {
            FrameworkElementFactory mark = new FrameworkElementFactory(typeof(RadioButton));
            mark.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            ShowMarkAndLabel(mark);
        }
    }
}
