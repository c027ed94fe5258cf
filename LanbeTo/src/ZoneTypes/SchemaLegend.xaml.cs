/*
 * Hosts a legend zone that the user turns either into a free zone or into a patient-folder text,
 * with the text held in a Telerik rich text box and read or written as HTML through
 * DocumentContent. Button and image handlers switch which grids and icons are visible and record
 * the chosen mode in ActiveContentType. Opening the patient folder creates one field picker on
 * first use and reuses it after that. Each field picked from it is inserted into the text as an
 * anchor hyperlink. The back image clears the mode, the text and the selected field together.
 */
using LanbeTo.Classes;
using LanbeTo.Controls;
using P7DataCenter.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo.ZoneTypes
{
    public partial class SchemaLegend : UserControl
    {

        /// <summary>
        /// Serves both the getter and the setter of DocumentContent, so exported text can be
        /// imported again.
        /// </summary>
        HtmlFormatProvider provider = new HtmlFormatProvider();


        public SchemaLegend()
        {
            InitializeComponent();
            PrintingTools.LoadDictionary(radRichTextBox);
        }

        public string ActiveContentType { get; set; }

        public ReportItemVM CurrentReportField { get; set; }


        /// <summary>
        /// Gets or sets the whole rich text as HTML.
        /// </summary>
        public string DocumentContent
        {
            get
            {
                return provider.Export(radRichTextBox.Document);
            }
            set
            {
                radRichTextBox.Document = provider.Import(value);
                // Import runs for every value, but only non-empty text reveals the editor grid and
                // the plus icon, so setting an empty string leaves the visibility as it was.
                if (!string.IsNullOrEmpty(value))
                {
                    grdRichTextBox.Visibility = System.Windows.Visibility.Visible;
                    imgPlus.Visibility = System.Windows.Visibility.Visible; 
                }
            }
        }

        /// <summary>
        /// Reads as true while the configuration grid is visible; setting false changes nothing.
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
                    grdRichTextBox.Visibility = System.Windows.Visibility.Collapsed;
                    imgPlus.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Returns to the initial state, with no mode, no text, no field and all panels and icons
        /// hidden.
        /// </summary>
        private void imgBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ActiveContentType = string.Empty;
            grdLegendToConfigure.Visibility = System.Windows.Visibility.Collapsed;
            grdPatientFolder.Visibility = System.Windows.Visibility.Collapsed;
            grdRichTextBox.Visibility= System.Windows.Visibility.Collapsed;
            // Goes through the DocumentContent setter, which loads an empty document and, because
            // the value is empty, does not show the editor again.
            DocumentContent = string.Empty;
            imgBack.Visibility = System.Windows.Visibility.Collapsed;
            CurrentReportField = null;
            imgPlus.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The link keeps the item's ID as an anchor target while the visible text wraps the tag in
        /// double underscores, for example Tag "Age" gives "[__Age__]".
        /// </summary>
        private void Rm_FieldSelected(ReportItemVM item)
        {
            HyperlinkInfo info = new HyperlinkInfo()
            {
                NavigateUri = item.ID,
                Target = HyperlinkTargets.Self,
                IsAnchor = true
            };
            this.radRichTextBox.InsertHyperlink(info, "[__" + item.Tag+ "__]");
            grdRichTextBox.Visibility = System.Windows.Visibility.Visible;
            grdPatientFolder.Visibility = System.Windows.Visibility.Collapsed;
            imgPlus.Visibility = System.Windows.Visibility.Visible;
            imgClose.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnFreeZone_Click(object sender, RoutedEventArgs e)
        {
            grdLegendToConfigure.Visibility = System.Windows.Visibility.Visible;
            ActiveContentType = "free-schema-zone";
            imgBack.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnPatientFolder_Click(object sender, RoutedEventArgs e)
        {
            OpenPatientFolder();
        }

        private void imgPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenPatientFolder();
            imgPlus.Visibility = System.Windows.Visibility.Collapsed;
            imgClose.Visibility = System.Windows.Visibility.Visible;
        }

        private void OpenPatientFolder()
        {
            grdPatientFolder.Visibility = System.Windows.Visibility.Collapsed;
            grdPatientFolder.Visibility = System.Windows.Visibility.Visible;

            ActiveContentType = "patient-folder";
            imgBack.Visibility = System.Windows.Visibility.Visible;
            // The picker and its FieldSelected handler are created only once, so reopening the
            // folder does not attach the handler a second time.
            if (brdFields.Child == null)
            {
                ReportExamFieldMain rm = new ReportExamFieldMain();
                rm.FieldSelected += Rm_FieldSelected;
                brdFields.Child = rm;
            }
            else  
            {
                (brdFields.Child as ReportExamFieldMain).LoadMainTypes();
            }
        }

        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgClose.Visibility = System.Windows.Visibility.Collapsed;
            imgPlus.Visibility = System.Windows.Visibility.Visible;
            grdPatientFolder.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
