// Stand-in for Vintasoft.WpfTwain's AcquiredImage: the image of one acquisition, here a blank
// white A4 page at 100 dpi.
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Vintasoft.WpfTwain
{
    public class AcquiredImage : IDisposable
    {
        private const int Width = 827, Height = 1169;

        public BitmapSource GetAsBitmapSource()
        {
            byte[] pixels = new byte[Width * Height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = 255;
            return BitmapSource.Create(Width, Height, 100, 100, PixelFormats.Gray8, null, pixels, Width);
        }

        public void Dispose()
        {
        }
    }
}
