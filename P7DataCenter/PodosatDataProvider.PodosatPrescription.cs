/*
 * Reads and writes prescription data, opening a new Podosat7Entities context on MyConnectionString
 * for each call and disposing it before the method returns. An agency's headings lead to their
 * phrases by heading ID, and prescriptions are tied to an appointment by its ID. Each query is run
 * with ToList inside the using block, so the results are loaded before the context closes.
 */
using System.Collections.Generic;
using System.Linq;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>The agency's prescription headings, in their order.</summary>
        public static List<PrescriptionHeader> GetPrescriptionHeaders(string agencyID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Headings that share an order value are sorted by their display text.
                return dc.PrescriptionHeader.Where(ro => ro.Prhe_AgencyID == agencyID).OrderBy(ro => ro.Prhe_Order).ThenBy(ro => ro.Prhe_Display).ToList();
            }
        }

        public static PrescriptionHeader GetPrescriptionHeaderByID(string headerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Null where no heading has that ID.
                return dc.PrescriptionHeader.FirstOrDefault(ro => ro.Prhe_ID == headerID);
            }
        }

        /// <summary>The phrases of a heading, in their order.</summary>
        public static List<PrescriptionLine> GetPrescriptionLines(string headerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Phrases that share an order value are sorted by their display text, as the
                // headings are.
                return dc.PrescriptionLine.Where(ro => ro.Prli_HeaderID == headerID).OrderBy(ro => ro.Prli_Order).ThenBy(ro => ro.Prli_Display).ToList();
            }
        }

        /// <summary>The prescriptions written at the appointment, oldest first.</summary>
        public static IEnumerable<Prescription> GetPrescriptionsOfAppointment(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // ToList loads the rows while the context is open; returning the query itself
                // would make enumerating it fail after the context is disposed.
                return dc.Prescription.Where(ro => ro.Prsc_AppointmentID == appointmentID).OrderBy(ro => ro.Prsc_CreatedDate).ToList();
            }
        }

        public static void InsertPrescription(Prescription prescription)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Prescription.Add(prescription);
                dc.SaveChanges();
            }
        }

        /// <summary>The patient's other appointments that hold prescriptions, the latest first.</summary>
        public static IEnumerable<Appointment> GetPrescriptionHistory(string patientID, string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The Any is evaluated in the same database query. Example: for current
                // appointment A, B with a prescription and C without, only B is returned; deleted
                // appointments are left out.
                return dc.Appointment.Where(ro => ro.Appo_PatientID == patientID && ro.Appo_ID != appointmentID && ro.Appo_Deleted == null
                        && dc.Prescription.Any(pr => pr.Prsc_AppointmentID == ro.Appo_ID))
                    .OrderByDescending(ro => ro.Appo_StartDate).ToList();
            }
        }

        /// <summary>Removes every prescription of the appointment.</summary>
        public static void ResetPrescription(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Where the appointment has no prescriptions, the set is empty and SaveChanges
                // writes nothing.
                dc.Prescription.RemoveRange(dc.Prescription.Where(ro => ro.Prsc_AppointmentID == appointmentID));
                dc.SaveChanges();
            }
        }

        public static Appointment GetAppointmentByID(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Null where no appointment has that ID.
                return dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointmentID);
            }
        }
    }
}
