/*
 * Shows one document at a time in one of three Telerik hosts: a PDF viewer, a rich text box for
 * .docx and .txt files, or an image editor for common image types. The user can then print, save
 * or mail the document. ShowDocument picks the host by file extension and collapses the others.
 * The print, save and send handlers later check which host grid is visible to decide what to act
 * on, so grid visibility is the state that ties them together. ShowDocument also records the last
 * document and clears imageChanged, which the image history handler sets, so sending can either
 * mail the untouched file or save the edited image first.
 */
using PelbeTix.Model;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Mail;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.OpenXml.Docx;
using Telerik.Windows.Documents.FormatProviders.Txt;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.UI;
using Telerik.Windows.Media.Imaging.FormatProviders;
using Telerik.Windows.Media.Imaging;

namespace PelbeTix.Controls
{
    /// <summary>
    /// Interaction logic for ucDocumentViewer.xaml
    /// </summary>
    public partial class ucDocumentViewer : UserControl
    {
        /// <summary>
        /// Every available image tool with its selection flag; changing a flag has no effect on the
        /// editor until UpdateToolsSection runs again.
        /// </summary>
        public ObservableCollection<ImageToolViewModel> toolsCollection;
        DocxFormatProvider docxProvider;
        TxtFormatProvider txtProvider;
        /// <summary>
        /// Stays null until a document with a recognised extension has been shown; send reads its
        /// path for PDFs and unedited images.
        /// </summary>
        DocumentInfo lastOpenedDocument;
        /// <summary>
        /// True once the image history reports a change after the current document was loaded;
        /// ShowDocument resets it for each recognised document.
        /// </summary>
        bool imageChanged;

        public ucDocumentViewer()
        {
            InitializeComponent();

            toolsCollection = ImageToolViewModel.GetAllTools();
            // Built once here so the editor shows the selected tools before any selection change.
            UpdateToolsSection();

            ApplicationHelper.SetToolTip(imgPrint);
            ApplicationHelper.SetToolTip(imgSavePage);
            ApplicationHelper.SetToolTip(imgSend);
        }

        /// <summary>
        /// Marks the loaded image as edited, so send exports the editor's current image instead of
        /// mailing the file as it was opened.
        /// </summary>
        private void History_CurrentImageChanged(object sender, EventArgs e)
        {
            imageChanged = true;
        }

        private void changeTools_Click(object sender, RoutedEventArgs e)
        {
            UpdateToolsSection();
        }

        /// <summary>
        /// Builds a new section from only the selected tools and replaces all existing sections, so
        /// the editor holds exactly one "Tools" section, which is empty when nothing is selected.
        /// </summary>
        private void UpdateToolsSection()
        {
            ImageToolsSection imageToolsSection = new ImageToolsSection();
            imageToolsSection.Header = "Tools";

            foreach (ImageToolViewModel item in toolsCollection)
            {
                if (item.IsSelected)
                {
                    imageToolsSection.Items.Add(item.Item);
                }
            }

            radImageEditor.ImageToolsSections.Clear();
            radImageEditor.ImageToolsSections.Add(imageToolsSection);
        }

        public void ShowDocument(DocumentInfo info)
        {
            // All hosts are collapsed first so at most one is visible after the switch; print,
            // save and send test the word, PDF and image grids in that order.
            grdPdfViewer.Visibility = grdImageEditor.Visibility = grdWordViewer.Visibility = System.Windows.Visibility.Collapsed;

            // The extension is compared in lower case, so ".PDF" and ".pdf" both open in the PDF
            // viewer.
            switch (info.Extension.ToLower())
            {
                case ".pdf":
                    grdPdfViewer.Visibility = System.Windows.Visibility.Visible;
                    // The PDF is loaded through an absolute URI, so DocumentPath must be an
                    // absolute path here.
                    rpvPdf.DocumentSource = new PdfDocumentSource(new Uri(info.DocumentPath, UriKind.Absolute));
                    spOptions.Visibility = System.Windows.Visibility.Visible;
                    break;
                case ".docx":
                    grdWordViewer.Visibility = System.Windows.Visibility.Visible;

                    // Providers are created on first use and reused by later calls.
                    if (docxProvider == null)
                        docxProvider = new DocxFormatProvider();
                    using (FileStream input = new FileStream(info.DocumentPath, FileMode.Open))
                    {
                        radRichTextBox.Document = docxProvider.Import(input);
                    }
                    spOptions.Visibility = System.Windows.Visibility.Visible;
                    break;
                case ".txt":
                    grdWordViewer.Visibility = System.Windows.Visibility.Visible;
                    if (txtProvider == null)
                        txtProvider = new TxtFormatProvider();
                    using (FileStream input = new FileStream(info.DocumentPath, FileMode.Open))
                    {
                        radRichTextBox.Document = txtProvider.Import(input);
                    }
                    spOptions.Visibility = System.Windows.Visibility.Visible;
                    break;
                case ".png":
                case ".jpg":
                case ".bmp":
                case ".jpeg":
                    // The image provider is looked up with the extension as given, not the
                    // lower-cased one used by the switch.
                    IImageFormatProvider imageProvider = ImageFormatProviderManager.GetFormatProviderByExtension(info.Extension);
                    using (FileStream input = new FileStream(info.DocumentPath, FileMode.Open))
                    {
                        radImageEditor.Image = imageProvider.Import(input);
                    }
                    grdImageEditor.Visibility = System.Windows.Visibility.Visible;
                    spOptions.Visibility = System.Windows.Visibility.Visible;
                    break;
                // An unrecognised extension leaves every host and the options panel collapsed, and
                // keeps the previous lastOpenedDocument and imageChanged values.
                default:
                    spOptions.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }

            // The options panel is visible only for recognised extensions, so only those documents
            // are recorded.
            if (spOptions.Visibility == System.Windows.Visibility.Visible)
            {
                imageChanged = false;
                lastOpenedDocument = info;
            }
        }

        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PrintSettings settings = new PrintSettings();
            // Job name is the patient's full name, a dash, then the appointment start formatted
            // with Tools.DateTimeFormat, or the current time when there is no appointment.
            settings.DocumentName = Tools.CurrentPatient.FullName + "-" + string.Format(Tools.DateTimeFormat, Tools.CurrentAppointment != null ? Tools.CurrentAppointment.Appo_StartDate : DateTime.Now);
            settings.PrintMode = Telerik.Windows.Documents.UI.PrintMode.Native;
            settings.PrintScaling = Telerik.Windows.Documents.UI.PrintScaling.None;
            settings.UseDefaultPrinter = false;

            if (grdWordViewer.Visibility == System.Windows.Visibility.Visible)
            {
                radRichTextBox.Print(settings);
            }
            else if (grdPdfViewer.Visibility == System.Windows.Visibility.Visible)
            {
                // The PDF is printed through the viewer's own print, without the settings built
                // above.
                rpvPdf.Print();
            }
            else if (grdImageEditor.Visibility == System.Windows.Visibility.Visible)
            {
                ShowImagePrintDialog();
            }
        }

        private void ShowImagePrintDialog()
        {
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                RadImageEditor editor = radImageEditor.ImageEditor;
                RadBitmap img = editor.Image;
                // Images that already fit the printable area are printed at their own size. Larger
                // ones are scaled by the smaller ratio, which fits both dimensions and keeps the
                // aspect ratio. For example, a 2000x1000 image on an 800x1000 area gives ratios
                // 0.4 and 1.0, so 0.4 is used and the image becomes 800x400.
                if (editor.Image.Width > printDialog.PrintableAreaWidth || editor.Image.Height > printDialog.PrintableAreaHeight)
                {
                    double ratio1 = printDialog.PrintableAreaWidth / editor.Image.Width;
                    double ratio2 = printDialog.PrintableAreaHeight / editor.Image.Height;
                    double ratio = Math.Min(ratio1, ratio2);

                    img = img.Resize((int)(img.Width * ratio), (int)(img.Height * ratio));
                }

                // The bitmap is wrapped in a WPF Image so PrintVisual can print it, with the
                // patient's name as the job description.
                Image image = new Image();
                image.Source = img.Bitmap;
                printDialog.PrintVisual(image, Tools.CurrentPatient.FullName);
            }
        }

        private void imgSave_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (grdWordViewer.Visibility == System.Windows.Visibility.Visible)
            {
                SaveDocument("docx");
            }
            else if (grdPdfViewer.Visibility == System.Windows.Visibility.Visible)
            {
                SaveDocument("pdf");
            }
            else if (grdImageEditor.Visibility == System.Windows.Visibility.Visible)
            {
                SaveDocument("image");
            }
        }

        /// <summary>
        /// Returns the chosen file name after exporting, or an empty string when the dialog is
        /// cancelled or no provider matches the chosen image extension; send skips mailing on
        /// empty. Types other than "pdf" and "docx" are treated as images.
        /// </summary>
        private string SaveDocument(string type)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

            // With both a patient and an appointment, the dialog opens in that appointment's
            // Documents folder under Tools.AppointmentRoot, which is created if missing; otherwise
            // it opens on the Desktop.
            if (Tools.CurrentPatient != null && Tools.CurrentAppointment != null)
            {
                dialog.Title = Tools.CurrentPatient.FullName + "-" + string.Format(Tools.DateTimeFormat, Tools.CurrentAppointment.Appo_StartDate);
                dialog.InitialDirectory = Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "Documents");
                if (!Directory.Exists(dialog.InitialDirectory))
                {
                    Directory.CreateDirectory(dialog.InitialDirectory);
                }
            }
            else
            {
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            if (type == "pdf")
            {
                dialog.DefaultExt = ".pdf";
                dialog.Filter = "PDF|*.pdf";
                dialog.FilterIndex = 0;
            }
            else if (type == "docx")
            {
                dialog.DefaultExt = ".docx";
                dialog.Filter = "Word|*.docx";
                dialog.FilterIndex = 0;
            }
            else
            {
                dialog.DefaultExt = ".jpg";
                // This is a single filter entry covering both types; the actual output format is
                // chosen later from the extension of the file name.
                dialog.Filter = "Image|*.jpg;*.png;";
                dialog.FilterIndex = 0;
            }

            if (dialog.ShowDialog() == true)
            {
                if (type == "pdf")
                {
                    PdfFormatProvider pdfFormatProvider = new PdfFormatProvider();
                    PdfExportSettings settings = new PdfExportSettings();
                    // The viewer's loaded document is re-exported with low image quality rather
                    // than the source file being copied.
                    settings.ImageQuality = ImageQuality.Low;
                    pdfFormatProvider.ExportSettings = settings;


                    using (Stream output = File.Create(dialog.FileName))
                    {
                        pdfFormatProvider.Export(rpvPdf.Document, output);
                    }
                }
                else if (type == "docx")
                {
                    // Plain text documents are also saved as .docx, because the word grid hosts
                    // both .docx and .txt content.
                    DocxFormatProvider provider = new DocxFormatProvider();

                    using (FileStream output = new FileStream(dialog.FileName, FileMode.Create))
                    {
                        provider.Export(radRichTextBox.Document, output);
                    }
                }
                else
                {
                    // The output format follows the saved name; for example, "scan.PNG" gives
                    // ".png" and the PNG provider.
                    string extension = Path.GetExtension(dialog.SafeFileName).ToLower();

                    // The chosen file is opened for writing before the provider is looked up.
                    Stream outputStream = dialog.OpenFile();

                    IImageFormatProvider formatProvider = ImageFormatProviderManager.GetFormatProviderByExtension(extension);

                    if (formatProvider == null)
                    {
                        StringBuilder exceptionMessage = new StringBuilder();
                        exceptionMessage.Append("Unable to find format provider for extension: ").Append(extension).Append(" .");
                        return string.Empty;
                    }

                    using (outputStream)
                    {
                        formatProvider.Export(radImageEditor.ImageEditor.Image, outputStream);
                    }
                }

                return dialog.FileName;
            }

            return string.Empty;
        }

        private void imgSend_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string savedDocumentName = "";

            if (grdWordViewer.Visibility == System.Windows.Visibility.Visible)
            {
                // Word content is always saved through the dialog first, even if unchanged, and
                // the saved copy is mailed.
                savedDocumentName = SaveDocument("docx");
            }
            else if (grdPdfViewer.Visibility == System.Windows.Visibility.Visible)
            {
                // PDFs are mailed straight from the originally opened file without saving.
                savedDocumentName = lastOpenedDocument.DocumentPath;
            }
            else if (grdImageEditor.Visibility == System.Windows.Visibility.Visible)
            {
                // An unedited image is mailed from its original file; an edited one must be saved
                // first so the mail carries the changes.
                if (imageChanged)
                    savedDocumentName = SaveDocument("image");
                else
                    savedDocumentName = lastOpenedDocument.DocumentPath;
            }

            // A cancelled save or a failed provider lookup yields an empty name, so no mail popup
            // opens.
            if (!string.IsNullOrEmpty(savedDocumentName))
            {
                MailPopup popup = new MailPopup(savedDocumentName);
                popup.ShowDialog();
            }
        }
    }
}
