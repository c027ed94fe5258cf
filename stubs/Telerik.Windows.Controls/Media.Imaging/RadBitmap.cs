// Stand-in for Telerik's RadBitmap: an image of the image editor, over a WPF bitmap.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Media.Imaging
{
    public class RadBitmap
    {
        public RadBitmap(BitmapSource bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapSource Bitmap { get; }
        public int Width => Bitmap.PixelWidth;
        public int Height => Bitmap.PixelHeight;

        /// <summary>A copy of the image scaled to width x height pixels.</summary>
        public RadBitmap Resize(int width, int height)
        {
            TransformedBitmap scaled = new TransformedBitmap(Bitmap, new ScaleTransform((double)width / Width, (double)height / Height));
            scaled.Freeze();
            return new RadBitmap(scaled);
        }
    }
}
