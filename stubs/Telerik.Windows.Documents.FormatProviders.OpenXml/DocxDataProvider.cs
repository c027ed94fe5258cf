// Stand-in for Telerik's DocxDataProvider: names the RadRichTextBox whose document it would bind to .docx data.
using System.Windows;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Documents.FormatProviders.OpenXml
{
    public class DocxDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty = DependencyProperty.Register("RichTextBox", typeof(RadRichTextBox), typeof(DocxDataProvider));

        public RadRichTextBox RichTextBox
        {
            get { return (RadRichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }
    }
}
