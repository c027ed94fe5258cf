/*
 * These tests cover the provider and helper calls behind the printing and merge side: the
 * consultation list and its search column, field captions by family and language, and resource
 * properties read in the current language. They also cover interrogatory headings by agency and
 * the merge field values built for a patient, an appointment and a practitioner. Each test writes
 * its rows straight through a Podosat7Entities context with new GUIDs, or with unique family names
 * and last names. It then filters every result down to those rows, because the database is shared.
 * Tools.CurrentLanguage is static, so the test that changes it puts it back in a finally block.
 */
using System;
using System.Linq;
using P7DataCenter;
using PodosatControls;
using SelsaTo.Core;
using Xunit;

namespace Tests
{
    public class SelsaToTests
    {
        /// <summary>A patient with two appointments of type "Bilan" (one today, one 10 days ago) and a deleted one today.</summary>
        private static (string patientID, string today, string older, string deleted) AddPatientWithAppointments(string lastName)
        {
            // New GUIDs for the patient, the appointment type and each appointment keep these rows
            // apart from those of other tests.
            string patientID = Guid.NewGuid().ToString(), typeID = Guid.NewGuid().ToString();
            string today = Guid.NewGuid().ToString(), older = Guid.NewGuid().ToString(), deleted = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Patient.Add(new Patient { Pati_ID = patientID, Pati_FirstName = "Jeanne", Pati_LastName = lastName, Pati_FullName = lastName + " Jeanne", Pati_BirthDate = new DateTime(1970, 3, 4) });
                dc.AppointmentType.Add(new AppointmentType { Apty_ID = typeID, Apty_Label = "Bilan" });
                dc.Appointment.Add(new Appointment { Appo_ID = today, Appo_PatientID = patientID, Appo_TypeID = typeID, Appo_StartDate = DateTime.Today.AddHours(10) });
                dc.Appointment.Add(new Appointment { Appo_ID = older, Appo_PatientID = patientID, Appo_TypeID = typeID, Appo_StartDate = DateTime.Today.AddDays(-10).AddHours(9) });
                // This appointment is today at 11:00 but is marked through Appo_Deleted, so it
                // must not appear in a consultation list.
                dc.Appointment.Add(new Appointment { Appo_ID = deleted, Appo_PatientID = patientID, Appo_TypeID = typeID, Appo_StartDate = DateTime.Today.AddHours(11), Appo_Deleted = DateTime.Now });
                dc.SaveChanges();
            }
            return (patientID, today, older, deleted);
        }

        [Fact]
        public void ConsultationsAreListedFromTheDateLatestFirstAndSearchedByPatientOrReason()
        {
            // Six hex characters of a GUID make the last name unique, so the search assertions
            // match only this patient.
            string lastName = "Dupont" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var ids = AddPatientWithAppointments(lastName);

            // The list is filtered to this patient, since the shared database holds the
            // consultations of other tests.
            var fromToday = PodosatDataProvider.GetConsultationsFrom(DateTime.Today).Where(ro => ro.PatientID == ids.patientID).ToList();
            // From today, only the 10:00 appointment is left. The older one starts before the
            // date, and the deleted one is left out.
            Assert.Equal(new[] { ids.today }, fromToday.Select(ro => ro.AppointmentID));
            // The consultation text is the type label, " - ", then the start as day/month/year and
            // time. It is built with string.Format here so that the day is the day of the run.
            Assert.Equal("Bilan - " + string.Format("{0:dd/MM/yyyy} 10:00", DateTime.Today), fromToday[0].Consultation);
            Assert.Equal(lastName + " Jeanne", fromToday[0].Patient);

            var fromLastMonth = PodosatDataProvider.GetConsultationsFrom(DateTime.Today.AddDays(-30)).Where(ro => ro.PatientID == ids.patientID).ToList();
            // From 30 days back, both live appointments appear, today's first and then the one
            // from 10 days before.
            Assert.Equal(new[] { ids.today, ids.older }, fromLastMonth.Select(ro => ro.AppointmentID));

            // ImpressonMain's search: the lowered search text within the lowered search column, patient or reason.
            Assert.All(fromLastMonth, ro => Assert.Contains(lastName.ToLower(), ro.SearchColumn.ToLower()));
            // The same column also holds the reason, so one search column can match either the
            // patient or the appointment type.
            Assert.All(fromLastMonth, ro => Assert.Contains("bilan", ro.SearchColumn.ToLower()));
        }

        [Fact]
        public void FieldCaptionsOfAFamilyComeInOrderWithTheirTextInTheLanguage()
        {
            // A new family name makes the query see only the three captions added below.
            string family = "DC_Test" + Guid.NewGuid().ToString("N");
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "PatientLastName", Capt_Order = 2, Capt_FR = "Nom", Capt_EN = "Last name" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "PatientFirstName", Capt_Order = 1, Capt_FR = "Prénom" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "Old", Capt_Order = 3, Capt_FR = "Ancien", Capt_Deleted = DateTime.Now });
                dc.SaveChanges();
            }

            var captions = PodosatDataProvider.GetCaptionsByFamily("EN", family);
            // The captions come sorted by Capt_Order, giving 1 then 2, and the deleted one with
            // order 3 is left out.
            Assert.Equal(new[] { "PatientFirstName", "PatientLastName" }, captions.Select(ro => ro.Code));
            Assert.All(captions, ro => Assert.Equal(family, ro.Family));
            // No English text: the code stands.
            Assert.Equal(new[] { "PatientFirstName", "Last name" }, captions.Select(ro => ro.Display));
        }

        [Fact]
        public void ResourcesReadTheirCaptionInTheLanguageAtWork()
        {
            string title = "Fusion " + Guid.NewGuid().ToString("N");
            using (Podosat7Entities dc = Database.Open())
            {
                // Older rows for this family and code are removed first, so the resource reads
                // this test's caption and not one left by an earlier run.
                dc.CustomCaption.RemoveRange(dc.CustomCaption.Where(ro => ro.Capt_Family == "captions" && ro.Capt_Code == "MERGE_WAIT_DLG_TITLE"));
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = "captions", Capt_Code = "MERGE_WAIT_DLG_TITLE", Capt_FR = title, Capt_EN = "Merging" });
                dc.SaveChanges();
            }

            // The current language is kept here and restored in the finally block, so that other
            // tests are not run in the language set below.
            string language = Tools.CurrentLanguage;
            try
            {
                Tools.CurrentLanguage = "FR";
                // The same property gives the French text or the English text depending on
                // Tools.CurrentLanguage at the moment it is read.
                Assert.Equal(title, Resources.MERGE_WAIT_DLG_TITLE);
                Tools.CurrentLanguage = "EN";
                Assert.Equal("Merging", Resources.MERGE_WAIT_DLG_TITLE);
                // The code is looked up in its own family: a practitioner field has none here, its code stands.
                Assert.Equal("PractCity", Resources.PractCity);
                // Some properties look up another code than their name.
                Assert.Equal("tbInterrogatory", Resources.Interrogation);
            }
            finally
            {
                Tools.CurrentLanguage = language;
            }
        }

        [Fact]
        public void InterrogatoryFieldsAreThoseOfTheAgencyInTheirOrder()
        {
            // A second agency with its own heading shows that only the asked agency's headings are
            // returned.
            string agency = Guid.NewGuid().ToString(), other = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.InterrogatoryHeader.Add(new InterrogatoryHeader { Inhe_ID = Guid.NewGuid().ToString(), Inhe_AgencyID = agency, Inhe_Text = "Douleurs", Inhe_Order = 2 });
                dc.InterrogatoryHeader.Add(new InterrogatoryHeader { Inhe_ID = Guid.NewGuid().ToString(), Inhe_AgencyID = agency, Inhe_Text = "Antécédents", Inhe_Order = 1 });
                dc.InterrogatoryHeader.Add(new InterrogatoryHeader { Inhe_ID = Guid.NewGuid().ToString(), Inhe_AgencyID = agency, Inhe_Text = "Supprimé", Inhe_Order = 0, Inhe_Deleted = DateTime.Now });
                dc.InterrogatoryHeader.Add(new InterrogatoryHeader { Inhe_ID = Guid.NewGuid().ToString(), Inhe_AgencyID = other, Inhe_Text = "Ailleurs", Inhe_Order = 0 });
                dc.SaveChanges();
            }

            // Sorted by Inhe_Order, the headings come as order 1 then 2. The deleted heading with
            // order 0 would otherwise come first.
            Assert.Equal(new[] { "Antécédents", "Douleurs" }, PodosatDataProvider.GetInterrogatoryFields(agency).Select(ro => ro.Inhe_Text));
        }

        [Fact]
        public void MergeFieldsTakeTheColumnsCaptionsAndAnswersOfPatientAppointmentAndPractitioners()
        {
            // The gender code is made unique through the patient ID, so its caption in the
            // Pati_Gender family matches only this patient.
            string patientID = Guid.NewGuid().ToString(), cityID = Guid.NewGuid().ToString(), gender = "F-" + patientID, headerID = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.City.Add(new City { City_ID = cityID, City_Name = "Lyon" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = "Pati_Gender", Capt_Code = gender, Capt_FR = "Femme" });
                dc.Patient.Add(new Patient { Pati_ID = patientID, Pati_FirstName = "Jeanne", Pati_LastName = "Martin", Pati_BirthDate = new DateTime(1970, 3, 4), Pati_Height = 1.68m, Pati_CityID = cityID, Pati_Gender = gender });
                // The agreement number of a prescriber is where the old-version import puts it (Pres_IDNumber), as a practitioner's.
                dc.Prescriber.Add(new Prescriber { Pres_ID = cityID, Pres_FullName = "Dr Roux", Pres_IDNumber = "691234567", Pres_ADELI = "ADELI" });
                // Papr_MainDoctor marks this prescriber as the one expected in the Dr1 fields.
                dc.PatientPrescriber.Add(new PatientPrescriber { Papr_ID = cityID, Papr_PatientID = patientID, Papr_PrescriberID = cityID, Papr_MainDoctor = true });
                dc.SaveChanges();
            }
            // The fixed start gives the appointment date that is expected in PatientRDVDate.
            string appointmentID = TestData.NewAppointment(patientID, new DateTime(2024, 5, 6, 14, 30, 0));
            // As the anamnesis stores an answer under a heading (InterrogatoryAcordionRow).
            PodosatDataProvider.SaveInterrogatoryAnswer(appointmentID, headerID, "Douleur au talon", "prac");
            // As the configurator reads them (ImpressionConfigurator's constructor) and merges (Merge).
            VAppointment appointment = PodosatDataProvider.GetVAppointmentByID(appointmentID);
            // The patient is read in French, which is the language in which the gender caption was
            // stored.
            VPatient patient = PodosatDataProvider.GetVPatientByID(appointment.Appo_PatientID, "FR");
            Practitioner atWork = new Practitioner { Prac_FirstName = "Paul", Prac_LastName = "Durand" };

            // Build returns values keyed by field name, which the assertions read one by one.
            var values = MergeFieldValues.Build(patient, appointment, atWork, null, "FR");

            Assert.Equal("Jeanne", values["PatientFirstName"]);
            Assert.Equal("04/03/1970", values["PatientBirthDate"]);
            Assert.Equal("06/05/2024", values["PatientRDVDate"]);
            Assert.Equal("Durand", values["PractLastName"]);
            // The expected height goes through decimal.ToString, so it is formatted in the current
            // culture, as the built value is.
            Assert.Equal(1.68m.ToString(), values["PatientHeight"]);
            Assert.Equal("Lyon", values["PatientCity"]);
            // The gender field holds the caption found for the patient's gender code, not the code
            // itself.
            Assert.Equal("Femme", values["PatientGender"]);
            // Each interrogatory answer is keyed by "INTER_" followed by its heading ID.
            Assert.Equal("Douleur au talon", values["INTER_" + headerID]);
            // The Dr1 agreement field takes Pres_IDNumber and not Pres_ADELI.
            Assert.Equal(("Dr Roux", "691234567"), (values["Dr1FullName"], values["Dr1Agreemenet"]));
            // An empty column, and an appointment without a practitioner or a second prescriber, give empty fields.
            Assert.Equal("", values["PatientAddress"]);
            Assert.Equal("", values["PractOfRDVLastName"]);
            Assert.Equal("", values["Dr2FullName"]);
            // An unknown appointment or patient reads as none.
            Assert.Null(PodosatDataProvider.GetVAppointmentByID(Guid.NewGuid().ToString()));
            // Both lookups give null for an unknown ID rather than throwing.
            Assert.Null(PodosatDataProvider.GetVPatientByID(Guid.NewGuid().ToString(), "FR"));
        }
    }
}
