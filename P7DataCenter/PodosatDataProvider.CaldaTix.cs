/*
 * Each method opens its own context on MyConnectionString and materializes its result before the
 * context is disposed, so no tracked state outlives a call. Day windows are half-open ranges built
 * from DateTime.Today and follow the local clock. Each upsert method looks the row up by key, then
 * either adds the caller's object or copies a few fields onto the stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter.CustomClasses;

namespace P7DataCenter
{
    /// <summary>The home page's data: counts of the day, appointments to come, team, notes and reminders.</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>Reminder modes of the profile parameter "reminder-mode": due up to today, or in the coming week.</summary>
        public const string ReminderModeDay = "reminder-day";
        /// <summary>
        /// GetHomeReminders checks only this value, so ReminderModeDay, null or any unknown mode
        /// all give the day window.
        /// </summary>
        public const string ReminderModeWeek = "reminder-week";

        /// <summary>Patients created today, and the difference with those created yesterday.</summary>
        public static DeltaStatVM GetPatientStat()
        {
            DateTime today = DateTime.Today, yesterday = today.AddDays(-1), tomorrow = today.AddDays(1);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Deleted rows are left out, and so are rows with a null creation date, which fail
                // both comparisons. Example: 5 today and 8 yesterday give TodaysCount 5 and Delta
                // -3.
                int todays = dc.Patient.Count(ro => ro.Pati_Deleted == null && ro.Pati_CreatedDate >= today && ro.Pati_CreatedDate < tomorrow);
                int yesterdays = dc.Patient.Count(ro => ro.Pati_Deleted == null && ro.Pati_CreatedDate >= yesterday && ro.Pati_CreatedDate < today);
                return new DeltaStatVM { TodaysCount = todays, Delta = todays - yesterdays };
            }
        }

        /// <summary>Appointments of the day, and the difference with yesterday's.</summary>
        public static DeltaStatVM GetAppointmentStat()
        {
            DateTime today = DateTime.Today, yesterday = today.AddDays(-1), tomorrow = today.AddDays(1);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Only the start date matters, so an appointment that starts late yesterday and
                // runs past midnight counts for yesterday alone.
                int todays = dc.Appointment.Count(ro => ro.Appo_Deleted == null && ro.Appo_StartDate >= today && ro.Appo_StartDate < tomorrow);
                int yesterdays = dc.Appointment.Count(ro => ro.Appo_Deleted == null && ro.Appo_StartDate >= yesterday && ro.Appo_StartDate < today);
                return new DeltaStatVM { TodaysCount = todays, Delta = todays - yesterdays };
            }
        }

        /// <summary>The practitioner's appointments still to come today, the next first.</summary>
        public static List<ConsultationVM> GetConsultationsToFollow(string practitionerID)
        {
            // The window runs from this moment to midnight, so an appointment that began a minute
            // ago is already excluded.
            DateTime now = DateTime.Now, tomorrow = DateTime.Today.AddDays(1);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The group join with DefaultIfEmpty is a left join. An appointment whose patient
                // row is missing still appears, with a null PatientFullName.
                return (from a in dc.Appointment
                        join p in dc.Patient on a.Appo_PatientID equals p.Pati_ID into patients
                        from p in patients.DefaultIfEmpty()
                        where a.Appo_PracticionnerID == practitionerID && a.Appo_Deleted == null && a.Appo_StartDate >= now && a.Appo_StartDate < tomorrow
                        orderby a.Appo_StartDate
                        select new ConsultationVM
                        {
                            AppointmentID = a.Appo_ID,
                            PatientID = a.Appo_PatientID,
                            PatientFullName = p == null ? null : p.Pati_LastName + " " + p.Pati_FirstName,
                            StartDate = a.Appo_StartDate,
                            Duration = a.Appo_Duration,
                            Subject = a.Appo_Subject
                        }).ToList();
            }
        }

        /// <summary>
        /// The other practitioners of the practitioner's agency, each free or busy now (in an
        /// appointment that has begun and not ended), with the status's caption (family "display",
        /// code "available" or "busy") in the language.
        /// </summary>
        public static List<TeamStatusVM> GetTeamAvailibility(string practitionerID, string language)
        {
            DateTime now = DateTime.Now, today = DateTime.Today, tomorrow = today.AddDays(1);
            List<Practitioner> team;
            List<Appointment> todays;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Practitioner current = dc.Practitioner.FirstOrDefault(ro => ro.Prac_ID == practitionerID);
                // An unknown practitioner gives an empty list, not an error.
                if (current == null) return new List<TeamStatusVM>();
                // Prac_Deleted != true keeps both false and null. The calling practitioner is left
                // out of the team.
                team = dc.Practitioner.Where(ro => ro.Prac_ID != practitionerID && ro.Prac_AgencyID == current.Prac_AgencyID && ro.Prac_Deleted != true).ToList();
                List<string> ids = team.Select(ro => ro.Prac_ID).ToList();
                // Contains becomes an IN list, so the team's appointments of the day load in one
                // query. The start-date filter drops rows with no start date, which keeps the
                // .Value calls below from meeting null.
                todays = dc.Appointment.Where(ro => ids.Contains(ro.Appo_PracticionnerID) && ro.Appo_Deleted == null && ro.Appo_StartDate >= today && ro.Appo_StartDate < tomorrow).ToList();
            }
            // Both captions are fetched once, after the context is closed, rather than once per
            // practitioner.
            string available = GetCaptionByFamilyAndCode(language, "display", "available");
            string busy = GetCaptionByFamilyAndCode(language, "display", "busy");
            List<TeamStatusVM> result = new List<TeamStatusVM>();
            foreach (Practitioner prac in team.OrderBy(ro => ro.Prac_LastName).ThenBy(ro => ro.Prac_FirstName))
            {
                // Gives the latest end among the appointments covering now. Example: at 10:20,
                // appointments at 10:00 for 30 minutes and at 10:15 for 45 give 11:00. A null
                // duration counts as 0, so that appointment never makes anyone busy. The cast lets
                // Max return null, meaning free, instead of throwing on no match.
                DateTime? busyUntil = todays
                    .Where(ro => ro.Appo_PracticionnerID == prac.Prac_ID && ro.Appo_StartDate <= now && ro.Appo_StartDate.Value.AddMinutes(ro.Appo_Duration ?? 0) > now)
                    .Select(ro => (DateTime?)ro.Appo_StartDate.Value.AddMinutes(ro.Appo_Duration ?? 0))
                    .Max();
                // When the stored full name is empty, Trim removes the stray space left if either
                // name part is missing.
                result.Add(new TeamStatusVM
                {
                    PractitionerID = prac.Prac_ID,
                    FullName = string.IsNullOrEmpty(prac.Prac_FullName) ? (prac.Prac_FirstName + " " + prac.Prac_LastName).Trim() : prac.Prac_FullName,
                    IsAvailable = busyUntil == null,
                    Status = busyUntil == null ? available : busy,
                    BusyUntil = busyUntil
                });
            }
            return result;
        }

        /// <summary>The practitioner's notes, the latest first.</summary>
        public static List<Notes> GetNotesOfPractitioner(string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Notes.Where(ro => ro.Note_PractitionerID == practitionerID).OrderByDescending(ro => ro.Note_CreatedDate).ToList();
            }
        }

        /// <summary>Adds the note, or saves its text where it is already stored.</summary>
        public static void InsertOrUpdateNote(Notes note)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A new or unknown Note_ID adds the caller's object as it is, with whatever dates
                // it holds.
                Notes stored = dc.Notes.FirstOrDefault(ro => ro.Note_ID == note.Note_ID);
                if (stored == null)
                {
                    dc.Notes.Add(note);
                }
                else
                {
                    // Only the text changes on a stored note. Its practitioner and creation date
                    // are kept, whatever the argument holds.
                    stored.Note_Text = note.Note_Text;
                    stored.Note_UpdatedDate = DateTime.Now;
                }
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// The practitioner's reminders of the mode, the earliest first: in the "reminder-week" mode
        /// those due up to a week from today; otherwise those due up to today, late ones included.
        /// </summary>
        public static List<ReminderVM> GetHomeReminders(string practitionerID, string reminderMode)
        {
            // until is the first excluded instant. Day mode stops at midnight tomorrow. Week mode
            // stops at midnight eight days on, which takes in the seventh day after today. There
            // is no lower bound, so overdue reminders keep showing.
            DateTime until = DateTime.Today.AddDays(reminderMode == ReminderModeWeek ? 8 : 1);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A left join, as in GetConsultationsToFollow, so a reminder with no patient
                // appears with a null PatientFullName.
                return (from r in dc.Reminder
                        join p in dc.Patient on r.Remi_PatientID equals p.Pati_ID into patients
                        from p in patients.DefaultIfEmpty()
                        where r.Remi_PractitionerID == practitionerID && r.Remi_Date < until
                        orderby r.Remi_Date
                        select new ReminderVM
                        {
                            Remi_ID = r.Remi_ID,
                            Remi_Date = r.Remi_Date,
                            Remi_Message = r.Remi_Message,
                            Remi_PractitionerID = r.Remi_PractitionerID,
                            Remi_PatientID = r.Remi_PatientID,
                            Remi_AppointmentID = r.Remi_AppointmentID,
                            Remi_CreatedBy = r.Remi_CreatedBy,
                            Remi_CreatedDate = r.Remi_CreatedDate,
                            PatientFullName = p == null ? null : p.Pati_LastName + " " + p.Pati_FirstName
                        }).ToList();
            }
        }

        public static Reminder GetReminderByID(string reminderID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Returns null for an unknown ID. The entity comes back detached, so edits to it
                // are saved only by passing it through InsertOrUpdateReminder.
                return dc.Reminder.FirstOrDefault(ro => ro.Remi_ID == reminderID);
            }
        }

        /// <summary>Adds the reminder, or saves its date and message where it is already stored.</summary>
        public static void InsertOrUpdateReminder(Reminder reminder)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Reminder stored = dc.Reminder.FirstOrDefault(ro => ro.Remi_ID == reminder.Remi_ID);
                if (stored == null)
                {
                    dc.Reminder.Add(reminder);
                }
                else
                {
                    // Only the date and message are copied. The stored practitioner, patient and
                    // appointment stay as they are.
                    stored.Remi_Date = reminder.Remi_Date;
                    stored.Remi_Message = reminder.Remi_Message;
                }
                dc.SaveChanges();
            }
        }

        /// <summary>The rights of the profile on the screen (the name of a Tools.ScreenTypes value); null where none is set.</summary>
        public static ProfilScreenConfiguration GetProfilScreenConfiguration(string profilID, string screenType)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // There is no ordering, so if several rows match the profile and screen, which one
                // is returned is not defined.
                return dc.ProfilScreenConfiguration.FirstOrDefault(ro => ro.Screen_ProfilID == profilID && ro.Screen_Type == screenType);
            }
        }
    }
}
