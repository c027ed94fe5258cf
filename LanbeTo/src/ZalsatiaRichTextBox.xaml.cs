/*
 * A WPF user control that wraps a Telerik RadRichTextBox and shows a caption from the Display
 * dependency property. One shared HtmlFormatProvider converts the document to and from HTML.
 * ReadOnly switches the editing controls on and off. The plus icon opens a field list that is
 * created on first use, and a picked field is inserted as a placeholder. Both constructors call
 * InitializeComponent before touching named elements, then load the editor's dictionary.
 */
using LanbeTo.Classes;
using PodosatControls.SecondaryControls.ZalsatiaReportControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Documents.FormatProviders.Html;

namespace LanbeTo
{
    /// <summary>
    /// Interaction logic for ZalsatiaRichTextBox.xaml
    /// </summary>
    public partial class ZalsatiaRichTextBox : UserControl
    {
        public string Display
        {
            get { return (string)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        /// <summary>
        /// ReadOnly has no backing field and reads the editor's IsReadOnly. Setting false shows the
        /// options and plus icon but leaves the close icon and field panel hidden until plus is
        /// clicked.
        /// </summary>
        public bool ReadOnly
        {
            get { return radRichTextBox.IsReadOnly; }
            set
            {
                radRichTextBox.IsReadOnly = value;
                if (value)//readonly
                {
                    riOptions.Visibility = Visibility.Collapsed;
                    radRichTextBox.IsSpellCheckingEnabled = false;
                    imgPlus.Visibility = Visibility.Collapsed;
                    imgClose.Visibility = Visibility.Collapsed;
                    brdFieldContainer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    riOptions.Visibility = Visibility.Visible;
                    radRichTextBox.IsSpellCheckingEnabled = true;
                    imgPlus.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The caption shows "Label" when no value is set.
        /// </summary>
        public static readonly DependencyProperty DisplayProperty =
            DependencyProperty.Register("Display", typeof(string), typeof(ZalsatiaRichTextBox), new PropertyMetadata("Label"));

        /// <summary>
        /// One provider instance serves both import and export.
        /// </summary>
        Telerik.Windows.Documents.FormatProviders.Html.HtmlFormatProvider provider = new HtmlFormatProvider();

        public string DocumentContent
        {
            get
            {
                // An empty document returns an empty string rather than exported HTML, so callers
                // can test for "" to detect no content.
                if (!radRichTextBox.Document.IsEmpty)
                {
                    return provider.Export(radRichTextBox.Document);
                }
                else return "";
            }
            set
            {
                // Setting replaces the whole document with the imported HTML.
                radRichTextBox.Document = provider.Import(value);
            }
        }

        public ZalsatiaRichTextBox()
        {
            this.InitializeComponent();
            LanbeTo.Classes.PrintingTools.LoadDictionary(radRichTextBox);
        }

        /// <summary>
        /// Only code can call this overload, because new ZalsatiaRichTextBox() binds to the
        /// parameterless constructor. Without the caption, the 20-unit top margin kept for the
        /// label drops to 1, and the border moves from brdMain to brdBg.
        /// </summary>
        public ZalsatiaRichTextBox(bool showLabel = true)
        {
            this.InitializeComponent();
            if (!showLabel)
            {
                lblRichTextBoxDisplay.Visibility = Visibility.Collapsed;
                // Only the bottom margin is kept; the other sides shrink to 1.
                radRichTextBox.Margin = new Thickness(1, 1, 1, radRichTextBox.Margin.Bottom);
                brdMain.BorderThickness = new Thickness(0);
                brdBg.BorderThickness = new Thickness(1);
            }
            LanbeTo.Classes.PrintingTools.LoadDictionary(radRichTextBox);
        }

        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgClose.Visibility = Visibility.Collapsed;
            brdFieldContainer.Visibility = Visibility.Collapsed;
        }

        private void imgPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgClose.Visibility = Visibility.Visible;
            brdFieldContainer.Visibility = Visibility.Visible;
            // The list and its FieldSelected handler are set up once, so the handler is never
            // attached twice; later clicks reload its sub-modules instead.
            if (brdFields.Child == null)
            {
                ReportFieldList rfi = new ReportFieldList();
                rfi.FieldSelected += Rfi_FieldSelected;
                brdFields.Child = rfi;
            }
            else
                ((brdFields.Child as ReportFieldList)).LoadSubModuls();
        }

        private void Rfi_FieldSelected(string fieldCode)
        {
            // Selecting a field closes the panel before inserting the placeholder.
            imgClose.Visibility = Visibility.Collapsed;
            brdFieldContainer.Visibility = Visibility.Collapsed;
            // For a field code ABC, this inserts the text [_ABC_].
            radRichTextBox.Insert("[_" + fieldCode + "_]");
        }
    }
}
