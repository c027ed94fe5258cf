using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace PodosatControls.Helpers
{
    /// <summary>Image work with GDI+ (System.Drawing) for the screens that print or show images.</summary>
    public static class GDIHelper
    {
        /// <summary>The image of the file, read at once so that the file stays free to be replaced.</summary>
        public static BitmapImage ImageSourceFromPath(string path)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(path);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// The page to print of a scan: the left and right images side by side (either path may be empty)
        /// under a line with the date and the patient's name, on white. It is saved as ReadyToPrint.jpg
        /// beside the images, the file that the printer opens; null when neither image is given.
        /// </summary>
        public static BitmapImage GenerateImageToPrint(string pathLeft, string pathRight, string date, string patientName)
        {
            string target = GenerateImageFileToPrint(pathLeft, pathRight, date, patientName);
            return target == null ? null : ImageSourceFromPath(target);
        }

        /// <summary>The work of GenerateImageToPrint: the path of the ReadyToPrint.jpg written, or null.</summary>
        public static string GenerateImageFileToPrint(string pathLeft, string pathRight, string date, string patientName)
        {
            string folder = Path.GetDirectoryName(string.IsNullOrEmpty(pathLeft) ? (string.IsNullOrEmpty(pathRight) ? null : pathRight) : pathLeft);
            if (folder == null) return null;
            using (Bitmap left = string.IsNullOrEmpty(pathLeft) ? null : new Bitmap(pathLeft))
            using (Bitmap right = string.IsNullOrEmpty(pathRight) ? null : new Bitmap(pathRight))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12))
            {
                int header = 40;
                int width = (left?.Width ?? 0) + (right?.Width ?? 0);
                int height = Math.Max(left?.Height ?? 0, right?.Height ?? 0) + header;
                using (Bitmap page = new Bitmap(Math.Max(width, 1), height))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    g.DrawString(date + " - " + patientName, font, Brushes.Black, 10, 10);
                    if (left != null) g.DrawImage(left, 0, header, left.Width, left.Height);
                    if (right != null) g.DrawImage(right, left?.Width ?? 0, header, right.Width, right.Height);
                    string target = Path.Combine(folder, "ReadyToPrint.jpg");
                    page.Save(target, ImageFormat.Jpeg);
                    return target;
                }
            }
        }

        /// <summary>Writes the text (the patient and the date of a print) in black at the top left of the bitmap.</summary>
        public static void WriteTextToBitmap(ref Bitmap bitmap, string text)
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12))
            {
                g.DrawString(text, font, Brushes.Black, 10, 10);
            }
        }
    }
}
