/*
 * Helpers that turn a WPF element into JPEG bytes, cut a model image down to two side strips
 * joined side by side, and move a ScanResult to and from a Base64 string. Each reshape method
 * moves the source file into the temp folder, reads it from there, and saves the joined strips
 * back under the original path. Both reshape methods log and swallow any exception. ObjectToString
 * produces the Base64 text that StringToObject reads back through BinaryFormatter.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PrideVik.LIB.Classes;
using PodosatLogManager;

namespace Podosat3DCore.Core
{
    public static class TwoDHelper
    {
        /// <summary>A JPEG of the element, width x height when given (above 0), else its rendered size.</summary>
        public static Byte[] GetJpgImage(this UIElement source, int quality, double width = 0, double height = 0)
        {
            double actualHeight = height > 0 ? height : source.RenderSize.Height;
            double actualWidth = width > 0 ? width : source.RenderSize.Width;
            // Fractional sizes are truncated by the int cast, so 640.7 becomes 640 pixels; at 96
            // DPI one device-independent unit maps to one pixel.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)actualWidth, (int)actualHeight, 96, 96, PixelFormats.Pbgra32);
            VisualBrush visualBrush = new VisualBrush(source);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            using (drawingContext)
            {
                // The brush fills the whole target rectangle, so a given width or height different
                // from the rendered size stretches the element to fit.
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
            }
            renderTarget.Render(drawingVisual);
            JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
            // JpegBitmapEncoder accepts quality levels from 1 to 100 and throws outside that
            // range.
            jpgEncoder.QualityLevel = quality;
            jpgEncoder.Frames.Add(BitmapFrame.Create(renderTarget));
            Byte[] _imageArray;
            using (MemoryStream outputStream = new MemoryStream())
            {
                jpgEncoder.Save(outputStream);
                _imageArray = outputStream.ToArray();
            }
            return _imageArray;
        }


        public static void ReshapeModelImage(string imagePath)
        {
            try
            {
                var fileName = Path.GetFileName(imagePath);
                var newPath = Path.GetTempPath() + "\\" + fileName;
                // The original is moved away first so the reshaped image can be saved under the
                // same path; if the temp name already exists, Move throws and the catch leaves the
                // original untouched.
                System.IO.File.Move(imagePath, newPath);

                var initialImage = new System.Drawing.Bitmap(newPath);
                
                // For a width of 1000 the left strip starts at x 100 and is 500 - 200 = 300 pixels
                // wide, using integer division.
                var psl = initialImage.Clone(new System.Drawing.Rectangle(Convert.ToInt32(initialImage.Width / 10), 0, Convert.ToInt32(initialImage.Width / 2 - initialImage.Width / 5), initialImage.Height), initialImage.PixelFormat);
                // For a width of 1000 the right strip starts at 1000 / 1.7 = 588.2, which rounds
                // to 588, and is 500 - 166 = 334 pixels wide.
                var psr = initialImage.Clone(new System.Drawing.Rectangle(Convert.ToInt32(initialImage.Width / 1.7), 0,  Convert.ToInt32(initialImage.Width / 2 - initialImage.Width / 6), initialImage.Height), initialImage.PixelFormat);

               

                // The canvas is the two strip widths added together (634 for a width of 1000) at
                // the full source height.
                var resultImage = new System.Drawing.Bitmap(psl.Width + psr.Width, psl.Height);

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resultImage))
                {
                    g.DrawImage(psl, new System.Drawing.Rectangle(0, 0, psl.Width, psl.Height), new System.Drawing.Rectangle(0, 0, psl.Width, psl.Height), System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(psr, new System.Drawing.Rectangle(psl.Width, 0, psr.Width, psr.Height), new System.Drawing.Rectangle(0, 0, psr.Width, psr.Height), System.Drawing.GraphicsUnit.Pixel);

                }
                // The output is scaled to 100 pixels wide and keeps the aspect ratio with integer
                // math, so a 634 x 500 result becomes 100 x 78.
                var resizedImage = new System.Drawing.Bitmap(resultImage, 100, resultImage.Height * 100 / resultImage.Width);
                resizedImage.Save(imagePath);

              
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers get no signal and the file may be left at
                // the temp path.
                LogManager.ParseError(ex, nameof(ReshapeModelImage), false);
            }
        }

        public static void ReshapeModelImageForReport(string imagePath)
        {
            try
            {
                // A new GUID name keeps the move from hitting a file of the same name in the temp
                // folder.
                var fileName = System.Guid.NewGuid().ToString() + ".jpg";
                var newPath = Path.GetTempPath() + "\\" + fileName;
                System.IO.File.Move(imagePath, newPath);

                var initialImage = new System.Drawing.Bitmap(newPath);

                var psl = initialImage.Clone(new System.Drawing.Rectangle(Convert.ToInt32(initialImage.Width / 10), 0, Convert.ToInt32(initialImage.Width / 2 - initialImage.Width / 5), initialImage.Height), initialImage.PixelFormat);
                var psr = initialImage.Clone(new System.Drawing.Rectangle(Convert.ToInt32(initialImage.Width / 1.7), 0, Convert.ToInt32(initialImage.Width / 2 - initialImage.Width / 6), initialImage.Height), initialImage.PixelFormat);



                var resultImage = new System.Drawing.Bitmap(psl.Width + psr.Width, psl.Height);

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resultImage))
                {
                    g.DrawImage(psl, new System.Drawing.Rectangle(0, 0, psl.Width, psl.Height), new System.Drawing.Rectangle(0, 0, psl.Width, psl.Height), System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(psr, new System.Drawing.Rectangle(psl.Width, 0, psr.Width, psr.Height), new System.Drawing.Rectangle(0, 0, psr.Width, psr.Height), System.Drawing.GraphicsUnit.Pixel);

                }

                // Unlike ReshapeModelImage, the joined strips are saved at full size without
                // scaling.
                resultImage.Save(imagePath);
                resultImage.Dispose();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, nameof(ReshapeModelImage), false);
            }
        }
        public static string ObjectToString(object obj)
        {
            byte[] objDataAsBytes = null;

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                // Serialize throws for a graph with a type not marked serializable.
                bf.Serialize(ms, obj);
                objDataAsBytes = ms.ToArray();
            }
            String encodedData = Convert.ToBase64String(objDataAsBytes);
            return encodedData;
        }

        public static ScanResult StringToObject(string projectData)
        {
            
            // Invalid Base64 throws a FormatException, and this method does not catch it.
            byte[] bytes2 = Convert.FromBase64String(projectData);
            MemoryStream stream = new MemoryStream();
            // The binder decides which types the formatter resolves for the names stored in the
            // stream.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ScanResultBinder() };
            stream.Write(bytes2, 0, bytes2.Length);
            // The stream position is at the end after writing, so it must be rewound or
            // Deserialize would find no data.
            stream.Seek(0, SeekOrigin.Begin);
            
                // The cast throws if the root object in the stream is not a ScanResult.
                return (ScanResult)bf.Deserialize(stream);
        }
    }
}
