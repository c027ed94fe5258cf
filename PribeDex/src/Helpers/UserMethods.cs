/*
 * Drives a TWAIN device through its modal acquisition loop and returns a ScanResult holding either
 * a user-facing error message or the acquired image as a GDI+ Bitmap. Scan opens the device
 * manager, picks the device whose product name matches the requested scanner, applies settings,
 * then loops on AcquireModal until the device reports no further state. BitmapFromSource turns the
 * WPF image from the device into a Bitmap. SplitBitmaps then cuts a Bitmap into left and right
 * halves and hands each back as a WPF BitmapImage through Bitmap2BitmapImage.
 */
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;
using Vintasoft.WpfTwain;
using Vintasoft.WpfTwain.ImageEncoders;
using Microsoft.Win32;

namespace PribeDex.Helpers
{
    /// <summary>
    /// On success Scan sets an empty ErrorMessage; when an exception is caught, the result can
    /// still carry a bitmap that was acquired before the failure.
    /// </summary>
    public class ScanResult
    {
        public string ErrorMessage { get; set; }
        public Bitmap BitmapImage { get; set; }
        public ScanResult(string _errorMessage, Bitmap _bitmap)
        {
            ErrorMessage = _errorMessage;
            BitmapImage = _bitmap;
        }
    }

    public static class UserMethods
    {
        /// <summary>
        /// Frees a GDI object handle; Bitmap2BitmapImage calls it to release the handle that
        /// GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        internal static ScanResult Scan(string DefaultScanner, bool showInterface)
        {
            Bitmap bitmap = null;
            try
            {
                // Opened writable under the current user; OpenSubKey yields null when the key is
                // absent, which is why every write below checks for null.
                using (RegistryKey PlustekKey = Registry.CurrentUser.OpenSubKey("Software\\Plustek\\251U\\TWAIN\\Last Settings\\Reflection Front\\1", true))
                {
                    List<string> scanners = new List<string>();
                    using (DeviceManager deviceManager = new DeviceManager())
                    {
                        // When no TWAIN manager is found, the check is retried with TWAIN 2
                        // compatibility switched on before giving up.
                        if (!deviceManager.IsTwainAvailable)
                        {
                            deviceManager.IsTwain2Compatible = true;
                            if (!deviceManager.IsTwainAvailable)
                            {
                                return new ScanResult("TWAIN gestionnaire d'appareil est introuvable.", null);
                            }
                        }
                        deviceManager.Open();
                        if (deviceManager.Devices is null || deviceManager.Devices.Count == 0)
                        {
                            return new ScanResult("Scanner Plustek introuvable.", null);
                        }
                        // Names are added in device order, so an index in this list is also the
                        // index in Devices.
                        for (int i = 0; i < deviceManager.Devices.Count; i++)
                        {
                            scanners.Add(deviceManager.Devices[i].Info.ProductName);
                        }
                        Device device = deviceManager.Devices[scanners.IndexOf(DefaultScanner)];
                        device.ShowUI = showInterface;
                        device.ShowIndicators = false;
                        device.Open();
                        var capList = device.Capabilities;
                        var capMsg = new StringBuilder();
                        foreach (var cap in capList)
                        {
                            capMsg.Append("\n" + cap);
                        }

                        // The setting is parsed with the current culture; a missing or malformed
                        // value throws, which the outer catch turns into an error result.
                        device.Brightness = float.Parse(ConfigurationManager.AppSettings["Brightness"]);
                        device.Contrast = 0;
                        if (PlustekKey != null)
                        {
                            PlustekKey.SetValue("Color Profile", "0", RegistryValueKind.String);
                        }

                        if (PlustekKey != null)
                        {
                            PlustekKey.SetValue("Color Profile", "0", RegistryValueKind.String);
                            PlustekKey.Close();
                        }

                        AcquireModalState state;

                        // Each AcquireModal call reports one state and the loop runs until None.
                        // With several images, each ImageAcquired replaces bitmap, so the last one
                        // is kept. Cancel and failure return at once, and the using blocks still
                        // dispose the manager and the key.
                        do
                        {
                            state = device.AcquireModal();

                            switch (state)
                            {
                                case AcquireModalState.ImageAcquired:
                                    TwainImageEncoderSettings tm = new TwainImageEncoderSettings();
                                    // The device image is copied into a Bitmap first and only then
                                    // disposed.
                                    bitmap = ResizeImage(BitmapFromSource(device.AcquiredImage.GetAsBitmapSource()));
                                    if(bitmap.Width > 800) bitmap = ResizeImage(bitmap);
                                    device.AcquiredImage.Dispose();
                                    break;
                                case AcquireModalState.ScanCanceled:
                                    return new ScanResult("Scan annulé", null);
                                case AcquireModalState.ScanFailed:
                                    LogManager.ParseError(new Exception(device.ErrorString), "Scan failed");
                                    return new ScanResult("Erreur scan", null);
                            }
                        } while (state != AcquireModalState.None);

                        device.Close();
                        deviceManager.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The result keeps whatever bitmap was set before the exception.
                LogManager.ParseError(ex, "Scan");
                return new ScanResult(ex.Message, bitmap);
            }
            return new ScanResult(string.Empty, bitmap);
        }

        private static Bitmap ResizeImage(Bitmap image)
        {
           return new Bitmap(image, image.Width, image.Height);
        }

        /// <summary>
        /// Encodes the source as BMP into memory and builds a GDI+ Bitmap from that stream.
        /// </summary>
        public static Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                bitmap = new Bitmap(outStream);
            }
            return bitmap;
        }

        /// <summary>
        /// Halves use integer division. For a width of 801, the left part covers columns 0 to 399
        /// and the right part starts at 400 with width 400, so column 800 is left out.
        /// </summary>
        public static BitmapImage[] SplitBitmaps(Bitmap sourceImage)
        {
            Bitmap newImage1 = new Bitmap(sourceImage);
            Bitmap partOne = sourceImage.Clone(new Rectangle(0, 0, sourceImage.Width / 2, sourceImage.Height), sourceImage.PixelFormat);
            Bitmap newImage2 = new Bitmap(sourceImage);
            Bitmap partTwo = sourceImage.Clone(new Rectangle(sourceImage.Width / 2, 0, sourceImage.Width / 2, sourceImage.Height), sourceImage.PixelFormat);

            return new BitmapImage[] { Bitmap2BitmapImage(partOne), Bitmap2BitmapImage(partTwo) };
        }

        /// <summary>
        /// Makes a PNG round trip through memory. OnLoad makes EndInit read all the data, so the
        /// stream can be disposed when the using block ends.
        /// </summary>
        private static BitmapImage Bitmap2BitmapImage(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapImage bitmapImage;
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                    memory.Position = 0;
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memory;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                }
            }
            finally
            {
                // Runs in finally so the GDI handle is released even if encoding throws.
                DeleteObject(hBitmap);
            }

            return bitmapImage;
        }
    }
}
