/*
 * Hosts a ReportingMainPage in its layout root, built from a printing code, an exam ID and two
 * optional IDs that default to empty strings.
 */
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.FormatProviders.Html;
using PodosatLogManager;
using System.Drawing.Printing;


namespace LanbeTo.ClientPart
{
    public partial class PrintingWindow : System.Windows.Window
    {
        public string PrintingCode { get; set; }
        public string ExamID { get; set; }
        public string WorkshopProjectID { get; set; }
        public string ExamToCompareID { get; set; }

        public PrintingWindow(string printingCode, string examID, string workshopProjectID = "", string examToCompareID = "")
        {
            InitializeComponent();
            PrintingCode = printingCode;
            ExamID = examID;
            WorkshopProjectID = workshopProjectID;
            ExamToCompareID = examToCompareID;
        }

        /// <summary>
        /// The page is created on Loaded from the current property values, so properties changed
        /// after construction but before loading are the ones used.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Layoutroot.Children.Add(new ReportingMainPage(PrintingCode, ExamID, WorkshopProjectID, ExamToCompareID));
        }
    }
}
