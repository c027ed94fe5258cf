// Stand-in for Telerik's document model: a run of text with its formatting.
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Documents.Model
{
    public class Span : Inline
    {
        public Span()
        {
        }

        public Span(string text)
        {
            Text = text;
        }

        public string Text { get; set; } = string.Empty;
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public bool Underline { get; set; }
    }
}
