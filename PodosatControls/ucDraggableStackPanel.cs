/*
 * Wraps a StackPanel as the control's content and lets the user reorder its children by dragging.
 * A left press records which child line lies under the pointer and where the press was. A vertical
 * move past the system's drag distance starts a move drag-drop that carries that line. Dropping it
 * on another line of the same panel moves it to that line's index, then raises OrderChanged with
 * the panel's children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PodosatControls
{
    /// <summary>
    /// A vertical list whose lines the user drags to another place; after a move it raises OrderChanged with
    /// the lines in their new order.
    /// </summary>
    public class ucDraggableStackPanel : UserControl
    {
        public delegate void OrderChangedEventHandler(UIElementCollection items);

        public event OrderChangedEventHandler OrderChanged;

        private readonly StackPanel panel = new StackPanel();
        private UIElement dragged;
        private Point dragStart;

        public ucDraggableStackPanel()
        {
            Content = panel;
            AllowDrop = true;
            // The press may land on an element nested inside a line, so LineAt climbs to the
            // panel's child; a press outside every line leaves dragged null and no drag starts.
            PreviewMouseLeftButtonDown += (s, e) => { dragged = LineAt(e.OriginalSource as DependencyObject); dragStart = e.GetPosition(this); };
            PreviewMouseMove += Panel_PreviewMouseMove;
            Drop += Panel_Drop;
        }

        public UIElementCollection Items => panel.Children;

        public void AddItem(UIElement item)
        {
            panel.Children.Add(item);
        }

        public void Clear()
        {
            panel.Children.Clear();
        }

        /// <summary>The line of the panel that holds the element.</summary>
        private UIElement LineAt(DependencyObject element)
        {
            // Walks up the visual tree until it meets a direct child of the panel; it returns null
            // once it has passed the tree's root.
            while (element != null && !(element is UIElement line && panel.Children.Contains(line)))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }
            return element as UIElement;
        }

        private void Panel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move over a text box starts no drag.
            if (dragged == null || e.LeftButton != MouseButtonState.Pressed || e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase) return;
            Vector moved = e.GetPosition(this) - dragStart;
            if (System.Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                UIElement line = dragged;
                // dragged is cleared before DoDragDrop, which blocks until the drop ends, so later
                // moves of the same press cannot start a second drag.
                dragged = null;
                DragDrop.DoDragDrop(line, new DataObject(typeof(UIElement), line), DragDropEffects.Move);
            }
        }

        private void Panel_Drop(object sender, DragEventArgs e)
        {
            UIElement line = e.Data.GetData(typeof(UIElement)) as UIElement;
            UIElement target = LineAt(e.OriginalSource as DependencyObject);
            // The line must still be a child of this panel, so data dragged in from elsewhere is
            // ignored.
            if (line == null || target == null || line == target || !panel.Children.Contains(line)) return;
            // The index is taken before the removal. With A,B,C,D, dragging A onto C gives index
            // 2, then B,C,D, then B,C,A,D: a move down lands after the target. Dragging D onto B
            // gives A,D,B,C: a move up lands before it.
            int index = panel.Children.IndexOf(target);
            panel.Children.Remove(line);
            panel.Children.Insert(index, line);
            OrderChanged?.Invoke(panel.Children);
        }
    }
}
