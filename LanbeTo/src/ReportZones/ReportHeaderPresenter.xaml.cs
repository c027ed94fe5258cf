/*
 * Fills a report header's four rich-text boxes from stored HTML fragments for the current
 * practice, and tells the host when the user asks to delete it. On load, each box's content is
 * fetched by a fixed key and imported as a document. If content is missing, the left, center and
 * right boxes keep their current document, but the full-width bottom box is collapsed.
 */
using PodosatControls;
using P7DataCenter;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;

namespace LanbeTo.ReportZones
{
    public partial class ReportHeaderPresenter : UserControl
    {
        public delegate void RemovedEventHandler(object sender);
        public event RemovedEventHandler Removed;

        /// <summary>
        /// One HTML provider instance is reused for all four imports in UserControl_Loaded.
        /// </summary>
        HtmlFormatProvider provider = new HtmlFormatProvider();

        public ReportHeaderPresenter()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var HeaderLeft = PodosatDataProvider.GetStaticReportContentByType("header-left", Tools.CurrentPrat.Prac_ID);
            if (HeaderLeft != null)
            {
                this.rtbLeft.Document = provider.Import(HeaderLeft.Stco_Content);
            }

            var HeaderCenter = PodosatDataProvider.GetStaticReportContentByType("header-center", Tools.CurrentPrat.Prac_ID);
            if (HeaderCenter != null)
            {
                this.rtbCenter.Document = provider.Import(HeaderCenter.Stco_Content);
            }

            var HeaderRight = PodosatDataProvider.GetStaticReportContentByType("header-right", Tools.CurrentPrat.Prac_ID);
            if (HeaderRight != null)
            {
                this.rtbRight.Document = provider.Import(HeaderRight.Stco_Content);
            }

            var HeaderEntireLine = PodosatDataProvider.GetStaticReportContentByType("header-entire-line", Tools.CurrentPrat.Prac_ID);
            if (HeaderEntireLine != null)
            {
                // Only the full-width line is hidden when it has no stored content, so an empty
                // header takes up no extra row.
                this.rtbBottom.Document = provider.Import(HeaderEntireLine.Stco_Content);
            }
            else
            {
                this.rtbBottom.Visibility = Visibility.Collapsed;
            }
        }
        private void imgDelete_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Removed is raised only when a handler is attached, with this control as the sender;
            // the control does not take itself out of its parent.
            if (Removed != null)
            {
                Removed(this);
            }
        }
    }
}
