/*
 * Serves the settings pages and the multi-site transfer from one static partial class. Most
 * methods open a new Podosat7Entities context on MyConnectionString, run one query or one save,
 * and dispose it, so entities never stay tracked between calls. The settings methods read lists
 * filtered on soft-delete columns and add or overwrite rows by key. Export methods turn a list of
 * patient IDs, where the AllPatientsToExport marker selects everyone, into MSE transfer rows
 * through ExportRows; examination rows are found through the appointment IDs from
 * AppointmentsToExport. Import methods feed those rows back one at a time through ImportRow, which
 * adds a row only when its primary key is not yet stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using P7DataCenter.Models;
using P7DataCenter.MultiSiteExport;

namespace P7DataCenter
{
    /// <summary>The settings pages' calls: account, practitioners, prescribers, personalisation, captions, multi-site export and import.</summary>
    public static partial class PodosatDataProvider
    {
        #region Practitioners and prescribers

        /// <summary>The practitioners of the agency that are not deleted, by name.</summary>
        public static List<Practitioner> GetPractitionersForAdmin(string agencyID)
        {
            // The context is disposed when the block ends, and ToList runs the query before that,
            // so the returned practitioners are detached objects that the database no longer
            // tracks.
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The deleted test is written as != true, so a row whose flag is false, or empty
                // if the column allows it, counts as not deleted. Practitioners who share a last
                // name are sorted by first name.
                return dc.Practitioner.Where(ro => ro.Prac_AgencyID == agencyID && ro.Prac_Deleted != true).OrderBy(ro => ro.Prac_LastName).ThenBy(ro => ro.Prac_FirstName).ToList();
            }
        }

        /// <summary>Adds the practitioner, or stores it over the row of the same ID.</summary>
        public static void SavePractitioner(Practitioner practitioner)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Two round trips: Any asks the database whether the ID exists, then Update or Add
                // queues the write. Update attaches the given object with every column marked
                // modified, so the whole row is overwritten with the caller's values, including
                // properties left null. For example, ID "P1" already stored gives an UPDATE, and
                // an unknown ID gives an INSERT.
                if (dc.Practitioner.Any(ro => ro.Prac_ID == practitioner.Prac_ID)) dc.Practitioner.Update(practitioner);
                else dc.Practitioner.Add(practitioner);
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// Returns null when no prescriber has the ID. There is no deleted filter here, so a
        /// deleted prescriber is still returned.
        /// </summary>
        public static Prescriber GetPrescriberByIDAdmin(string id)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Prescriber.FirstOrDefault(ro => ro.Pres_ID == id);
            }
        }

        /// <summary>The prescribers of the agency that are not deleted, by name.</summary>
        public static List<Prescriber> GetPrescribersForAdmin(string agencyID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Prescriber.Where(ro => ro.Pres_AgencyID == agencyID && ro.Pres_Deleted != true).OrderBy(ro => ro.Pres_LastName).ThenBy(ro => ro.Pres_FirstName).ToList();
            }
        }

        /// <summary>Adds the prescriber, or stores it over the row of the same ID.</summary>
        public static void SavePrescriber(Prescriber prescriber)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Same add-or-overwrite pattern as SavePractitioner: a known Pres_ID gives a
                // full-row UPDATE and an unknown one an INSERT.
                if (dc.Prescriber.Any(ro => ro.Pres_ID == prescriber.Pres_ID)) dc.Prescriber.Update(prescriber);
                else dc.Prescriber.Add(prescriber);
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// Returns null when no city has the ID.
        /// </summary>
        public static City GetCityByID(string cityID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.City.FirstOrDefault(ro => ro.City_ID == cityID);
            }
        }

        /// <summary>
        /// The user profiles: the captions of the family "profils" (code: the profile's ID), then the profiles of
        /// the practitioners that have no caption, named by their ID.
        /// </summary>
        public static List<ProfilVM> GetProfilList(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The first ToList runs the caption query in the database. The Select after it
                // runs in memory, because CaptionText is a C# method the query could not be
                // translated into. Captions count as not deleted when Capt_Deleted holds no value.
                // A caption with no text in the language is shown by its code.
                List<ProfilVM> profils = dc.CustomCaption.Where(ro => ro.Capt_Family == "profils" && ro.Capt_Deleted == null).OrderBy(ro => ro.Capt_Order).ToList()
                    .Select(ro => new ProfilVM { ID = ro.Capt_Code, Display = CaptionText(ro, language) ?? ro.Capt_Code }).ToList();
                // Gathers the distinct profile IDs used by any practitioner, with no agency or
                // deleted filter. ToList ends the database part, so the check against the
                // in-memory profils list runs locally. For example, if the captions are "admin"
                // and "secr" and the practitioners use "admin" and "kine", only "kine" is added,
                // with "kine" as its display.
                foreach (string id in dc.Practitioner.Where(ro => ro.Prac_ProfilID != null).Select(ro => ro.Prac_ProfilID).Distinct().ToList().Where(id => profils.All(ro => ro.ID != id)))
                {
                    profils.Add(new ProfilVM { ID = id, Display = id });
                }
                return profils;
            }
        }

        /// <summary>The workshop client account of this installation; null until one is activated.</summary>
        public static PodosatVersions GetWorkShopClient()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // There is no OrderBy, so if several rows carry an account number, the row
                // returned is not defined.
                return dc.PodosatVersions.FirstOrDefault(ro => ro.Vers_AccountNumber != null);
            }
        }

        #endregion

        #region Captions and report texts

        /// <summary>
        /// Returns the IDs of every caption in every family, deleted ones included.
        /// </summary>
        public static List<string> GetAllCaptionIDs()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.CustomCaption.Select(ro => ro.Capt_ID).ToList();
            }
        }

        /// <summary>The captions of the family in the alphabetical order of their text in the language.</summary>
        public static List<CustomCaption> GetCaptionsByFamilyAlphabetique(string family, string language)
        {
            // The sort runs in memory on each caption's text in the language. A caption with no
            // text in that language sorts under its code.
            return GetCaptionsByFamily(family).OrderBy(ro => CaptionText(ro, language) ?? ro.Capt_Code).ToList();
        }

        /// <summary>The captions whose text, in any language, holds the (lower-case) text.</summary>
        public static List<CustomCaption> GetCaptionsByText(string text)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Runs as one database query. Each of the eleven language columns is lowered and
                // searched, and a caption matches when any one of them contains text. Only the
                // stored texts are lowered, so text is compared exactly as passed. Results are
                // grouped by family and then by code.
                return dc.CustomCaption.Where(ro => ro.Capt_Deleted == null && (ro.Capt_FR.ToLower().Contains(text) || ro.Capt_EN.ToLower().Contains(text)
                    || ro.Capt_DE.ToLower().Contains(text) || ro.Capt_ES.ToLower().Contains(text) || ro.Capt_IT.ToLower().Contains(text)
                    || ro.Capt_NL.ToLower().Contains(text) || ro.Capt_PT.ToLower().Contains(text) || ro.Capt_CS.ToLower().Contains(text)
                    || ro.Capt_TR.ToLower().Contains(text) || ro.Capt_CH.ToLower().Contains(text) || ro.Capt_JA.ToLower().Contains(text)))
                    .OrderBy(ro => ro.Capt_Family).ThenBy(ro => ro.Capt_Code).ToList();
            }
        }

        /// <summary>Stores the caption's texts over the row of its ID.</summary>
        public static void UpdateCaption(CustomCaption caption)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Update marks every column modified, so the whole row is replaced by the caller's
                // object, not only the texts that changed. If no stored row has the ID,
                // SaveChanges affects no row, and EF Core raises a concurrency exception.
                dc.CustomCaption.Update(caption);
                dc.SaveChanges();
            }
        }

        /// <summary>The practitioner's text of a report zone (header-left, footer-center …); empty where none is stored.</summary>
        public static string GetTemplateStaticContent(string practitionerID, string type)
        {
            // When no row exists for the zone, the null-conditional chain yields an empty string
            // instead of null, so callers can put the result straight into a template.
            return GetStaticReportContentByType(type, practitionerID)?.Stco_Content ?? "";
        }

        /// <summary>
        /// Keeps one row per practitioner and zone type. The first save creates it with a new GUID
        /// as its ID, and later saves overwrite only its content.
        /// </summary>
        public static void SaveTemplateStaticContent(string practitionerID, string type, string content)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // If several rows share the type and practitioner, only the first one found is
                // changed.
                ZalsatiaReportTemplateStaticContent stored = dc.ZalsatiaReportTemplateStaticContent.FirstOrDefault(ro => ro.Stco_Type == type && ro.Stco_PracID == practitionerID);
                if (stored == null)
                {
                    dc.ZalsatiaReportTemplateStaticContent.Add(new ZalsatiaReportTemplateStaticContent { Stco_ID = Guid.NewGuid().ToString(), Stco_PracID = practitionerID, Stco_Type = type, Stco_Content = content });
                }
                else
                {
                    // stored is tracked by dc, so setting the property is enough for SaveChanges
                    // to write an UPDATE of that column.
                    stored.Stco_Content = content;
                }
                dc.SaveChanges();
            }
        }

        /// <summary>Sets the caption's text in the language; an empty code adds a caption to the family, at its end.</summary>
        public static void SaveCaptionText(string family, string code, string language, string text)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A null or empty code skips the lookup, so a new caption is always created.
                // Deleted captions are not matched, so saving under the code of a deleted caption
                // creates a new row with the same code.
                CustomCaption caption = string.IsNullOrEmpty(code) ? null : dc.CustomCaption.FirstOrDefault(ro => ro.Capt_Family == family && ro.Capt_Code == code && ro.Capt_Deleted == null);
                if (caption == null)
                {
                    // Max over the family's orders, deleted captions included, is null when the
                    // family has no rows, which gives 0 and so order 1 for the first caption. With
                    // orders 1, 2 and 5, the new caption gets 6. At 32767, the short cast wraps to
                    // -32768 in the default unchecked context.
                    short order = (short)(dc.CustomCaption.Where(ro => ro.Capt_Family == family).Max(ro => ro.Capt_Order) ?? 0);
                    // A generated code is the first ten characters of a new GUID string: eight hex
                    // digits, a hyphen and one more digit.
                    caption = new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = string.IsNullOrEmpty(code) ? Guid.NewGuid().ToString().Substring(0, 10) : code, Capt_Order = (short)(order + 1) };
                    dc.CustomCaption.Add(caption);
                }
                // Reflection picks the column from the language, so "fr" sets Capt_FR. If no
                // property has that name, GetProperty returns null and SetValue throws before
                // SaveChanges, so nothing is stored, not even a caption created above. A null
                // language throws at ToUpperInvariant.
                typeof(CustomCaption).GetProperty("Capt_" + language.ToUpperInvariant()).SetValue(caption, text);
                dc.SaveChanges();
            }
        }

        #endregion

        #region Personalisation

        public static List<Ex_ShoeBrands> GetAllBrands()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Returns every brand, by name, with no deleted filter.
                return dc.Ex_ShoeBrands.OrderBy(ro => ro.Brand_Name).ToList();
            }
        }

        public static List<Ex_ShoeModels> GetAllModels(string brandID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Returns only the models of the given brand, by name. An unknown brand ID gives
                // an empty list.
                return dc.Ex_ShoeModels.Where(ro => ro.Model_BrandID == brandID).OrderBy(ro => ro.Model_Name).ToList();
            }
        }

        /// <summary>Adds the brand, or stores it over the row of the same ID.</summary>
        public static void SaveShoeBrand(Ex_ShoeBrands brand)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Add-or-overwrite by Brand_ID: an existing brand is replaced column for column by
                // the given object.
                if (dc.Ex_ShoeBrands.Any(ro => ro.Brand_ID == brand.Brand_ID)) dc.Ex_ShoeBrands.Update(brand);
                else dc.Ex_ShoeBrands.Add(brand);
                dc.SaveChanges();
            }
        }

        public static void SaveShoeModel(Ex_ShoeModels model)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Same pattern for models: a known Model_ID gives a full-row UPDATE, and an
                // unknown one an INSERT.
                if (dc.Ex_ShoeModels.Any(ro => ro.Model_ID == model.Model_ID)) dc.Ex_ShoeModels.Update(model);
                else dc.Ex_ShoeModels.Add(model);
                dc.SaveChanges();
            }
        }

        /// <summary>Adds the appointment type, or sets the label and duration of the type of the same ID.</summary>
        public static void SaveAppointmentType(AppointmentType type)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Unlike the other saves, only the label and the duration are copied onto the
                // tracked row, so any other column of a stored type keeps its value. A new type is
                // inserted as given.
                AppointmentType stored = dc.AppointmentType.FirstOrDefault(ro => ro.Apty_ID == type.Apty_ID);
                if (stored == null) dc.AppointmentType.Add(type);
                else { stored.Apty_Label = type.Apty_Label; stored.Apty_Duration = type.Apty_Duration; }
                dc.SaveChanges();
            }
        }

                /// <summary>The anamnesis headers that are not deleted, in their order.</summary>
        public static List<InterrogatoryHeader> GetAllInterrogatoryHeadersForPersonnalisation()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Headers count as not deleted when Inhe_Deleted holds no value.
                return dc.InterrogatoryHeader.Where(ro => ro.Inhe_Deleted == null).OrderBy(ro => ro.Inhe_Order).ToList();
            }
        }

        public static InterrogatoryHeader GetInterrogatoryHeaderByCode(string code)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Returns null when no live header has the code. If several live headers share it,
                // the first one found is returned.
                return dc.InterrogatoryHeader.FirstOrDefault(ro => ro.Inhe_Code == code && ro.Inhe_Deleted == null);
            }
        }

        public static InterrogatoryHeader GetInterrogatoryHeaderByID(string headerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // There is no deleted filter here, so a deleted header is still found by its ID.
                return dc.InterrogatoryHeader.FirstOrDefault(ro => ro.Inhe_ID == headerID);
            }
        }

        /// <summary>The items of the header of the code, in their order.</summary>
        public static List<InterrogatoryChild> GetInterrogatoryChildrenByCode(string headerCode)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Collects the IDs of every live header with the code, since several may share it.
                // The list becomes an IN test in the next query, and an empty list yields no
                // items.
                List<string> headers = dc.InterrogatoryHeader.Where(ro => ro.Inhe_Code == headerCode && ro.Inhe_Deleted == null).Select(ro => ro.Inhe_ID).ToList();
                // Items with the same order are sorted by label.
                return dc.InterrogatoryChild.Where(ro => headers.Contains(ro.Inch_HeaderID)).OrderBy(ro => ro.Inch_Order).ThenBy(ro => ro.Inch_Label).ToList();
            }
        }

        /// <summary>Adds the header, shown to the profile that created it.</summary>
        public static void InsertInterrogatoryHeader(InterrogatoryHeader header, string profilID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The header is saved in its own context before the parameter is written. If this
                // save throws, no parameter is created. If the parameter call fails, the header
                // stays stored, because the two writes share no transaction.
                dc.InterrogatoryHeader.Add(header);
                dc.SaveChanges();
            }
            // Stores a parameter named by the new header's ID for the profile, with the value
            // true.ToString(), which is "True". It is attributed to the header's creator.
            InsertOrUpdateParameter(new Parameter { Param_AgencyID = header.Inhe_AgencyID, Param_Name = header.Inhe_ID, Param_ProfilID = profilID, Param_Value = true.ToString() }, header.Inhe_CreatedBy);
        }

        public static void InsertInterrogatoryChild(InterrogatoryChild child)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A plain insert: a key that is already stored makes SaveChanges throw, and
                // nothing is written.
                dc.InterrogatoryChild.Add(child);
                dc.SaveChanges();
            }
        }

        public static void InsertPrescriptionHeader(PrescriptionHeader header)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Plain insert with the same rule: a duplicate key makes SaveChanges throw.
                dc.PrescriptionHeader.Add(header);
                dc.SaveChanges();
            }
        }

        public static void InsertPrescriptionLine(PrescriptionLine line)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Plain insert: each line is saved in its own context and round trip.
                dc.PrescriptionLine.Add(line);
                dc.SaveChanges();
            }
        }

        #endregion

        #region Multi-site export

        /// <summary>The patient ID that stands for every patient in an export.</summary>
        public const string AllPatientsToExport = "AllPatients";

        /// <summary>The patients whose name holds the text, in any case, by name.</summary>
        public static List<CustomClasses.PatientVM> GetPatientsByFilter(string text)
        {
            // The filter is lowered once here, and a null text throws. The query compares it with
            // both name orders, lowered, so "dupont jean" and "jean dupont" both find Jean Dupont,
            // and "pon" matches too.
            string filter = text.ToLower();
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // ToList runs the query in the database. Building PatientVM objects through their
                // constructor then happens in memory on the materialised patients.
                return dc.Patient.Where(ro => ro.Pati_Deleted == null && ((ro.Pati_LastName + " " + ro.Pati_FirstName).ToLower().Contains(filter) || (ro.Pati_FirstName + " " + ro.Pati_LastName).ToLower().Contains(filter)))
                    .OrderBy(ro => ro.Pati_LastName).ThenBy(ro => ro.Pati_FirstName).ToList()
                    .Select(ro => new CustomClasses.PatientVM(ro.Pati_Gender, 0) { Pati_ID = ro.Pati_ID, Pati_FirstName = ro.Pati_FirstName, Pati_LastName = ro.Pati_LastName, Pati_BirthDate = ro.Pati_BirthDate }).ToList();
            }
        }

        /// <summary>Whether the export of the patients can start: the database answers and holds each patient chosen.</summary>
        public static bool InsertPatientsToExport(List<string> patientIDs, bool anamnesis, bool appointments, bool examinations, bool pedicure, bool protocoledExaminations, bool acquisitions, bool projects)
        {
            // Any exception, such as a database that cannot be reached, gives false instead of
            // reaching the caller.
            try
            {
                using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
                {
                    // The marker is dropped and duplicates are removed before counting. For
                    // ["A","A","B"] with both stored, 2 equals 2 and the result is true; if B is
                    // missing, 1 differs from 2 and the result is false. A list holding only the
                    // marker counts 0 against 0 and gives true. Deleted patients are counted as
                    // present.
                    List<string> ids = patientIDs.Where(ro => ro != AllPatientsToExport).Distinct().ToList();
                    return dc.Patient.Count(ro => ids.Contains(ro.Pati_ID)) == ids.Count;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills a new T from each row through CopyColumns. Callers pass lists that are already
        /// materialised, so the copying does no database work.
        /// </summary>
        private static List<T> ExportRows<T>(IEnumerable<object> rows) where T : new()
        {
            return rows.Select(ro => CopyColumns(ro, new T())).ToList();
        }

        /// <summary>The appointments of the chosen patients (all of them for AllPatients).</summary>
        private static List<string> AppointmentsToExport(Podosat7Entities dc, List<string> patientIDs)
        {
            // The marker is tested once in memory. Inside the query, all || makes the condition
            // true for every appointment, deleted ones included, so the IDs of every appointment
            // come back.
            bool all = patientIDs.Contains(AllPatientsToExport);
            // Only IDs are returned. The examination exports use them in Contains, which becomes
            // an IN test on their appointment column.
            return dc.Appointment.Where(ro => all || patientIDs.Contains(ro.Appo_PatientID)).Select(ro => ro.Appo_ID).ToList();
        }

        public static List<MSEPatient> GetPatientsToExport(List<string> patientIDs)
        {
            bool all = patientIDs.Contains(AllPatientsToExport);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Deleted patients are left out of this export, and with the marker every other
                // patient is included.
                return ExportRows<MSEPatient>(dc.Patient.Where(ro => ro.Pati_Deleted == null && (all || patientIDs.Contains(ro.Pati_ID))).ToList());
            }
        }

        public static List<MSECustomCaption> GetCustomCaptionsToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Every caption row is exported, whatever its family or deleted state.
                return ExportRows<MSECustomCaption>(dc.CustomCaption.ToList());
            }
        }

        public static List<MSEAppointment> GetAppointmentsToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Two queries: the appointment IDs of the chosen patients, then the full
                // appointment rows with those IDs.
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                return ExportRows<MSEAppointment>(dc.Appointment.Where(ro => appointments.Contains(ro.Appo_ID)).ToList());
            }
        }

        public static List<MSEAppointmentType> GetAppointmentTypesToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return ExportRows<MSEAppointmentType>(dc.AppointmentType.ToList());
            }
        }

        public static List<MSEProtocoledExaminationResults> GetProtocoledExaminationsToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                // Each examination export rebuilds the appointment ID list in its own context, so
                // exporting several kinds runs that query once per kind.
                return ExportRows<MSEProtocoledExaminationResults>(dc.ProtocoledExamResult.Where(ro => appointments.Contains(ro.Prer_AppointmentID)).ToList());
            }
        }

        public static List<MSEEx_ShoeBrands> GetShoeBrandsToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return ExportRows<MSEEx_ShoeBrands>(dc.Ex_ShoeBrands.ToList());
            }
        }

        public static List<MSEEx_ShoeModels> GetShoeModelsToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return ExportRows<MSEEx_ShoeModels>(dc.Ex_ShoeModels.ToList());
            }
        }

        public static List<MSEEx_Shoe> GetShoeExamToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                // Shoe examinations are linked through Exsh_AppointmentID to the chosen patients'
                // appointments.
                return ExportRows<MSEEx_Shoe>(dc.EX_Shoe.Where(ro => appointments.Contains(ro.Exsh_AppointmentID)).ToList());
            }
        }

        public static List<MSEEx_Body> GetBodyExamToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                return ExportRows<MSEEx_Body>(dc.EX_Body.Where(ro => appointments.Contains(ro.Exbo_AppointmentID)).ToList());
            }
        }

        public static List<MSEEx_Marche> GetMarcheExamToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                return ExportRows<MSEEx_Marche>(dc.EX_Marche.Where(ro => appointments.Contains(ro.Exma_AppointmentID)).ToList());
            }
        }

        public static List<MSEEx_Podoscopique> GetPodoscopiqueExamToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                // Podoscopic examinations come from the EXPodoscopic set, matched on
                // Expo_AppointmentID.
                return ExportRows<MSEEx_Podoscopique>(dc.EXPodoscopic.Where(ro => appointments.Contains(ro.Expo_AppointmentID)).ToList());
            }
        }

        public static List<MSEEx_PlumbLine> GetPlumblineExamToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                return ExportRows<MSEEx_PlumbLine>(dc.EX_PlumbLine.Where(ro => appointments.Contains(ro.Expl_AppointmentID)).ToList());
            }
        }

        public static List<MSEEx_Pedicurie> GetPedicurieExamToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                // The pedicure examinations returned here carry the IDs that
                // GetSubPedicurieExamToExport needs for their marks.
                return ExportRows<MSEEx_Pedicurie>(dc.EX_Pedicurie.Where(ro => appointments.Contains(ro.Exsp_AppointmentID)).ToList());
            }
        }

        /// <summary>The marks of the pedicure examinations of the IDs.</summary>
        public static List<MSEEx_SubPedicurie> GetSubPedicurieExamToExport(List<string> examIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Takes examination IDs rather than patient IDs, so the pedicure examinations have
                // to be gathered first. An empty list yields no marks.
                return ExportRows<MSEEx_SubPedicurie>(dc.EX_SubPedicurie.Where(ro => examIDs.Contains(ro.Exsp_ExamID)).ToList());
            }
        }

        public static List<MSEInterrogatoryHeader> GetInterrogatoryHeadersToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Every header is exported, deleted ones included, so answers that point to them
                // can still be imported.
                return ExportRows<MSEInterrogatoryHeader>(dc.InterrogatoryHeader.ToList());
            }
        }

        public static List<MSEInterrogatoryChild> GetInterrogatoryChildrenToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return ExportRows<MSEInterrogatoryChild>(dc.InterrogatoryChild.ToList());
            }
        }

        public static List<MSEInterrogatory> GetInterrogatoriesToExport(List<string> patientIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> appointments = AppointmentsToExport(dc, patientIDs);
                // Anamnesis answers are found through their appointment, like the examinations.
                return ExportRows<MSEInterrogatory>(dc.Interrogatory.Where(ro => appointments.Contains(ro.Inter_AppointmentID)).ToList());
            }
        }

        public static List<MSEPathologie> GetPathologiesToExport()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Every pathology is exported, whatever patients were chosen.
                return ExportRows<MSEPathologie>(dc.Pathology.ToList());
            }
        }

        public static List<MSEPatientPathologie> GetPathientPathologiesToExport(List<string> patientIDs)
        {
            bool all = patientIDs.Contains(AllPatientsToExport);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Links between patients and pathologies are selected by patient ID directly, not
                // through appointments.
                return ExportRows<MSEPatientPathologie>(dc.PatientPathology.Where(ro => all || patientIDs.Contains(ro.Papa_PatientID)).ToList());
            }
        }

        public static List<MSEPatientEvents> GetPatientEventsToExport(List<string> patientIDs)
        {
            bool all = patientIDs.Contains(AllPatientsToExport);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return ExportRows<MSEPatientEvents>(dc.PatientEvents.Where(ro => all || patientIDs.Contains(ro.Event_PatientID)).ToList());
            }
        }

        public static List<MSEReminders> GetPatientRemindersToExport(List<string> patientIDs)
        {
            bool all = patientIDs.Contains(AllPatientsToExport);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A reminder with no patient is never exported, even when the marker selects every
                // patient.
                return ExportRows<MSEReminders>(dc.Reminder.Where(ro => ro.Remi_PatientID != null && (all || patientIDs.Contains(ro.Remi_PatientID))).ToList());
            }
        }

        public static List<MSEAcquisitions> GetAcquisitionsToExport(List<string> patientIDs)
        {
            bool all = patientIDs.Contains(AllPatientsToExport);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Acquisitions are selected by Acq_PatientID, or all of them with the marker.
                return ExportRows<MSEAcquisitions>(dc.WorkshopAcquisitions.Where(ro => all || patientIDs.Contains(ro.Acq_PatientID)).ToList());
            }
        }

        #endregion

        #region Multi-site import

        /// <summary>Adds the row of the export file as a T, unless a row of its key is already stored; attach first sets what ties it to this site.</summary>
        private static void ImportRow<T>(object row, Action<T> attach = null) where T : class, new()
        {
            // The row is copied and attach runs before any database access, so attach sets the
            // receiving site's values on the entity that will be stored.
            T entity = CopyColumns(row, new T());
            attach?.Invoke(entity);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Reads the value of the first property of T's primary key from the EF model
                // metadata. If T is not part of the model, FindEntityType returns null and this
                // line throws.
                object key = dc.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties[0].PropertyInfo.GetValue(entity);
                // Find checks the fresh context and then the database. An existing row is skipped,
                // not updated, so importing the same file twice stores each row once. Each row
                // uses its own context and save, so a failure keeps the rows imported before it.
                if (dc.Find<T>(key) == null)
                {
                    dc.Add(entity);
                    dc.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Captions keep their exported IDs, so a caption already present on this site is left as
        /// it is.
        /// </summary>
        public static void ImportCustomCaptionMultiSite(MSECustomCaption caption) => ImportRow<CustomCaption>(caption);

        /// <summary>The patient joins the practitioner at work and his agency.</summary>
        public static void ImportPatientMultiSite(MSEPatient patient, string practitionerID)
        {
            // An unknown practitioner gives a null agency, and the patient is still imported with
            // that practitioner ID.
            string agencyID = GetPractitionerByID(practitionerID)?.Prac_AgencyID;
            // The practitioner and agency from the export file are replaced by the receiving ones
            // before the key check.
            ImportRow<Patient>(patient, ro => { ro.Pati_PracticionerID = practitionerID; ro.Pati_AgencyID = agencyID; });
        }

        public static void ImportAppointmentTypeMultiSite(MSEAppointmentType type) => ImportRow<AppointmentType>(type);

        /// <summary>The appointment joins the practitioner at work and his agency.</summary>
        public static void ImportAppointmentMultiSite(MSEAppointment appointment, string practitionerID)
        {
            string agencyID = GetPractitionerByID(practitionerID)?.Prac_AgencyID;
            // The appointment keeps its exported ID and patient ID, so it stays linked to a
            // patient imported with the same ID.
            ImportRow<Appointment>(appointment, ro => { ro.Appo_PracticionnerID = practitionerID; ro.Appo_AgencyID = agencyID; });
        }

        public static void ImportPathologiesMultiSite(MSEPathologie pathology) => ImportRow<Pathology>(pathology);

        public static void ImportPatientPathologiesMultiSite(MSEPatientPathologie pathology) => ImportRow<PatientPathology>(pathology);

        /// <summary>
        /// Each event is credited to the receiving practitioner; its patient ID is kept as
        /// exported.
        /// </summary>
        public static void ImportPatientEventsMultiSite(MSEPatientEvents patientEvent, string practitionerID) => ImportRow<PatientEvents>(patientEvent, ro => ro.Event_CreatedBy = practitionerID);

        public static void ImportInterrogatoryHeadersMultiSite(MSEInterrogatoryHeader header) => ImportRow<InterrogatoryHeader>(header);

        public static void ImportInterrogatoryChildrenMultiSite(MSEInterrogatoryChild child) => ImportRow<InterrogatoryChild>(child);

        /// <summary>
        /// Answers keep their exported appointment and header IDs, so they point to rows imported
        /// under the same keys.
        /// </summary>
        public static void ImportInterrogatoriesMultiSite(MSEInterrogatory interrogatory) => ImportRow<Interrogatory>(interrogatory);

        /// <summary>A protocoled examination's result has no practitioner of its own: it follows its appointment.</summary>
        public static void ImportProtocoledExaminationMultiSite(MSEProtocoledExaminationResults result, string practitionerID) => ImportRow<ProtocoledExamResult>(result);

        /// <summary>
        /// The reminder is assigned to the receiving practitioner.
        /// </summary>
        public static void ImportPatientReminderMultiSite(MSEReminders reminder, string practitionerID) => ImportRow<Reminder>(reminder, ro => ro.Remi_PractitionerID = practitionerID);

        /// <summary>
        /// The examination's creator becomes the receiving practitioner; its ID is kept so its
        /// marks, imported next, still match.
        /// </summary>
        public static void ImportPedicurieExamMultiSite(MSEEx_Pedicurie exam, string practitionerID) => ImportRow<EX_Pedicurie>(exam, ro => ro.Exsp_CreatedBy = practitionerID);

        /// <summary>
        /// Marks keep Exsp_ExamID, so they attach to the pedicure examination imported with that
        /// ID.
        /// </summary>
        public static void ImportSubPedicurieExamMultiSite(MSEEx_SubPedicurie mark) => ImportRow<EX_SubPedicurie>(mark);

        public static void ImportBodyExamMultiSite(MSEEx_Body exam, string practitionerID) => ImportRow<EX_Body>(exam, ro => ro.Exbo_CreatedBy = practitionerID);

        public static void ImportShoeBrandsMultiSite(MSEEx_ShoeBrands brand) => ImportRow<Ex_ShoeBrands>(brand);

        public static void ImportShoeModelsMultiSite(MSEEx_ShoeModels model) => ImportRow<Ex_ShoeModels>(model);

        public static void ImportShoeExamMultiSite(MSEEx_Shoe exam, string practitionerID) => ImportRow<EX_Shoe>(exam, ro => ro.Exsh_CreatedBy = practitionerID);

        /// <summary>
        /// In this entity the creator column is named CreatedBy, without a prefix.
        /// </summary>
        public static void ImportMarcheExamMultiSite(MSEEx_Marche exam, string practitionerID) => ImportRow<EX_Marche>(exam, ro => ro.CreatedBy = practitionerID);

        public static void ImportPodoscopiqueExamMultiSite(MSEEx_Podoscopique exam, string practitionerID) => ImportRow<EXPodoscopic>(exam, ro => ro.Expo_CreatedBy = practitionerID);

        public static void ImportPlumblineExamMultiSite(MSEEx_PlumbLine exam, string practitionerID) => ImportRow<EX_PlumbLine>(exam, ro => ro.Expl_CreatedBy = practitionerID);

        /// <summary>
        /// Acquisitions are stored as exported, with no change from the receiving site.
        /// </summary>
        public static void ImportAcquisitionsMultiSite(MSEAcquisitions acquisition) => ImportRow<WorkshopAcquisitions>(acquisition);

        #endregion
    }
}
