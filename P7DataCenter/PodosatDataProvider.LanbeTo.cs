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

        public static CustomCaption GetCaption(string family, string code)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.CustomCaption.FirstOrDefault(ro => ro.Capt_Family == family && ro.Capt_Code == code && ro.Capt_Deleted == null);
            }
        }

        /// <summary>Every template, named in the language.</summary>
        public static List<ReportTemplateVM> GetAvailableReportTemplates(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Dictionary<string, CustomCaption> names = dc.CustomCaption.Where(ro => ro.Capt_Family == ReportTemplateFamily && ro.Capt_Deleted == null).ToList()
                    .GroupBy(ro => ro.Capt_Code).ToDictionary(g => g.Key, g => g.First());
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
                return TemplatesWithRows(dc).FirstOrDefault(ro => ro.Temp_ID == templateID);
            }
        }

        /// <summary>The templates linked to the modules named (e.g. "walking-exam"), with their rows and contents.</summary>
        public static List<ZalsatiaReportTemplates> GetSelectedDefaultTemplates(List<string> modulCodes)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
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
                ZalsatiaReportTemplates template = string.IsNullOrEmpty(templateID) ? null : dc.ZalsatiaReportTemplates.FirstOrDefault(ro => ro.Temp_ID == templateID);
                if (template == null)
                {
                    template = new ZalsatiaReportTemplates { Temp_ID = Guid.NewGuid().ToString(), Temp_CreatedDate = DateTime.Now };
                    dc.ZalsatiaReportTemplates.Add(template);
                }
                template.Temp_IsDefaultTemplate = isDefaultTemplate;
                template.Temp_ModulCode = string.IsNullOrEmpty(modulCode) ? null : modulCode;
                template.Temp_HasHeader = hasHeader;
                template.Temp_HasFooter = hasFooter;
                SetCaptionText(dc, ReportTemplateFamily, template.Temp_ID, language, name);
                dc.SaveChanges();
                return template;
            }
        }

        /// <summary>Writes the text of a caption in a language, making the caption where there is none.</summary>
        private static void SetCaptionText(Podosat7Entities dc, string family, string code, string language, string text)
        {
            CustomCaption caption = dc.CustomCaption.FirstOrDefault(ro => ro.Capt_Family == family && ro.Capt_Code == code && ro.Capt_Deleted == null);
            if (caption == null)
            {
                caption = new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = code };
                dc.CustomCaption.Add(caption);
            }
            PropertyInfo column = typeof(CustomCaption).GetProperty("Capt_" + (language ?? "FR").ToUpperInvariant()) ?? typeof(CustomCaption).GetProperty("Capt_FR");
            column.SetValue(caption, text);
        }

        public static List<ZalsatiaTemplateRows> GetTemplateRows(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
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
                    RemoveRows(dc, templateID);
                    int order = 0;
                    foreach (ZalsatiaTemplateRows row in rows)
                    {
                        row.Row_TemplateID = templateID;
                        row.Row_Order = order++;
                        foreach (ZalsatiaRowContent content in row.ZalsatiaRowContent) content.Cont_RowID = row.Row_ID;
                        dc.ZalsatiaTemplateRows.Add(row);
                    }
                    dc.SaveChanges();
                    return "success";
                }
            }
            catch (Exception ex)
            {
                return ex.GetBaseException().Message;
            }
        }

        private static void RemoveRows(Podosat7Entities dc, string templateID)
        {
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
                ZalsatiaReportTemplates source = TemplatesWithRows(dc).AsNoTracking().FirstOrDefault(ro => ro.Temp_ID == templateID);
                if (source == null) return null;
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
                    ZalsatiaTemplateRows newRow = new ZalsatiaTemplateRows { Row_ID = Guid.NewGuid().ToString(), Row_ColumnCount = row.Row_ColumnCount, Row_Order = row.Row_Order, Row_TemplateID = copy.Temp_ID };
                    foreach (ZalsatiaRowContent content in row.ZalsatiaRowContent)
                    {
                        newRow.ZalsatiaRowContent.Add(new ZalsatiaRowContent { Cont_ID = Guid.NewGuid().ToString(), Cont_RowID = newRow.Row_ID, Cont_ColumIndex = content.Cont_ColumIndex, Cont_Type = content.Cont_Type, Cont_Content = content.Cont_Content, Cont_IsFreeZone = content.Cont_IsFreeZone });
                    }
                    copy.ZalsatiaTemplateRows.Add(newRow);
                }
                dc.ZalsatiaReportTemplates.Add(copy);
                CustomCaption name = dc.CustomCaption.AsNoTracking().FirstOrDefault(ro => ro.Capt_Family == ReportTemplateFamily && ro.Capt_Code == templateID && ro.Capt_Deleted == null);
                if (name != null)
                {
                    name.Capt_ID = Guid.NewGuid().ToString();
                    name.Capt_Code = copy.Temp_ID;
                    dc.CustomCaption.Add(name);
                }
                dc.SaveChanges();
                return copy.Temp_ID;
            }
        }

        /// <summary>Deletes a template with its rows, contents and name.</summary>
        public static void DeleteReportTemplate(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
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
                template.Temp_ModulCode = string.IsNullOrEmpty(modulCode) ? null : modulCode;
                dc.SaveChanges();
            }
        }

        /// <summary>The practitioner's header or footer part of the type (header-left, …, footer-entire-line), or null.</summary>
        public static ZalsatiaReportTemplateStaticContent GetStaticReportContentByType(string type, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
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
                dc.ReportPrintingQueue.Add(new ReportPrintingQueue { Prqu_ID = Guid.NewGuid().ToString(), Prqu_AppointmentID = appointmentID, Prqu_Code = code, Prqu_Exam1ID = exam1ID, Prqu_Exam2ID = exam2ID, Prqu_Exam1Date = exam1Date, Prqu_Exam2Date = exam2Date, Prqu_CreatedDate = DateTime.Now });
                dc.SaveChanges();
            }
        }

        /// <summary>The comparisons queued for the appointment, named by the module's caption and the two exams' dates.</summary>
        public static List<PrintingQueueVM> GetPrintingQueue(string appointmentID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.ReportPrintingQueue.Where(ro => ro.Prqu_AppointmentID == appointmentID).OrderBy(ro => ro.Prqu_CreatedDate).ToList().Select(ro =>
                {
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
                return dc.ProtocoledExamResult.Where(ro => ro.Prer_AppointmentID == appointmentID).ToList().Select(ro => new ReportItemVM(ro.Prer_ID, ro.Prer_ExamCode, ro.Prer_Score)).ToList();
            }
        }

        /// <summary>The exams made in the appointment, by code: walking, shoe, body, plumbline, podoscopic, pedicure.</summary>
        public static List<ReportItemVM> GetFilledExams(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<ReportItemVM> exams = new List<ReportItemVM>();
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
                return dc.WorkshopAcquisitions.Where(ro => ro.Acq_AppointmentID == appointmentID).ToList().Select(ro => new ReportItemVM(ro.Acq_ID, ro.Acq_Source, ro.Acq_Title)).ToList();
            }
        }

        /// <summary>The acts billed in the appointment.</summary>
        public static List<ActeDetail> GetFilledRecettes(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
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
    }
}
