using System.Windows;
using System.Windows.Controls;

namespace PodosatControls
{
    /// <summary>
    /// The program's check box: a mark and a label (its content, else its Uid). A click toggles
    /// Checked and raises Click with the box.
    /// </summary>
    public class PodosatCheckBox : PodosatStateButton
    {
        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(PodosatCheckBox), new PropertyMetadata(false, (d, e) => ((PodosatCheckBox)d).isChecked = (bool)e.NewValue));

        // A copy of Checked that a background worker may read (an export reads its choices so).
        private volatile bool isChecked;

        public bool Checked { get => CheckAccess() ? (bool)GetValue(CheckedProperty) : isChecked; set => SetValue(CheckedProperty, value); }

        /// <summary>The value that the box stands for.</summary>
        public string Code { get; set; }

        public bool IsChecked => Checked;

        /// <summary>A disabled box is greyed and takes no click.</summary>
        public bool Disabled { get => !IsEnabled; set => IsEnabled = !value; }

        public PodosatCheckBox() : base(CheckedProperty, grouped: false)
        {
            FrameworkElementFactory mark = new FrameworkElementFactory(typeof(CheckBox));
            mark.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            ShowMarkAndLabel(mark);
        }

        public PodosatCheckBox(string code, string display) : this()
        {
            Code = code;
            Content = display;
        }
    }
}
