using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Impressions
{
    /// <summary>An image of the patient in the print configurator: a click on the picture shows it large, the button inserts it.</summary>
    public class ImpressionImagePresenter : Border
    {
        public event Action<object> ImageClicked;
        public event Action<object> OpenClicked;

        public string ImagePath { get; private set; }

        public ImpressionImagePresenter(string imagePath)
        {
            ImagePath = imagePath;
            Margin = new Thickness(40, 4, 10, 4);
            StackPanel panel = new StackPanel();
            Image picture = new Image { Height = 90, Cursor = Cursors.Hand, HorizontalAlignment = HorizontalAlignment.Left };
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards. A broken file therefore fails here, inside the try.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // The image is decoded at the height it is shown to keep memory small. With only
                // the height given, the width follows the image's own proportions.
                bitmap.DecodePixelHeight = 90;
                // A relative or malformed path throws here and ends in the catch below.
                bitmap.UriSource = new Uri(imagePath);
                bitmap.EndInit();
                picture.Source = bitmap;
            }
            catch (Exception)
            {
                // A file that is no image keeps an empty picture; its name still shows.
            }
            // The presenter itself is the sender, so handlers read ImagePath from it.
            picture.MouseLeftButtonUp += (s, e) => ImageClicked?.Invoke(this);
            panel.Children.Add(picture);
            panel.Children.Add(new TextBlock { Text = Path.GetFileName(imagePath), TextTrimming = TextTrimming.CharacterEllipsis });
            Button insert = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Insert"), HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(6, 1, 6, 1) };
            insert.Click += (s, e) => OpenClicked?.Invoke(this);
            panel.Children.Add(insert);
            Child = panel;
        }
    }
}
