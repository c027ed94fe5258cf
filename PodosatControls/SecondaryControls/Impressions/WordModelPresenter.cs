using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Impressions
{
    /// <summary>A Word letter template: its name, a button to edit the template and one to make the letter from it.</summary>
    public class WordModelPresenter : Border
    {
        public event Action<object> Edit;
        public event Action<object> Open;

        public string DocumentPath { get; private set; }

        public WordModelPresenter(string documentPath)
        {
            DocumentPath = documentPath;
            BorderThickness = new Thickness(0, 0, 0, 2);
            Margin = new Thickness(10, 2, 10, 2);
            DockPanel panel = new DockPanel { Margin = new Thickness(4) };
            Button open = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Open"), Padding = new Thickness(6, 1, 6, 1), Margin = new Thickness(4, 0, 0, 0) };
            Button edit = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Edit"), Padding = new Thickness(6, 1, 6, 1), Margin = new Thickness(4, 0, 0, 0) };
            // Right-docked children line up from the right edge in the order they are added. Open
            // ends up rightmost, with Edit to its left.
            DockPanel.SetDock(open, Dock.Right);
            DockPanel.SetDock(edit, Dock.Right);
            panel.Children.Add(open);
            panel.Children.Add(edit);
            // Added last, the name fills the space left over, because a DockPanel's last child
            // fills by default.
            panel.Children.Add(new TextBlock { Text = System.IO.Path.GetFileNameWithoutExtension(documentPath), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            Child = panel;
            Inactivate();
            edit.Click += (s, e) =>
            {
                // Only Edit marks the row active; Open leaves the border as it is.
                if (Parent is Panel list)
                    foreach (object item in list.Children)
                        (item as WordModelPresenter)?.Inactivate();
                BorderBrush = Tools.BorderActiveBrush;
                Edit?.Invoke(this);
            };
            open.Click += (s, e) => Open?.Invoke(this);
        }

        /// <summary>
        /// The border is the only selection state here; unlike the mail presenter, there is no
        /// Active flag to read.
        /// </summary>
        public void Inactivate()
        {
            BorderBrush = Brushes.Transparent;
        }
    }
}
