using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// One picture of an examination shown large, with its description (Comment.txt beside it) and three buttons:
    /// another picture (PhotoClicked), compare two pictures (CompareClicked), close (CloseClicked).
    /// </summary>
    public class ucImageComparator : UserControl
    {
        public delegate void CloseClickedEventHandler(object sender);
        public delegate void CompareClickedEventhandler(object sender);
        public delegate void PhotoClickedEventHandler(object sender);

        public event CloseClickedEventHandler CloseClicked;
        public event CompareClickedEventhandler CompareClicked;
        public event PhotoClickedEventHandler PhotoClicked;

        public ucImageComparator(string imagePath)
        {
            DockPanel panel = new DockPanel { Background = System.Windows.Media.Brushes.White };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(NewButton("📷", () => PhotoClicked?.Invoke(this)));
            buttons.Children.Add(NewButton("⇔", () => CompareClicked?.Invoke(this)));
            buttons.Children.Add(NewButton("✖", () => CloseClicked?.Invoke(this)));
            DockPanel.SetDock(buttons, Dock.Top);
            panel.Children.Add(buttons);
            string comment = Path.Combine(Path.GetDirectoryName(imagePath) ?? "", "Comment.txt");
            TextBlock tbComment = new TextBlock { Text = File.Exists(comment) ? File.ReadAllText(comment) : "", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) };
            DockPanel.SetDock(tbComment, Dock.Bottom);
            panel.Children.Add(tbComment);
            Image image = new Image();
            if (File.Exists(imagePath))
                image.Source = Helpers.GDIHelper.ImageSourceFromPath(imagePath);
            panel.Children.Add(image);
            Content = panel;
        }

        internal static Button NewButton(string text, Action click)
        {
            Button button = new Button { Content = text, MinWidth = 30, Margin = new Thickness(2) };
            button.Click += (s, e) => click();
            return button;
        }
    }
}
