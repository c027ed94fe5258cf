using System.Windows.Controls;
using System.Windows.Media;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Custom image.
    /// </summary>
    public class CustomImage : Image
    {
        /// <summary>
        /// Gets or sets inactive source.
        /// </summary>
        public ImageSource InactveSource { get; set; }
        /// <summary>
        /// Gets or sets active source.
        /// </summary>
        public ImageSource ActiveSource { get; set; }
    }
}
