// Stand-in for Telerik's RadFixedDocument: a PDF document, kept as the bytes of its file (no PDF engine here).
namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
        public RadFixedDocument(byte[] content)
        {
            Content = content;
        }

        public byte[] Content { get; }
    }
}
