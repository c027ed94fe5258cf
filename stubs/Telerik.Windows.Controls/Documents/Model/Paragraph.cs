// Stand-in for Telerik's document model: a paragraph of inlines.
using System.Windows;

namespace Telerik.Windows.Documents.Model
{
    public class Paragraph : Block
    {
        public DocumentElementCollection<Inline> Inlines => new DocumentElementCollection<Inline>(this);

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;
    }
}
