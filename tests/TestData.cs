using System;
using P7DataCenter;

namespace Tests
{
    /// <summary>The rows that the tests of several parts make.</summary>
    public static class TestData
    {
        public static string NewID() => Guid.NewGuid().ToString();

        /// <summary>Stores the rows (entities of any kinds) in the test database.</summary>
        public static void Add(params object[] rows)
        {
            using (Podosat7Entities dc = Database.Open())
            {
                dc.AddRange(rows);
                dc.SaveChanges();
            }
        }

        /// <summary>Stores an appointment of the patient (a new ID where none is given) starting at start (else now), and gives its ID.</summary>
        public static string NewAppointment(string patientID = null, DateTime? start = null)
        {
            string appointmentID = NewID();
            Add(new Appointment { Appo_ID = appointmentID, Appo_PatientID = patientID ?? NewID(), Appo_StartDate = start ?? DateTime.Now });
            return appointmentID;
        }
    }
}
