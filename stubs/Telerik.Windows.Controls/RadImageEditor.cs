// Stand-in for Telerik's RadImageEditor: shows the image it holds (no editing engine here).
using System.Windows.Controls;
using Telerik.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    public class RadImageEditor : ContentControl
    {
        private RadBitmap image;

        public RadImageEditor()
        {
            Content = new Image();
        }

        public RadBitmap Image
        {
            get { return image; }
            set
            {
                image = value;
                ((System.Windows.Controls.Image)Content).Source = value?.Bitmap;
            }
        }
    }
}
