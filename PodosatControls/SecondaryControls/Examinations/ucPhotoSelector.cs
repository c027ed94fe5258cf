using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// Adds a picture to an examination: a description and either a file chosen on disk (Save raises Saved, with
    /// FilePath) or the camera (CameraOpened); the cross raises CloseClicked.
    /// </summary>
    public class ucPhotoSelector : UserControl
    {
        public delegate void SavedEventHandler(object sender);
        public delegate void CloseClickedEventHandler(object sender);
        public delegate void CameraOpenedEventHandler(object sender);

        public event SavedEventHandler Saved;
        public event CloseClickedEventHandler CloseClicked;
        public event CameraOpenedEventHandler CameraOpened;

        private readonly TextBox txtDescription = new TextBox { MinWidth = 250, Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBlock tbFile = new TextBlock { Margin = new Thickness(0, 0, 0, 5) };

        public string Description => txtDescription.Text;
        public string FilePath { get; private set; }

        public ucPhotoSelector()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "description") ?? "Description" });
            panel.Children.Add(txtDescription);
            panel.Children.Add(tbFile);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ucImageComparator.NewButton("…", Browse));
            buttons.Children.Add(ucImageComparator.NewButton("📷", () => CameraOpened?.Invoke(this)));
            buttons.Children.Add(ucImageComparator.NewButton("✔", () => { if (!string.IsNullOrEmpty(FilePath)) Saved?.Invoke(this); }));
            buttons.Children.Add(ucImageComparator.NewButton("✖", () => CloseClicked?.Invoke(this)));
            panel.Children.Add(buttons);
            Content = new Border { Background = System.Windows.Media.Brushes.White, BorderBrush = Tools.BorderInactiveBrush, BorderThickness = new Thickness(1), Child = panel };
        }

        private void Browse()
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp" };
            if (dialog.ShowDialog() == true)
            {
                FilePath = dialog.FileName;
                tbFile.Text = FilePath;
            }
        }
    }
}
