/*
 * Tests of the patient record data calls in PodosatDataProvider: appointments, patient views and
 * soft deletion, events, medical team, pathologies, reminders, cities and anamnesis headings. Each
 * test keys its rows by new IDs from NewID and asserts only on those rows. Several tests save the
 * same records twice to check that a second save updates or replaces what the first one wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Filters;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>
    /// Each fact seeds what it needs, calls the provider as the named screens do, and reads the
    /// result back through the provider.
    /// </summary>
    public class NorbeTroTests
    {
        [Fact]
        public void ConsultationsSaveListAndDeleteThePatientsAppointments()
        {
            string patient = NewID(), prac = NewID(), type = NewID(), appo = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Practitioner.Add(new Practitioner { Prac_ID = prac, Prac_FullName = "Paul Durand" });
                dc.AppointmentType.Add(new AppointmentType { Apty_ID = type, Apty_Label = "Bilan", Apty_Duration = 30 });
                dc.SaveChanges();
            }
            // The reason's default duration travels in the item's Tag (cmbMotif_SelectionChanged).
            Assert.Equal("30", PodosatDataProvider.GetAppoinmentTypes("FR").First(ro => ro.Value == type).Tag);

            DateTime start = new DateTime(2024, 5, 2, 14, 35, 0);
            Appointment a = new Appointment { Appo_ID = appo, Appo_PatientID = patient, Appo_PracticionnerID = prac, Appo_TypeID = type, Appo_StartDate = start, Appo_Duration = 30, Appo_Room = "room1" };
            // A second SaveAppointment with the same Appo_ID updates the record, adding the
            // subject, and still reports "success".
            Assert.Equal("success", PodosatDataProvider.SaveAppointment(a, "FR"));
            a.Appo_Subject = "douleurs";
            Assert.Equal("success", PodosatDataProvider.SaveAppointment(a, "FR"));
            // A second appointment, a week later and without practitioner or type, gives the
            // patient two appointments.
            PodosatDataProvider.SaveAppointment(new Appointment { Appo_ID = NewID(), Appo_PatientID = patient, Appo_StartDate = start.AddDays(7) }, "FR");

            List<AppointmentVM> list = PodosatDataProvider.GetAppointments(new AppointmentFilter { PatientId = patient, Language = "FR" });
            Assert.Equal(2, list.Count);
            // The list comes back latest start first, so the appointment from the week after is at
            // index 0.
            Assert.Equal(start.AddDays(7), list[0].Appo_StartDate);
            AppointmentVM saved = list[1];
            // The view resolves the type's label as the motif and the practitioner's full name.
            Assert.Equal(("Bilan", "Paul Durand", "douleurs"), (saved.Appo_Motif, saved.Practitioner, saved.Appo_Subject));
            Assert.Equal("room1", PodosatDataProvider.GetAppointmentByID(appo).Appo_Room);

            // Deleting one appointment leaves the other in the patient's list.
            PodosatDataProvider.DeleteAppointment(PodosatDataProvider.GetAppointmentByID(appo), "FR");
            Assert.Single(PodosatDataProvider.GetAppointments(new AppointmentFilter { PatientId = patient, Language = "FR" }));
        }

        [Fact]
        public void AppointmentSaveReportsItsErrorAndDeleteOfNoneDoesNothing()
        {
            // An appointment with no Appo_ID cannot be saved. The call returns a non-empty error
            // message instead of throwing.
            string message = PodosatDataProvider.SaveAppointment(new Appointment { Appo_PatientID = NewID() }, "FR");
            Assert.NotEqual("success", message);
            Assert.False(string.IsNullOrEmpty(message));
            // Deleting a null appointment is expected to return without throwing.
            PodosatDataProvider.DeleteAppointment(null, "FR");
        }

        [Fact]
        public void PatientViewReadsTheRecordWithItsCaptionsAndDeleteHidesIt()
        {
            string patient = NewID(), city = NewID(), last = "Zorglub" + NewID().Substring(0, 8);
            using (Podosat7Entities dc = Database.Open())
            {
                // The gender code is unique per test, so its FR caption is the only one that can
                // match.
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = NewID(), Capt_Family = "Pati_Gender", Capt_Code = "F-" + patient, Capt_FR = "Femme" });
                dc.City.Add(new City { City_ID = city, City_Name = "Lyon", City_PostCode = "69001" });
                dc.SaveChanges();
            }
            PodosatDataProvider.SavePatient(new Patient { Pati_ID = patient, Pati_FirstName = "Anne", Pati_LastName = last, Pati_FullName = "Anne " + last, Pati_Gender = "F-" + patient, Pati_CityID = city, Pati_BirthDate = new DateTime(1980, 6, 15), Pati_IMC = "22.5" }, "FR");

            VPatient view = PodosatDataProvider.GetVPatientByID(patient, "FR");
            // The view resolves the gender caption and the city name. Pati_UsedName is expected to
            // equal the saved full name.
            Assert.Equal(("Femme", "Lyon", "Anne " + last, "22.5"), (view.Gender, view.City_Name, view.Pati_UsedName, view.Pati_IMC));
            Assert.Single(PodosatDataProvider.GetPatientsByFilter(last));

            PodosatDataProvider.UpdatePatientValidationDate(patient, "validator");
            Assert.Equal("validator", PodosatDataProvider.GetPatientByID(patient).Pati_ValidatedBy);

            // DeletePatient sets Pati_Deleted rather than removing the row. The filter search then
            // stops finding the patient.
            PodosatDataProvider.DeletePatient(patient, "someone");
            Assert.NotNull(PodosatDataProvider.GetPatientByID(patient).Pati_Deleted);
            Assert.Empty(PodosatDataProvider.GetPatientsByFilter(last));
        }

        [Fact]
        public void PatientEventsAreInsertedThenUpdated()
        {
            string patient = NewID();
            PatientEvents e = new PatientEvents { Event_PatientID = patient, Event_Year = 2019, Event_Type = "surgery", Event_Name = "Hallux valgus" };
            // InsertEvent fills Event_ID on the object passed in, which UpdateEvent then uses to
            // update the same record.
            PodosatDataProvider.InsertEvent(e);
            Assert.NotNull(e.Event_ID);

            e.Event_DocumentPath = "report.pdf";
            PodosatDataProvider.UpdateEvent(e);
            PatientEvents stored = PodosatDataProvider.GetEventsOfPatient(patient).Single();
            Assert.Equal((e.Event_ID, 2019, "Hallux valgus", "report.pdf"), (stored.Event_ID, stored.Event_Year.Value, stored.Event_Name, stored.Event_DocumentPath));
        }

        [Fact]
        public void MedicalTeamIsReplacedByTheRowsSaved()
        {
            string patient = NewID(), doctor = NewID(), nurse = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Prescriber.Add(new Prescriber { Pres_ID = doctor, Pres_FullName = "Dr A" });
                dc.Prescriber.Add(new Prescriber { Pres_ID = nurse, Pres_FullName = "Dr B" });
                dc.SaveChanges();
            }
            // The first save makes the doctor the only member. The second save is expected to
            // replace the team, not add to it.
            PodosatDataProvider.AssociatePrescribers(patient, new List<VPrescriber> { new VPrescriber { Pres_ID = doctor, TypeCode = "gp" } }, "");
            // A second save makes the team what the rows say: a new member, the referring doctor, and an empty row left out.
            PodosatDataProvider.AssociatePrescribers(patient, new List<VPrescriber> { new VPrescriber { Pres_ID = nurse, TypeCode = "kine" }, new VPrescriber { Pres_ID = doctor, TypeCode = "gp" }, null, new VPrescriber() }, doctor);

            // The null row and the empty VPrescriber are left out. Only the prescriber whose ID
            // was passed as the last argument is flagged MainDoctor. The expected order differs
            // from the order the rows were saved in.
            var team = PodosatDataProvider.GetMedicalTeamOfPatient(patient, "FR");
            Assert.Equal(new[] { ("Dr A", "gp", true), ("Dr B", "kine", false) }, team.Select(ro => (ro.FullName, ro.TypeCode, ro.MainDoctor)));
        }

        [Fact]
        public void PathologiesOfThePatientAreTheListSaved()
        {
            string patient = NewID(), p1 = NewID(), p2 = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Pathology.Add(new Pathology { Path_ID = p1, Path_Name = "Diabète" });
                dc.Pathology.Add(new Pathology { Path_ID = p2, Path_Name = "Arthrose" });
                dc.SaveChanges();
            }
            PodosatDataProvider.AssociatePathologies(patient, new List<string> { p1, p2 });
            // The second call replaces the first list, and the repeated p2 yields a single link.
            PodosatDataProvider.AssociatePathologies(patient, new List<string> { p2, p2 });
            Assert.Equal(new[] { p2 }, PodosatDataProvider.GetPathologiesOfPatient(patient).Select(ro => ro.Path_ID));
        }

        [Fact]
        public void RemindersOfThePatientComeInDateOrder()
        {
            string patient = NewID();
            // Reminders are added latest date first but come back in ascending date order. The
            // creator and patient arguments are stored on each one.
            PodosatDataProvider.AddReminderToPatient(new Reminder { Remi_Date = new DateTime(2025, 2, 1), Remi_Message = "later" }, patient, "prac");
            PodosatDataProvider.AddReminderToPatient(new Reminder { Remi_Date = new DateTime(2025, 1, 1), Remi_Message = "sooner" }, patient, "prac");
            var reminders = PodosatDataProvider.GetRemindersOfPatient(patient);
            Assert.Equal(new[] { "sooner", "later" }, reminders.Select(ro => ro.Remi_Message));
            Assert.All(reminders, ro => Assert.Equal(("prac", patient), (ro.Remi_CreatedBy, ro.Remi_PatientID)));
        }

        [Fact]
        public void CitiesAreFoundByPostCodeOrNameWithTheirPostCode()
        {
            // A random six-digit post code and a Guid-based name keep this city apart from any
            // other.
            string code = new Random().Next(100000, 999999).ToString(), name = "Qx" + NewID().Substring(0, 6);
            PodosatDataProvider.InsertCity(new City { City_ID = NewID(), City_Name = name, City_PostCode = code });
            // The first four digits of the code are enough to find the city. Tag holds the post
            // code and CombinedValue is the name followed by the code in parentheses.
            CustomItem byCode = PodosatDataProvider.GetCitiesByPostcode(code.Substring(0, 4)).Single(ro => ro.Display == name);
            Assert.Equal((code, name + " (" + code + ")"), (byCode.Tag, byCode.CombinedValue));
            // An upper-cased name is expected to find the city too.
            Assert.Equal(code, PodosatDataProvider.GetCitiesByName(name.ToUpper()).Single().Tag);
        }

        [Fact]
        public void AnamnesisLeavesOutTheHeadingsHiddenForTheProfile()
        {
            string hiding = NewID(), showing = NewID();
            Database.Open().Dispose();
            InterrogatoryHeader header = new InterrogatoryHeader { Inhe_ID = NewID(), Inhe_Code = NewID().Substring(0, 10), Inhe_Text = "Sport", Inhe_CreatedBy = "u" };
            // The heading is inserted while the "showing" profile is passed.
            PodosatDataProvider.InsertInterrogatoryHeader(header, showing);
            // The settings' box unticked for one profile (Personnalisation's InterrogatoryHeaderLine_Checked).
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_Name = header.Inhe_ID, Param_ProfilID = hiding, Param_Value = false.ToString() }, "u");

            Assert.DoesNotContain(header.Inhe_ID, PodosatDataProvider.GetInterrogatoryHeaders(hiding).Select(ro => ro.Inhe_ID));
            Assert.Contains(header.Inhe_ID, PodosatDataProvider.GetInterrogatoryHeaders(showing).Select(ro => ro.Inhe_ID));
        }
    }
}
