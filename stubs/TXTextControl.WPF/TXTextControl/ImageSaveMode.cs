// Stand-in for TX Text Control's TXTextControl.ImageSaveMode: how an inserted image is kept in the document.
namespace TXTextControl
{
    public enum ImageSaveMode
    {
        SaveAsData,
        JPEG
    }
}
