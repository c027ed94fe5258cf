// Stand-in for TX Text Control's TXTextControl.StreamType: the formats a document is loaded from and saved to.
namespace TXTextControl
{
    public enum StreamType
    {
        InternalUnicodeFormat,
        WordprocessingML,
        OpenXMLFormat,
        MSWord,
        RichTextFormat,
        HTMLFormat,
        PlainText,
        AdobePDF
    }
}
