// Stand-in for Telerik's ImageFormatProviderManager: the image format provider of a file extension.
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Media.Imaging.FormatProviders
{
    public static class ImageFormatProviderManager
    {
        private static readonly Dictionary<string, Func<BitmapEncoder>> Encoders = new Dictionary<string, Func<BitmapEncoder>>(StringComparer.OrdinalIgnoreCase)
        {
            { ".png", () => new PngBitmapEncoder() },
            { ".jpg", () => new JpegBitmapEncoder() },
            { ".jpeg", () => new JpegBitmapEncoder() },
            { ".bmp", () => new BmpBitmapEncoder() },
        };

        /// <summary>The provider of the extension (with its dot, e.g. ".png"); null for a format it doesn't know.</summary>
        public static IImageFormatProvider GetFormatProviderByExtension(string extension)
        {
            return extension != null && Encoders.TryGetValue(extension, out Func<BitmapEncoder> encoder) ? new BitmapFormatProvider(encoder) : null;
        }
    }
}
