/*
 * Partial class of a WPF user control that switches between three side panels (fields, images,
 * mails), deletes mail files and the open template, and writes the editor's document to disk.
 * SaveDocument picks the target file according to SaveType, can merge data from a template, writes
 * the file plus a PDF copy, then reloads the template and mail lists. SaveAndSend writes the
 * document to a user-chosen .docx or .pdf file, and miPdf_Click and miWord_Click hand the returned
 * path to a mail editor popup for the selected patient. These methods share
 * m_fileHandler.DocumentFileName, isCurrentDocumentModel, SaveType, mailRoot and templateRoot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using TXTextControl;
using SelsaTo.Core;
using PodosatControls;
using PodosatControls.SecondaryControls.Impressions;
using PodosatLogManager;
using P7DataCenter;

namespace SelsaTo
{
    public partial class ImpressionConfigurator : UserControl
    {
        /// <summary>
        /// Shows only the fields panel and highlights its label; the indicator border slides under
        /// the chosen tab through its left margin (10, 98 or 187 across the three tabs, with the
        /// top fixed at 81).
        /// </summary>
        private void lblFields_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scvFields.Visibility = Visibility.Visible;
            scvImages.Visibility = Visibility.Hidden;
            grdMails.Visibility = Visibility.Hidden;

            lblFields.Foreground = Tools.BorderActiveBrush;
            lblImages.Foreground = Tools.BorderInactiveBrush;
            lblMails.Foreground = Tools.BorderInactiveBrush;

            brdIndicator.Margin = new Thickness(10, 81, 0, 0);
        }

        private void lblImages_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scvFields.Visibility = Visibility.Hidden;
            scvImages.Visibility = Visibility.Visible;
            grdMails.Visibility = Visibility.Hidden;

            lblFields.Foreground = Tools.BorderInactiveBrush;
            lblImages.Foreground = Tools.BorderActiveBrush;
            lblMails.Foreground = Tools.BorderInactiveBrush;

            brdIndicator.Margin = new Thickness(98, 81, 0, 0);
        }

        private void lblMails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scvFields.Visibility = Visibility.Hidden;
            scvImages.Visibility = Visibility.Hidden;
            grdMails.Visibility = Visibility.Visible;

            lblFields.Foreground = Tools.BorderInactiveBrush;
            lblImages.Foreground = Tools.BorderInactiveBrush;
            lblMails.Foreground = Tools.BorderActiveBrush;

            brdIndicator.Margin = new Thickness(187, 81, 0, 0);

            // The mail list is reloaded each time this tab opens, so mails written since the last
            // visit appear.
            LoadPatientMails();
        }

        private void imgBigImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the enlarged image hides its overlay border.
            brdBigImage.Visibility = Visibility.Hidden;
        }

        private void btnDeleteMail_Click(object sender, RoutedEventArgs e)
        {
            // The first presenter whose Active flag is set is the one deleted. If none is active,
            // nothing changes after the confirmation.
            ImpressionMailPresenter pmp = null;
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Gartelin", true) == MessageBoxResult.Yes)
            {
                try
                {
                    // Each child is cast to ImpressionMailPresenter, so spMails is expected to
                    // hold only those.
                    foreach (ImpressionMailPresenter item in spMails.Children)
                    {
                        if (item.Active)
                        {
                            pmp = item;
                            break;
                        }
                    }
                    if (pmp != null)
                    {
                        // The file is deleted before the presenter is removed; if File.Delete
                        // throws, the entry and the delete button stay as they were and the error
                        // is logged.
                        File.Delete(pmp.Path);
                        spMails.Children.Remove(pmp);
                        btnDeleteMail.Visibility = Visibility.Hidden;
                    }
                }
                catch (Exception err)
                {
                    LogManager.ParseError(err, "DeleteMail", false);
                }
            }
        }

        /// <summary>
        /// Deletes the template open in the editor (the one whose Edit was clicked, see Wmp_Edit) and reloads the list.
        /// </summary>
        private void btnDeleteModel_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the editor holds a template that has a file name.
            if (!isCurrentDocumentModel || string.IsNullOrEmpty(m_fileHandler.DocumentFileName)) return;
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Gartelin", true) == MessageBoxResult.Yes)
            {
                try
                {
                    File.Delete(m_fileHandler.DocumentFileName);
                    // Cleared after the delete so the button cannot target the removed file a
                    // second time.
                    isCurrentDocumentModel = false;
                    btnDeleteModel.Visibility = Visibility.Collapsed;
                    LoadTemplates();
                }
                catch (Exception err)
                {
                    LogManager.ParseError(err, "DeleteModel", false);
                }
            }
        }

        #region EventHandlers

        private void miPdf_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A non-empty path means the PDF was written, and only then does the mail editor open
            // with the patient's ID and that file.
            string filePath = SaveAndSend(StreamType.AdobePDF);

            if (!String.IsNullOrEmpty(filePath))
            {
                PodosatMailEditorPopup pmep = new PodosatMailEditorPopup(Tools.ImpressionSelectedPatient.Pati_ID, filePath);
                pmep.ShowDialog();
            }

        }

        private void miWord_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string filePath = SaveAndSend(StreamType.WordprocessingML);

            if (!String.IsNullOrEmpty(filePath))
            {
                PodosatMailEditorPopup pmep = new PodosatMailEditorPopup(Tools.ImpressionSelectedPatient.Pati_ID, filePath);
                pmep.ShowDialog();
            }


        }

        #endregion

        #region Saving Handling

        /// <summary>
        /// Returns false when the user cancels a save dialog or the save fails (the user is told).
        /// Then no list is reloaded.
        /// </summary>
        private bool SaveDocument(string SavedPath, StreamType streamType)
        {
            // Stays empty, so each save dialog gets an empty initial directory.
            string path = "";
            // The default enum value is kept unless one of the three SaveType branches below sets
            // the format.
            StreamType sType = new StreamType();
            string fullPath = m_fileHandler.DocumentFileName; 
            string shortPath = (fullPath != null) ? System.IO.Path.GetFileName(fullPath) : null;
            string targetPath = fullPath;
            bool MergeData = false;
            SaveSettings settings = new SaveSettings();
            settings.PageMargins = m_textControl.PageMargins;
            settings.PageSize = m_textControl.PageSize;
            // Merging happens only when saving into mailRoot a document loaded from a path
            // containing "\modeles\", under Save or SaveAs. For example, with SavedPath equal to
            // mailRoot, fullPath "...\modeles\a.docx" and SaveType Save, Merge runs before
            // writing.
            if (SavedPath == mailRoot && fullPath != null && fullPath.IndexOf("\\modeles\\") != -1
              && (SaveType == TypeSaveFile.Save | SaveType == TypeSaveFile.SaveAs))
            {
                MergeData = true;
            }

            if (SaveType == TypeSaveFile.Save)
            {
                // An existing file is overwritten in place, in the format given by its own
                // extension.
                if (File.Exists(fullPath))
                {
                    sType = GetExtension(shortPath);
                }
                else
                {
                    // A document with no file yet asks for a name; cancelling returns false and
                    // nothing is written.
                    string fpath = SaveWithDialog(path);
                    if (String.IsNullOrEmpty(fpath)) { return false; }
                    targetPath = fpath;
                    sType = GetExtension(System.IO.Path.GetFileName(fpath));
                }
            }
            if (SaveType == TypeSaveFile.SaveAs)
            {
                // Save As offers the current file name as the suggestion.
                string fpath = SaveWithDialog(path, shortPath);
                if (String.IsNullOrEmpty(fpath)) { return false; }
                targetPath = fpath;
                sType = GetExtension(System.IO.Path.GetFileName(fpath));
            }
            if (SaveType == TypeSaveFile.SaveAsModele)
            {
                string fpath = SaveWithDialog(path, shortPath);
                if (String.IsNullOrEmpty(fpath)) { return false; }
                targetPath = fpath;
                sType = GetExtension(System.IO.Path.GetFileName(fpath));
            }

            try
            {
                // Merge runs on the source template path first, so the merged content is what gets
                // written.
                if (MergeData) { Merge(fullPath); }
                
                File.Exists(m_fileHandler.DocumentFileName);
                // Page margins and page size are copied from the editor into the settings used for
                // both writes.
                m_textControl.Save(targetPath, sType, settings);
                // The PDF copy takes the saved file's name with its extension changed to ".pdf",
                // so each saved document gets a PDF copy beside it.
                m_textControl.Save(System.IO.Path.ChangeExtension(targetPath, ".pdf"), StreamType.AdobePDF, settings);
            }
            catch (Exception err)
            {
                LogManager.ParseError(err, "SaveDocument");
                return false;
            }

            // The lists are reloaded after every save that went through, so a newly saved
            // template or mail shows up at once.
            UpdateSaveStatus();
            LoadTemplates();

            LoadPatientMails();

            return true;
        }

        private void UpdateSaveStatus()
        {
        }

        private StreamType GetExtension(string FileName)
        {
            // The extension is matched case-insensitively through ToUpper. For example,
            // "Letter.Rtf" becomes ".RTF" and maps to RichTextFormat. An unknown or missing
            // extension falls back to WordprocessingML.
            StreamType sType = StreamType.WordprocessingML;

            switch (Path.GetExtension(FileName).ToUpper())
            {
                case ".DOCX":
                    sType = StreamType.WordprocessingML;
                    break;
                case ".HTM":
                case ".HTML":
                    sType = StreamType.HTMLFormat;
                    break;
                case ".RTF":
                    sType = StreamType.RichTextFormat;
                    break;
                case ".DOC":
                    sType = StreamType.MSWord;
                    break;
                case ".TXT":
                    sType = StreamType.PlainText;
                    break;
                default:
                    break;
            }
            return sType;
        }

        private string SaveWithDialog(string path,string FileName = "")
        {
            // The filter lists the same five formats GetExtension maps (docx, htm, rtf, doc, txt),
            // so a chosen file normally resolves to a matching format.
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.InitialDirectory = path;
            dlg.FileName = FileName;
            dlg.Filter = "Microsoft Word (*.docx)|*.docx|Hypertext Markup Language (*.htm)|*.htm|Riche Text Format (*.rtf)|*.rtf|Microsoft Word 97-2003 (*.doc)|*.doc|Plain Text (*.txt)|*.txt";

            // Returns the chosen path, or "" on cancel; callers treat an empty string as a
            // cancelled save.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dlg.FileName;
            }

            return "";
        }

        private string SaveAndSend(StreamType sType)
        {
            // Returns the written file's path, or "" when the user cancels or the save throws; the
            // finally block reloads the mail list on every one of these paths.
            try
            {
                SaveFileDialog fd = new SaveFileDialog();
                // The dialog opens in templateRoot, falling back to mailRoot when templateRoot is
                // empty.
                if (String.IsNullOrEmpty(this.templateRoot)) { fd.InitialDirectory = this.mailRoot; }
                else fd.InitialDirectory = this.templateRoot;

                if (sType == StreamType.WordprocessingML)
                {
                    // The filter caption is looked up for the current language, and the filter
                    // allows only the one extension that matches sType.
                    fd.Filter = PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MsWord", "captions") + "(.docx)|*.docx";
                }
                else
                {
                    fd.Filter = PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PDF", "captions") + "(.pdf)|*.pdf";
                }


                bool? retVal = fd.ShowDialog();
                if (retVal == true)
                {
                    // Writes in the requested format without a SaveSettings argument, unlike
                    // SaveDocument.
                    m_textControl.Save(fd.FileName, sType);
                    LoadPatientMails();
                    string mailName = System.IO.Path.GetFileNameWithoutExtension(fd.FileName);


                    return fd.FileName;
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveDocument", false);
                return "";

            }
            finally
            {

                LoadPatientMails();
            }
        }

        #endregion

    }
}
