using System;
using System.Collections.Generic;
using System.Linq;

namespace P7DataCenter
{
    /// <summary>The agenda: the appointments of a range of dates, and the free slots to propose.</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>The hours of a day within which free slots are proposed (GetAvailableSlots).</summary>
        public const int SlotDayStartHour = 8;
        public const int SlotDayEndHour = 19;

        /// <summary>Whether a filter's value filters nothing: none given, or "none".</summary>
        private static bool NoFilter(string value)
        {
            return string.IsNullOrEmpty(value) || value == "none";
        }

        /// <summary>
        /// The appointments (not deleted) that start from from to before to, by start, with their
        /// patient's name and their reason: of the practitioner, of one of the types of motifsID (a
        /// comma-led list such as ",A,B"; empty: all) and in the room, where each is given.
        /// </summary>
        public static List<VAppointment> GetAppointmentList(DateTime from, DateTime to, string practitionerID, string motifsID, string roomID)
        {
            List<string> motifs = (motifsID ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                IQueryable<Appointment> appointments = dc.Appointment.Where(ro => ro.Appo_Deleted == null && ro.Appo_StartDate >= from && ro.Appo_StartDate < to);
                if (!NoFilter(practitionerID)) appointments = appointments.Where(ro => ro.Appo_PracticionnerID == practitionerID);
                if (motifs.Count > 0) appointments = appointments.Where(ro => motifs.Contains(ro.Appo_TypeID));
                if (!NoFilter(roomID)) appointments = appointments.Where(ro => ro.Appo_Room == roomID);
                return (from a in appointments
                        join p in dc.Patient on a.Appo_PatientID equals p.Pati_ID into patients
                        from p in patients.DefaultIfEmpty()
                        join t in dc.AppointmentType on a.Appo_TypeID equals t.Apty_ID into types
                        from t in types.DefaultIfEmpty()
                        orderby a.Appo_StartDate
                        select new VAppointment
                        {
                            Appo_ID = a.Appo_ID,
                            Appo_PatientID = a.Appo_PatientID,
                            Appo_PracticionnerID = a.Appo_PracticionnerID,
                            Appo_StartDate = a.Appo_StartDate,
                            Appo_Duration = a.Appo_Duration,
                            Appo_Subject = a.Appo_Subject,
                            Appo_Status = a.Appo_Status,
                            Appo_TypeID = a.Appo_TypeID,
                            Appo_Room = a.Appo_Room,
                            Appo_Motif = t == null ? null : t.Apty_Label,
                            Pati_FullName = p == null ? null : p.Pati_FullName
                        }).ToList();
            }
        }

        /// <summary>
        /// The starts of free slots of duration minutes from now (on the quarter hour) to until,
        /// each day from SlotDayStartHour to SlotDayEndHour, one after the other: a slot overlaps no
        /// appointment (not deleted) of the practitioner nor in the room, where given (neither: no
        /// appointment at all).
        /// </summary>
        public static List<DateTime> GetAvailableSlots(string practitionerID, string roomID, int duration, DateTime until)
        {
            List<DateTime> slots = new List<DateTime>();
            if (duration <= 0) return slots;
            DateTime first = QuarterHourAfter(DateTime.Now);
            List<Appointment> busy;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                DateTime since = first.Date.AddDays(-1);
                IQueryable<Appointment> appointments = dc.Appointment.Where(ro => ro.Appo_Deleted == null && ro.Appo_StartDate >= since && ro.Appo_StartDate < until);
                bool byPractitioner = !NoFilter(practitionerID), byRoom = !NoFilter(roomID);
                if (byPractitioner || byRoom)
                    appointments = appointments.Where(ro => (byPractitioner && ro.Appo_PracticionnerID == practitionerID) || (byRoom && ro.Appo_Room == roomID));
                busy = appointments.ToList();
            }
            for (DateTime day = first.Date; day < until; day = day.AddDays(1))
            {
                DateTime start = day.AddHours(SlotDayStartHour) < first ? first : day.AddHours(SlotDayStartHour);
                DateTime close = day.AddHours(SlotDayEndHour);
                while (start.AddMinutes(duration) <= close && start < until)
                {
                    DateTime end = start.AddMinutes(duration);
                    List<Appointment> clashes = busy.Where(ro => ro.Appo_StartDate < end && ro.Appo_StartDate.Value.AddMinutes(ro.Appo_Duration ?? 0) > start).ToList();
                    if (clashes.Count == 0)
                    {
                        slots.Add(start);
                        start = end;
                    }
                    else
                    {
                        start = QuarterHourAfter(clashes.Max(ro => ro.Appo_StartDate.Value.AddMinutes(ro.Appo_Duration ?? 0)));
                    }
                }
            }
            return slots;
        }

        /// <summary>The time itself when on a quarter hour, else the next quarter hour.</summary>
        private static DateTime QuarterHourAfter(DateTime time)
        {
            long quarter = TimeSpan.FromMinutes(15).Ticks;
            return new DateTime((time.Ticks + quarter - 1) / quarter * quarter, time.Kind);
        }
    }
}
