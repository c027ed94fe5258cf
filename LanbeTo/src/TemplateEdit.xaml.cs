/*
 * Edits a report template as a vertical stack of an optional header, row blocks and an optional
 * footer, loaded from and saved to the data provider. On load it sets the localized palette
 * captions, then rebuilds the stack from the stored rows: header first, then each row as a one-,
 * two- or three-column block with its stored column contents recreated, then the footer. Clicking
 * an empty cell of a block makes that cell's grid the ActiveContent, and a palette button fills it
 * with an editor control through one of the Add methods, which then clears ActiveContent. Saving
 * writes the template record, then walks the stack and turns each block's controls back into rows
 * of type codes and content. A dirty flag tracks unsaved edits, and mouse drag-and-drop on the
 * stack reorders its children.
 */
using P7DataCenter.Models;
using PodosatControls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using static P7DataCenter.PodosatDataProvider;
using P7DataCenter;
using System.Windows.Media;
using PodosatLogManager;
using LanbeTo.ReportZones;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Documents.FormatProviders.Html;
using LanbeTo.ZoneTypes;

namespace LanbeTo
{
    /// <summary>
    /// Logique d'interaction pour TemplateEdit.xaml
    /// </summary>
    public partial class TemplateEdit : UserControl
    {
        /// <summary>
        /// Set by every block add and remove, every cell selection and every content insertion.
        /// Cleared after loading and after the save steps run without throwing. btnReturn_Click
        /// asks for confirmation only while it is true.
        /// </summary>
        private bool dirty;

        /// <summary>
        /// The grid of the block cell that the next Add method will fill. It is set when an empty
        /// cell is clicked or while loading rows, and ContentAdded sets it back to null, so every
        /// Add method needs it to be non-null when called.
        /// </summary>
        public Grid ActiveContent { get; set; }

        /// <summary>
        /// Derived on every read: Collapsed while no cell is targeted, Visible otherwise.
        /// </summary>
        public Visibility BlockTypesVisibility
        {
            get
            {
                if (ActiveContent == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Null for a new template. btnRegister_Click replaces it with the record returned by the
        /// insert-or-update call, so later saves reuse its ID.
        /// </summary>
        public ZalsatiaReportTemplates CurrentTemplate { get; set; }

        public TemplateEdit(ZalsatiaReportTemplates currentTemplate)
        {
            InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "TemplateEdit");

            // Only stored here; the template's name, module link and rows are read into the
            // controls in UserControl_Loaded.
            CurrentTemplate = currentTemplate;
        }

        /// <summary>
        /// Sets the palette captions and codes, then, for an existing template only, fills the name
        /// and module fields and rebuilds the editing stack.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.FillCombobox(cmbLinkToModul, "Template_Name", "", true, false);

            btnSimpleBlock.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "bloc_type", "1");
            btnDoubleBlock.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "bloc_type", "2");
            btnTripleBlock.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "bloc_type", "3");

            btnFooter.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "footer");
            btnHeader.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "header");

            // The block buttons get codes "1" to "3", the same codes used just above to look up
            // their captions.
            btnSimpleBlock.Code = "1";
            btnDoubleBlock.Code = "2";
            btnTripleBlock.Code = "3";

            bcpTable.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "table");
            bcpText.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "text");
            bcpExamenProtocole.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "protocoled-exams");
            bcpOrthesisImage.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "orthesis-images");
            bcpSchemaLegend.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "schema-legend");
            bcpSatelliteImages.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "satellite-image");
            bcpCustomImage.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "custom-image");
            bcpExamPediPhoto.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "photo-exam-pedi");
            bcpExamPediSchema.Display = MultiLanguageHelper.GetCaption(Tools.CaptionList, "Bloc_Content", "schema-examen-pedi");

            // Each content button's ContentCode repeats the caption code of its label. These
            // hyphenated codes are separate from the underscored type codes that GetBlockContent
            // stores and AddExistingContent reads back.
            bcpTable.ContentCode = "table";
            bcpText.ContentCode = "text";
            bcpExamenProtocole.ContentCode = "protocoled-exams";
            bcpOrthesisImage.ContentCode = "orthesis-images";
            bcpSchemaLegend.ContentCode = "schema-legend";
            bcpSatelliteImages.ContentCode = "satellite-image";
            bcpCustomImage.ContentCode = "custom-image";
            bcpExamPediPhoto.ContentCode = "photo-exam-pedi";
            bcpExamPediSchema.ContentCode = "schema-examen-pedi";

            // For a new template nothing more is loaded, so the stack starts empty and dirty stays
            // false.
            if (CurrentTemplate != null)
            {
                // The template's display name is a caption keyed by its ID in the report template
                // family, shown in the current language.
                var custCap = PodosatDataProvider.GetCaption(PodosatDataProvider.ReportTemplateFamily, CurrentTemplate.Temp_ID);
                txtModelName.Text = MultiLanguageHelper.GetCaptionCurrentDisplay(custCap, Tools.CurrentLanguage);
                // An empty module code leaves the combo's selection as FillCombobox set it.
                if (!string.IsNullOrEmpty(CurrentTemplate.Temp_ModulCode))
                    cmbLinkToModul.SelectedValue = CurrentTemplate.Temp_ModulCode;

                // Header, rows and footer are added in the order they appear on screen. This
                // rebuilds the stack in the same order that SetReportContent later walks.
                if (CurrentTemplate.Temp_HasHeader == true)
                {
                    AddHeader();
                }

                LoadReportContent();

                if (CurrentTemplate.Temp_HasFooter == true)
                {
                    AddFooter();
                }

                // Reset because the block and content Add methods all set dirty while rebuilding,
                // so a freshly loaded template would otherwise count as modified.
                dirty = false;
            }

            
        }

        /// <summary>
        /// Recreates one block per stored row, in the order the provider returns them. For each
        /// column, sorted by column index, it points ActiveContent at that column's cell and adds
        /// the stored content. A row with a column count of 1 gives a single block, 2 gives a
        /// double block, and any other count gives a triple block.
        /// </summary>
        private void LoadReportContent()
        {
            var trows = PodosatDataProvider.GetTemplateRows(CurrentTemplate.Temp_ID);
            foreach (var tr in trows)
            {
                if (tr.Row_ColumnCount == 1)
                {
                    var mb = AddSimpleBlock();
                    // A single block has one cell, so every column of the row targets the same
                    // grid and no ActivePosition is set.
                    foreach (var col in tr.ZalsatiaRowContent.OrderBy(ro => ro.Cont_ColumIndex))
                    {
                        ActiveContent = mb.ActiveGrid;
                        // GetValueOrDefault turns a null flag into false, so only columns flagged
                        // true are skipped and left as empty cells.
                        if (!col.Cont_IsFreeZone.GetValueOrDefault())
                            AddExistingContent(col);
                    }
                }
                else if (tr.Row_ColumnCount == 2)
                {
                    var db = AddDoubleBlock();

                    foreach (var col in tr.ZalsatiaRowContent.OrderBy(ro => ro.Cont_ColumIndex))
                    {
                        // ActivePosition is set first and ActiveGrid read after it, which is the
                        // same order Db_EmptyContentClicked uses when a cell is clicked. For
                        // example, column index 1 targets the second cell.
                        db.ActivePosition = col.Cont_ColumIndex;
                        ActiveContent = db.ActiveGrid;
                        if (!col.Cont_IsFreeZone.GetValueOrDefault())
                            AddExistingContent(col);
                    }
                }
                else
                {
                    var tb = AddTripleBlock();

                    foreach (var col in tr.ZalsatiaRowContent.OrderBy(ro => ro.Cont_ColumIndex))
                    {
                        // Same sequence as for the double block, with column indexes 0 to 2.
                        tb.ActivePosition = col.Cont_ColumIndex;
                        ActiveContent = tb.ActiveGrid;
                        if (!col.Cont_IsFreeZone.GetValueOrDefault())
                            AddExistingContent(col);
                    }
                }
            }


        }

        /// <summary>
        /// Maps a stored type code to the Add method that rebuilds its control in ActiveContent,
        /// passing the stored content. The codes are the ones GetBlockContent writes. An unknown
        /// code adds nothing and leaves ActiveContent pointing at the still-empty cell.
        /// </summary>
        private void AddExistingContent(ZalsatiaRowContent col)
        {
            if (col.Cont_Type == "text")
            {
                AddTextField(col.Cont_Content);
            }
            else if (col.Cont_Type == "satellite_image")
            {
                AddSatelliteImage(col.Cont_Content, col.Cont_IsFreeZone);
            }
            else if (col.Cont_Type == "schema_legend")
            {
                AddSchemaLegend(col.Cont_Content, col.Cont_IsFreeZone);
            }
            else if (col.Cont_Type == "free_image")
            {
                AddCustomImage(col.Cont_Content, col.Cont_IsFreeZone);
            }
            else if (col.Cont_Type == "exam_photos")
            {
                AddExamPediPhoto(col.Cont_Content, col.Cont_IsFreeZone);
            }
            else if (col.Cont_Type == "exam_schemas")
            {
                AddExamPediSchema(col.Cont_Content, col.Cont_IsFreeZone);
            }
            else if (col.Cont_Type == "table_editor")
            {
                // Table and text columns pass no free-zone flag. The orthesis column's stored
                // content is handed to AddOrthesisImage, which does not use it.
                AddTable(col.Cont_Content);
            }
            else if (col.Cont_Type == "orthesis_image")
            {
                AddOrthesisImage(col.Cont_Content);
            }
            else if (col.Cont_Type == "protocoled_exam")
            {
                AddExamProtocole(col.Cont_Content, col.Cont_IsFreeZone);
            }
        }

        /// <summary>
        /// Leaves the editor for the template list, asking first when there are unsaved changes; a
        /// No answer keeps the user here. The list is added to the parent panel before this control
        /// is removed, because Parent is read in both steps and removal detaches this control from
        /// it.
        /// </summary>
        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            if(dirty)
            {
                var messageReturn = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "return-without-save");
                if (LogManager.TorravexMessageBox(messageReturn, "Cadélio", true) == MessageBoxResult.No)
                    return;
            }

            (Parent as Panel).Children.Add(new ModelList());
            (Parent as Panel).Children.Remove(this);
        }

        /// <summary>
        /// Saves the template record, then its rows. An empty name only highlights the name box and
        /// shows a message. Any exception is logged instead of being propagated.
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(!string.IsNullOrEmpty(txtModelName.Text))
                {
                    txtModelName.BorderBrush = Tools.ControlBorderBrush;

                    // A new template passes an empty ID, and the returned record replaces
                    // CurrentTemplate so that SetReportContent has an ID for the rows. The header
                    // and footer flags come from button visibility: a collapsed button means that
                    // part is in the stack. The fourth argument is true only for one fixed
                    // practitioner ID.
                    CurrentTemplate = InsertOrUpdateReportTemplate(Tools.CurrentLanguage, 
                        CurrentTemplate == null ? string.Empty : CurrentTemplate.Temp_ID, 
                        txtModelName.Text, 
                        Tools.CurrentPrat.Prac_ID == "2CDD05B7-0421-49BA-AAAF-92FA8708105F", 
                        cmbLinkToModul.SelectedValue.ToString(), 
                        btnHeader.Visibility == Visibility.Collapsed,
                        btnFooter.Visibility == Visibility.Collapsed);

                    // Rows are written only after the template record exists, since each row takes
                    // its template ID from CurrentTemplate.
                    SetReportContent();

                    // Reset even when the row insert reports a non-success code, because
                    // SetReportContent shows a message in that case rather than throwing.
                    dirty = false;
                }
                else
                {
                    // The active border brush marks the empty name box. The next save with a name
                    // restores the normal brush.
                    var message = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "empty-fields");
                    txtModelName.BorderBrush = Tools.BorderActiveBrush;
                    LogManager.TorravexMessageBox(message, Tools.ProductName, false);
                }
            }
            catch(Exception ex)
            {
                LogManager.ParseError(ex, "SaveReportTemplate", true);
            }

        }

        /// <summary>
        /// Rebuilds the full row list from the stack's children in display order and hands it to
        /// the provider together with the template ID. Header and footer presenters match none of
        /// the block types and are skipped. Every row and every column gets a new GUID on each
        /// save.
        /// </summary>
        private void SetReportContent()
        {
            var provider = new HtmlFormatProvider();
            var trows = new List<ZalsatiaTemplateRows>();
            ZalsatiaTemplateRows tr;
            foreach (var content in spContent.Children)
            {
                if (content is SimpleBlock)
                {
                    // GetBlockContent returns null for an empty cell, which is then stored as an
                    // empty text column flagged as a free zone. LoadReportContent skips such
                    // columns, so the cell comes back empty.
                    var bvm = GetBlockContent((content as SimpleBlock).UserControl1);
                    tr = new ZalsatiaTemplateRows();
                    tr.Row_ColumnCount = 1;
                    tr.Row_TemplateID = CurrentTemplate.Temp_ID;
                    tr.Row_ID = Guid.NewGuid().ToString();
                    tr.ZalsatiaRowContent.Add(new ZalsatiaRowContent()
                    {
                        Cont_ColumIndex = 0,
                        Cont_Content = bvm != null ? bvm.Content : "",
                        Cont_ID = Guid.NewGuid().ToString(),
                        Cont_RowID = tr.Row_ID,
                        Cont_Type = bvm != null ? bvm.Type : "text",
                        Cont_IsFreeZone = bvm != null ? bvm.IsFreeZone : true
                    });
                    trows.Add(tr);
                }
                else if (content is DoubleBlock)
                {
                    // Column indexes 0 and 1 follow the UserControl1 and UserControl2 order, and
                    // LoadReportContent uses them as ActivePosition when rebuilding.
                    var bvm = GetBlockContent((content as DoubleBlock).UserControl1);
                    var bvm2 = GetBlockContent((content as DoubleBlock).UserControl2);
                    tr = new ZalsatiaTemplateRows();
                    tr.Row_TemplateID = CurrentTemplate.Temp_ID;
                    tr.Row_ColumnCount = 2;
                    tr.Row_ID = Guid.NewGuid().ToString();
                    tr.ZalsatiaRowContent.Add(new ZalsatiaRowContent()
                    {
                        Cont_ColumIndex = 0,
                        Cont_Content = bvm != null ? bvm.Content : "",
                        Cont_ID = Guid.NewGuid().ToString(),
                        Cont_RowID = tr.Row_ID,
                        Cont_Type = bvm != null ? bvm.Type  : "text",
                        Cont_IsFreeZone = bvm != null ? bvm.IsFreeZone : true
                    });
                    tr.ZalsatiaRowContent.Add(new ZalsatiaRowContent()
                    {
                        Cont_ColumIndex = 1,
                        Cont_Content = bvm2 != null ? bvm2.Content : "",
                        Cont_ID = Guid.NewGuid().ToString(),
                        Cont_RowID = tr.Row_ID,
                        Cont_Type = bvm2 != null ? bvm2.Type : "text",
                        Cont_IsFreeZone = bvm2 != null ? bvm2.IsFreeZone : true
                    });
                    trows.Add(tr);
                }
                else if (content is TripleBlock)
                {
                    // Same mapping for three cells, with column indexes 0, 1 and 2 taken from
                    // UserControl1 to UserControl3.
                    var bvm1 = GetBlockContent((content as TripleBlock).UserControl1);
                    var bvm2 = GetBlockContent((content as TripleBlock).UserControl2);
                    var bvm3 = GetBlockContent((content as TripleBlock).UserControl3);
                    tr = new ZalsatiaTemplateRows();
                    tr.Row_ColumnCount = 3;
                    tr.Row_TemplateID = CurrentTemplate.Temp_ID;
                    tr.Row_ID = Guid.NewGuid().ToString();
                    tr.ZalsatiaRowContent.Add(new ZalsatiaRowContent()
                    {
                        Cont_ColumIndex = 0,
                        Cont_Content = bvm1 != null ? bvm1.Content : "",
                        Cont_ID = Guid.NewGuid().ToString(),
                        Cont_RowID = tr.Row_ID,
                        Cont_Type = bvm1 != null ? bvm1.Type : "text",
                        Cont_IsFreeZone = bvm1 != null ? bvm1.IsFreeZone : true
                    });
                    tr.ZalsatiaRowContent.Add(new ZalsatiaRowContent()
                    {
                        Cont_ColumIndex = 1,
                        Cont_Content = bvm2 != null ? bvm2.Content : "",
                        Cont_ID = Guid.NewGuid().ToString(),
                        Cont_RowID = tr.Row_ID,
                        Cont_Type = bvm2 != null ? bvm2.Type : "text",
                        Cont_IsFreeZone = bvm2 != null ? bvm2.IsFreeZone : true
                    });
                    tr.ZalsatiaRowContent.Add(new ZalsatiaRowContent()
                    {
                        Cont_ColumIndex = 2,
                        Cont_Content = bvm3 != null ? bvm3.Content : "",
                        Cont_ID = Guid.NewGuid().ToString(),
                        Cont_RowID = tr.Row_ID,
                        Cont_Type = bvm3 != null ? bvm3.Type : "text",
                        Cont_IsFreeZone = bvm3 != null ? bvm3.IsFreeZone : true
                    });
                    trows.Add(tr);
                }
            }

            // The provider returns a string code. Only "success" counts as saved; any other code
            // shows the generic error message.
            var resultCode = PodosatDataProvider.InsertReportRows(trows, CurrentTemplate.Temp_ID);
            if (resultCode == "success")
            {
                LogManager.TorravexMessageBox("Enregistrement réussi", Tools.ProductName, false);
            }
            else
            {
                LogManager.ShowErrorMessage();
            }
        }

        /// <summary>
        /// Reads a cell's control back into a type code and a content string, plus the free-zone
        /// flag for the control types that have one. A null control, or a type not listed, yields
        /// null. The type codes here are the ones AddExistingContent switches on.
        /// </summary>
        private BlockContentVM GetBlockContent(UserControl uc)
        {
            BlockContentVM result = null;

            if(uc!=null)
            {
                if(uc is ZalsatiaRichTextBox)
                {
                    // Text zones set no free-zone flag, so the view model keeps whatever its
                    // constructor gives.
                    result = new BlockContentVM("text", (uc as ZalsatiaRichTextBox).DocumentContent);
                }
                else if(uc is ExamPhotos)
                {
                    result = new BlockContentVM("exam_photos", (uc as ExamPhotos).DocumentContent);
                    result.IsFreeZone = (uc as ExamPhotos).IsFreeZone;
                }
                else if (uc is ExamSchemas)
                {
                    result = new BlockContentVM("exam_schemas", (uc as ExamSchemas).DocumentContent);
                    result.IsFreeZone = (uc as ExamSchemas).IsFreeZone;
                }
                else if (uc is FreeImageZone)
                {
                    result = new BlockContentVM("free_image", (uc as FreeImageZone).DocumentContent);
                    result.IsFreeZone = (uc as FreeImageZone).IsFreeZone;
                }
                else if (uc is OrthesisImages)
                {
                    // The zone holds the placeholder that the print expands into the insole report.
                    result = new BlockContentVM("orthesis_image", "[Orthesis_Plantaire]");
                }
                else if (uc is ProtocoloedExams)
                {
                    result = new BlockContentVM("protocoled_exam", (uc as ProtocoloedExams).DocumentContent);
                    result.IsFreeZone = (uc as ProtocoloedExams).IsFreeZone;
                }
                else if (uc is SatelliteImages)
                {
                    result = new BlockContentVM("satellite_image", (uc as SatelliteImages).DocumentContent);
                    result.IsFreeZone = (uc as SatelliteImages).IsFreeZone;
                }
                else if (uc is SchemaLegend)
                {
                    result = new BlockContentVM("schema_legend", (uc as SchemaLegend).DocumentContent);
                    result.IsFreeZone = (uc as SchemaLegend).IsFreeZone;
                }
                else if (uc is TableEditor)
                {
                    // Like text zones, tables carry no free-zone flag.
                    result = new BlockContentVM("table_editor", (uc as TableEditor).DocumentContent);
                }
            }

            return result;
        }

        private void btnHeader_Click(object sender, RoutedEventArgs e)
        {
            AddHeader();
        }

        /// <summary>
        /// Inserting at index 0 keeps the header above every block. The button stays hidden while a
        /// header exists, and btnRegister_Click saves that hidden state as the header flag.
        /// </summary>
        private void AddHeader()
        {
            btnHeader.Visibility = Visibility.Collapsed;
            var rh = new ReportHeaderPresenter();
            rh.Removed += Header_Removed;
            spContent.Children.Insert(0, rh);
        }

        /// <summary>
        /// Showing the button again allows a new header and makes the next save record that no
        /// header exists.
        /// </summary>
        private void Header_Removed(object sender)
        {
            btnHeader.Visibility = Visibility.Visible;
            spContent.Children.Remove(sender as UIElement);
        }

        private void btnFooter_Click(object sender, RoutedEventArgs e)
        {
            AddFooter();
        }

        /// <summary>
        /// The footer is appended last, with a 40-unit top margin separating it from the last
        /// block. Its collapsed button is what the block-adding methods check to keep new blocks
        /// above it.
        /// </summary>
        private void AddFooter()
        {
            btnFooter.Visibility = Visibility.Collapsed;
            var rf = new ReportFooterPresenter();
            rf.Margin = new Thickness(0, 40, 0, 0);
            rf.Removed += Footer_Removed;
            spContent.Children.Add(rf);
        }

        private void Footer_Removed(object sender)
        {
            btnFooter.Visibility = Visibility.Visible;
            spContent.Children.Remove(sender as UIElement);
        }

        private void btnSimpleBlock_Click(object sender, RoutedEventArgs e)
        {
            AddSimpleBlock();
        }

        /// <summary>
        /// Adds an empty one-column block with its click and remove handlers attached, and returns
        /// it so LoadReportContent can fill it.
        /// </summary>
        private SimpleBlock AddSimpleBlock()
        {
            var sb = new SimpleBlock();
            sb.EmptyContentClicked += Sb_EmptyContentClicked;
            sb.Removed += Sb_Removed;            
            // While a footer is present it is the last child, so the block goes at Count - 1, just
            // above it. For example, with header, block and footer, Count is 3, so the new block
            // is inserted at index 2 and the footer moves to index 3.
            if (btnFooter.Visibility == Visibility.Collapsed)
            {
                spContent.Children.Insert(spContent.Children.Count - 1, sb);
            }
            else
            {
                spContent.Children.Add(sb);
            }

            dirty = true;

            return sb;
        }

        /// <summary>
        /// Besides removing the block, this hides the palette and clears ActiveContent, since the
        /// removed block may have held the targeted cell.
        /// </summary>
        private void Sb_Removed(object sender)
        {
            spContent.Children.Remove(sender as UIElement);
            spBlocContents.Visibility = Visibility.Collapsed;
            ActiveContent = null;
            dirty = true;
        }

        /// <summary>
        /// Makes the clicked single block's cell the target of the next palette choice, shows the
        /// palette and highlights this block alone.
        /// </summary>
        private void Sb_EmptyContentClicked(object sender)
        {
            tbSelectedBlocType.Text =  PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "bloc_type", "mono-block");
            spBlocContents.Visibility = Visibility.Visible;
            ActiveContent = (sender as SimpleBlock).ActiveGrid;
            ActivateMe(sender);
            dirty = true;
        }

        private void btnDoubleBlock_Click(object sender, RoutedEventArgs e)
        {
            AddDoubleBlock();
        }

        /// <summary>
        /// Two-column counterpart of AddSimpleBlock with the same footer rule; it also sets the
        /// block-type label.
        /// </summary>
        private DoubleBlock AddDoubleBlock()
        {
            tbSelectedBlocType.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "bloc_type", "double-block");
            var db = new DoubleBlock();
            db.EmptyContentClicked += Db_EmptyContentClicked;
            db.Removed += Db_Removed;
            if (btnFooter.Visibility == Visibility.Collapsed)
            {
                spContent.Children.Insert(spContent.Children.Count - 1, db);
            }
            else
            {
                spContent.Children.Add(db);
            }

            dirty = true;

            return db;
        }

        private void Db_Removed(object sender)
        {
            spContent.Children.Remove(sender as UIElement);
            spBlocContents.Visibility = Visibility.Collapsed;
            ActiveContent = null;
            dirty = true;
        }

        /// <summary>
        /// blockPosition identifies the clicked cell. It is stored on the block before ActiveGrid
        /// is read, the same order LoadReportContent uses.
        /// </summary>
        private void Db_EmptyContentClicked(object sender, int blockPosition)
        {
            tbSelectedBlocType.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "bloc_type", "double-block");
            spBlocContents.Visibility = Visibility.Visible;
            (sender as DoubleBlock).ActivePosition = blockPosition;
            ActiveContent = (sender as DoubleBlock).ActiveGrid;
            ActivateMe(sender);
            dirty = true;
        }

        private void btnTripleBlock_Click(object sender, RoutedEventArgs e)
        {
            AddTripleBlock();
        }

        /// <summary>
        /// Three-column counterpart of AddSimpleBlock with the same footer rule; it also sets the
        /// block-type label.
        /// </summary>
        private TripleBlock AddTripleBlock()
        {
            tbSelectedBlocType.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "bloc_type", "triple-block");
            var db = new TripleBlock();
            db.EmptyContentClicked += Tb_EmptyContentClicked;
            db.Removed += Tb_Removed;
            if (btnFooter.Visibility == Visibility.Collapsed)
            {
                spContent.Children.Insert(spContent.Children.Count - 1, db);
            }
            else
            {
                spContent.Children.Add(db);
            }

            dirty = true;

            return db;
        }

        private void Tb_Removed(object sender)
        {
            spContent.Children.Remove(sender as UIElement);
            spBlocContents.Visibility = Visibility.Collapsed;
            ActiveContent = null;
            dirty = true;
        }

        /// <summary>
        /// Same selection steps as for the double block, with a triple block's position.
        /// </summary>
        private void Tb_EmptyContentClicked(object sender, int blockPosition)
        {
            tbSelectedBlocType.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "bloc_type", "triple-block");
            spBlocContents.Visibility = Visibility.Visible;
            (sender as TripleBlock).ActivePosition = blockPosition;
            ActiveContent = (sender as TripleBlock).ActiveGrid;
            ActivateMe(sender);
            dirty = true;
        }

        /// <summary>
        /// Keeps a single highlighted block: every block in the stack is deactivated, then only the
        /// sender is activated. Header and footer presenters are not touched.
        /// </summary>
        private void ActivateMe(object sender)
        {
            foreach (var content in spContent.Children)
            {
                if (content is SimpleBlock)
                {
                    (content as SimpleBlock).Active = false;
                }
                else if (content is DoubleBlock)
                {
                    (content as DoubleBlock).Active = false;
                }
                else if (content is TripleBlock)
                {
                    (content as TripleBlock).Active = false;
                }
            }

            if (sender is SimpleBlock)
            {
                (sender as SimpleBlock).Active = true;
            }

            if (sender is DoubleBlock)
            {
                (sender as DoubleBlock).Active = true;
            }

            if (sender is TripleBlock)
            {
                (sender as TripleBlock).Active = true;
            }
        }

        /// <summary>
        /// The side argument is not used; the new text field starts empty.
        /// </summary>
        private void bcpText_Click(object sender, string side)
        {
           AddTextField(string.Empty);
        }

        /// <summary>
        /// Replaces whatever the targeted cell holds with an editable rich text box. Content is
        /// assigned only when non-empty, so a new field keeps the box's default document.
        /// </summary>
        private void AddTextField(string content)
        {
            ActiveContent.Children.Clear();

            var te = new ZalsatiaRichTextBox(false);
            te.ReadOnly = false;
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            ActiveContent.Children.Add(te);

            ContentAdded();
        }

        private void bcpSchemaLegend_Click(object sender, string side)
        {
            AddSchemaLegend(string.Empty);
        }

        /// <summary>
        /// Replaces the cell's content with a schema legend. Only isFreeZone == true sets the flag;
        /// null or false leave the control's default, which is what palette clicks get since they
        /// pass no flag.
        /// </summary>
        private void AddSchemaLegend(string content, bool? isFreeZone = null)
        {
            ActiveContent.Children.Clear();
            var te = new SchemaLegend();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            if (isFreeZone == true)
                te.IsFreeZone = true;

            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpExamenProtocole_Click(object sender, string side)
        {
            AddExamProtocole(string.Empty);
        }

        /// <summary>
        /// Same pattern as AddSchemaLegend, for a protocoled-exam control.
        /// </summary>
        private void AddExamProtocole(string content, bool? isFreeZone = null)
        {
            ActiveContent.Children.Clear();
            var te = new ProtocoloedExams();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            if (isFreeZone == true)
                te.IsFreeZone = true;

            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpTable_Click(object sender, string side)
        {
            AddTable(string.Empty);
        }

        /// <summary>
        /// The editor's constructor is told whether it starts empty, that is, whether no stored
        /// content was given.
        /// </summary>
        private void AddTable(string content)
        {
            ActiveContent.Children.Clear();
            var te = new TableEditor(string.IsNullOrEmpty(content));
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpExamPediSchema_Click(object sender, string side)
        {
            AddExamPediSchema(string.Empty);
        }

        /// <summary>
        /// Same pattern as AddSchemaLegend, for an exam schema control.
        /// </summary>
        private void AddExamPediSchema(string content, bool? isFreeZone = null)
        {
            ActiveContent.Children.Clear();
            var te = new ExamSchemas();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            if (isFreeZone == true)
                te.IsFreeZone = true;

            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpExamPediPhoto_Click(object sender, string side)
        {
            AddExamPediPhoto(string.Empty);
        }

        /// <summary>
        /// Same pattern as AddSchemaLegend, for an exam photo control.
        /// </summary>
        private void AddExamPediPhoto(string content, bool? isFreeZone = null)
        {
            ActiveContent.Children.Clear();
            var te = new ExamPhotos();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            if (isFreeZone == true)
                te.IsFreeZone = true;

            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpOrthesisImage_Click(object sender, string side)
        {
            AddOrthesisImage(string.Empty);
        }

        /// <summary>
        /// An orthesis image column stores only the [Orthesis_Plantaire] placeholder. The argument is
        /// ignored and the control is always created empty.
        /// </summary>
        private void AddOrthesisImage(string content)
        {
            ActiveContent.Children.Clear();
            var te = new OrthesisImages();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpCustomImage_Click(object sender, string side)
        {
            AddCustomImage(string.Empty);
        }

        /// <summary>
        /// Same pattern as AddSchemaLegend, for a free image control.
        /// </summary>
        private void AddCustomImage(string content, bool? isFreeZone = null)
        {
            ActiveContent.Children.Clear();
            var te = new FreeImageZone();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            if (isFreeZone == true)
                te.IsFreeZone = true;

            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        private void bcpSatelliteImages_Click(object sender, string side)
        {
            AddSatelliteImage(string.Empty);
        }

        /// <summary>
        /// Same pattern as AddSchemaLegend, for a satellite image control.
        /// </summary>
        private void AddSatelliteImage(string content, bool? isFreeZone = null)
        {
            ActiveContent.Children.Clear();
            var te = new SatelliteImages();
            te.Margin = new Thickness(0, 0, 0, 0);
            te.VerticalAlignment = VerticalAlignment.Top;
            te.HorizontalAlignment = HorizontalAlignment.Stretch;
            if (!string.IsNullOrEmpty(content))
                te.DocumentContent = content;
            if (isFreeZone == true)
                te.IsFreeZone = true;

            ActiveContent.Children.Add(te);
            ContentAdded();
        }

        /// <summary>
        /// Runs at the end of every Add method. It shows the filled cell, has the owning block
        /// re-check its images, then ends the selection. The grid's Tag names the block kind; for
        /// example, a "double" tag means the grid's parent panel sits inside a DoubleBlock. A null
        /// or other tag skips the check.
        /// </summary>
        private void ContentAdded()
        {
            ActiveContent.Visibility = Visibility.Visible;
            if (ActiveContent.Tag != null && ActiveContent.Tag.ToString() == "mono")
            {
                ((ActiveContent.Parent as Panel).Parent as SimpleBlock).CheckDeleteImages();
            }
            else if (ActiveContent.Tag != null && ActiveContent.Tag.ToString() == "double")
            {
                ((ActiveContent.Parent as Panel).Parent as DoubleBlock).CheckDeleteImages();
            }
            else if (ActiveContent.Tag != null && ActiveContent.Tag.ToString() == "triple")
            {
                ((ActiveContent.Parent as Panel).Parent as TripleBlock).CheckDeleteImages();
            }
            // Clearing ActiveContent and hiding the palette go together: the palette stays hidden
            // until another empty cell is clicked and sets a new target.
            ActiveContent = null;
            dirty = true;
            spBlocContents.Visibility = Visibility.Collapsed;
        }

        #region DragDrop

        /// <summary>
        /// Drag state: _isDown marks a left-button press on a child, and _isDragging marks that a
        /// drag has started.
        /// </summary>
        bool _isDown;
        bool _isDragging;
        /// <summary>
        /// Never added to the visual tree; it is passed to DoDragDrop only as the drag source,
        /// while _realDragSource holds the element that actually moves.
        /// </summary>
        UIElement _dummyDragSource = new UIElement();
        UIElement _realDragSource;
        Point _startPoint;

        /// <summary>
        /// Only presses on something inside the panel arm a drag. A press on the bare panel, where
        /// Source is the panel itself, is ignored.
        /// </summary>
        private void spContent_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.Source != spContent)
            {
                _isDown = true;
                _startPoint = e.GetPosition(spContent);
            }
        }

        /// <summary>
        /// Only data in the "UIElement" format, which spContent_MouseMove puts on the drag, is
        /// accepted as a move.
        /// </summary>
        private void spContent_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Moves the dragged element to the index of the direct child it was dropped on. The index
        /// is taken before removal: with children header, A, B, footer, dropping B on A gives i = 1
        /// and the order header, B, A, footer. Dropping A on B gives i = 2, and after removing A,
        /// the insert at 2 gives header, B, A, footer. A drop whose source is not a direct child
        /// leaves i at -1, and nothing moves.
        /// </summary>
        private void spContent_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                var target = e.Source as UIElement;
                int i = -1, j = 0;

                foreach (UIElement item in spContent.Children)
                {
                    if (item.Equals(target))
                    {
                        i = j;
                        break;
                    }
                    ++j;
                }
                if (i != -1)
                {
                    spContent.Children.Remove(_realDragSource);
                    spContent.Children.Insert(i, _realDragSource);
                }

                // Clears the drag state and releases the capture taken in spContent_MouseMove,
                // whether or not the element moved.
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Releasing the button also ends the drag state. Before the first drag, _realDragSource is
        /// null and nothing is done.
        /// </summary>
        private void spContent_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_realDragSource != null)
            {
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Starts a drag once the pointer, with the button down, has moved beyond the system
        /// minimum drag distance on either axis from the press point. The element under the pointer
        /// is captured and sent as "UIElement" data, with the dummy element as the drag source.
        /// DoDragDrop returns only when the drag ends. Any exception in this handler is swallowed.
        /// </summary>
        private void spContent_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDown)
                {
                    if ((_isDragging == false) && ((Math.Abs(e.GetPosition(spContent).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(e.GetPosition(spContent).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    {
                        _isDragging = true;
                        _realDragSource = e.Source as UIElement;
                        _realDragSource.CaptureMouse();
                        DragDrop.DoDragDrop(_dummyDragSource, new DataObject("UIElement", e.Source, true), DragDropEffects.All);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
