/*
 * Hosts one report zone for protocoled exams with the same folder-or-free-zone layout as the
 * schema zone. Instead of an image, a picked field becomes an anchor hyperlink placeholder in the
 * rich text box. DocumentContent carries that document as HTML, and ActiveContentType names the
 * chosen mode.
 */
using System.Windows;
using System.Windows.Controls;
using LanbeTo.Classes;
using LanbeTo.Controls;
using P7DataCenter.Models;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo.ZoneTypes
{
    public partial class ProtocoloedExams : UserControl
    {
        /// <summary>
        /// This instance converts the document to and from HTML for DocumentContent.
        /// </summary>
        HtmlFormatProvider provider = new HtmlFormatProvider();
        public bool IsFreeZone
        {
            get => grdLegendToConfigure.Visibility == Visibility.Visible;
            set
            {
                // Only true has an effect: assigning false leaves the legend and editor grids
                // unchanged.
                if (value)
                {
                    grdLegendToConfigure.Visibility = Visibility.Visible;
                    grdRichTextBox.Visibility = Visibility.Hidden;
                }
            }
        }

        public string ActiveContentType { get; set; }
        public ReportItemVM CurrentReportField { get; set; }
        public string DocumentContent
        {
            get { return this.provider.Export(this.radRichTextBox.Document); }
            set
            {
                radRichTextBox.Document = provider.Import(value);

                // The editor is shown only for non-empty content. Empty input still replaces the
                // document but leaves visibility unchanged.
                if (!string.IsNullOrEmpty(value))
                    grdRichTextBox.Visibility = Visibility.Visible;
            }
        }

        public ProtocoloedExams()
        {
            InitializeComponent();
            PrintingTools.LoadDictionary(this.radRichTextBox);
        }

        private void imgBack_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This resets the mode and hides the panels, but unlike the schema zone it does not
            // reset the document.
            ActiveContentType = string.Empty;
            this.grdLegendToConfigure.Visibility = Visibility.Hidden;
            this.grdPatientFolder.Visibility = Visibility.Hidden;
            grdRichTextBox.Visibility = Visibility.Hidden;
            this.imgBack.Visibility = Visibility.Hidden;
            CurrentReportField = null;
        }

        private void btnPatientFolder_Click(object sender, RoutedEventArgs e)
        {
            this.grdPatientFolder.Visibility = Visibility.Visible;
            ActiveContentType = "protocoled-exam-folder";
            this.imgBack.Visibility = Visibility.Visible;
            // Building the browser once keeps a single FieldSelected subscription. Later clicks
            // only reload its types.
            if (this.brdFields.Child == null)
            {
                ProtocoledExamFieldsMain rm = new ProtocoledExamFieldsMain();
                rm.FieldSelected += Rm_FieldSelected;
                this.brdFields.Child = rm;
            }
            else
            {
                (this.brdFields.Child as ProtocoledExamFieldsMain).LoadMainTypes();
            }
        }

        private void Rm_FieldSelected(ReportItemVM item)
        {
            // The document is replaced first, so each selection leaves exactly one placeholder.
            this.radRichTextBox.Document = new RadDocument();
            var hyperlink = new HyperlinkInfo()
            {
                NavigateUri = item.ID,
                Target = HyperlinkTargets.Self,
                IsAnchor = true
            };
            // The hyperlink points to item.ID and displays the code in brackets. For example, Code
            // "ABC" is shown as "[__ABC__]".
            this.radRichTextBox.InsertHyperlink(hyperlink, "[__" + item.Code + "__]");
            // Unlike the image path, insertion has no success check, so the editor is always
            // shown.
            grdRichTextBox.Visibility = Visibility.Visible;
        }


        private void btnFreeZone_Click(object sender, RoutedEventArgs e)
        {
            this.grdLegendToConfigure.Visibility = Visibility.Visible;
            // This string marks the zone as free.
            ActiveContentType = "free-protocoled-exam-zone";
            this.imgBack.Visibility = Visibility.Visible;
        }
    }
}
