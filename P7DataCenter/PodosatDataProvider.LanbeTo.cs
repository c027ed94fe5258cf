/*
 * Serves report templates and printing. It saves templates, their ordered rows and cell contents,
 * and their names, which are CustomCaption rows of family ReportTemplate with one column per
 * language. It also keeps a queue of exam comparisons per appointment and lists what an
 * appointment holds (exams, acquisitions, acts, orthoses). It fills [_Entity.Property_] fields in
 * template HTML and builds legends by reading exam properties named by caption codes. Every method
 * opens and disposes its own context, and methods that return entities load the related rows they
 * need with Include before that.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using P7DataCenter.Models;

namespace P7DataCenter
{
    /// <summary>The calls of the report templates and printing (LanbeTo).</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>Caption family of the templates' names; the code is the template's ID.</summary>
        public const string ReportTemplateFamily = "ReportTemplate";

        #region Templates

        /// <summary>
        /// Both sides are lowered, so the match ignores case: family "reporttemplate" finds
        /// captions stored as "ReportTemplate". Deleted captions are skipped, and the first match
        /// or null is returned.
        /// </summary>
        public static CustomCaption GetCaption(string family, string code)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                string lowerFamily = family?.ToLower(), lowerCode = code?.ToLower();
                return dc.CustomCaption.FirstOrDefault(ro => ro.Capt_Family.ToLower() == lowerFamily && ro.Capt_Code.ToLower() == lowerCode && ro.Capt_Deleted == null);
            }
        }

        /// <summary>Every template, named in the language.</summary>
        public static List<ReportTemplateVM> GetAvailableReportTemplates(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Captions are loaded once and keyed by code. GroupBy with First keeps one caption
                // per code, so duplicate codes cannot make ToDictionary throw.
                Dictionary<string, CustomCaption> names = dc.CustomCaption.Where(ro => ro.Capt_Family == ReportTemplateFamily && ro.Capt_Deleted == null).ToList()
                    .GroupBy(ro => ro.Capt_Code).ToDictionary(g => g.Key, g => g.First());
                // ToList runs the query first, so the dictionary lookup and CaptionText in the
                // projection work in memory. Templates come oldest first.
                return dc.ZalsatiaReportTemplates.OrderBy(ro => ro.Temp_CreatedDate).ToList().Select(ro => new ReportTemplateVM
                {
                    ID = ro.Temp_ID,
                    Display = (names.TryGetValue(ro.Temp_ID, out CustomCaption name) ? CaptionText(name, language) : null) ?? ro.Temp_ID,
                    IsDefaultTemplate = ro.Temp_IsDefaultTemplate,
                    ModulCode = ro.Temp_ModulCode
                }).ToList();
            }
        }

        public static ZalsatiaReportTemplates GetReportTemplateByID(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Rows and contents come loaded, and the result is null when no template has the
                // ID.
                return TemplatesWithRows(dc).FirstOrDefault(ro => ro.Temp_ID == templateID);
            }
        }

        /// <summary>The templates linked to the modules named (e.g. "walking-exam"), with their rows and contents.</summary>
        public static List<ZalsatiaReportTemplates> GetSelectedDefaultTemplates(List<string> modulCodes)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Several templates can share a module code, and all of them are returned.
                return TemplatesWithRows(dc).Where(ro => modulCodes.Contains(ro.Temp_ModulCode)).ToList();
            }
        }

        /// <summary>The templates of the IDs given, with their rows and contents.</summary>
        public static List<ZalsatiaReportTemplates> GetSelectedCustomTemplates(List<string> templateIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return TemplatesWithRows(dc).Where(ro => templateIDs.Contains(ro.Temp_ID)).ToList();
            }
        }

        private static IQueryable<ZalsatiaReportTemplates> TemplatesWithRows(Podosat7Entities dc)
        {
            // Loads the rows and each row's contents eagerly. Callers dispose the context before
            // returning, so this is how the rows reach them.
            return dc.ZalsatiaReportTemplates.Include(ro => ro.ZalsatiaTemplateRows).ThenInclude(ro => ro.ZalsatiaRowContent);
        }

        /// <summary>
        /// Saves a template (a new one where templateID is empty) and its name in the language; an empty module
        /// code links it to no module.
        /// </summary>
        public static ZalsatiaReportTemplates InsertOrUpdateReportTemplate(string language, string templateID, string name, bool isDefaultTemplate, string modulCode, bool hasHeader, bool hasFooter)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A null or empty ID skips the lookup. A non-empty ID that matches nothing also
                // creates a new template, with a fresh GUID rather than the ID given.
                ZalsatiaReportTemplates template = string.IsNullOrEmpty(templateID) ? null : dc.ZalsatiaReportTemplates.FirstOrDefault(ro => ro.Temp_ID == templateID);
                if (template == null)
                {
                    // The creation date is set only on insert, so updates keep the template's
                    // place in the oldest-first listing.
                    template = new ZalsatiaReportTemplates { Temp_ID = Guid.NewGuid().ToString(), Temp_CreatedDate = DateTime.Now };
                    dc.ZalsatiaReportTemplates.Add(template);
                }
                template.Temp_IsDefaultTemplate = isDefaultTemplate;
                // An empty module code is stored as null, so "no module" has a single stored form.
                template.Temp_ModulCode = string.IsNullOrEmpty(modulCode) ? null : modulCode;
                template.Temp_HasHeader = hasHeader;
                template.Temp_HasFooter = hasFooter;
                // The name is written through the same context before SaveChanges, so the template
                // and its caption are saved together.
                SetCaptionText(dc, ReportTemplateFamily, template.Temp_ID, language, name);
                dc.SaveChanges();
                // The template returned is detached once the context is disposed, and its rows
                // were never loaded here.
                return template;
            }
        }

        /// <summary>Writes the text of a caption in a language, making the caption where there is none.</summary>
        private static void SetCaptionText(Podosat7Entities dc, string family, string code, string language, string text)
        {
            // Only a non-deleted caption is reused. This lookup compares family and code as given,
            // without the lowering GetCaption applies.
            CustomCaption caption = dc.CustomCaption.FirstOrDefault(ro => ro.Capt_Family == family && ro.Capt_Code == code && ro.Capt_Deleted == null);
            if (caption == null)
            {
                // The new caption is only added to the context; the caller's SaveChanges writes
                // it.
                caption = new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = code };
                dc.CustomCaption.Add(caption);
            }
            // The column is picked by reflection from the language: "en" gives Capt_EN and null
            // gives Capt_FR. A language with no such property also falls back to Capt_FR.
            PropertyInfo column = typeof(CustomCaption).GetProperty("Capt_" + (language ?? "FR").ToUpperInvariant()) ?? typeof(CustomCaption).GetProperty("Capt_FR");
            column.SetValue(caption, text);
        }

        public static List<ZalsatiaTemplateRows> GetTemplateRows(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Rows come sorted by Row_Order with their contents, the same order
                // InsertReportRows writes.
                return dc.ZalsatiaTemplateRows.Include(ro => ro.ZalsatiaRowContent).Where(ro => ro.Row_TemplateID == templateID).OrderBy(ro => ro.Row_Order).ToList();
            }
        }

        /// <summary>Replaces the rows of the template by the rows given, in their order; "success" or the error's message.</summary>
        public static string InsertReportRows(List<ZalsatiaTemplateRows> rows, string templateID)
        {
            try
            {
                using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
                {
                    // RemoveRows only marks the old rows for deletion. Deletes and inserts go to
                    // the database in the single SaveChanges below, so on failure the old rows
                    // remain.
                    RemoveRows(dc, templateID);
                    int order = 0;
                    foreach (ZalsatiaTemplateRows row in rows)
                    {
                        row.Row_TemplateID = templateID;
                        // Orders are renumbered 0, 1, 2… from the list position, replacing any
                        // order the rows carried.
                        row.Row_Order = order++;
                        // Each content is pointed at its row's Row_ID as set by the caller; no new
                        // IDs are made here.
                        foreach (ZalsatiaRowContent content in row.ZalsatiaRowContent) content.Cont_RowID = row.Row_ID;
                        dc.ZalsatiaTemplateRows.Add(row);
                    }
                    dc.SaveChanges();
                    // Callers get the literal "success" on success and an error message otherwise,
                    // never an exception.
                    return "success";
                }
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost cause, so a database error's own message is
                // returned instead of the wrapper's.
                return ex.GetBaseException().Message;
            }
        }

        private static void RemoveRows(Podosat7Entities dc, string templateID)
        {
            // Rows are loaded with their contents so both can be marked for removal; the caller's
            // SaveChanges performs the delete.
            List<ZalsatiaTemplateRows> old = dc.ZalsatiaTemplateRows.Include(ro => ro.ZalsatiaRowContent).Where(ro => ro.Row_TemplateID == templateID).ToList();
            dc.ZalsatiaRowContent.RemoveRange(old.SelectMany(ro => ro.ZalsatiaRowContent));
            dc.ZalsatiaTemplateRows.RemoveRange(old);
        }

        /// <summary>
        /// Copies a template, its rows, contents and names as a template of the practice's own (not a default one,
        /// linked to no module); the copy's ID, or null where there is no such template.
        /// </summary>
        public static string CloneReportTemplate(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // AsNoTracking keeps the source graph out of the context, so building and adding
                // the copy cannot touch the source rows.
                ZalsatiaReportTemplates source = TemplatesWithRows(dc).AsNoTracking().FirstOrDefault(ro => ro.Temp_ID == templateID);
                if (source == null) return null;
                // The copy has no module code and is never a default template, whatever the source
                // was.
                ZalsatiaReportTemplates copy = new ZalsatiaReportTemplates
                {
                    Temp_ID = Guid.NewGuid().ToString(),
                    Temp_HasHeader = source.Temp_HasHeader,
                    Temp_HasFooter = source.Temp_HasFooter,
                    Temp_IsDefaultTemplate = false,
                    Temp_CreatedDate = DateTime.Now
                };
                foreach (ZalsatiaTemplateRows row in source.ZalsatiaTemplateRows)
                {
                    // Every row and content gets a new GUID, while order, column count and cell
                    // data are copied.
                    ZalsatiaTemplateRows newRow = new ZalsatiaTemplateRows { Row_ID = Guid.NewGuid().ToString(), Row_ColumnCount = row.Row_ColumnCount, Row_Order = row.Row_Order, Row_TemplateID = copy.Temp_ID };
                    foreach (ZalsatiaRowContent content in row.ZalsatiaRowContent)
                    {
                        newRow.ZalsatiaRowContent.Add(new ZalsatiaRowContent { Cont_ID = Guid.NewGuid().ToString(), Cont_RowID = newRow.Row_ID, Cont_ColumIndex = content.Cont_ColumIndex, Cont_Type = content.Cont_Type, Cont_Content = content.Cont_Content, Cont_IsFreeZone = content.Cont_IsFreeZone });
                    }
                    copy.ZalsatiaTemplateRows.Add(newRow);
                }
                dc.ZalsatiaReportTemplates.Add(copy);
                // The caption is read without tracking. Changing its ID and code and then Adding
                // it therefore inserts a new caption for the copy instead of renaming the source's
                // one.
                CustomCaption name = dc.CustomCaption.AsNoTracking().FirstOrDefault(ro => ro.Capt_Family == ReportTemplateFamily && ro.Capt_Code == templateID && ro.Capt_Deleted == null);
                if (name != null)
                {
                    name.Capt_ID = Guid.NewGuid().ToString();
                    name.Capt_Code = copy.Temp_ID;
                    dc.CustomCaption.Add(name);
                }
                dc.SaveChanges();
                // The new ID is returned even when the source had no name, and the copy is then
                // listed by its ID.
                return copy.Temp_ID;
            }
        }

        /// <summary>Deletes a template with its rows, contents and name.</summary>
        public static void DeleteReportTemplate(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Rows, template and captions are only marked here; one SaveChanges deletes them
                // together. Captions are matched without the Capt_Deleted check, so deleted names
                // go too. An unknown ID removes nothing.
                RemoveRows(dc, templateID);
                dc.ZalsatiaReportTemplates.RemoveRange(dc.ZalsatiaReportTemplates.Where(ro => ro.Temp_ID == templateID));
                dc.CustomCaption.RemoveRange(dc.CustomCaption.Where(ro => ro.Capt_Family == ReportTemplateFamily && ro.Capt_Code == templateID));
                dc.SaveChanges();
            }
        }

        /// <summary>Links a template to the module whose printing it serves.</summary>
        public static void UpdateReportAssociatedModule(string templateID, string modulCode)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                ZalsatiaReportTemplates template = dc.ZalsatiaReportTemplates.FirstOrDefault(ro => ro.Temp_ID == templateID);
                if (template == null) return;
                // An empty module code is stored as null, as in InsertOrUpdateReportTemplate; an
                // unknown template ID changes nothing.
                template.Temp_ModulCode = string.IsNullOrEmpty(modulCode) ? null : modulCode;
                dc.SaveChanges();
            }
        }

        /// <summary>The practitioner's header or footer part of the type (header-left, …, footer-entire-line), or null.</summary>
        public static ZalsatiaReportTemplateStaticContent GetStaticReportContentByType(string type, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Returns the first match with no ordering, so if a practitioner has two parts of
                // one type, which one comes back is up to the database.
                return dc.ZalsatiaReportTemplateStaticContent.FirstOrDefault(ro => ro.Stco_Type == type && ro.Stco_PracID == practitionerID);
            }
        }

        #endregion

        #region Printing queue

        /// <summary>Queues the comparison of two exams for the appointment's report.</summary>
        public static void AddToQueue(string appointmentID, string code, string exam1ID, string exam2ID, DateTime? exam1Date, DateTime? exam2Date)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Each call adds a new entry with its own GUID; repeated comparisons are not
                // merged.
                dc.ReportPrintingQueue.Add(new ReportPrintingQueue { Prqu_ID = Guid.NewGuid().ToString(), Prqu_AppointmentID = appointmentID, Prqu_Code = code, Prqu_Exam1ID = exam1ID, Prqu_Exam2ID = exam2ID, Prqu_Exam1Date = exam1Date, Prqu_Exam2Date = exam2Date, Prqu_CreatedDate = DateTime.Now });
                dc.SaveChanges();
            }
        }

        /// <summary>The comparisons queued for the appointment, named by the module's caption and the two exams' dates.</summary>
        public static List<PrintingQueueVM> GetPrintingQueue(string appointmentID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The entries are loaded oldest first, then each is named in memory.
                return dc.ReportPrintingQueue.Where(ro => ro.Prqu_AppointmentID == appointmentID).OrderBy(ro => ro.Prqu_CreatedDate).ToList().Select(ro =>
                {
                    // The queue code is used as the caption code in family Template_Name.
                    string examName = GetCaptionByFamilyAndCode(language, "Template_Name", ro.Prqu_Code);
                    return new PrintingQueueVM
                    {
                        Code = ro.Prqu_Code,
                        ID1 = ro.Prqu_Exam1ID,
                        ID2 = ro.Prqu_Exam2ID,
                        ExamName = examName,
                        Title = examName + " : " + string.Format("{0:dd/MM/yyyy HH:mm}", ro.Prqu_Exam1Date) + " / " + string.Format("{0:dd/MM/yyyy HH:mm}", ro.Prqu_Exam2Date)
                    };
                }).ToList();
            }
        }

        #endregion

        #region Filled parts of an appointment

        /// <summary>The protocoled examinations made in the appointment, by code (Exam1 … Exam7).</summary>
        public static List<ReportItemVM> GetFilledProtocoledExams(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Each result keeps its ID, exam code and score.
                return dc.ProtocoledExamResult.Where(ro => ro.Prer_AppointmentID == appointmentID).ToList().Select(ro => new ReportItemVM(ro.Prer_ID, ro.Prer_ExamCode, ro.Prer_Score)).ToList();
            }
        }

        /// <summary>The exams made in the appointment, by code: walking, shoe, body, plumbline, podoscopic, pedicure.</summary>
        public static List<ReportItemVM> GetFilledExams(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<ReportItemVM> exams = new List<ReportItemVM>();
                // Six queries run, one per exam table, and only the IDs are selected. The list is
                // grouped by kind in this fixed order.
                exams.AddRange(dc.EX_Marche.Where(ro => ro.Exma_AppointmentID == appointmentID).Select(ro => ro.Exma_ID).ToList().Select(id => new ReportItemVM(id, "walking", "")));
                exams.AddRange(dc.EX_Shoe.Where(ro => ro.Exsh_AppointmentID == appointmentID).Select(ro => ro.Exsh_ID).ToList().Select(id => new ReportItemVM(id, "shoe", "")));
                exams.AddRange(dc.EX_Body.Where(ro => ro.Exbo_AppointmentID == appointmentID).Select(ro => ro.Exbo_ID).ToList().Select(id => new ReportItemVM(id, "body", "")));
                exams.AddRange(dc.EX_PlumbLine.Where(ro => ro.Expl_AppointmentID == appointmentID).Select(ro => ro.Expl_ID).ToList().Select(id => new ReportItemVM(id, "plumbline", "")));
                exams.AddRange(dc.EXPodoscopic.Where(ro => ro.Expo_AppointmentID == appointmentID).Select(ro => ro.Expo_ID).ToList().Select(id => new ReportItemVM(id, "podoscopic", "")));
                exams.AddRange(dc.EX_Pedicurie.Where(ro => ro.Exsp_AppointmentID == appointmentID).Select(ro => ro.Exsp_ID).ToList().Select(id => new ReportItemVM(id, "pedicure", "")));
                return exams;
            }
        }

        /// <summary>The acquisitions made in the appointment, by their source (Podograph, Visio, CAPRON3D, …).</summary>
        public static List<ReportItemVM> GetFilledAcquisitions(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Each acquisition is listed with its ID, source and title.
                return dc.WorkshopAcquisitions.Where(ro => ro.Acq_AppointmentID == appointmentID).ToList().Select(ro => new ReportItemVM(ro.Acq_ID, ro.Acq_Source, ro.Acq_Title)).ToList();
            }
        }

        /// <summary>The acts billed in the appointment.</summary>
        public static List<ActeDetail> GetFilledRecettes(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Every act line of the appointment is returned as stored, with no deleted filter.
                return dc.ActeDetail.Where(ro => ro.Acde_AppointmentID == appointmentID).ToList();
            }
        }

        /// <summary>The workshop projects (orthoses) of the appointment that are not deleted.</summary>
        public static List<WorkshopProject> GetFilledOrthesis(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.WorkshopProject.Where(ro => ro.Proj_AppointmentID == appointmentID && ro.Proj_Deleted == null).ToList();
            }
        }

        #endregion

        #region Exams

        public static EX_Marche GetMarcheExamByID(string examID)
        {
            // The six getters below each return the exam with that ID, or null when none matches.
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Marche.FirstOrDefault(ro => ro.Exma_ID == examID);
        }

        public static EX_Shoe GetShoeExamByID(string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Shoe.FirstOrDefault(ro => ro.Exsh_ID == examID);
        }

        public static EX_Body GetBodyExamByID(string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Body.FirstOrDefault(ro => ro.Exbo_ID == examID);
        }

        public static EX_PlumbLine GetPlumbLineExamByID(string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_PlumbLine.FirstOrDefault(ro => ro.Expl_ID == examID);
        }

        public static EXPodoscopic GetPodoscopyExamByID(string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EXPodoscopic.FirstOrDefault(ro => ro.Expo_ID == examID);
        }

        public static EX_Pedicurie GetPedicurieExamByID(string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Pedicurie.FirstOrDefault(ro => ro.Exsp_ID == examID);
        }

        /// <summary>The ID of the appointment's latest walking exam, or null.</summary>
        public static string GetLastWalkingExam(string appointmentID)
        {
            // The latest walking exam is chosen by CreatedDate; the other kinds use their own
            // prefixed creation-date column.
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Marche.Where(ro => ro.Exma_AppointmentID == appointmentID).OrderByDescending(ro => ro.CreatedDate).Select(ro => ro.Exma_ID).FirstOrDefault();
        }

        public static string GetLastShoeExam(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Shoe.Where(ro => ro.Exsh_AppointmentID == appointmentID).OrderByDescending(ro => ro.Exsh_CreatedDate).Select(ro => ro.Exsh_ID).FirstOrDefault();
        }

        public static string GetLastBodyExam(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Body.Where(ro => ro.Exbo_AppointmentID == appointmentID).OrderByDescending(ro => ro.Exbo_CreatedDate).Select(ro => ro.Exbo_ID).FirstOrDefault();
        }

        public static string GetLastPlumbLineExam(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_PlumbLine.Where(ro => ro.Expl_AppointmentID == appointmentID).OrderByDescending(ro => ro.Expl_CreatedDate).Select(ro => ro.Expl_ID).FirstOrDefault();
        }

        public static string GetLastPodoscopyExam(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EXPodoscopic.Where(ro => ro.Expo_AppointmentID == appointmentID).OrderByDescending(ro => ro.Expo_CreatedDate).Select(ro => ro.Expo_ID).FirstOrDefault();
        }

        public static string GetLastPedicurieExam(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString)) return dc.EX_Pedicurie.Where(ro => ro.Exsp_AppointmentID == appointmentID).OrderByDescending(ro => ro.Exsp_CreatedDate).Select(ro => ro.Exsp_ID).FirstOrDefault();
        }

        /// <summary>
        /// The exam of a legend's kind (the legend's code names it: walking-, shoe-, back-/frontal-, plumb-line-,
        /// podoscopic-, pedicure-…): the exam of the ID, else the appointment's latest of that kind; null if none.
        /// </summary>
        private static object FindExam(string legendCode, string examID, string appointmentID)
        {
            // The first matching keyword wins, so the order of the checks decides the kind.
            // "back-exam" and "frontal-exam" both read a body exam, and a code matching no keyword
            // gives null.
            string code = (legendCode ?? "").ToLowerInvariant();
            // An empty exam ID counts as absent, so the appointment's latest exam of the kind is
            // used.
            string id = !string.IsNullOrEmpty(examID) ? examID : null;
            if (code.Contains("walking")) return GetMarcheExamByID(id ?? GetLastWalkingExam(appointmentID));
            if (code.Contains("shoe")) return GetShoeExamByID(id ?? GetLastShoeExam(appointmentID));
            if (code.Contains("back") || code.Contains("frontal") || code.Contains("body")) return GetBodyExamByID(id ?? GetLastBodyExam(appointmentID));
            if (code.Contains("plumb")) return GetPlumbLineExamByID(id ?? GetLastPlumbLineExam(appointmentID));
            if (code.Contains("podoscop")) return GetPodoscopyExamByID(id ?? GetLastPodoscopyExam(appointmentID));
            if (code.Contains("pedi")) return GetPedicurieExamByID(id ?? GetLastPedicurieExam(appointmentID));
            return null;
        }

        #endregion

        #region Report content

        /// <summary>
        /// Matches marks such as [_Patient.Pati_LastName_]: group 1 is the entity (letters only)
        /// and group 2 the property. The greedy property group backtracks to leave the closing
        /// "_]". [__legend__] never matches, because a letter must follow "[_".
        /// </summary>
        private static readonly Regex ReportField = new Regex(@"\[_([A-Za-z]+)\.([A-Za-z0-9_]+)_\]");

        /// <summary>
        /// Fills the fields of a template's HTML: each [_Entity.Property_] (Patient, Appointment, Practitioner) gets
        /// the value of the appointment's patient, the appointment or the practitioner, as HTML text. Other marks
        /// ([__legend__], barcodes, [Orthesis_Plantaire]) and unknown fields are left as they are.
        /// </summary>
        public static string ParseContent(string content, string appointmentID, string practitionerID, string language)
        {
            // Empty content returns "" before any database work.
            if (string.IsNullOrEmpty(content)) return string.Empty;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // An unknown appointment leaves both Appointment and Patient null, so their fields
                // are filled with empty text.
                Appointment appointment = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointmentID);
                Dictionary<string, object> sources = new Dictionary<string, object>
                {
                    { "Appointment", appointment },
                    { "Patient", appointment == null ? null : dc.Patient.FirstOrDefault(ro => ro.Pati_ID == appointment.Appo_PatientID) },
                    { "Practitioner", dc.Practitioner.FirstOrDefault(ro => ro.Prac_ID == practitionerID) }
                };
                return ReportField.Replace(content, m =>
                {
                    // Entity names are matched with exact case, and an unknown one such as
                    // [_Clinic.Name_] stays as typed.
                    if (!sources.TryGetValue(m.Groups[1].Value, out object source)) return m.Value;
                    // When the source is null, typeof(object) only avoids a null call; the next
                    // step returns empty text anyway, so a field of a missing record is blanked
                    // even when its property name is wrong.
                    PropertyInfo property = (source?.GetType() ?? typeof(object)).GetProperty(m.Groups[2].Value);
                    if (source == null) return string.Empty;
                    // An unknown property leaves the mark in place. Values are HTML-encoded, so a
                    // "<" in a name becomes "&lt;".
                    return property == null ? m.Value : System.Net.WebUtility.HtmlEncode(FormatValue(property.GetValue(source)));
                });
            }
        }

        private static string FormatValue(object value)
        {
            if (value == null) return string.Empty;
            // A DateTime? with a value boxes as a plain DateTime, so nullable dates land here too.
            // Midnight shows only the date; any other time adds HH:mm.
            if (value is DateTime date) return date.TimeOfDay == TimeSpan.Zero ? date.ToString("dd/MM/yyyy") : date.ToString("dd/MM/yyyy HH:mm");
            // Other values follow the current culture, so the decimal separator depends on the
            // machine.
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static List<ReportItemVM> CaptionItems(string family, string language, Func<CustomCaption, bool> filter = null)
        {
            // The filter runs in memory over the family's captions. ID, Code and Tag all hold the
            // caption code, and the display text falls back to the code.
            return GetCaptionsByFamily(family).Where(ro => filter == null || filter(ro))
                .Select(ro => new ReportItemVM(ro.Capt_Code, ro.Capt_Code, CaptionText(ro, language) ?? ro.Capt_Code) { Tag = ro.Capt_Code, Level = 1 }).ToList();
        }

        /// <summary>The legends of exam schemas whose code ends with the suffix (e.g. "-exam", "-pedi"), from the captions of family "report-legends".</summary>
        public static List<ReportItemVM> GetReportFieldTree(string suffix, string language)
        {
            // Only codes ending with the suffix are kept, e.g. "walking-exam" for the suffix
            // "-exam".
            return CaptionItems("report-legends", language, ro => ro.Capt_Code != null && ro.Capt_Code.EndsWith(suffix));
        }

        /// <summary>The schema pictures (or first photos) of the exams, from the captions of family "exam-schemas" ("exam-photos"), code = the picture's file name.</summary>
        public static List<ReportItemVM> GetReportFieldTreeForExamSchemas(string language, bool photo)
        {
            List<ReportItemVM> items = CaptionItems(photo ? "exam-photos" : "exam-schemas", language);
            // The relative path is built from item.Code: a code "walking.png" gives
            // "\Examinations\walking.png".
            foreach (ReportItemVM item in items) item.ImagePath = "\\Examinations\\" + item.Code;
            return items;
        }

        /// <summary>The pictures of the acquisitions, from the captions of family "satellite-images", code = the picture's path under Satellites (e.g. "Podograph\left.jpg").</summary>
        public static List<ReportItemVM> GetReportFieldTreeForSatelliters(string language)
        {
            List<ReportItemVM> items = CaptionItems("satellite-images", language);
            foreach (ReportItemVM item in items)
            {
                // The path starts under Satellites, and TableName marks these items as coming from
                // WorkshopAcquisitions.
                item.ImagePath = "\\Satellites\\" + item.Code;
                item.TableName = "WorkshopAcquisitions";
            }
            return items;
        }

        /// <summary>The protocoled examinations (Exam1 … Exam7), from the captions of family "protocoled-exams".</summary>
        public static List<ReportItemVM> GetReportFieldTreeForProtocoledExam(string language)
        {
            return CaptionItems("protocoled-exams", language);
        }

        /// <summary>
        /// The legend of a schema: for each caption of the legend's family (its code a property of the exam) whose
        /// value is set, a "caption" item and a "content" item with the value. A protocoled examination's legend
        /// (code ExamN) is its caption and its score.
        /// </summary>
        public static List<ReportItemVM> ReturnExamLegend(string legendCode, string examID, string language, string appointmentID)
        {
            return Legend(legendCode, language, appointmentID, new[] { examID });
        }

        /// <summary>The legend of two exams compared: each content item holds both values, "first / second".</summary>
        public static List<ReportItemVM> ReturnExamLegendCompare(string legendCode, string exam1ID, string exam2ID, string language, string appointmentID)
        {
            return Legend(legendCode, language, appointmentID, new[] { exam1ID, exam2ID });
        }

        private static List<ReportItemVM> Legend(string legendCode, string language, string appointmentID, string[] examIDs)
        {
            List<ReportItemVM> legend = new List<ReportItemVM>();
            // The prefix check is case-sensitive. For codes such as "Exam3" the exam IDs are
            // ignored, and the appointment's latest result for that code gives one caption and the
            // score, even for a comparison.
            if (legendCode != null && legendCode.StartsWith("Exam"))
            {
                using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
                {
                    ProtocoledExamResult result = dc.ProtocoledExamResult.Where(ro => ro.Prer_AppointmentID == appointmentID && ro.Prer_ExamCode == legendCode).OrderByDescending(ro => ro.Prer_CreatedDate).FirstOrDefault();
                    if (result != null)
                    {
                        legend.Add(new ReportItemVM(legendCode, legendCode, GetCaptionByFamilyAndCode(language, "protocoled-exams", legendCode)) { Type = "caption" });
                        legend.Add(new ReportItemVM(legendCode, legendCode, result.Prer_Score) { Type = "content" });
                    }
                }
                return legend;
            }
            // Each ID is resolved on its own through FindExam; null or empty IDs fall back to the
            // appointment's latest exam of the kind.
            object[] exams = examIDs.Select(id => FindExam(legendCode, id, appointmentID)).ToArray();
            // The legend is empty only when no exam was found. If just one was found, the other's
            // values show as empty.
            if (exams.All(e => e == null)) return legend;
            // A "-compare" ending is stripped, so "walking-exam-compare" reads the captions of
            // family "walking-exam".
            string family = legendCode.EndsWith("-compare") ? legendCode.Substring(0, legendCode.Length - "-compare".Length) : legendCode;
            foreach (CustomCaption caption in GetCaptionsByFamily(family))
            {
                // Each caption code names a property of the exam, read by reflection on its
                // runtime type. A missing exam or property gives "".
                string[] values = exams.Select(e => e?.GetType().GetProperty(caption.Capt_Code ?? "") is PropertyInfo p ? FormatValue(p.GetValue(e)) : "").ToArray();
                // A caption is skipped when every exam's value is empty, so the legend lists only
                // filled properties.
                if (values.All(string.IsNullOrEmpty)) continue;
                legend.Add(new ReportItemVM(caption.Capt_Code, caption.Capt_Code, CaptionText(caption, language) ?? caption.Capt_Code) { Type = "caption" });
                // Values are joined as "12 / 15" for two exams; a single exam gives just "12".
                legend.Add(new ReportItemVM(caption.Capt_Code, caption.Capt_Code, string.Join(" / ", values)) { Type = "content" });
            }
            return legend;
        }

        /// <summary>
        /// The folder, under the appointment's Podograph, VisioScans or Scans folder, of its latest acquisition of the picture's
        /// source (Podograph, Visio, scan3D for CAPRON3D); "" where there is none.
        /// </summary>
        public static string GetSatteliteImageRoot(string imagePath, string appointmentID)
        {
            // The source comes from a case-sensitive substring of the path: "Podograph\left.jpg"
            // gives Podograph and "scan3D" gives CAPRON3D. A path matching none leaves the source
            // null.
            string source = imagePath.Contains("Podograph") ? "Podograph" : imagePath.Contains("Visio") ? "Visio" : imagePath.Contains("scan3D") ? "CAPRON3D" : null;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The latest acquisition of that source for the appointment is chosen by Acq_Date.
                WorkshopAcquisitions acquisition = dc.WorkshopAcquisitions.Where(ro => ro.Acq_AppointmentID == appointmentID && ro.Acq_Source == source).OrderByDescending(ro => ro.Acq_Date).FirstOrDefault();
                if (acquisition?.Acq_ObjectPath == null) return string.Empty;
                string folder = acquisition.Acq_ObjectPath.TrimEnd('\\', '/');
                // Trailing slashes are trimmed first, so "…\Podograph\Acq42\" gives "Acq42". With
                // no separator, LastIndexOfAny gives -1 and the whole path is returned.
                return folder.Substring(folder.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            }
        }

        #endregion

        #region Workshop

        public static WorkshopProject GetWorkshopProjectByID(string projectID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The project comes with its thermo pieces, pieces and hollowing/filling rows, or
                // null.
                return dc.WorkshopProject.Include(ro => ro.WorkshopProject_ThermoPieces).Include(ro => ro.WorkshopProject_Piece).Include(ro => ro.WorkhshopProject_HollowingFilling).FirstOrDefault(ro => ro.Proj_ID == projectID);
            }
        }

        /// <summary>The project with its pieces: the project of the ID, else the appointment's latest project.</summary>
        public static WorkshopProject GetInsoleProjectByIDForReporting(string projectID, string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                IQueryable<WorkshopProject> projects = dc.WorkshopProject.Include(ro => ro.WorkshopProject_ThermoPieces).Include(ro => ro.WorkshopProject_Piece);
                // A given ID wins even for a deleted project. Otherwise the latest non-deleted
                // project of the appointment by Proj_Date is used. Hollowing/filling rows are not
                // loaded on this path.
                return !string.IsNullOrEmpty(projectID) ? projects.FirstOrDefault(ro => ro.Proj_ID == projectID)
                    : projects.Where(ro => ro.Proj_AppointmentID == appointmentID && ro.Proj_Deleted == null).OrderByDescending(ro => ro.Proj_Date).FirstOrDefault();
            }
        }

        public static Templates GetTemplate(int? templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Templates is a separate table keyed by an integer, unlike
                // ZalsatiaReportTemplates.
                return dc.Templates.FirstOrDefault(ro => ro.Temp_ID == templateID);
            }
        }

        #endregion
    }
}
