using System.Collections.Generic;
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
    /// The program's clickable two-state controls: the derived class names the state (On, Checked, Activated).
    /// A click turns the state over or, for a control of a group, sets it and clears it on the others of its
    /// kind in the nearest enclosing panel that holds any, through nested panels (e.g. a button beside its text
    /// box in an inner panel); then it raises Click with the control. The label is the content, else the Uid.
    /// </summary>
    public abstract class PodosatStateButton : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        private readonly DependencyProperty state;
        private readonly bool grouped;
        private readonly bool uidIsLabel;

        protected PodosatStateButton(DependencyProperty state, bool grouped, bool uidIsLabel = true)
        {
            this.state = state;
            this.grouped = grouped;
            this.uidIsLabel = uidIsLabel;
        }

        /// <summary>Shows the control as the mark, bound to the state, followed by the label.</summary>
        protected void ShowMarkAndLabel(FrameworkElementFactory mark)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            mark.SetValue(UIElement.IsHitTestVisibleProperty, false);
            mark.SetBinding(ToggleButton.IsCheckedProperty, new Binding(state.Name) { RelativeSource = RelativeSource.TemplatedParent });
            FrameworkElementFactory label = new FrameworkElementFactory(typeof(ContentPresenter));
            label.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            label.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(mark);
            panel.AppendChild(label);
            Template = new ControlTemplate(GetType()) { VisualTree = panel };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The Uid is the label where no other content was given.
            if (uidIsLabel && e.Property == UidProperty && (Content == null || Equals(Content, e.OldValue)))
            {
                Content = e.NewValue;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!grouped)
            {
                SetValue(state, !(bool)GetValue(state));
            }
            else
            {
                SetValue(state, true);
                for (Panel group = Parent as Panel; group != null; group = group.Parent as Panel)
                {
                    List<PodosatStateButton> others = OthersOfItsKind(group).ToList();
                    if (others.Count > 0)
                    {
                        others.ForEach(other => other.SetValue(state, false));
                        break;
                    }
                }
            }
            Click?.Invoke(this);
        }

        /// <summary>The other controls in the panel and its inner panels that hold the same state property.</summary>
        private IEnumerable<PodosatStateButton> OthersOfItsKind(Panel group)
        {
            foreach (UIElement child in group.Children)
            {
                if (child is PodosatStateButton other && other != this && other.state == state)
                {
                    yield return other;
                }
                else if (child is Panel inner)
                {
                    foreach (PodosatStateButton below in OthersOfItsKind(inner))
                    {
                        yield return below;
                    }
                }
            }
        }
    }
}
