/*
 * Checks the prescription data calls: an agency's headers and their phrases in order, an
 * appointment's prescriptions oldest first, the patient's prescription history, and reset. Write
 * inserts through the provider with a fixed base date plus a minute offset, so the creation order
 * can differ from the insertion order. Each test makes fresh IDs, so rows from other tests are
 * never matched.
 */
using System;
using System.Linq;
using P7DataCenter;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    public class PodosatPrescriptionTests
    {
        private static Prescription Write(string appointmentID, string text, int minutes = 0)
        {
            // The minute offset sets the creation time (minutes = 5 gives 00:05 on the base day);
            // every row uses header "h", which the listing calls don't read.
            Prescription p = new Prescription { Prsc_ID = NewID(), Prsc_AppointmentID = appointmentID, Prsc_HeaderID = "h", Prsc_Text = text, Prsc_CreatedDate = new DateTime(2024, 1, 1).AddMinutes(minutes) };
            PodosatDataProvider.InsertPrescription(p);
            return p;
        }

        [Fact]
        public void HeadersOfTheAgencyAndTheirPhrasesComeInTheirOrder()
        {
            string agency = NewID(), header = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.PrescriptionHeader.Add(new PrescriptionHeader { Prhe_ID = NewID(), Prhe_AgencyID = agency, Prhe_Display = "Semelles", Prhe_Order = 2 });
                dc.PrescriptionHeader.Add(new PrescriptionHeader { Prhe_ID = header, Prhe_AgencyID = agency, Prhe_Display = "Soins", Prhe_Order = 1 });
                // Order 0 would sort first if the agency filter let it through; it belongs to
                // another agency.
                dc.PrescriptionHeader.Add(new PrescriptionHeader { Prhe_ID = NewID(), Prhe_AgencyID = NewID(), Prhe_Display = "Autre cabinet", Prhe_Order = 0 });
                // Phrases are inserted against their order (2 then 1), so the result shows sorting
                // by Prli_Order.
                dc.PrescriptionLine.Add(new PrescriptionLine { Prli_ID = NewID(), Prli_HeaderID = header, Prli_Display = "Bain de pieds", Prli_Order = 2 });
                dc.PrescriptionLine.Add(new PrescriptionLine { Prli_ID = NewID(), Prli_HeaderID = header, Prli_Display = "Crème hydratante", Prli_Order = 1 });
                dc.SaveChanges();
            }

            Assert.Equal(new[] { "Soins", "Semelles" }, PodosatDataProvider.GetPrescriptionHeaders(agency).Select(ro => ro.Prhe_Display));
            Assert.Equal(new[] { "Crème hydratante", "Bain de pieds" }, PodosatDataProvider.GetPrescriptionLines(header).Select(ro => ro.Prli_Display));
        }

        [Fact]
        public void PrescriptionsOfTheAppointmentAreListedOldestFirst()
        {
            Database.Open().Dispose();
            string appo = NewID();
            // "second" is written first but is 4 minutes later, so the listing sorts by
            // Prsc_CreatedDate rather than insertion.
            Write(appo, "second", 5);
            Write(appo, "first", 1);
            Write(NewID(), "other appointment");

            Assert.Equal(new[] { "first", "second" }, PodosatDataProvider.GetPrescriptionsOfAppointment(appo).Select(ro => ro.Prsc_Text));
        }

        [Fact]
        public void HistoryHoldsThePatientsOtherAppointmentsWithPrescriptionsLatestFirst()
        {
            string patient = NewID(), current = NewID(), older = NewID(), recent = NewID(), empty = NewID(), deleted = NewID(), otherPatient = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Appointment.Add(new Appointment { Appo_ID = current, Appo_PatientID = patient, Appo_StartDate = new DateTime(2024, 5, 1) });
                dc.Appointment.Add(new Appointment { Appo_ID = older, Appo_PatientID = patient, Appo_StartDate = new DateTime(2023, 1, 1) });
                dc.Appointment.Add(new Appointment { Appo_ID = recent, Appo_PatientID = patient, Appo_StartDate = new DateTime(2024, 2, 1) });
                dc.Appointment.Add(new Appointment { Appo_ID = empty, Appo_PatientID = patient, Appo_StartDate = new DateTime(2024, 3, 1) });
                // Has prescriptions but is marked deleted, so it must stay out of the history.
                dc.Appointment.Add(new Appointment { Appo_ID = deleted, Appo_PatientID = patient, Appo_StartDate = new DateTime(2024, 4, 1), Appo_Deleted = DateTime.Now });
                dc.Appointment.Add(new Appointment { Appo_ID = otherPatient, Appo_PatientID = NewID(), Appo_StartDate = new DateTime(2024, 4, 1) });
                dc.SaveChanges();
            }
            foreach (string appo in new[] { current, older, recent, deleted, otherPatient })
                Write(appo, "x");

            // Left out: the current appointment, the one with no prescription, the deleted one and
            // the other patient's; recent (2024) comes before older (2023).
            Assert.Equal(new[] { recent, older }, PodosatDataProvider.GetPrescriptionHistory(patient, current).Select(ro => ro.Appo_ID));
        }

        [Fact]
        public void ResetRemovesOnlyTheAppointmentsPrescriptions()
        {
            Database.Open().Dispose();
            string appo = NewID(), other = NewID();
            Write(appo, "a");
            Write(appo, "b");
            Write(other, "kept");

            // Deletes only this appointment's rows; the other appointment's prescription is
            // checked as still there.
            PodosatDataProvider.ResetPrescription(appo);

            Assert.Empty(PodosatDataProvider.GetPrescriptionsOfAppointment(appo));
            Assert.Equal("kept", PodosatDataProvider.GetPrescriptionsOfAppointment(other).Single().Prsc_Text);
        }
    }
}
