using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// Chooses two pictures of an examination (the Snapshot.jpg of each folder under the root) to compare: the first
    /// two picked become FirstImagePath and SecondImagePath and raise Saved; the cross raises CloseClicked.
    /// </summary>
    public class ucImageComparatorPopup : UserControl
    {
        public delegate void CloseClickedEventHandler(object sender);
        public delegate void SavedEventHandler(object sender);

        public event CloseClickedEventHandler CloseClicked;
        public event SavedEventHandler Saved;

        private readonly List<string> picked = new List<string>();

        public string FirstImagePath => picked.Count > 0 ? picked[0] : null;
        public string SecondImagePath => picked.Count > 1 ? picked[1] : null;

        public ucImageComparatorPopup(string snapshotRoot)
        {
            WrapPanel pictures = new WrapPanel();
            IEnumerable<string> files = Directory.Exists(snapshotRoot)
                ? Directory.GetDirectories(snapshotRoot).Select(dir => Path.Combine(dir, "Snapshot.jpg")).Where(File.Exists)
                : Enumerable.Empty<string>();
            foreach (string file in files)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.DecodePixelWidth = 120;
                bitmap.UriSource = new Uri(file);
                bitmap.EndInit();
                Border thumb = new Border { Width = 120, Height = 120, Margin = new Thickness(5), BorderThickness = new Thickness(3), BorderBrush = Brushes.Transparent, Child = new Image { Source = bitmap }, Tag = file, Cursor = System.Windows.Input.Cursors.Hand };
                thumb.MouseLeftButtonUp += (s, e) => Pick(thumb);
                pictures.Children.Add(thumb);
            }
            Button btnClose = new Button { Content = "✖", MinWidth = 30, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(2) };
            btnClose.Click += (s, e) => CloseClicked?.Invoke(this);
            DockPanel panel = new DockPanel { Background = Brushes.White };
            DockPanel.SetDock(btnClose, Dock.Top);
            panel.Children.Add(btnClose);
            panel.Children.Add(new ScrollViewer { Content = pictures, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        private void Pick(Border thumb)
        {
            string file = thumb.Tag.ToString();
            if (picked.Remove(file)) { thumb.BorderBrush = Brushes.Transparent; return; }
            picked.Add(file);
            thumb.BorderBrush = Tools.BorderActiveBrush;
            if (picked.Count == 2) Saved?.Invoke(this);
        }
    }
}
