/*
 * Lets the user pick one document, name it, and copy it into an "UploadedDocuments" folder under
 * the current patient's directory. Browsing stores the source path in DocumentPath and fills both
 * name fields. Saving needs both that path and a name, then copies the file and closes the window
 * with DialogResult true; cancelling closes it with false.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PodosatControls;
using PodosatLogManager;

namespace PelbeTix.Controls
{
    /// <summary>
    /// Interaction logic for wndAddDocument.xaml
    /// </summary>
    public partial class wndAddDocument : Window
    {

        /// <summary>
        /// Full path of the chosen source file; btnSave_Click will not save while it is null or
        /// empty.
        /// </summary>
        public string DocumentPath { get; set; }

        public wndAddDocument()
        {
            InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "DocumentWindow");
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(DocumentPath) && !string.IsNullOrEmpty(txtDocumentName.Text))
                {
                    string strFilename = Path.Combine(Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, "UploadedDocuments");
                    if (!Directory.Exists(strFilename))
                    {
                        Directory.CreateDirectory(strFilename);
                    }
                    // Keeps the typed name's stem but always takes the source file's extension,
                    // e.g. typing "scan.txt" for "report.pdf" saves "scan.pdf".
                    strFilename = Path.Combine(strFilename, Path.GetFileNameWithoutExtension(txtDocumentName.Text) + Path.GetExtension(DocumentPath));
                    // Without the overwrite flag, File.Copy throws if that name exists; the catch
                    // logs it and the window stays open.
                    File.Copy(DocumentPath, strFilename);
                    this.DialogResult = true;
                }
                else
                {
                    // Both fields are highlighted whenever either value is missing.
                    txtDocumentName.BorderBrush = Tools.BorderActiveBrush;
                    brdPath.BorderBrush = Tools.BorderActiveBrush;
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "AddDocument", true);
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var openWindow = new Microsoft.Win32.OpenFileDialog();
            openWindow.Filter = "Fichiers |*.docx;*.pdf;*.jpg;*.jpeg;*.png;*.bmp";
            openWindow.Multiselect = false;
            // The result is not checked; a cancelled dialog leaves FileName empty, so the fields
            // below stay unchanged.
            openWindow.ShowDialog();
            if (!string.IsNullOrEmpty(openWindow.FileName))
            {
                tbDocumentPath.Text = Path.GetFileName(openWindow.FileName);
                DocumentPath = openWindow.FileName;
                // Prefills the name with the extension, which btnSave_Click strips again.
                txtDocumentName.Text = Path.GetFileName(openWindow.FileName);
            }
        }
    }
}
