/*
 * Fills the report footer's four rich-text areas from stored HTML when the control loads. Each
 * area is looked up by a fixed type key and the current practice's Prac_ID, then imported through
 * one shared HtmlFormatProvider. The delete icon only raises Removed; removing the control is left
 * to whoever handles that event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using P7DataCenter;
using PodosatControls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;

namespace LanbeTo.ReportZones
{
    /// <summary>
    /// Interaction logic for ReportFooterPresenter.xaml
    /// </summary>
    public partial class ReportFooterPresenter : UserControl
    {
        /// <summary>
        /// One provider instance is reused for all four imports in UserControl_Loaded.
        /// </summary>
        HtmlFormatProvider provider = new HtmlFormatProvider();

        public delegate void RemovedEventHandler(object sender);
        public event RemovedEventHandler Removed;

        public ReportFooterPresenter()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ZalsatiaReportTemplateStaticContent contentLeft = PodosatDataProvider.GetStaticReportContentByType("footer-left", Tools.CurrentPrat.Prac_ID);
            // When an entry is missing, the left, center and right boxes keep whatever document
            // they already have; only the full-width bottom line is hidden instead.
            if (contentLeft != null)
            {
                rtbLeft.Document = provider.Import(contentLeft.Stco_Content);
            }

            ZalsatiaReportTemplateStaticContent contentCenter = PodosatDataProvider.GetStaticReportContentByType("footer-center", Tools.CurrentPrat.Prac_ID);
            if (contentCenter != null)
            {
                rtbCenter.Document = provider.Import(contentCenter.Stco_Content);
            }

            ZalsatiaReportTemplateStaticContent contentRight = PodosatDataProvider.GetStaticReportContentByType("footer-right", Tools.CurrentPrat.Prac_ID);
            if (contentRight != null)
            {
                rtbRight.Document = provider.Import(contentRight.Stco_Content);
            }

            ZalsatiaReportTemplateStaticContent contentBottom = PodosatDataProvider.GetStaticReportContentByType("footer-entire-line", Tools.CurrentPrat.Prac_ID);
            if (contentBottom != null)
            {
                rtbBottom.Document = provider.Import(contentBottom.Stco_Content);
            }
            else
            {
                // Hidden rather than Collapsed, so the bottom line keeps its layout space even
                // when it has no content.
                rtbBottom.Visibility = Visibility.Hidden;
            }
        }

        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.Removed != null)
                this.Removed(this);
        }
    }
}
