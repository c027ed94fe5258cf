/*
 * Edits an HTML file in a rich text box. The constructor imports the file at the given path when
 * it exists and keeps the resulting document. ExportDocument writes the box's current content back
 * over that same path as HTML. ExportContent instead saves to a file the user picks, in whatever
 * format provider the caller passes.
 */
using LanbeTo.Classes;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo
{
    /// <summary>
    /// Interaction logic for ReportZoneEditor.xaml
    /// </summary>
    public partial class ReportZoneEditor : UserControl
    {
        public string Source { get; set; }
        /// <summary>
        /// Holds the document imported in the constructor so the Loaded handler can assign it to
        /// the box again.
        /// </summary>
        RadDocument radDocument;

        public ReportZoneEditor(string source)
        {
            InitializeComponent();

            Source = source;

            // If the file is missing, the box keeps its default empty document and radDocument
            // stays null.
            if (File.Exists(source))
            {
                using (Stream source2 = File.OpenRead(source))
                {
                    var formatProvider = new HtmlFormatProvider();
                    radDocument = formatProvider.Import(source2);
                }

                radRichTextBox.Document = radDocument;
            }

            // The dictionary is loaded whether or not a file was imported.
            PrintingTools.LoadDictionary(radRichTextBox);
        }

        public void ExportDocument()
        {
            // Source must be an absolute path: building this Uri throws for a relative one, before
            // the file is touched.
            Uri Uri2 = new Uri(Source, UriKind.Absolute);

            // FileMode.Create creates the file or truncates an existing one, so the previous
            // content is fully replaced.
            using (Stream output = new FileStream(Source, FileMode.Create))
            {
                var formatProvider = new HtmlFormatProvider();
                formatProvider.Export(radRichTextBox.Document, output);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (radDocument != null)
            {
                radRichTextBox.Document = radDocument;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// export content to a file into the specified format
        /// </summary>
        public void ExportContent(string defaultExtension, string filter, Telerik.Windows.Documents.FormatProviders.IDocumentFormatProvider formatProvider)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = defaultExtension,
                Filter = filter
            };

            // GetValueOrDefault turns a null result into false, so cancelling the dialog writes
            // nothing.
            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                // The stream for the chosen file is disposed as soon as the export finishes.
                using (Stream output = saveFileDialog.OpenFile())
                {
                    formatProvider.Export(radRichTextBox.Document, output);
                }
            }
        }
    }
}
