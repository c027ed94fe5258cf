using System.Windows;
using System.Windows.Controls;
using LanbeTo.Classes;
using LanbeTo.Controls;
using P7DataCenter.Models;
using PodosatControls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo.ZoneTypes
{
    /// <summary>
    /// A zone holding the first photo of an exam (picked from the exam photos tree), or left free. It works as
    /// ExamSchemas does, on the photos instead of the schemas.
    /// </summary>
    public partial class ExamPhotos : UserControl
    {
        private HtmlFormatProvider provider = new HtmlFormatProvider();

        public bool IsFreeZone
        {
            get => grdLegendToConfigure.Visibility == Visibility.Visible;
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
                radRichTextBox.Document = provider.Import(value);

                if (!string.IsNullOrEmpty(value))
                    grdRichTextBox.Visibility = Visibility.Visible;
            }
        }

        public ReportItemVM CurrentReportField { get; set; }

        public ExamPhotos()
        {
            InitializeComponent();
            PrintingTools.LoadDictionary(this.radRichTextBox);
        }

        private void imgBack_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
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
            ActiveContentType = "exam-photo-folder";
            this.imgBack.Visibility = Visibility.Visible;
            if (this.brdFields.Child == null)
            {
                ExamSchemaFieldsMain rm = new ExamSchemaFieldsMain(true);
                rm.FieldSelected += Rm_FieldSelected;
                this.brdFields.Child = rm;
            }
            else
            {
                (this.brdFields.Child as ExamSchemaFieldsMain).LoadMainTypes(true);
            }
        }

        private void Rm_FieldSelected(ReportItemVM item)
        {
            this.radRichTextBox.Document = new RadDocument();
            string path = Tools.WordTemplatesRoot + item.ImagePath;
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
            ActiveContentType = "free-exam-photo-zone";
            this.imgBack.Visibility = Visibility.Visible;
        }
    }
}
