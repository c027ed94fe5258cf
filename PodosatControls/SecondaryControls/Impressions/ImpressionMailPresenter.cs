using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Impressions
{
    /// <summary>A saved letter of the patient: its name and date; a click selects it (one selected in its list) and opens it.</summary>
    public class ImpressionMailPresenter : Border
    {
        public event Action<object> Click;

        public string Path { get; private set; }

        public bool Active { get; private set; }

        public ImpressionMailPresenter(string path)
        {
            Path = path;
            Cursor = Cursors.Hand;
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0, 0, 0, 2);
            Margin = new Thickness(10, 2, 10, 2);
            StackPanel panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(new TextBlock { Text = System.IO.Path.GetFileName(path), FontWeight = FontWeights.SemiBold });
            // The date is the file's last write time, read once when the presenter is built. It
            // does not update if the file changes later.
            panel.Children.Add(new TextBlock { Text = string.Format(Tools.DateTimeFormat, File.GetLastWriteTime(path)), Foreground = Brushes.Gray });
            Child = panel;
            // Every presenter starts unselected.
            Inactivate();
            MouseLeftButtonUp += (s, e) =>
            {
                // Only siblings in the same Panel are cleared, this one included, which keeps one
                // selected per list. Outside a Panel nothing is cleared.
                if (Parent is Panel list)
                    foreach (object item in list.Children)
                        (item as ImpressionMailPresenter)?.Inactivate();
                Active = true;
                BorderBrush = Tools.BorderActiveBrush;
                // Raised on every click, including a repeat click on the one already active.
                Click?.Invoke(this);
            };
        }

        public void Inactivate()
        {
            Active = false;
            BorderBrush = Brushes.Transparent;
        }
    }
}
