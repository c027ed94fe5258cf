/*
 * A user control whose zone is filled either from a free legend panel or from an image chosen in a
 * field browser hosted in brdFields. Panel visibility holds the mode, and ActiveContentType
 * records which button opened it. Choosing a field swaps in a fresh document and adds that field's
 * image through a shared utility. The back image resets all panels and clears the current field.
 * Content is exported and imported as HTML by one shared provider.
 */
using LanbeTo.Classes;
using LanbeTo.Controls;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Documents.FormatProviders.Html;

namespace LanbeTo.ZoneTypes
{
    /// <summary>
    /// Interaction logic for SatelliteImages.xaml
    /// </summary>
    public partial class SatelliteImages : UserControl
    {
        /// <summary>
        /// Assigning false does nothing, so the getter keeps reporting the legend's visibility.
        /// </summary>
        public bool IsFreeZone
        {
            get
            {
                return grdLegendToConfigure.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    grdLegendToConfigure.Visibility = System.Windows.Visibility.Visible;
                    grdRichTextBox.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public string ActiveContentType { get; set; }
        public ReportItemVM CurrentReportField { get; set; }
        HtmlFormatProvider provider = new HtmlFormatProvider();
        public string DocumentContent
        {
            get
            {
                return provider.Export(radRichTextBox.Document);
            }
            // Any value replaces the document; a non-empty one reveals the rich text panel but
            // leaves imgBack as it was.
            set
            {
                radRichTextBox.Document = provider.Import(value);
                if (!string.IsNullOrEmpty(value))
                {
                    grdRichTextBox.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public SatelliteImages()
        {
            InitializeComponent();
            PrintingTools.LoadDictionary(radRichTextBox);
        }


        /// <summary>
        /// Besides hiding every panel, this drops CurrentReportField so no earlier field stays
        /// selected.
        /// </summary>
        private void imgBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ActiveContentType = string.Empty;
            grdLegendToConfigure.Visibility = System.Windows.Visibility.Hidden;
            grdPatientFolder.Visibility = System.Windows.Visibility.Hidden;
            grdRichTextBox.Visibility = System.Windows.Visibility.Hidden;
            imgBack.Visibility = System.Windows.Visibility.Hidden;
            CurrentReportField = null;
        }

        private void btnPatientFolder_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            grdPatientFolder.Visibility = System.Windows.Visibility.Visible;
            ActiveContentType = "exam-schema-folder";
            imgBack.Visibility = System.Windows.Visibility.Visible;


            // The browser is built and subscribed to only once, so repeated clicks never add a
            // second FieldSelected handler; later clicks just reload its main types.
            if (brdFields.Child == null)
            {
                ExternalImageFieldsMain rm = new ExternalImageFieldsMain();
                rm.FieldSelected += Rm_FieldSelected;
                brdFields.Child = rm;
            }
            else
            {
                (brdFields.Child as ExternalImageFieldsMain).LoadMainTypes();
            }
        }
        private void Rm_FieldSelected(ReportItemVM item)
        {
            // A new empty document means the chosen image replaces earlier content instead of
            // being added after it.
            radRichTextBox.Document = new Telerik.Windows.Documents.Model.RadDocument();
            // Plain concatenation, so ImagePath must already carry any separator it needs after
            // WordTemplatesRoot.
            string path = PodosatControls.Tools.WordTemplatesRoot + item.ImagePath;
            // Panels switch only when the helper reports success; on false the document stays
            // empty and the panels keep their current state.
            if (Utilities.AddImageInlineToRichTextbox(radRichTextBox, ActualWidth, ActualHeight, path, item.TableName))
            {
                grdLegendToConfigure.Visibility = System.Windows.Visibility.Hidden;
                imgBack.Visibility = System.Windows.Visibility.Visible;
                grdRichTextBox.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike the patient folder path, this opens the legend in free mode without loading any
        /// field or image.
        /// </summary>
        private void btnFreeZone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            grdLegendToConfigure.Visibility = System.Windows.Visibility.Visible;
            ActiveContentType = "free-satellite-image-zone";
            imgBack.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
