// Stand-in for TX Text Control's TXTextControl.ImageCollection: the images of the document.
using TXTextControl.WPF;

namespace TXTextControl
{
    public class ImageCollection
    {
        private readonly TextControl control;

        internal ImageCollection(TextControl control)
        {
            this.control = control;
        }

        /// <summary>Inserts the image at the input position, at its size times its scaling.</summary>
        public bool Add(Image image)
        {
            control.InsertAtInputPosition(TextControl.CreateImageInline(image, 0, 0));
            return true;
        }
    }
}
