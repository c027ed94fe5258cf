/*
 * Saves, copies, deletes and lists exam records, and keeps each practitioner's current selection.
 * Every call opens its own Podosat7Entities on MyConnectionString and disposes it before
 * returning, so no entity stays tracked between calls and callers always pass detached objects.
 * The typed Insert…, Update… and Clone… wrappers all lead into three generic helpers over
 * dc.Set<T>(). DeleteExamination and GetExaminationHistory instead pick the table from an
 * ExamType. In both of those, BACK and FRONT map to the one EX_Body table, whose single row holds
 * the findings of both views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using P7DataCenter.Models;

namespace P7DataCenter
{
    /// <summary>The calls of the acquisitions and examinations (SelsaLia).</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>
        /// The examinations. Some screens name them otherwise (Walking, Shoe, ...): those names are the same values.
        /// </summary>
        public enum ExamType
        {
            /// <summary>
            /// UNKNOWN is 0, so a default ExamType selects no table: DeleteExamination returns
            /// without deleting, and GetExaminationHistory lists the appointments with empty exam
            /// lists.
            /// </summary>
            UNKNOWN,
            WALKING,
            SHOES,
            PODOSCOPIC,
            BACK,
            FRONT,
            PLUMB,
            /// <summary>
            /// Spec reads and deletes EX_Pedicurie rows and has no alias.
            /// </summary>
            Spec,
            /// <summary>
            /// Each alias has the value of the upper-case member it names, so a switch case written
            /// with WALKING also catches Walking, and parsing either name gives the same value.
            /// </summary>
            Walking = WALKING,
            Shoe = SHOES,
            Podoscopic = PODOSCOPIC,
            Mecha = BACK,
            Face = FRONT,
            PlumbLine = PLUMB
        }

        #region Examinations

        /// <summary>
        /// Each returns the very object it was given, once the save has written its row.
        /// </summary>
        public static EX_Marche InsertMarcheExamen(EX_Marche exam) => Insert(exam);
        public static EX_Shoe InsertShoeExamen(EX_Shoe exam) => Insert(exam);
        public static EX_Body InsertBodyExamen(EX_Body exam) => Insert(exam);
        public static EX_PlumbLine InsertPlumbLineExamen(EX_PlumbLine exam) => Insert(exam);
        public static EXPodoscopic InsertPodoscopyExamen(EXPodoscopic exam) => Insert(exam);

        /// <summary>
        /// The exam must already have a row with its key, and its other columns are overwritten
        /// from the object.
        /// </summary>
        public static void UpdateMarcheExamen(EX_Marche exam) => Update(exam);
        public static void UpdateShoeExamen(EX_Shoe exam) => Update(exam);
        public static void UpdateBodyExamen(EX_Body exam) => Update(exam);
        public static void UpdatePlumbLineExamen(EX_PlumbLine exam) => Update(exam);
        public static void UpdatePodoscopyExamen(EXPodoscopic exam) => Update(exam);

        /// <summary>
        /// Add tracks the exam as new, so SaveChanges issues an insert; any save error, such as a
        /// key already in use, reaches the caller uncaught.
        /// </summary>
        private static T Insert<T>(T exam) where T : class
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Set<T>().Add(exam);
                dc.SaveChanges();
                return exam;
            }
        }

        /// <summary>Saves the exam; its creator and creation date stay as stored (a reset gives a new record without them).</summary>
        private static void Update<T>(T exam) where T : class
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Update marks every column as modified. The loop then unmarks the columns whose
                // names end in CreatedBy or CreatedDate, so an exam object holding null there does
                // not blank the stored values; Exsh_CreatedDate of EX_Shoe and CreatedDate of
                // EX_Marche both match.
                var entry = dc.Set<T>().Update(exam);
                foreach (var property in entry.Properties)
                    if (property.Metadata.Name.EndsWith("CreatedBy") || property.Metadata.Name.EndsWith("CreatedDate")) property.IsModified = false;
                // If no row has the exam's key, the update changes no row and EF Core throws a
                // DbUpdateConcurrencyException.
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// fromID is the source exam and toID the exam that gets overwritten; both must already
        /// exist.
        /// </summary>
        public static bool CloneWalkingExamination(string fromID, string toID, string practitionerID) => Clone<EX_Marche>(fromID, toID, practitionerID);
        public static bool CloneShoeExamination(string fromID, string toID, string practitionerID) => Clone<EX_Shoe>(fromID, toID, practitionerID);
        public static bool CloneBodyExamination(string fromID, string toID, string practitionerID) => Clone<EX_Body>(fromID, toID, practitionerID);
        public static bool ClonePlumblineExamination(string fromID, string toID, string practitionerID) => Clone<EX_PlumbLine>(fromID, toID, practitionerID);
        public static bool ClonePodoscopicExamination(string fromID, string toID, string practitionerID) => Clone<EXPodoscopic>(fromID, toID, practitionerID);

        /// <summary>
        /// Copies the findings of the exam fromID into the exam toID: every column but its ID, appointment, creation,
        /// validation and old-version ID; toID is marked updated by the practitioner. False where either is missing
        /// or the save fails.
        /// </summary>
        private static bool Clone<T>(string fromID, string toID, string practitionerID) where T : class
        {
            // Any exception, whether from the connection, from Find or from the save, becomes
            // false, so the caller cannot tell a missing exam from a failure.
            try
            {
                using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
                {
                    // Find looks up by primary key, and this context tracks both rows, so the
                    // values set on to are detected and saved by SaveChanges without an Update
                    // call.
                    T from = dc.Set<T>().Find(fromID);
                    T to = dc.Set<T>().Find(toID);
                    if (from == null || to == null) return false;
                    foreach (PropertyInfo property in typeof(T).GetProperties())
                    {
                        string name = property.Name;
                        // Names are matched by substring: for EX_Shoe, Exsh_ID (ends with _ID),
                        // Exsh_AppointmentID and Exsh_CreatedDate are skipped, while Exsh_Notes is
                        // copied.
                        if (name.EndsWith("_ID") || name.EndsWith("AppointmentID") || name.Contains("Created") || name.Contains("Validat") || name.EndsWith("Podosat6ID")) continue;
                        // UpdatedBy and UpdatedDate are not copied from the source: they take the
                        // cloning practitioner and the local time. A property without a setter
                        // makes SetValue throw, which the catch returns as false.
                        if (name.EndsWith("UpdatedBy")) property.SetValue(to, practitionerID);
                        else if (name.EndsWith("UpdatedDate")) property.SetValue(to, DateTime.Now);
                        else property.SetValue(to, property.GetValue(from));
                    }
                    dc.SaveChanges();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Deletes an exam of the type given.</summary>
        public static void DeleteExamination(ExamType examType, string examID)
        {
            // A missing ID or an UNKNOWN type finds nothing, and the method returns without
            // saving.
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                object exam = null;
                switch (examType)
                {
                    case ExamType.WALKING: exam = dc.EX_Marche.Find(examID); break;
                    case ExamType.SHOES: exam = dc.EX_Shoe.Find(examID); break;
                    // BACK and FRONT both remove the whole EX_Body row, so deleting one view also
                    // deletes the other view's findings.
                    case ExamType.BACK:
                    case ExamType.FRONT: exam = dc.EX_Body.Find(examID); break;
                    case ExamType.PLUMB: exam = dc.EX_PlumbLine.Find(examID); break;
                    case ExamType.PODOSCOPIC: exam = dc.EXPodoscopic.Find(examID); break;
                    case ExamType.Spec: exam = dc.EX_Pedicurie.Find(examID); break;
                }
                if (exam == null) return;
                dc.Remove(exam);
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// The patient's appointments, latest first, each with its exams of the type (oldest first), leaving out the
        /// exam examID.
        /// </summary>
        public static List<ExaminationHistoryVM> GetExaminationHistory(string patientID, ExamType examType, string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The result keeps this order, latest start date first; a patient with no
                // appointment gives an empty list.
                List<Appointment> appointments = dc.Appointment.Where(ro => ro.Appo_PatientID == patientID).OrderByDescending(ro => ro.Appo_StartDate).ToList();
                List<string> ids = appointments.Select(ro => ro.Appo_ID).ToList();
                List<Tuple<string, ExaminationVM>> exams;
                switch (examType)
                {
                    case ExamType.WALKING:
                        // Contains on the ID list becomes an IN filter on the server. ToList ends
                        // the query before Select, because the Exam helper has to run in memory.
                        exams = dc.EX_Marche.Where(ro => ids.Contains(ro.Exma_AppointmentID)).ToList().Select(ro => Exam(ro.Exma_AppointmentID, ro.Exma_ID, ro.CreatedDate, ro.Ex_Title, ro.Remarques)).ToList();
                        break;
                    case ExamType.SHOES:
                        exams = dc.EX_Shoe.Where(ro => ids.Contains(ro.Exsh_AppointmentID)).ToList().Select(ro => Exam(ro.Exsh_AppointmentID, ro.Exsh_ID, ro.Exsh_CreatedDate, ro.Ex_Title, ro.Exsh_Notes)).ToList();
                        break;
                    // BACK and FRONT read the same EX_Body rows and differ only in the columns
                    // they show: Ex_BackTitle with Exbo_Remarques_Back, or Ex_Title with
                    // Exbo_Remarques_Front.
                    case ExamType.BACK:
                        exams = dc.EX_Body.Where(ro => ids.Contains(ro.Exbo_AppointmentID)).ToList().Select(ro => Exam(ro.Exbo_AppointmentID, ro.Exbo_ID, ro.Exbo_CreatedDate, ro.Ex_BackTitle, ro.Exbo_Remarques_Back)).ToList();
                        break;
                    case ExamType.FRONT:
                        exams = dc.EX_Body.Where(ro => ids.Contains(ro.Exbo_AppointmentID)).ToList().Select(ro => Exam(ro.Exbo_AppointmentID, ro.Exbo_ID, ro.Exbo_CreatedDate, ro.Ex_Title, ro.Exbo_Remarques_Front)).ToList();
                        break;
                    case ExamType.PLUMB:
                        exams = dc.EX_PlumbLine.Where(ro => ids.Contains(ro.Expl_AppointmentID)).ToList().Select(ro => Exam(ro.Expl_AppointmentID, ro.Expl_ID, ro.Expl_CreatedDate, ro.Ex_Title, ro.Expl_Remarques)).ToList();
                        break;
                    case ExamType.PODOSCOPIC:
                        exams = dc.EXPodoscopic.Where(ro => ids.Contains(ro.Expo_AppointmentID)).ToList().Select(ro => Exam(ro.Expo_AppointmentID, ro.Expo_ID, ro.Expo_CreatedDate, ro.Ex_Title, ro.Expo_Remarques)).ToList();
                        break;
                    case ExamType.Spec:
                        exams = dc.EX_Pedicurie.Where(ro => ids.Contains(ro.Exsp_AppointmentID)).ToList().Select(ro => Exam(ro.Exsp_AppointmentID, ro.Exsp_ID, ro.Exsp_CreatedDate, ro.Ex_Title, ro.Exsp_Notes)).ToList();
                        break;
                    default:
                        exams = new List<Tuple<string, ExaminationVM>>();
                        break;
                }
                // Every appointment appears, even one with no exam of the type. Exams are matched
                // by appointment ID, the exam examID is dropped, and the rest are sorted by date;
                // an exam with no date sorts first, because Exam gave it DateTime.MinValue.
                return appointments.Select(app => new ExaminationHistoryVM
                {
                    AppointmentID = app.Appo_ID,
                    Date = app.Appo_StartDate,
                    ExaminationList = exams.Where(ro => ro.Item1 == app.Appo_ID && ro.Item2.ExamID != examID).Select(ro => ro.Item2).OrderBy(ro => ro.ExamDate).ToList()
                }).ToList();
            }
        }

        /// <summary>
        /// Pairs the appointment ID with the exam's view so the history can group exams by
        /// appointment; a null date becomes DateTime.MinValue.
        /// </summary>
        private static Tuple<string, ExaminationVM> Exam(string appointmentID, string examID, DateTime? date, string title, string comment)
        {
            return Tuple.Create(appointmentID, new ExaminationVM { ExamID = examID, ExamDate = date ?? DateTime.MinValue, Title = title, Comment = comment });
        }

        #endregion

        #region Current selection

        /// <summary>Keeps where the practitioner is at work on the computer (one row a practitioner and computer).</summary>
        public static void InsertOrUpdateCurrentSelection(string practitionerID, CurrentSelection selection)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The row is found by the practitioner and selection.Select_PCName together, so
                // one practitioner on two computers keeps two rows.
                CurrentSelection row = dc.CurrentSelection.FirstOrDefault(ro => ro.Select_PractitionerID == practitionerID && ro.Select_PCName == selection.Select_PCName);
                if (row == null)
                {
                    // A new row gets a GUID string as its ID. The ID and practitioner carried by
                    // selection are never used; the practitionerID argument is used instead.
                    row = new CurrentSelection { Select_ID = Guid.NewGuid().ToString(), Select_PractitionerID = practitionerID, Select_PCName = selection.Select_PCName };
                    dc.CurrentSelection.Add(row);
                }
                // Location, patient and appointment are overwritten from selection, nulls
                // included, whether the row is new or found.
                row.Select_Location = selection.Select_Location;
                row.Select_PatientID = selection.Select_PatientID;
                row.Select_AppointmentID = selection.Select_AppointmentID;
                row.Select_UpdatedDate = DateTime.Now;
                dc.SaveChanges();
            }
        }

        #endregion
    }
}
