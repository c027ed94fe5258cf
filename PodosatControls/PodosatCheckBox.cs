using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls
{
    /// <summary>
    /// The program's check box: a mark and a label (its content, else its Uid). A click toggles
    /// Checked and raises Click with the box.
    /// </summary>
    public class PodosatCheckBox : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(PodosatCheckBox), new PropertyMetadata(false, (d, e) => ((PodosatCheckBox)d).isChecked = (bool)e.NewValue));

        // A copy of Checked that a background worker may read (an export reads its choices so).
        private volatile bool isChecked;

        public bool Checked { get => CheckAccess() ? (bool)GetValue(CheckedProperty) : isChecked; set => SetValue(CheckedProperty, value); }

        /// <summary>The value that the box stands for.</summary>
        public string Code { get; set; }

        public bool IsChecked => Checked;

        /// <summary>A disabled box is greyed and takes no click.</summary>
        public bool Disabled { get => !IsEnabled; set => IsEnabled = !value; }

        public PodosatCheckBox()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            FrameworkElementFactory mark = new FrameworkElementFactory(typeof(CheckBox));
            mark.SetValue(UIElement.IsHitTestVisibleProperty, false);
            mark.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            mark.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Checked") { RelativeSource = RelativeSource.TemplatedParent });
            FrameworkElementFactory label = new FrameworkElementFactory(typeof(ContentPresenter));
            label.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            label.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(mark);
            panel.AppendChild(label);
            Template = new ControlTemplate(typeof(PodosatCheckBox)) { VisualTree = panel };
        }

        public PodosatCheckBox(string code, string display) : this()
        {
            Code = code;
            Content = display;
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
            Checked = !Checked;
            Click?.Invoke(this);
        }
    }
}
