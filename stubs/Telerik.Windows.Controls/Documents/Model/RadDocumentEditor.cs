// Stand-in for Telerik's RadDocumentEditor: edits a document at its caret.
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Documents.Model
{
    public class RadDocumentEditor
    {
        public RadDocumentEditor(RadDocument document)
        {
            Document = document;
        }

        public RadDocument Document { get; }

        /// <summary>Inserts a one-paragraph fragment into the caret's paragraph, any other before it.</summary>
        public void InsertFragment(DocumentFragment fragment)
        {
            Paragraph paragraph = Document.CaretPosition.GetParagraph(out int index);
            if (fragment.Blocks.Count == 1 && fragment.Blocks[0] is Paragraph single)
            {
                foreach (Inline inline in single.Inlines.ToList())
                {
                    paragraph.Children.Insert(index++, inline);
                    Document.CaretPosition.MoveAfter(inline);
                }
                return;
            }
            DocumentElement container = paragraph.Parent;
            int at = container.Children.IndexOf(paragraph);
            foreach (Block block in fragment.Blocks)
            {
                container.Children.Insert(at++, block);
            }
        }

        public void InsertInline(Inline inline)
        {
            Paragraph paragraph = Document.CaretPosition.GetParagraph(out int index);
            paragraph.Children.Insert(index, inline);
            Document.CaretPosition.MoveAfter(inline);
        }

        public void Insert(string text)
        {
            InsertInline(new Span(text));
        }

        public void InsertHyperlink(HyperlinkInfo info, string text)
        {
            HyperlinkRangeStart start = new HyperlinkRangeStart { HyperlinkInfo = info };
            HyperlinkRangeEnd end = new HyperlinkRangeEnd { Start = start };
            start.End = end;
            InsertInline(start);
            InsertInline(new Span(text));
            InsertInline(end);
        }

        /// <summary>Inserts a picture read from the stream; its size is the picture's own.</summary>
        public ImageInline InsertImage(Stream stream, string extension)
        {
            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            ImageInline image = new ImageInline { RawData = memory.ToArray(), Extension = extension };
            memory.Position = 0;
            BitmapFrame frame = BitmapDecoder.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
            image.Width = frame.PixelWidth;
            image.Height = frame.PixelHeight;
            InsertInline(image);
            return image;
        }

        public void InsertTable(Table table)
        {
            Paragraph paragraph = Document.CaretPosition.GetParagraph(out int index);
            // The table goes after the whole caret paragraph in this stub, while Telerik inserts
            // it at the caret and splits the paragraph there.
            paragraph.Parent.Children.Insert(paragraph.Parent.Children.IndexOf(paragraph) + 1, table);
        }

        public void ChangeImageSize(ImageInline image, System.Windows.Size size)
        {
            image.Width = size.Width;
            image.Height = size.Height;
        }

        /// <summary>Deletes the selected inlines.</summary>
        public void Delete(bool deletePrevious)
        {
            // deletePrevious is ignored, so an empty selection deletes nothing here, whereas
            // Telerik then removes the character before or after the caret.
            foreach (DocumentElement element in Document.Selection.SelectedElements.ToList())
            {
                element.Parent?.Children.Remove(element);
            }
            Document.Selection.Clear();
        }
    }
}
