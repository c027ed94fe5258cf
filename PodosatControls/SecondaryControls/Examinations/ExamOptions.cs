/*
 * Puts three glyph buttons in a row for a compared examination. Each button only raises its own
 * event with this control as sender, and the owner does the actual work.
 */
using System.Windows;
using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>The options of a compared examination: open the history (BurgerClicked), clone it into the current one (CloneClicked), close the comparison (CloseClicked).</summary>
    public class ExamOptions : UserControl
    {
        public delegate void BurgerClickedEventHandler(object sender);
        public delegate void CloneClickedEventHandler(object sender);
        public delegate void CloseClickedEventHandler(object sender);

        public event BurgerClickedEventHandler BurgerClicked;
        public event CloneClickedEventHandler CloneClicked;
        public event CloseClickedEventHandler CloseClicked;

        public ExamOptions()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(NewButton("btnBurger", "☰", () => BurgerClicked?.Invoke(this)));
            panel.Children.Add(NewButton("btnClone", "⧉", () => CloneClicked?.Invoke(this)));
            panel.Children.Add(NewButton("btnClose", "✖", () => CloseClicked?.Invoke(this)));
            Content = panel;
        }

        /// <summary>
        /// Builds a button with the given Name and glyph. Its click handler calls the given action,
        /// so the button's own sender and event args are not passed on to listeners.
        /// </summary>
        private static Button NewButton(string name, string text, System.Action click)
        {
            Button button = new Button { Name = name, Content = text, MinWidth = 30, Margin = new Thickness(2) };
            button.Click += (s, e) => click();
            return button;
        }
    }
}
