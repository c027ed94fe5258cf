using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using P7DataCenter;
using PodosatControls;
using PodosatLogManager;
using SelsaTo.Core;
using SelsaTo.Dialogs;
using TXTextControl;

namespace SelsaTo
{
    /// <summary>
    /// The members that the other pieces of ImpressionConfigurator call: inserting images, merging a template, the
    /// ribbon's set-up and texts, the file handler's events, and the context menu, drop and link handlers.
    /// </summary>
    public partial class ImpressionConfigurator
    {
        /// <summary>
        /// Inserts the image file at the input position, scaled in percent (0: its own size). left and top are the
        /// place of an image laid on the page; the callers give 0, 0: the image goes in the text.
        /// </summary>
        private void InsertImg(string path, ImageSaveMode saveMode = ImageSaveMode.SaveAsData, int horizontalScaling = 100, int verticalScaling = 100, int left = 0, int top = 0)
        {
            try
            {
                if (!File.Exists(path))
                {
                    LogManager.TorravexMessageBox(Core.Resources.MSG_FILE_DOES_NOT_EXIST + " " + path, Tools.ProductName);
                    return;
                }
                TXTextControl.Image image = new TXTextControl.Image(path)
                {
                    SaveMode = saveMode,
                    HorizontalScaling = horizontalScaling > 0 ? horizontalScaling : 100,
                    VerticalScaling = verticalScaling > 0 ? verticalScaling : 100
                };
                m_textControl.Images.Add(image);
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "InsertImage", false);
            }
        }

        /// <summary>
        /// Makes the letter from the template: opens it in the editor and gives each merge field the value of its code
        /// for the selected patient and appointment (MergeFieldValues); a code without a value leaves the field empty.
        /// The letter is new: it is saved where the user says (Word, PDF).
        /// </summary>
        private void Merge(string templatePath)
        {
            try
            {
                m_textControl.Load(templatePath, GetExtension(Path.GetFileName(templatePath)));
                m_textControl.EditMode = EditMode.Edit;
                Dictionary<string, string> values = MergeFieldValues.Build(Tools.ImpressionSelectedPatient, Tools.ImpressionSelectedAppointment, Tools.CurrentPrat,
                    PodosatDataProvider.GetPractitionerByID(Tools.ImpressionSelectedAppointment?.Appo_PracticionnerID), Tools.CurrentLanguage);
                foreach (ApplicationField field in m_textControl.ApplicationFields)
                {
                    if (field.TypeName == "MERGEFIELD" && field.Parameters.Length > 0)
                        field.Text = values.TryGetValue(field.Parameters[0], out string value) ? value : "";
                }
                m_fileHandler.IsDocumentDirty = true;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "MergeModel");
            }
        }

        /// <summary>Adds the groups of the reporting and view tabs, and the texts and icons of the ribbon's items.</summary>
        private void InitializeRibbon()
        {
            AddFinishGroup(m_reportingTab);
            AddAppViewGroup(m_viewTab);
            ApplyResources();
        }

        /// <summary>The texts of the ribbon's tabs, groups and buttons, in the language at work.</summary>
        private void LocalizeWindow()
        {
            m_previewTab.Header = Core.Resources.RIBBON_TAB_PREVIEW_HEADER;
            m_grpPreview.Header = Core.Resources.RIBBON_GROUP_PREVIEW;
            m_grpNavigate.Header = Core.Resources.RIBBON_GROUP_NAVIGATE;
            m_previewTab_NavigateGrp_TXITEM_FirstRecord.Label = Core.Resources.PREVIEWTAB_NAVIGATEGRP_FIRST_RECORD;
            m_previewTab_NavigateGrp_TXITEM_PreviousRecord.Label = Core.Resources.PREVIEWTAB_NAVIGATEGRP_PREVIOUS_RECORD;
            m_previewTab_NavigateGrp_TXITEM_NextRecord.Label = Core.Resources.PREVIEWTAB_NAVIGATEGRP_NEXT_RECORD;
            m_previewTab_NavigateGrp_TXITEM_LastRecord.Label = Core.Resources.PREVIEWTAB_NAVIGATEGRP_LAST_RECORD;
            m_ctgFrameTools.Header = Core.Resources.CONT_TAB_GRP_FRAME_TOOLS;
            m_ctgTableTools.Header = Core.Resources.CONT_TAB_GRP_TBL_TOOLS;
            m_ribbon.ApplicationMenu.ToolTipTitle = Core.Resources.APP_MENU_TOOLTIP_TITLE;
            m_ribbon.ApplicationMenu.ToolTipDescription = Core.Resources.APP_MENU_TOOLTIP_DESC;

            RibbonGroup finish = (RibbonGroup)Resources["RibbonGroupFinish"];
            finish.Header = Core.Resources.HEADER_FinishGroup;
            RibbonButton preview = (RibbonButton)finish.Items[0];
            preview.Label = Core.Resources.TOOLTIPTITLE_Preview;
            preview.KeyTip = Core.Resources.KEYTIP_Preview;
            preview.ToolTipTitle = Core.Resources.TOOLTIPTITLE_Preview;
            preview.ToolTipDescription = Core.Resources.TOOLTIP_Preview;
            RibbonSplitButton finishAndMerge = (RibbonSplitButton)finish.Items[1];
            finishAndMerge.Label = Core.Resources.LABEL_FinishAndMerge;
            finishAndMerge.KeyTip = Core.Resources.KEYTIP_FinishAndMerge;
            finishAndMerge.ToolTipTitle = Core.Resources.TOOLTIPTITLE_FinishAndMerge;
            finishAndMerge.ToolTipDescription = Core.Resources.TOOLTIP_FinishAndMerge;
            SetMenuItem((RibbonMenuItem)finishAndMerge.Items[0], Core.Resources.HEADER_FinishAndMerge_IntoCurrentDocument, Core.Resources.TOOLTIPTITLE_FinishAndMerge_IntoCurrentDocument, Core.Resources.TOOLTIP_FinishAndMerge_IntoCurrentDocument);
            SetMenuItem((RibbonMenuItem)finishAndMerge.Items[1], Core.Resources.HEADER_FinishAndMerge_IntoSingleFile, Core.Resources.TOOLTIPTITLE_FinishAndMerge_IntoSingleFile, Core.Resources.TOOLTIP_FinishAndMerge_IntoSingleFile);
            SetMenuItem((RibbonMenuItem)finishAndMerge.Items[2], Core.Resources.HEADER_FinishAndMerge_IntoIndividualDocument, Core.Resources.TOOLTIPTITLE_FinishAndMerge_IntoIndividualDocument, Core.Resources.TOOLTIP_FinishAndMerge_IntoIndividualDocument);
            SetMenuItem((RibbonMenuItem)finishAndMerge.Items[3], Core.Resources.HEADER_FinishAndMerge_PrintDocument, Core.Resources.TOOLTIPTITLE_FinishAndMerge_PrintDocument, null);
            ((RibbonGroup)Resources["RibbonGroupAppView"]).Header = Core.Resources.VIEWTAB_APPVIEWGROUP_HEADER;
        }

        private static void SetMenuItem(RibbonMenuItem item, string header, string toolTipTitle, string toolTipDescription)
        {
            item.Header = header;
            item.ToolTipTitle = toolTipTitle;
            item.ToolTipDescription = toolTipDescription;
        }

        /// <summary>The editor shows documents read-only (m_editMode) until one is opened or merged to edit.</summary>
        private void LoadAppSettings()
        {
            m_textControl.EditMode = m_editMode;
        }

        private void FileHandler_ShowMessageBox(object sender, FileHandler.ShowMessageBoxEventArgs e)
        {
            e.Answer = LogManager.TorravexMessageBox(e.Text, Tools.ProductName, e.YesNo) == MessageBoxResult.Yes;
        }

        private void FileHandler_DocumentDirtyChanged(object sender, EventArgs e)
        {
            SetWindowTitle(m_fileHandler.DocumentTitle, m_fileHandler.IsDocumentDirty);
        }

        private void FileHandler_DocumentFileNameChanged(object sender, EventArgs e)
        {
            SetWindowTitle(m_fileHandler.DocumentTitle, m_fileHandler.IsDocumentDirty);
        }

        /// <summary>This view shows no list of recent files: nothing to update.</summary>
        private void FileHandler_RecentFileListChanged(object sender, EventArgs e)
        {
        }

        private void FileHandler_UserInputRequested(object sender, FileHandler.UserInputRequestedEventArgs e)
        {
            e.Input = InputDialog.Show(e.Title, e.Label, "", false);
        }

        /// <summary>Keeps the right-to-left button of the view tab as the layout is.</summary>
        private void FlowDirectionChanged(object sender, EventArgs e)
        {
            if (m_viewTab_AppViewGroup_FlowDirectionBtn != null)
                m_viewTab_AppViewGroup_FlowDirectionBtn.IsChecked = FlowDirection == FlowDirection.RightToLeft;
        }

        /// <summary>The right sidebar's layout (pinned or not) changes nothing else of this view.</summary>
        private void PinOnContentLayout_IsFieldNavigatorOrStyles(object sender, EventArgs e)
        {
        }

        /// <summary>Edits the text that the field at the input position shows.</summary>
        private void MnuItmFieldProps_Click(object sender, RoutedEventArgs e)
        {
            ApplicationField field = m_textControl.ApplicationFields.GetItem();
            if (field == null) return;
            string text = InputDialog.Show((sender as MenuItem)?.Header as string, string.Join(" ", field.Parameters), field.Text, false);
            if (text != null) field.Text = text;
        }

        private void MnuItemDeleteField_Click(object sender, RoutedEventArgs e)
        {
            ApplicationField field = m_textControl.ApplicationFields.GetItem();
            if (field != null) m_textControl.ApplicationFields.Remove(field);
        }

        private void SetFrameName_Click(object sender, RoutedEventArgs e)
        {
            FrameBase frame = m_textControl.Frames.GetItem();
            if (frame == null) return;
            string name = InputDialog.Show(Core.Resources.CONTEXTMENU_FRAME_NAME, "", frame.Name, false);
            if (name != null) frame.Name = name;
        }

        private void OpenDroppedDocument()
        {
            try
            {
                m_fileHandler.Open(m_dragDropHandler.DraggedFile, false, true);
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "OpenDroppedDocument");
            }
        }

        /// <summary>Inserts the dropped image where it was dropped.</summary>
        private void InsertDroppedImage(DragEventArgs e)
        {
            TextPointer position = m_textControl.GetPositionFromPoint(e.GetPosition(m_textControl), true);
            if (position != null) m_textControl.CaretPosition = position;
            InsertImg(m_dragDropHandler.DraggedFile);
            e.Handled = true;
        }

        private void OpenHyperlink(string target)
        {
            try
            {
                Process.Start(target);
            }
            catch (Exception)
            {
                LogManager.TorravexMessageBox(Core.Resources.MSG_COULD_NOT_OPEN_LINK + " " + target, Tools.ProductName);
            }
        }
    }
}
