// Stand-in for Telerik's DocumentFragment: a copy of the blocks of a document, to be inserted into another.
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Documents.Model
{
    public class DocumentFragment
    {
        public DocumentFragment(RadDocument document)
        {
            Blocks = document.Sections.SelectMany(s => s.Blocks).Select(b => (Block)b.CreateDeepCopy()).ToList();
        }

        internal DocumentFragment(IEnumerable<DocumentElement> elements)
        {
            List<Inline> inlines = elements.OfType<Inline>().Select(i => (Inline)i.CreateDeepCopy()).ToList();
            Paragraph paragraph = new Paragraph();
            foreach (Inline inline in inlines) paragraph.Inlines.Add(inline);
            Blocks = new List<Block> { paragraph };
        }

        public List<Block> Blocks { get; }
    }
}
