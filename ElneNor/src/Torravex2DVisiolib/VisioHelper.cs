using Newtonsoft.Json;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Windows.Media.Imaging;

namespace Torravex2DVisiolib
{
    /// <summary>The files of a Visio scan: its Info.txt, its cropped foot images and the images drawn to print.</summary>
    public static class VisioHelper
    {
        /// <summary>The print preview's size factor over the paper's size.</summary>
        public static double ScaleFactor { get; set; } = 1;

        /// <summary>Writes the scan's Info.txt in its folder.</summary>
        public static void Serialize(VisioVM visio)
        {
            File.WriteAllText(Path.Combine(visio.RootPath, "Info.txt"), JsonConvert.SerializeObject(visio, Formatting.Indented));
        }

        /// <summary>Reads an Info.txt; the scan's folder is the one that holds the file.</summary>
        public static VisioVM Deserialise(string path)
        {
            VisioVM visio = JsonConvert.DeserializeObject<VisioVM>(File.ReadAllText(path));
            visio.RootPath = Path.GetDirectoryName(path);
            return visio;
        }

        /// <summary>
        /// Cuts the transparent margins off a raw foot image (Left_Brut.png, Right_Brut.png) and saves
        /// what holds the foot beside it as Left.png (left) or Right.png. An image with no opaque pixel is kept whole.
        /// </summary>
        public static void CropImage(string path, bool left)
        {
            string target = Path.Combine(Path.GetDirectoryName(path), left ? "Left.png" : "Right.png");
            using (Bitmap source = new Bitmap(path))
            using (Bitmap argb = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format32bppArgb))
            {
                BitmapData data = argb.LockBits(new Rectangle(0, 0, argb.Width, argb.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] pixels = new byte[data.Stride * data.Height];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                argb.UnlockBits(data);
                int minX = argb.Width, minY = argb.Height, maxX = -1, maxY = -1;
                for (int y = 0; y < argb.Height; y++)
                {
                    for (int x = 0; x < argb.Width; x++)
                    {
                        if (pixels[y * data.Stride + x * 4 + 3] == 0) continue;
                        if (x < minX) minX = x;
                        if (x > maxX) maxX = x;
                        if (y < minY) minY = y;
                        if (y > maxY) maxY = y;
                    }
                }
                Rectangle bounds = maxX < 0 ? new Rectangle(0, 0, argb.Width, argb.Height) : new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
                using (Bitmap cropped = argb.Clone(bounds, PixelFormat.Format32bppArgb))
                {
                    cropped.Save(target, ImageFormat.Png);
                }
            }
        }

        /// <summary>The element as it shows, drawn at its own size.</summary>
        public static RenderTargetBitmap GetImageFromView(FrameworkElement view)
        {
            int width = (int)System.Math.Max(1, view.ActualWidth);
            int height = (int)System.Math.Max(1, view.ActualHeight);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(view), null, new Rect(0, 0, width, height));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        public static void SaveAsPng(BitmapSource image, Stream stream)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }
    }
}
