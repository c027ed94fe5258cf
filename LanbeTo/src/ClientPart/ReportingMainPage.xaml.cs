/*
 * Builds a paged rich-text report in radRichTextBox from stored report templates and lets the user
 * print it, save it as PDF, Word or HTML, or save it and mail the file. With no printing code,
 * Layoutroot_Loaded adds three selection lists. Each list's SelectionChanged event replaces one of
 * the three selection fields and rebuilds the whole document through FillReportContent. With a
 * printing code, the left panel is hidden and a fixed selection is rendered once.
 * FillReportContent resolves the selections to templates and lays out each template row as a table
 * through GenerateHtmlDocumentFromRow. It then attaches a shared header and footer when any
 * template asks for one. The selection fields, ExamID, WorkshopProjectID and the shared HTML
 * provider are read on every rebuild.
 */
using LanbeTo.Classes;
using LanbeTo.UserInterface;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Mail;
using static PodosatControls.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.OpenXml.Docx;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI;

namespace LanbeTo.ClientPart
{
    public partial class ReportingMainPage : UserControl
    {
        /// <summary>
        /// Module codes of the chosen default reports. FillReportContent matches them against
        /// Temp_ModulCode and lays them out first, in list order.
        /// </summary>
        private List<string> selectedLightReports = new List<string>();
        /// <summary>
        /// Queue entries, each a report code plus two exam IDs. Their templates are looked up under
        /// the code with "-compare" appended and are filled through the compare variant, after the
        /// light and custom reports.
        /// </summary>
        private List<PrintingQueueVM> selectedQueueReports = new List<PrintingQueueVM>();
        /// <summary>
        /// Custom template IDs, matched against Temp_ID rather than a module code and laid out
        /// between the light and queue reports. In fixed-code mode crt is never created, so this
        /// keeps its initial empty list.
        /// </summary>
        private List<string> selectedCustomReports = new List<string>();

        /// <summary>
        /// The three selection lists are created only in interactive mode and stay null when a
        /// printing code is given. Their Activated handlers switch the other lists off so that one
        /// list is active at a time.
        /// </summary>
        private UserInterface.ContentList cl;
        private PrintingQueue pq;
        private CustomReportTemplates crt;

        /// <summary>
        /// HTML provider created in the constructor and passed to every FillDynamicContent and
        /// FillDynamicContentCompare call for rows, header and footer.
        /// </summary>
        private HtmlFormatProvider provider;

        /// <summary>
        /// When this is empty, the page runs interactively with selection lists. Otherwise it names
        /// the one report, or the "all-protocoled" set, to render with the left panel hidden.
        /// </summary>
        public string PrintingCode { get; set; }
        /// <summary>
        /// Exam whose data fills non-compare content. In fixed-code mode it must be non-empty
        /// together with ExamToCompareID for the compare path to be chosen, and it then becomes the
        /// queue entry's ID1.
        /// </summary>
        public string ExamID { get; set; }
        /// <summary>
        /// Passed to FillDynamicContent with every row, header and footer fill.
        /// </summary>
        public string WorkshopProjectID { get; set; }
        // Examen pour le mode comparaison d'examen
        public string ExamToCompareID { get; set; }

        /// <summary>
        /// Stores the printing mode and the IDs; no report content is built here, only from
        /// Layoutroot_Loaded onwards. The default empty examToCompareID means no comparison exam,
        /// and Layoutroot_Loaded then treats a given code as a single-exam report.
        /// </summary>
        public ReportingMainPage(string printingCode, string examID, string projectID, string examToCompareID = "")
        {
            this.InitializeComponent();
            this.provider = new HtmlFormatProvider();

            this.PrintingCode = printingCode;
            this.ExamID = examID;
            this.WorkshopProjectID = projectID;

            // Runs after InitializeComponent because radRichTextBox only exists once the XAML has
            // been loaded.
            PrintingTools.LoadDictionary(radRichTextBox);

            this.ExamToCompareID = examToCompareID;
        }

        /// <summary>
        /// Chooses between the two modes on PrintingCode. Interactive mode builds no document until
        /// a list raises SelectionChanged, while fixed-code mode fills its selection and renders at
        /// once.
        /// </summary>
        private void Layoutroot_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.PrintingCode))
            {
                // Loaded can fire again when the control re-enters the visual tree. The child
                // count check keeps the three lists and their handlers from being added a second
                // time.
                if (spMenuItems.Children.Count == 0)
                {
                    cl = new UserInterface.ContentList();
                    cl.SelectionChanged += Cl_SelectionChanged;
                    // The content list starts as the active one. The Activated handlers wired
                    // below keep the other two lists off whenever one of them is activated.
                    cl.Active = true;
                    cl.Activated += Cl_Activated;
                    this.spMenuItems.Children.Add(cl);

                    pq = new PrintingQueue();
                    pq.Activated += Pq_Activated;
                    pq.SelectionChanged += Pq_SelectionChanged;
                    this.spMenuItems.Children.Add(pq);

                    // crt is created last. Cl_Activated and Pq_Activated check crt for null, so
                    // they only switch other lists off once all three exist.
                    crt = new CustomReportTemplates();
                    crt.Activated += Crt_Activated;
                    crt.SelectionChanged += Crt_SelectionChanged;
                    this.spMenuItems.Children.Add(crt);
                }
            }
            else
            {
                // Fixed-code mode shows only the document: the left panel is collapsed and the
                // content border is centred, with a right margin of 100.
                this.brdLeft.Visibility = Visibility.Collapsed;
                this.brdContent.HorizontalAlignment = HorizontalAlignment.Center;
                this.brdContent.Margin = new Thickness(0, 0, 100, 0); 

                // Only the light and queue selections are reset here; the custom selection stays
                // as initialised.
                selectedLightReports.Clear();
                selectedQueueReports.Clear();

                // The "all-protocoled" code expands into seven fixed module codes, laid out in
                // this order. Codes with no matching template are skipped, and each later report
                // still starts in a new section.
                if (PrintingCode == "all-protocoled")
                {
                    // Questionnaires
                    selectedLightReports.Add("aofas-for-hallux");
                    selectedLightReports.Add("aofas-for-toes");
                    selectedLightReports.Add("f-cait-left");
                    selectedLightReports.Add("f-cait-right");
                    selectedLightReports.Add("ffi-f");
                    selectedLightReports.Add("lefs");
                    selectedLightReports.Add("sf12");
                }
                else
                {
                    // A comparison needs both exam IDs. With both set, the code becomes a single
                    // queue entry rendered through its "-compare" template; otherwise the code is
                    // used as a plain module code. Example: code "x", ExamID "1" and
                    // ExamToCompareID "" give selectedLightReports = ["x"].
                    if (!string.IsNullOrEmpty(ExamID) && !string.IsNullOrEmpty(ExamToCompareID))
                    {
                        selectedQueueReports.Add(new PrintingQueueVM()
                        {
                            Code = this.PrintingCode,
                            ID1 = this.ExamID,
                            ID2 = this.ExamToCompareID
                        });
                    }

                    else
                        selectedLightReports.Add(this.PrintingCode);
                }
                this.FillReportContent();
            }
            // The progress indicator is hidden in both modes once setup finishes; in fixed-code
            // mode this happens after the document has been built.
            this.prgProgress.Visibility = Visibility.Collapsed;

            ApplicationHelper.SetToolTip(this.imgPrint);
            ApplicationHelper.SetToolTip(this.imgSend);
            ApplicationHelper.SetToolTip(this.imgSavePage);
        }

        /// <summary>
        /// Each selection handler keeps the list instance the control passed in and then rebuilds
        /// the full document from all three selections, not just the one that changed.
        /// </summary>
        private void Crt_SelectionChanged(object sender, List<string> selectedItems)
        {
            this.selectedCustomReports = selectedItems;

            this.FillReportContent();
        }

        /// <summary>
        /// Queue selections replace the previous ones wholesale. Entries that share a code still
        /// each get their own pages, filled with their own ID pair.
        /// </summary>
        private void Pq_SelectionChanged(object sender, List<PrintingQueueVM> selectedItems)
        {
            this.selectedQueueReports = selectedItems;

            this.FillReportContent();
        }

        private void Cl_SelectionChanged(object sender, List<string> selectedItems)
        {
            this.selectedLightReports = selectedItems;

            this.FillReportContent();
        }

        /// <summary>
        /// Discards the current document and rebuilds it from the three selections. The page order
        /// is light reports, then custom reports, then queue reports. Any exception is logged and
        /// the document is left as it stood when the exception was thrown.
        /// </summary>
        private void FillReportContent()
        {
            try
            {
                // Custom templates are merged into the default list so that the custom loop and
                // the header and footer checks search one list.
                List<ZalsatiaReportTemplates> templatesInCategory = PodosatDataProvider.GetSelectedDefaultTemplates(selectedLightReports);
                // Queue entries map to templates by code plus "-compare". Distinct means that two
                // entries with code "x" fetch the "x-compare" template once, and both entries
                // reuse it.
                List<ZalsatiaReportTemplates> queueTemplates = PodosatDataProvider.GetSelectedDefaultTemplates(selectedQueueReports.Select(ro => ro.Code + "-compare").Distinct().ToList());
                List<ZalsatiaReportTemplates> customTemplates = PodosatDataProvider.GetSelectedCustomTemplates(selectedCustomReports);

                templatesInCategory.AddRange(customTemplates);

                // A fresh document replaces the previous one, with a margin of 45 on each side and
                // paged layout, so a rebuild never appends to old content.
                this.radRichTextBox.Document = new RadDocument();
                this.radRichTextBox.Document.SectionDefaultPageMargin = new Telerik.Windows.Documents.Layout.Padding(45);
                this.radRichTextBox.Document.LayoutMode = DocumentLayoutMode.Paged;
                this.radRichTextBox.InvalidateMeasure();

                // The row builder places the caret inside newly added table cells, so the document
                // is measured before the first row; custom and queue rows also re-measure before
                // each row.
                this.radRichTextBox.Document.MeasureAndArrangeInDefaultSize();

                // count spans all three loops and decides whether a section split comes first.
                // Example: with light reports ["a","b"] where "a" has no template, "a" is skipped
                // but count becomes 1, so "b" is still preceded by InsertPageBreak.
                int count = 0;
                foreach (string item in this.selectedLightReports)
                {
                    // Recherche du template correspondante
                    ZalsatiaReportTemplates template = templatesInCategory.FirstOrDefault(ro => ro.Temp_ModulCode == item);

                    if (template != null)
                    {
                        if (count > 0)
                        {
                            this.InsertPageBreak();
                        }

                        // Rows are emitted in Row_Order, and each call appends its table after the
                        // last block of the last section, so this order is the order on the page.
                        // The empty exam IDs select the single-exam fill.
                        foreach (ZalsatiaTemplateRows templateRow in template.ZalsatiaTemplateRows.OrderBy(ro => ro.Row_Order))
                        {
                            this.GenerateHtmlDocumentFromRow(templateRow, string.Empty, string.Empty, this.WorkshopProjectID);
                        }
                    }
                    count++;
                }

                // Custom entries are found by Temp_ID in the merged list. Like the light loop,
                // count grows for every selected ID, matched or not.
                foreach (string item in this.selectedCustomReports)
                {
                    // Recherche du template correspondante
                    ZalsatiaReportTemplates template = templatesInCategory.FirstOrDefault(ro => ro.Temp_ID == item);

                    if (template != null)
                    {
                        if (count > 0)
                        {
                            this.InsertPageBreak();
                        }

                        foreach (ZalsatiaTemplateRows templateRow in template.ZalsatiaTemplateRows.OrderBy(ro => ro.Row_Order))
                        {
                            // Custom rows re-measure the document before each row, while
                            // light-report rows rely on the single measure made before the loops.
                            this.radRichTextBox.Document.MeasureAndArrangeInDefaultSize();
                            this.GenerateHtmlDocumentFromRow(templateRow, string.Empty, string.Empty, this.WorkshopProjectID);
                        }
                    }
                    count++;
                }

                foreach (PrintingQueueVM queueItem in this.selectedQueueReports)
                {
                    // This inner loop runs only over the compare template matching queueItem.Code,
                    // filled with that queue item's pair of exam IDs.
                    foreach (ZalsatiaReportTemplates item in queueTemplates.Where(ro => ro.Temp_ModulCode == queueItem.Code + "-compare"))
                    {
                        // Recherche du template correspondante
                        ZalsatiaReportTemplates template = queueTemplates.FirstOrDefault(ro => ro.Temp_ModulCode == item.Temp_ModulCode);

                        if (template != null)
                        {
                            if (count > 0)
                            {
                                this.InsertPageBreak();
                            }

                            foreach (ZalsatiaTemplateRows templateRow in template.ZalsatiaTemplateRows.OrderBy(ro => ro.Row_Order))
                            {
                                this.radRichTextBox.Document.MeasureAndArrangeInDefaultSize();

                                // Passing the entry's ID1 and ID2 makes the row builder use
                                // FillDynamicContentCompare instead of the ExamID-based fill.
                                this.GenerateHtmlDocumentFromRow(templateRow, queueItem.ID1, queueItem.ID2, this.WorkshopProjectID);
                            }
                        }
                        // In this loop count grows once per matched template, not once per
                        // selected entry.
                        count++;
                    }
                }

                // One request is enough: if any fetched template, whether light, custom or queue,
                // sets Temp_HasHeader, a single shared header is attached. A null flag counts as
                // false.
                if (templatesInCategory.Any(ro => ro.Temp_HasHeader.GetValueOrDefault()) || queueTemplates.Any(ro => ro.Temp_HasHeader.GetValueOrDefault()))
                {
                    this.AddHeader();
                }

                if (templatesInCategory.Any(ro => ro.Temp_HasFooter.GetValueOrDefault()) || queueTemplates.Any(ro => ro.Temp_HasFooter.GetValueOrDefault()))
                {
                    this.AddFooter();
                }
            }
            catch (Exception innerException)
            {
                // The false argument is passed through to ParseError. The exception is not
                // rethrown, so a failed rebuild leaves a partial document on the page.
                PodosatLogManager.LogManager.ParseError(innerException, "FillReportContent", false);
            }
        }

        /// <summary>
        /// Separates reports by adding a new section to the end of the document. Its one-space
        /// paragraph gives GenerateHtmlDocumentFromRow a last block to insert after, since that
        /// method reads Blocks.Last() of the last section.
        /// </summary>
        private void InsertPageBreak()
        {
            Section section = new Section();
            Span span = new Span(" ");
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(span);
            section.Blocks.Add(paragraph);
            this.radRichTextBox.Document.Sections.Add(section);
        }

        /// <summary>
        /// Appends a paragraph holding a single space to the end of the document's last section.
        /// </summary>
        private void InsertParagraph()
        {
            Section lastSection = this.radRichTextBox.Document.Sections.Last();


            // new Paragraph
            Paragraph paragraph = new Paragraph();
            Span span = new Span(" ");
            paragraph.Inlines.Add(span);

            lastSection.Blocks.Add(paragraph);
        }

        /// <summary>
        /// Lays out one template row as a one-row table of one, two or three cells, inserted after
        /// the last block of the last section, and then fills each cell. Cell text goes through
        /// FillDynamicContent with ExamID and WorkshopProjectID, or through
        /// FillDynamicContentCompare when firstExamID is non-empty. A cell marked free zone, or
        /// whose filled content is empty, or that has no stored content, is shaded (250,250,250)
        /// and mostly outlined in DodgerBlue. Other cells keep borderless white edges.
        /// </summary>
        private void GenerateHtmlDocumentFromRow(ZalsatiaTemplateRows row, string firstExamID, string secondExamID, string projectID)
        {
            Section lastSection = this.radRichTextBox.Document.Sections.Last();
            // Captured before the table is built; the table goes right after this block, so
            // successive rows stack in call order. Last() needs the last section to hold at least
            // one block, such as InsertPageBreak's space paragraph or an earlier row's table.
            Block lastBlock = this.radRichTextBox.Document.Sections.Last().Blocks.Last();
            // The editor works on the live document, so each InsertFragment lands wherever the
            // caret was last moved.
            RadDocumentEditor editor = new RadDocumentEditor(this.radRichTextBox.Document);
            var pos = new DocumentPosition(this.radRichTextBox.Document);

            if (row.ZalsatiaRowContent != null && row.ZalsatiaRowContent.Count > 0)
            {
                // Sorted by Cont_ColumIndex so that contents[0], [1] and [2] map to the left,
                // centre and right cells, whatever order the stored entries arrive in.
                List<ZalsatiaRowContent> contents = row.ZalsatiaRowContent.OrderBy(ro => ro.Cont_ColumIndex).ToList();
                // Une seule colonne
                if (row.Row_ColumnCount == 1)
                {
                    // A one-column row uses a single cell. Its space paragraph gives the caret a
                    // position inside the cell before content is inserted.
                    Table table = new Table();
                    TableRow tableRow = new TableRow();
                    TableCell tableCell = new TableCell();
                    tableCell.Borders = new TableCellBorders(1f, BorderStyle.None, Colors.White);
                    Paragraph pr = new Paragraph();
                    Span st = new Span();
                    st.Text = " ";
                    pr.Inlines.Add(st);
                    tableCell.Blocks.Add(pr);

                    tableRow.Cells.Add(tableCell);
                    table.Rows.Add(tableRow);
                    lastSection.Blocks.AddAfter(lastBlock, table);
                    // Only null content takes the placeholder path here. An empty string is still
                    // filled and then caught by the doc.IsEmpty test below.
                    if (contents.Count > 0 && contents.ToList()[0].Cont_Content != null)
                    {
                        RadDocument doc;

                        if (string.IsNullOrEmpty(firstExamID))
                            doc = Utilities.FillDynamicContent(contents[0].Cont_Content, this.provider, this.ExamID, this.WorkshopProjectID);
                        else
                            doc = Utilities.FillDynamicContentCompare(contents[0].Cont_Content, this.provider, firstExamID, secondExamID);

                        editor.Document.MeasureAndArrangeInDefaultSize();
                        // The document is measured before the caret moves, so the caret can
                        // resolve to a position in the cell that was just added.
                        editor.Document.CaretPosition.MoveToStartOfDocumentElement(tableCell);

                        // A null Cont_IsFreeZone counts as false.
                        if ((contents[0].Cont_IsFreeZone ?? false) || doc.IsEmpty)
                        {
                            tableCell.Background = Color.FromRgb(250, 250, 250);
                            tableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                        }

                        editor.InsertFragment(new DocumentFragment(doc));
                    }
                    else
                    {
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        editor.Document.CaretPosition.MoveToStartOfDocumentElement(tableCell);

                        // Inserting an empty document adds no content to the cell, and the cell is
                        // then shaded and outlined as an empty zone.
                        editor.InsertFragment(new DocumentFragment(new RadDocument()));

                        tableCell.Background = Color.FromRgb(250, 250, 250);
                        tableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                    }
                }
                else
                {
                    // Multi-column path: the left cell is always added, the centre cell when
                    // Row_ColumnCount is over 1, and the right cell only when it is exactly 3.
                    // Example: Row_ColumnCount 2 gives left and centre cells; 3 gives all three.
                    Table table = new Table();
                    TableRow tableRow = new TableRow();
                    TableCell leftTableCell = new TableCell();
                    TableCell centerTableCell = new TableCell();
                    TableCell rightTableCell = new TableCell();

                    leftTableCell.Borders = new TableCellBorders(1f, BorderStyle.None, Colors.White);
                    centerTableCell.Borders = new TableCellBorders(1f, BorderStyle.None, Colors.White);
                    rightTableCell.Borders = new TableCellBorders(1f, BorderStyle.None, Colors.White);


                    Paragraph pr1 = new Paragraph();
                    Span st1 = new Span();
                    st1.Text = " ";
                    pr1.Inlines.Add(st1);
                    leftTableCell.Blocks.Add(pr1);
                    tableRow.Cells.Add(leftTableCell);

                    Paragraph pr2 = new Paragraph();
                    Span st2 = new Span();
                    st2.Text = " ";
                    pr2.Inlines.Add(st2);
                    centerTableCell.Blocks.Add(pr2);
                    if (row.Row_ColumnCount > 1)
                        tableRow.Cells.Add(centerTableCell);

                    Paragraph pr3 = new Paragraph();
                    if (row.Row_ColumnCount == 3)
                    {
                        Span st3 = new Span();
                        st3.Text = " ";
                        pr3.Inlines.Add(st3);
                        rightTableCell.Blocks.Add(pr3);

                        tableRow.Cells.Add(rightTableCell);
                    }

                    table.Rows.Add(tableRow);
                    // The table goes into the document before any content, so the cells already
                    // exist in the document when the caret is moved into them.
                    lastSection.Blocks.AddAfter(lastBlock, table);

                    // Counter: First Column
                    if (contents[0] != null && contents[0].Cont_Content != null)
                    {
                        // contents[0] exists here because the outer check requires at least one
                        // content entry.
                        RadDocument doc;

                        if (string.IsNullOrEmpty(firstExamID))
                            doc = Utilities.FillDynamicContent(contents[0].Cont_Content, this.provider, this.ExamID, this.WorkshopProjectID);
                        else
                            doc = Utilities.FillDynamicContentCompare(contents[0].Cont_Content, this.provider, firstExamID, secondExamID);

                        editor.Document.MeasureAndArrangeInDefaultSize();
                        editor.Document.CaretPosition.MoveToStartOfDocumentElement(leftTableCell);

                        if ((contents[0].Cont_IsFreeZone ?? false) || doc.IsEmpty)
                        {
                            leftTableCell.Background = Color.FromRgb(250, 250, 250);
                            leftTableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                        }

                        editor.InsertFragment(new DocumentFragment(doc));
                    }
                    else
                    {
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        editor.Document.CaretPosition.MoveToStartOfDocumentElement(leftTableCell);

                        editor.InsertFragment(new DocumentFragment(new RadDocument()));

                        // An empty left cell is shaded but keeps its borderless white edges; the
                        // centre and right placeholders also get the DodgerBlue border.
                        leftTableCell.Background = Color.FromRgb(250, 250, 250);
                    }

                    // Counter: Second Column
                    if (row.Row_ColumnCount > 1)
                    {
                        // The centre cell takes contents[1] only when there is a second entry with
                        // non-empty text; null or empty text leads to the shaded, outlined
                        // placeholder. Example: a two-column row with a single content entry
                        // leaves its centre cell as a placeholder.
                        if (contents.Count > 1 && !string.IsNullOrEmpty(contents[1].Cont_Content))
                        {
                            RadDocument doc;

                            if (string.IsNullOrEmpty(firstExamID))
                                doc = Utilities.FillDynamicContent(contents[1].Cont_Content, this.provider, this.ExamID, this.WorkshopProjectID);
                            else
                                doc = Utilities.FillDynamicContentCompare(contents[1].Cont_Content, this.provider, firstExamID, secondExamID);

                            editor.Document.MeasureAndArrangeInDefaultSize();
                            editor.Document.CaretPosition.MoveToStartOfDocumentElement(centerTableCell);


                            if ((contents[1].Cont_IsFreeZone ?? false) || doc.IsEmpty)
                            {
                                centerTableCell.Background = Color.FromRgb(250, 250, 250);
                                centerTableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                            }

                            editor.InsertFragment(new DocumentFragment(doc));
                        }
                        else
                        {
                            editor.Document.MeasureAndArrangeInDefaultSize();
                            editor.Document.CaretPosition.MoveToStartOfDocumentElement(centerTableCell);

                            editor.InsertFragment(new DocumentFragment(new RadDocument()));

                            centerTableCell.Background = Color.FromRgb(250, 250, 250);
                            centerTableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                        }
                    }

                    // Counter: Third Column
                    if (row.ZalsatiaRowContent.Count == 3)
                    {
                        // This block runs only when the row holds exactly three content entries, a
                        // test on the entry count rather than on Row_ColumnCount. A three-column
                        // row with fewer entries keeps its right cell as a bare space paragraph
                        // with no shading.
                        if (contents.Count > 2 && !string.IsNullOrEmpty(contents[2].Cont_Content))
                        {
                            RadDocument doc;

                            if (string.IsNullOrEmpty(firstExamID))
                                doc = Utilities.FillDynamicContent(contents[2].Cont_Content, this.provider, this.ExamID, this.WorkshopProjectID);
                            else
                                doc = Utilities.FillDynamicContentCompare(contents[2].Cont_Content, this.provider, firstExamID, secondExamID);

                            editor.Document.MeasureAndArrangeInDefaultSize();
                            // Here the caret is placed at pr3, the space paragraph created for the
                            // right cell.
                            editor.Document.CaretPosition.MoveToStartOfDocumentElement(pr3);
                            doc.Selection.SelectAll();
                            doc.Selection.CopySelectedDocumentElements(false);
                            if ((contents[2].Cont_IsFreeZone ?? false) || doc.IsEmpty)
                            {
                                rightTableCell.Background = Color.FromRgb(250, 250, 250);
                                rightTableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                            }

                            editor.InsertFragment(new DocumentFragment(doc));
                        }
                        else
                        {
                            editor.Document.MeasureAndArrangeInDefaultSize();
                            editor.Document.CaretPosition.MoveToStartOfDocumentElement(rightTableCell);

                            editor.InsertFragment(new DocumentFragment(new RadDocument()));

                            rightTableCell.Background = Color.FromRgb(250, 250, 250);
                            rightTableCell.Borders = new TableCellBorders(BorderStyle.Single, Colors.DodgerBlue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the header in a separate document. It holds a three-cell table for the current
        /// practitioner's left, centre and right static contents, then an optional full-width line
        /// below it. A side counts as empty when its record is missing or its HTML imports to an
        /// empty document. The table is added only if at least one side has content. The result
        /// becomes the first-page header of the document's first section.
        /// </summary>
        private void AddHeader()
        {
            RadDocument doc = new RadDocument();
            RadDocumentEditor editor = new RadDocumentEditor(doc);
            HtmlFormatProvider formatProvider = new HtmlFormatProvider();

            // Montage des entetes
            ZalsatiaReportTemplateStaticContent headerLeftContent = PodosatDataProvider.GetStaticReportContentByType("header-left", CurrentPrat.Prac_ID);
            ZalsatiaReportTemplateStaticContent headerCenterContent = PodosatDataProvider.GetStaticReportContentByType("header-center", CurrentPrat.Prac_ID);
            ZalsatiaReportTemplateStaticContent headerRightContent = PodosatDataProvider.GetStaticReportContentByType("header-right", CurrentPrat.Prac_ID);
            // All sides start as empty, so a missing record leaves its flag true and its cell
            // without content.
            bool isHeaderLeftEmpty = true, isHeaderCenterEmpty = true, isHeaderRightEmpty = true;

            Section section = new Section();
            doc.Sections.Add(section);

            // With no side record at all, no table is built, and the header holds only the
            // entire-line content or nothing.
            if (headerLeftContent != null || headerCenterContent != null || headerRightContent != null)
            {
                Table table = new Table();
                TableRow tableRow = new TableRow();
                TableCell leftTableCell = new TableCell();
                TableCell centerTableCell = new TableCell();
                TableCell rightTableCell = new TableCell();

                tableRow.Cells.Add(leftTableCell);
                tableRow.Cells.Add(centerTableCell);
                tableRow.Cells.Add(rightTableCell);
                table.Rows.Add(tableRow);

                if (headerLeftContent != null)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);
                    leftTableCell.Blocks.Add(paragraph);                    

                    // Importing the raw HTML is only an emptiness test; the content placed in the
                    // cell is the version produced later by FillDynamicContent.
                    isHeaderLeftEmpty = formatProvider.Import(headerLeftContent.Stco_Content).IsEmpty;
                }

                if (headerCenterContent != null)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);

                    centerTableCell.Blocks.Add(paragraph);
                    isHeaderCenterEmpty = formatProvider.Import(headerCenterContent.Stco_Content).IsEmpty;
                }

                if (headerRightContent != null)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);

                    rightTableCell.Blocks.Add(paragraph);
                    isHeaderRightEmpty = formatProvider.Import(headerRightContent.Stco_Content).IsEmpty;
                }

                // Example: the left record is present but its HTML is empty, the centre is
                // non-empty and the right is missing. The table is added and only the centre cell
                // is filled; the left cell keeps its space paragraph, and the right cell has no
                // block.
                if (!isHeaderLeftEmpty || !isHeaderCenterEmpty || !isHeaderRightEmpty)
                {
                    section.Blocks.Add(table);

                    if (!isHeaderLeftEmpty)
                    {
                        // The caret is set, the header document measured, and the caret set again
                        // after filling, so the insert lands at the start of this cell in the
                        // header document.
                        editor.Document.CaretPosition.MoveToDocumentElementStart(leftTableCell);
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        RadDocument tempDocument = Utilities.FillDynamicContent(headerLeftContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID);

                        editor.Document.CaretPosition.MoveToDocumentElementStart(leftTableCell);
                        DocumentFragment fragment = new DocumentFragment(tempDocument);
                        editor.InsertFragment(fragment);
                    }

                    if (!isHeaderCenterEmpty)
                    {
                        editor.Document.CaretPosition.MoveToDocumentElementStart(centerTableCell);
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        RadDocument tempDocument = Utilities.FillDynamicContent(headerCenterContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID);

                        editor.Document.CaretPosition.MoveToDocumentElementStart(centerTableCell);
                        DocumentFragment fragment = new DocumentFragment(tempDocument);
                        editor.InsertFragment(fragment);
                    }

                    if (!isHeaderRightEmpty)
                    {
                        editor.Document.CaretPosition.MoveToDocumentElementStart(rightTableCell);
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        RadDocument tempDocument = Utilities.FillDynamicContent(headerRightContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID);

                        editor.Document.CaretPosition.MoveToDocumentElementStart(rightTableCell);
                        DocumentFragment fragment = new DocumentFragment(tempDocument);
                        editor.InsertFragment(fragment);
                    }
                }
            }

            // The full-width line is looked up independently of the three sides and goes after any
            // table. It is placed in a trailing paragraph if the section ends with one, or else in
            // a new single-space paragraph.
            var headerEntireLineContent = PodosatDataProvider.GetStaticReportContentByType("header-entire-line", CurrentPrat.Prac_ID);
            if (headerEntireLineContent != null)
            {
                if (!formatProvider.Import(headerEntireLineContent.Stco_Content).IsEmpty)
                {
                    Paragraph paragraph;
                    Block lastBlock = section.Blocks.LastOrDefault();
                    if (lastBlock == null || !(lastBlock is Paragraph))
                    {
                        paragraph = new Paragraph();
                        Span span = new Span();
                        span.Text = " ";
                        paragraph.Inlines.Add(span);
                        section.Blocks.Add(paragraph);
                    }
                    else
                    {
                        paragraph = lastBlock as Paragraph;
                    }

                    editor.Document.CaretPosition.MoveToDocumentElementStart(paragraph);
                    DocumentFragment fragment = new DocumentFragment(Utilities.FillDynamicContent(headerEntireLineContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID));
                    editor.InsertFragment(fragment);
                }
            }


            Header header = new Header()
            {
                Body = doc,
                IsLinkedToPrevious = false
            };

            // Only the first section receives this header, as its first-page header, and
            // HasDifferentFirstPageHeaderFooter enables that first-page header. Later sections,
            // added by InsertPageBreak, are not given a header here.
            this.radRichTextBox.Document.Sections.First().Headers.First = header;
            this.radRichTextBox.Document.Sections.First().HasDifferentFirstPageHeaderFooter = true;
        }

        /// <summary>
        /// Builds the footer from the footer-left, -center, -right and -entire-line static
        /// contents, in the same way as AddHeader, with two differences. The table is built before
        /// the record checks and added only when a side has content, and the full-width line always
        /// goes in a new paragraph after it. The result becomes the default footer of the
        /// document's last section.
        /// </summary>
        private void AddFooter()
        {
            RadDocument doc = new RadDocument();
            HtmlFormatProvider formatProvider = new HtmlFormatProvider();
            RadDocumentEditor editor = new RadDocumentEditor(doc);

            // Montage des pieds de page
            ZalsatiaReportTemplateStaticContent footerLeftContent = PodosatDataProvider.GetStaticReportContentByType("footer-left", CurrentPrat.Prac_ID);
            ZalsatiaReportTemplateStaticContent footerCenterContent = PodosatDataProvider.GetStaticReportContentByType("footer-center", CurrentPrat.Prac_ID);
            ZalsatiaReportTemplateStaticContent footerRightContent = PodosatDataProvider.GetStaticReportContentByType("footer-right", CurrentPrat.Prac_ID);
            bool isFooterLeftEmpty = true, isFooterCenterEmpty = true, isFooterRightEmpty = true;

            // Montage de peid de page
            Section section = new Section();
            doc.Sections.Add(section);

            var footerEntireLineContent = PodosatDataProvider.GetStaticReportContentByType("footer-entire-line", CurrentPrat.Prac_ID);

            // This measures the main report document, not the footer document being built here.
            this.radRichTextBox.Document.MeasureAndArrangeInDefaultSize();

            Table table = new Table();
            TableRow tableRow = new TableRow();
            TableCell leftTableCell = new TableCell();
            TableCell centerTableCell = new TableCell();
            TableCell rightTableCell = new TableCell();

            tableRow.Cells.Add(leftTableCell);
            tableRow.Cells.Add(centerTableCell);
            tableRow.Cells.Add(rightTableCell);
            table.Rows.Add(tableRow);

            if (footerLeftContent != null || footerCenterContent != null || footerRightContent != null)
            {
                if (footerLeftContent != null)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);

                    leftTableCell.Blocks.Add(paragraph);
                    isFooterLeftEmpty = formatProvider.Import(footerLeftContent.Stco_Content).IsEmpty;
                }

                if (footerCenterContent != null)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);

                    centerTableCell.Blocks.Add(paragraph);
                    isFooterCenterEmpty = formatProvider.Import(footerCenterContent.Stco_Content).IsEmpty;
                }

                if (footerRightContent != null)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);

                    rightTableCell.Blocks.Add(paragraph);
                    isFooterRightEmpty = formatProvider.Import(footerRightContent.Stco_Content).IsEmpty;
                }

                if (!isFooterLeftEmpty || !isFooterCenterEmpty || !isFooterRightEmpty)
                {
                    section.Blocks.Add(table);

                    if (!isFooterLeftEmpty)
                    {
                        editor.Document.CaretPosition.MoveToDocumentElementStart(leftTableCell);
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        RadDocument tempDocument = Utilities.FillDynamicContent(footerLeftContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID);

                        // Unlike the header code, the footer document is laid out again after
                        // FillDynamicContent returns and before the caret is placed in the cell.
                        editor.Document.EnsureDocumentMeasuredAndArranged();
                        editor.Document.CaretPosition.MoveToDocumentElementStart(leftTableCell);
                        DocumentFragment fragment = new DocumentFragment(tempDocument);
                        editor.InsertFragment(fragment);
                    }

                    if (!isFooterCenterEmpty)
                    {
                        editor.Document.CaretPosition.MoveToDocumentElementStart(centerTableCell);
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        RadDocument tempDocument = Utilities.FillDynamicContent(footerCenterContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID);

                        editor.Document.EnsureDocumentMeasuredAndArranged();
                        editor.Document.CaretPosition.MoveToDocumentElementStart(centerTableCell);
                        DocumentFragment fragment = new DocumentFragment(tempDocument);
                        editor.InsertFragment(fragment);
                    }

                    if (!isFooterRightEmpty)
                    {
                        editor.Document.CaretPosition.MoveToDocumentElementStart(rightTableCell);
                        editor.Document.MeasureAndArrangeInDefaultSize();
                        RadDocument tempDocument = Utilities.FillDynamicContent(footerRightContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID);

                        editor.Document.EnsureDocumentMeasuredAndArranged();
                        editor.Document.CaretPosition.MoveToDocumentElementStart(rightTableCell);
                        DocumentFragment fragment = new DocumentFragment(tempDocument);
                        editor.InsertFragment(fragment);
                    }
                }
            }

            if (footerEntireLineContent != null)
            {
                if (!formatProvider.Import(footerEntireLineContent.Stco_Content).IsEmpty)
                {
                    Paragraph paragraph = new Paragraph();
                    Span span = new Span();
                    span.Text = " ";
                    paragraph.Inlines.Add(span);
                    section.Blocks.Add(paragraph);
                    editor.Document.CaretPosition.MoveToDocumentElementStart(paragraph);
                    DocumentFragment fragment = new DocumentFragment(Utilities.FillDynamicContent(footerEntireLineContent.Stco_Content, this.provider, this.ExamID, this.WorkshopProjectID));
                    editor.InsertFragment(fragment);
                }
            }

            Footer footer = new Footer()
            {
                Body = doc,
                IsLinkedToPrevious = false
            };

            // Assigned to the last section only, while the header goes on the first section. When
            // there is a single report, both are the same section.
            this.radRichTextBox.Document.Sections.Last().Footers.Default = footer;
        }

        /// <summary>
        /// Activating the custom template list switches the content and queue lists off.
        /// </summary>
        private void Crt_Activated(object sender)
        {
            this.cl.Active = false;     
            this.pq.Active = false;
        }

        /// <summary>
        /// Activating the queue switches the content and custom lists off, once all three lists
        /// exist.
        /// </summary>
        private void Pq_Activated(object sender)
        {
            if (this.crt != null)
            {
                this.cl.Active = false;
                this.crt.Active = false;
            }
        }

        /// <summary>
        /// Activating the content list switches the queue and custom lists off, under the same crt
        /// check.
        /// </summary>
        private void Cl_Activated(object sender)
        {
            if (this.crt != null)
            {
                this.pq.Active = false;
                this.crt.Active = false;
            }
        }

        /// <summary>
        /// Prints the document as last rebuilt, including any attached header and footer, with
        /// native print mode, no scaling and without going straight to the default printer.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Building the name reads CurrentPatient and CurrentAppointment with the same null
            // checks that SaveDocument makes.
            PrintSettings settings = new PrintSettings()
            {
                DocumentName = (CurrentPatient != null && CurrentAppointment != null) ? CurrentPatient.FullName + "-" + string.Format(DateTimeFormat, CurrentAppointment.Appo_StartDate) : string.Empty,
                PrintMode = PrintMode.Native,
                PrintScaling = PrintScaling.None,
                UseDefaultPrinter = false
            };

            this.radRichTextBox.Print(settings);
        }

        private void imgSave_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SaveDocument();
        }

        /// <summary>
        /// Asks for a file and writes the current document in the format given by the chosen
        /// extension. Returns the full path, or an empty string when the dialog is cancelled, which
        /// imgSend_MouseLeftButtonUp uses to skip mailing.
        /// </summary>
        private string SaveDocument()
        {
            SaveFileDialog dialog = new SaveFileDialog();

            // With a patient and an appointment, the dialog opens in the appointment's Documents
            // folder under AppointmentRoot, which is created if missing, and is titled with the
            // patient name and formatted start date. Otherwise it opens on the desktop.
            if (CurrentPatient != null && CurrentAppointment != null)
            {
                dialog.Title = CurrentPatient.FullName + "-" + string.Format(DateTimeFormat, CurrentAppointment.Appo_StartDate);
                dialog.InitialDirectory = Path.Combine(PodosatControls.Tools.AppointmentRoot, CurrentAppointment.Appo_ID, "Documents");

                if (!Directory.Exists(dialog.InitialDirectory))
                    Directory.CreateDirectory(dialog.InitialDirectory);
            }
            else
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            dialog.DefaultExt = ".pdf";
            dialog.Filter = "PDF|*.pdf|Word|*.docx|Html|*.html";
            dialog.FilterIndex = 0;
            bool? result = dialog.ShowDialog();
            if (result.GetValueOrDefault())
            {
                // The format is chosen by an exact, case-sensitive extension match. ".pdf" and
                // ".docx" get their own providers, and any other extension, ".html" or not, is
                // written as HTML. Example: "report.PDF" takes the HTML branch.
                if (Path.GetExtension(dialog.FileName) == ".pdf")
                {
                    // PDF export deflates images and content streams at level 8 and does not draw
                    // the page body background.
                    PdfFormatProvider provider = new PdfFormatProvider() { ExportSettings = new PdfExportSettings() { ImagesCompressionMode = PdfImagesCompressionMode.Deflate, DrawPageBodyBackground = false, ImagesDeflaterCompressionLevel = 8, ContentsDeflaterCompressionLevel = 8 } };

                    // File.Create overwrites an existing file. The using block closes the stream
                    // even if Export throws, and the exception still reaches the caller.
                    using (Stream output = File.Create(dialog.FileName))
                    {
                        provider.Export(this.radRichTextBox.Document, output);
                    }
                }
                else if (Path.GetExtension(dialog.FileName) == ".docx")
                {
                    DocxFormatProvider provider = new DocxFormatProvider();

                    using (FileStream fileStream = new FileStream(dialog.FileName, FileMode.Create))
                    {
                        provider.Export(this.radRichTextBox.Document, fileStream);
                    }
                }
                else
                {
                    HtmlFormatProvider provider = new HtmlFormatProvider();

                    using (FileStream fileStream = new FileStream(dialog.FileName, FileMode.Create))
                    {
                        provider.Export(this.radRichTextBox.Document, fileStream);
                    }
                }

                return dialog.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Mailing always goes through a saved file: the user picks the path and format, and the
        /// popup receives that file. Cancelling the save dialog opens no popup.
        /// </summary>
        private void imgSend_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string path = this.SaveDocument();
            if (!string.IsNullOrEmpty(path))
            {
                MailPopup popup = new MailPopup(path);
                popup.ShowDialog();
            }
        }
    } }
