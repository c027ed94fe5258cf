using System;
using System.Globalization;
using System.Windows.Data;

namespace PodosatControls.Helpers
{
    /// <summary>Reads the image file of the path into a BitmapImage (the file is not kept open).</summary>
    public class PathToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string path) || !System.IO.File.Exists(path)) return null;
            return GDIHelper.ImageSourceFromPath(path);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
