// Stand-in for Telerik's IImageFormatProvider: reads and writes an image file format.
using System.IO;

namespace Telerik.Windows.Media.Imaging.FormatProviders
{
    public interface IImageFormatProvider
    {
        RadBitmap Import(Stream input);
        void Export(RadBitmap image, Stream output);
    }
}
