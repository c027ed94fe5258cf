using System.Collections.Generic;
using System.Linq;
using P7DataCenter.Models;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>The events of the patient's history.</summary>
        public static List<PatientEvents> GetEventsOfPatient(string patiId)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.PatientEvents.Where(ro => ro.Event_PatientID == patiId).ToList();
            }
        }

        /// <summary>
        /// The appointment whose folder (named by its Appo_ID) holds documents, with its practitioner's
        /// name and its type's label; null where no appointment, or a deleted one, has that ID.
        /// </summary>
        public static AppointmentDisplayVM GetAppointmentDisplayForDocuments(string apptFolder)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Appointment appt = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == apptFolder && ro.Appo_Deleted == null);
                if (appt == null) return null;
                Practitioner prac = dc.Practitioner.FirstOrDefault(ro => ro.Prac_ID == appt.Appo_PracticionnerID);
                AppointmentType type = dc.AppointmentType.FirstOrDefault(ro => ro.Apty_ID == appt.Appo_TypeID);
                return new AppointmentDisplayVM
                {
                    Practitioner = prac == null ? "" : prac.Prac_FullName ?? (prac.Prac_FirstName + " " + prac.Prac_LastName),
                    StartDate = appt.Appo_StartDate,
                    AppointmentType = type == null ? "" : type.Apty_Label,
                };
            }
        }
    }
}
