// Stand-in for Telerik's image format providers (png, jpeg, bmp): WPF's decoders and the encoder of the format.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Media.Imaging.FormatProviders
{
    internal class BitmapFormatProvider : IImageFormatProvider
    {
        private readonly Func<BitmapEncoder> newEncoder;

        public BitmapFormatProvider(Func<BitmapEncoder> newEncoder)
        {
            this.newEncoder = newEncoder;
        }

        public RadBitmap Import(Stream input)
        {
            BitmapFrame frame = BitmapDecoder.Create(input, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
            frame.Freeze();
            return new RadBitmap(frame);
        }

        public void Export(RadBitmap image, Stream output)
        {
            BitmapEncoder encoder = newEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image.Bitmap));
            encoder.Save(output);
        }
    }
}
