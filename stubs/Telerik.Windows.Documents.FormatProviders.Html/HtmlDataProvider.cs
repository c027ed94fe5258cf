// Stand-in for Telerik's HtmlDataProvider: keeps the Html property and the document of a RadRichTextBox in step.
using System.Windows;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public class HtmlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register("RichTextBox", typeof(RadRichTextBox), typeof(HtmlDataProvider), new PropertyMetadata(null, (d, e) => ((HtmlDataProvider)d).Show()));

        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.Register("Html", typeof(string), typeof(HtmlDataProvider), new PropertyMetadata(null, (d, e) => ((HtmlDataProvider)d).Show()));

        public RadRichTextBox RichTextBox
        {
            get => (RadRichTextBox)GetValue(RichTextBoxProperty);
            set => SetValue(RichTextBoxProperty, value);
        }

        /// <summary>The document's HTML; setting it loads the HTML into the box.</summary>
        public string Html
        {
            get => RichTextBox == null ? (string)GetValue(HtmlProperty) : new HtmlFormatProvider().Export(RichTextBox.Document);
            set => SetValue(HtmlProperty, value);
        }

        private void Show()
        {
            string html = (string)GetValue(HtmlProperty);
            if (RichTextBox != null && html != null) RichTextBox.Document = new HtmlFormatProvider().Import(html);
        }
    }
}
