/*
 * Provides a rich text table editor whose HTML content is exposed through DocumentContent. When it
 * is built with addSampleTable set, a 5-row, 2-column grid-styled table is inserted once the
 * control loads. The plus image opens a field list that is created on first use, and each picked
 * field code is inserted into the text as a placeholder.
 */
using LanbeTo.Classes;
using PodosatControls.SecondaryControls.ZalsatiaReportControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo.ZoneTypes
{
    public partial class TableEditor : UserControl
    {
        /// <summary>
        /// Read in the Loaded handler, so it takes effect only if set before the control loads.
        /// </summary>
        public bool AddSampleTable { get; set; }

        public TableEditor(bool addSampleTable)
        {
            InitializeComponent();
            this.AddSampleTable= addSampleTable;
            PrintingTools.LoadDictionary(radRichTextBox);
        }

        HtmlFormatProvider provider = new HtmlFormatProvider();


        public string DocumentContent
        {
            get
            {
                return (provider.Export(radRichTextBox.Document));
            }
            set
            {
                radRichTextBox.Document = provider.Import(value);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (AddSampleTable)
            {
                // Telerik's Table takes rows, then columns, so this gives 5 rows of 2 cells each.
                Telerik.Windows.Documents.Model.Table table = new Telerik.Windows.Documents.Model.Table(5, 2);
                table.StyleName = RadDocumentDefaultStyles.TableGridLightStyleName;
                this.radRichTextBox.InsertTable(table);
            }
        }

        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgClose.Visibility = System.Windows.Visibility.Collapsed;
            brdFieldContainer.Visibility= System.Windows.Visibility.Collapsed;
        }

        private void imgPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgClose.Visibility = System.Windows.Visibility.Visible;
            brdFieldContainer.Visibility = System.Windows.Visibility.Visible;
            // The list and its handler are created only once; later openings only ask it to load
            // its submodules again.
            if (brdFields.Child == null)
            {
                ReportFieldList rfi = new ReportFieldList();
                rfi.FieldSelected += Rfi_FieldSelected;
                brdFields.Child = rfi;
            }
            else
            {
                (brdFields.Child as ReportFieldList).LoadSubModuls();
            }
        }

        /// <summary>
        /// Hides the list and inserts the code wrapped in single underscores, for example "Weight"
        /// gives "[_Weight_]".
        /// </summary>
        private void Rfi_FieldSelected(string fieldCode)
        {
            imgClose.Visibility = System.Windows.Visibility.Collapsed;
            brdFieldContainer.Visibility = System.Windows.Visibility.Collapsed;
            radRichTextBox.Insert("[_" + fieldCode + "_]");
        }


    }
}
