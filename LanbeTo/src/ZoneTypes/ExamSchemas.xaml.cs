/*
 * Hosts one report zone that is filled with an exam schema, or an exam photo when a derived class
 * overrides Photo. The user either picks a field from a folder browser or marks the zone as free.
 * A picked field's image is loaded into the rich text box, whose contents DocumentContent reads
 * and writes as HTML. ActiveContentType records which mode was chosen, and the back image clears
 * that choice and returns to the start.
 */
using System.Windows;
using System.Windows.Controls;
using LanbeTo.Classes;
using P7DataCenter.Models;
using LanbeTo.Controls;
using PodosatControls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo.ZoneTypes
{
    public partial class ExamSchemas : UserControl
    {
        /// <summary>
        /// One shared provider converts the editor's document to HTML and back for DocumentContent.
        /// </summary>
        private HtmlFormatProvider provider = new HtmlFormatProvider();
        public bool IsFreeZone
        {
            get => grdLegendToConfigure.Visibility == Visibility.Visible;
            // Only true has an effect: assigning false leaves both grids as they were, so the
            // getter can still return true.
            set
            {
                if (value)
                {
                    grdLegendToConfigure.Visibility = Visibility.Visible;
                    grdRichTextBox.Visibility = Visibility.Hidden;
                }
            }
        }

        public string ActiveContentType { get; set; }

        public string DocumentContent
        {
            get { return this.provider.Export(this.radRichTextBox.Document); }
            set
            {
                // Any string is imported, but the editor grid is only shown for non-empty input,
                // so clearing content never hides the editor by itself.
                radRichTextBox.Document = provider.Import(value);

                if (!string.IsNullOrEmpty(value))
                    grdRichTextBox.Visibility = Visibility.Visible;
            }
        }
        public ReportItemVM CurrentReportField { get; set; }


        /// <summary>Whether the zone holds an exam photo (ExamPhotos) rather than a schema.</summary>
        protected virtual bool Photo => false;

        public ExamSchemas()
        {
            InitializeComponent();
            PrintingTools.LoadDictionary(this.radRichTextBox);
        }

        private void imgBack_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Returns the zone to its unconfigured state, including wiping the document through
            // the DocumentContent setter.
            ActiveContentType = string.Empty;
            this.grdLegendToConfigure.Visibility = Visibility.Hidden;
            this.grdPatientFolder.Visibility = Visibility.Hidden;
            grdRichTextBox.Visibility = Visibility.Hidden;
            DocumentContent = string.Empty;
            this.imgBack.Visibility = Visibility.Hidden;
            CurrentReportField = null;
        }

        private void btnPatientFolder_Click(object sender, RoutedEventArgs e)
        {
            this.grdPatientFolder.Visibility = Visibility.Visible;
            ActiveContentType = Photo ? "exam-photo-folder" : "exam-schema-folder";
            this.imgBack.Visibility = Visibility.Visible;
            // The field browser is created and subscribed once. Later clicks reuse it and only
            // reload its types, which avoids stacking duplicate FieldSelected handlers.
            if (this.brdFields.Child == null)
            {
                ExamSchemaFieldsMain rm = new ExamSchemaFieldsMain(Photo);
                rm.FieldSelected += Rm_FieldSelected;
                this.brdFields.Child = rm;
            }
            else
            {
                (this.brdFields.Child as ExamSchemaFieldsMain).LoadMainTypes(Photo);
            }
        }

        private void Rm_FieldSelected(ReportItemVM item)
        {
            this.radRichTextBox.Document = new RadDocument();
            // The path is plain concatenation, so ImagePath must supply any separator that the
            // root lacks.
            string path = Tools.WordTemplatesRoot + item.ImagePath;
            // The image is fitted to this control's current ActualWidth and ActualHeight. The
            // panels switch only if the insert succeeds; otherwise the earlier view stays.
            if (Utilities.AddImageInlineToRichTextbox(radRichTextBox, this.ActualWidth, this.ActualHeight, path, ""))
            {
                this.grdLegendToConfigure.Visibility = Visibility.Hidden;
                this.imgBack.Visibility = Visibility.Visible;
                grdRichTextBox.Visibility = Visibility.Visible;
            }
        }


        private void btnFreeZone_Click(object sender, RoutedEventArgs e)
        {
            this.grdLegendToConfigure.Visibility = Visibility.Visible;
            ActiveContentType = Photo ? "free-exam-photo-zone" : "free-exam-schema-zone";
            this.imgBack.Visibility = Visibility.Visible;
        }
    }
}
