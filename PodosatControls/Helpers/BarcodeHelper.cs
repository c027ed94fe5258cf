using System;
using System.Drawing.Imaging;
using System.IO;
using ZXing;
using ZXing.Common;

namespace PodosatControls.Helpers
{
    /// <summary>Writes barcodes (Code 128) as pictures for the reports.</summary>
    public class BarcodeHelper
    {
        /// <summary>The path of a PNG of the value's barcode in the temporary folder; "" where the value is empty.</summary>
        public string WriteBarcode(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = 300, Height = 80, Margin = 2 }
            };
            string path = Path.Combine(Path.GetTempPath(), "barcode-" + Guid.NewGuid().ToString("N") + ".png");
            using (System.Drawing.Bitmap bitmap = writer.Write(value))
            {
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
