// Stand-in for Telerik's document model: a section (page run) of a document, with its headers and footers.
namespace Telerik.Windows.Documents.Model
{
    public class Section : DocumentElement
    {
        public DocumentElementCollection<Block> Blocks => new DocumentElementCollection<Block>(this);
        public Headers Headers { get; set; } = new Headers();
        public Footers Footers { get; set; } = new Footers();
        public bool HasDifferentFirstPageHeaderFooter { get; set; }
    }
}
