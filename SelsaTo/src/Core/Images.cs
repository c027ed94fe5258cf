using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelsaTo.Core
{
    /// <summary>The part's own ribbon icons, Resources/Icons/&lt;name&gt;_Small.png and _Large.png; null for an icon it doesn't ship.</summary>
    internal static class Images
    {
        public static ImageSource GetSmallIcon(string name, float dpi)
        {
            return Icon(name + "_Small.png");
        }

        public static ImageSource GetLargeIcon(string name, float dpi)
        {
            return Icon(name + "_Large.png");
        }

        private static ImageSource Icon(string file)
        {
            // The pack URI names the SelsaTo assembly, so an icon has to be compiled into it as a
            // resource to be found.
            Uri uri = new Uri("pack://application:,,,/SelsaTo;component/Resources/Icons/" + file);
            try
            {
                // A null stream and an IOException both mean the icon is not there. Either way
                // null comes back.
                return Application.GetResourceStream(uri) == null ? null : new BitmapImage(uri);
            }
            catch (System.IO.IOException)
            {
                return null;
            }
        }
    }
}
