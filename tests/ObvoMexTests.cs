/*
 * Exercises the data calls behind the settings pages against a database opened through
 * Database.Open. Each test builds its own rows under fresh IDs from NewID, so the assertions can
 * single out that test's data even when a query reads the whole table. Most tests write through
 * PodosatDataProvider and read the result back through it. A few seed rows directly on the
 * Podosat7Entities context first. The multi-site test runs a full round trip: it gathers the
 * export lists for one patient and passes them through Json.NET text, then deletes the source rows
 * and imports them for a receiving practitioner, checking the rows and their new owners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using P7DataCenter;
using P7DataCenter.Helpers;
using P7DataCenter.MultiSiteExport;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The settings pages' data calls: account, practitioners, prescribers, personalisation, translations, multi-site export and import.</summary>
    public class ObvoMexTests
    {
        [Fact]
        public void SavePractitionerAddsThenUpdatesAndTheAdminListHidesDeleted()
        {
            string agency = NewID();
            Database.Open().Dispose();
            // The password is hashed before the first save, and the stored value is later compared
            // with that same hash form, so SavePractitioner must store the field as given.
            Practitioner p = new Practitioner { Prac_ID = NewID(), Prac_AgencyID = agency, Prac_FirstName = "Anne", Prac_LastName = "Durand", Prac_Password = PasswordEncyripter.CalculateMD5Hash("secret") };
            PodosatDataProvider.SavePractitioner(p);
            p.Prac_LastName = "Martin";
            // The second save of the same object must update the row found by Prac_ID; if it added
            // a row, the admin list below would hold the ID twice.
            PodosatDataProvider.SavePractitioner(p);

            Practitioner stored = PodosatDataProvider.GetPractitionerByID(p.Prac_ID);
            Assert.Equal("Martin", stored.Prac_LastName);
            // The same MD5 form as the accounts that the synchroniser imports.
            Assert.Equal("5EF50BDFAEBA5BE9DABDC9804099A663", stored.Prac_Password);
            // The admin list is filtered by agency, and the fresh agency ID limits it to this one
            // practitioner.
            Assert.Equal(new[] { p.Prac_ID }, PodosatDataProvider.GetPractitionersForAdmin(agency).Select(ro => ro.Prac_ID));

            // Deletion is a flag written through the same save call; the admin list then leaves
            // the row out.
            p.Prac_Deleted = true;
            PodosatDataProvider.SavePractitioner(p);
            Assert.Empty(PodosatDataProvider.GetPractitionersForAdmin(agency));
        }

        [Fact]
        public void CaptionIsFoundWhateverTheCaseOfFamilyAndCode()
        {
            string code = NewID();
            // The caption is stored with family "speciality" and the code as generated. The lookup
            // below passes a capitalised family and an upper-cased code, so a case-sensitive
            // comparison would miss the row.
            Add(new CustomCaption { Capt_ID = NewID(), Capt_Family = "speciality", Capt_Code = code, Capt_FR = "Podologue" });
            // MyAccount reads the family "Speciality" that the others write as "speciality".
            Assert.Equal("Podologue", PodosatDataProvider.GetCaptionByFamilyAndCode("FR", "Speciality", code.ToUpper()));
        }

        [Fact]
        public void SavePrescriberAddsThenUpdatesAndTheAdminListHidesDeleted()
        {
            string agency = NewID();
            Database.Open().Dispose();
            // RPPS goes from 1 to 2 between the two saves. Reading 2 back, with a single admin
            // row, shows that the second save updated in place.
            Prescriber p = new Prescriber { Pres_ID = NewID(), Pres_AgencyID = agency, Pres_FirstName = "Jean", Pres_LastName = "Petit", Pres_RPPS = "1" };
            PodosatDataProvider.SavePrescriber(p);
            p.Pres_RPPS = "2";
            PodosatDataProvider.SavePrescriber(p);

            Assert.Equal("2", PodosatDataProvider.GetPrescriberByIDAdmin(p.Pres_ID).Pres_RPPS);
            Assert.Single(PodosatDataProvider.GetPrescribersForAdmin(agency));
            p.Pres_Deleted = true;
            PodosatDataProvider.SavePrescriber(p);
            Assert.Empty(PodosatDataProvider.GetPrescribersForAdmin(agency));
            // GetPrescriberByIDAdmin still returns the flagged row, so a deleted prescriber stays
            // readable by ID while the admin list hides it.
            Assert.NotNull(PodosatDataProvider.GetPrescriberByIDAdmin(p.Pres_ID));
        }

        [Fact]
        public void HeaderAndFooterTextsAreKeptPerPractitionerAndZone()
        {
            string prac = NewID();
            Database.Open().Dispose();
            // A practitioner and zone with nothing saved read back as an empty string, not null.
            Assert.Equal("", PodosatDataProvider.GetTemplateStaticContent(prac, "header-left"));
            PodosatDataProvider.SaveTemplateStaticContent(prac, "header-left", "<p>A</p>");
            // A second save to the same zone replaces its text, and a different zone is kept
            // apart.
            PodosatDataProvider.SaveTemplateStaticContent(prac, "header-left", "<p>B</p>");
            PodosatDataProvider.SaveTemplateStaticContent(prac, "footer-left", "<p>C</p>");

            Assert.Equal("<p>B</p>", PodosatDataProvider.GetTemplateStaticContent(prac, "header-left"));
            Assert.Equal("<p>C</p>", PodosatDataProvider.GetTemplateStaticContent(prac, "footer-left"));
            // Texts are keyed by practitioner as well as zone: a new practitioner ID sees nothing,
            // even for a zone already saved by another.
            Assert.Equal("", PodosatDataProvider.GetTemplateStaticContent(NewID(), "header-left"));
        }

        [Fact]
        public void InsertOrUpdateParameterKeepsOneValuePerProfileAndName()
        {
            string profil = NewID();
            Database.Open().Dispose();
            // The second call has no Param_ID, so it must find the existing row by profile and
            // name. The Single below fails if it added a row, and Param_UpdatedBy must show the
            // caller name from the later call.
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ID = NewID(), Param_ProfilID = profil, Param_Name = "ReportHeaderType", Param_Value = "individuel" }, "u");
            // The pages send parameters without an ID, too.
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ProfilID = profil, Param_Name = "ReportHeaderType", Param_Value = "cabinet" }, "u2");

            Assert.Equal("cabinet", PodosatDataProvider.GetParameterByProfil(profil, "ReportHeaderType").Param_Value);
            using (Podosat7Entities dc = Database.Open())
            {
                Assert.Equal("u2", dc.Parameter.Single(ro => ro.Param_ProfilID == profil).Param_UpdatedBy);
            }
        }

        [Fact]
        public void ProfilesAreTheCaptionsThenThePractitionersProfiles()
        {
            string captionProfil = "p-" + NewID(), pracProfil = "q-" + NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = NewID(), Capt_Family = "profils", Capt_Code = captionProfil, Capt_FR = "Secrétaire" });
                dc.Practitioner.Add(new Practitioner { Prac_ID = NewID(), Prac_ProfilID = pracProfil });
                // One practitioner uses a profile that has no caption. The other uses the
                // caption's own profile, which the list must not repeat, because Single fails on a
                // duplicate.
                dc.Practitioner.Add(new Practitioner { Prac_ID = NewID(), Prac_ProfilID = captionProfil });
                dc.SaveChanges();
            }

            // GetProfilList reads every profile, so the checks pick out only this test's IDs. A
            // profile without a caption shows its raw ID as Display.
            List<P7DataCenter.Models.ProfilVM> profils = PodosatDataProvider.GetProfilList("FR");
            Assert.Equal("Secrétaire", profils.Single(ro => ro.ID == captionProfil).Display);
            Assert.Equal(pracProfil, profils.Single(ro => ro.ID == pracProfil).Display);
        }

        [Fact]
        public void NewInterrogatoryHeaderIsShownToItsProfileAndItsItemsComeInOrder()
        {
            string code = NewID().Substring(0, 10), profil = NewID();
            Database.Open().Dispose();
            InterrogatoryHeader header = new InterrogatoryHeader { Inhe_ID = NewID(), Inhe_Code = code, Inhe_Text = "Sport", Inhe_CreatedBy = "u" };
            // Inserting a header for a profile also stores a parameter named by the header ID with
            // the value True for that profile, as checked below.
            PodosatDataProvider.InsertInterrogatoryHeader(header, profil);
            PodosatDataProvider.InsertInterrogatoryChild(new InterrogatoryChild { Inch_ID = NewID(), Inch_HeaderID = header.Inhe_ID, Inch_Label = "Course", Inch_Order = 2 });
            // Tennis has order 1 but is inserted last. The expected Tennis-then-Course result
            // therefore shows that the read sorts by Inch_Order and not by insertion.
            PodosatDataProvider.InsertInterrogatoryChild(new InterrogatoryChild { Inch_ID = NewID(), Inch_HeaderID = header.Inhe_ID, Inch_Label = "Tennis", Inch_Order = 1 });

            Assert.Equal("True", PodosatDataProvider.GetParameterByProfil(profil, header.Inhe_ID).Param_Value);
            Assert.Equal(header.Inhe_ID, PodosatDataProvider.GetInterrogatoryHeaderByCode(code).Inhe_ID);
            Assert.Equal(new[] { "Tennis", "Course" }, PodosatDataProvider.GetInterrogatoryChildrenByCode(code).Select(ro => ro.Inch_Label));
            // An unknown code gives an empty list rather than null.
            Assert.Empty(PodosatDataProvider.GetInterrogatoryChildrenByCode(NewID()));
        }

        [Fact]
        public void CaptionLinesAddToTheFamilyAndListAlphabetically()
        {
            string family = "fam-" + NewID();
            Database.Open().Dispose();
            // An empty code makes SaveCaptionText add a new line to the family, so these two calls
            // give two lines.
            PodosatDataProvider.SaveCaptionText(family, "", "FR", "Vélo");
            PodosatDataProvider.SaveCaptionText(family, "", "FR", "Course");
            // Passing an existing code updates that line instead of adding one. The expected final
            // list is Course and Natation, so this test relies on GetCaptionsByFamily returning
            // the Vélo line first.
            string code = PodosatDataProvider.GetCaptionsByFamily(family).First().Capt_Code;
            PodosatDataProvider.SaveCaptionText(family, code, "FR", "Natation");

            // The lines are sorted by their FR text, so Course comes before Natation.
            Assert.Equal(new[] { "Course", "Natation" }, PodosatDataProvider.GetCaptionsByFamilyAlphabetique(family, "FR").Select(ro => ro.Capt_FR));
        }

        [Fact]
        public void TranslationSearchFindsAnyLanguageInAnyCaseAndUpdateCaptionStores()
        {
            // A "zq" prefix plus eight ID characters gives a search word that the Assert.Single
            // below expects to find in this caption only.
            string word = "zq" + NewID().Substring(0, 8);
            // The word is stored upper-cased and only in the German text, then searched in lower
            // case. The search must therefore look across the language columns and ignore case.
            CustomCaption caption = new CustomCaption { Capt_ID = NewID(), Capt_Family = "f", Capt_Code = "c", Capt_DE = "Das " + word.ToUpper() };
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(caption);
                dc.SaveChanges();
            }

            CustomCaption found = Assert.Single(PodosatDataProvider.GetCaptionsByText(word));
            found.Capt_EN = "Translated";
            // UpdateCaption stores the entity returned by the search, and the second search reads
            // the new English text back.
            PodosatDataProvider.UpdateCaption(found);
            Assert.Equal("Translated", PodosatDataProvider.GetCaptionsByText(word).Single().Capt_EN);
        }

        [Fact]
        public void PatientSearchMatchesEitherNameOrderAndSkipsDeleted()
        {
            string name = "Nm" + NewID().Substring(0, 8);
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Patient.Add(new Patient { Pati_ID = NewID(), Pati_FirstName = "Lucie", Pati_LastName = name, Pati_BirthDate = new DateTime(1980, 5, 2) });
                // This patient shares the last name but carries a deletion time, so the single
                // result shows that deleted patients are skipped.
                dc.Patient.Add(new Patient { Pati_ID = NewID(), Pati_FirstName = "Old", Pati_LastName = name, Pati_Deleted = DateTime.Now });
                dc.SaveChanges();
            }

            // The filter gives the first name in lower case, then the upper-cased last name, so
            // the match must ignore case.
            var found = Assert.Single(PodosatDataProvider.GetPatientsByFilter("lucie " + name.ToUpper()));
            // Display joins first name, last name and birth date as dd/MM/yyyy.
            Assert.Equal("Lucie " + name + " 02/05/1980", found.Display);
            // The reversed order, last name first and first name upper-cased, also matches.
            Assert.Single(PodosatDataProvider.GetPatientsByFilter(name + " LUCIE"));
        }

        [Fact]
        public void ExportIsRefusedForAnUnknownPatient()
        {
            string patient = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Patient.Add(new Patient { Pati_ID = patient });
                dc.SaveChanges();
            }

            // Each call reports whether every ID it was given was found. A known patient and the
            // AllPatientsToExport marker both succeed, but one unknown ID in the list makes the
            // call return false.
            Assert.True(PodosatDataProvider.InsertPatientsToExport(new List<string> { patient }, true, true, true, true, true, true, true));
            Assert.True(PodosatDataProvider.InsertPatientsToExport(new List<string> { PodosatDataProvider.AllPatientsToExport }, true, true, true, true, true, true, true));
            Assert.False(PodosatDataProvider.InsertPatientsToExport(new List<string> { patient, NewID() }, true, true, true, true, true, true, true));
        }

        [Fact]
        public void ExportOfAPatientGoesThroughJsonAndImportsBackToTheSiteAndItsPractitioner()
        {
            string patient = NewID(), other = NewID(), appointment = NewID(), exam = NewID(), mark = NewID(), reminder = NewID();
            string prac = NewID(), agency = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Practitioner.Add(new Practitioner { Prac_ID = prac, Prac_AgencyID = agency });
                // Before export the patient belongs to another practitioner, and the import must
                // reassign it to prac and to prac's agency.
                dc.Patient.Add(new Patient { Pati_ID = patient, Pati_LastName = "Export", Pati_PracticionerID = "elsewhere" });
                // The other patient and its appointment must stay out of a one-patient export.
                dc.Patient.Add(new Patient { Pati_ID = other, Pati_LastName = "Other" });
                dc.Appointment.Add(new Appointment { Appo_ID = appointment, Appo_PatientID = patient, Appo_Subject = "Bilan" });
                dc.Appointment.Add(new Appointment { Appo_ID = NewID(), Appo_PatientID = other });
                dc.EX_Pedicurie.Add(new EX_Pedicurie { Exsp_ID = exam, Exsp_AppointmentID = appointment });
                // The value 12 checks that a numeric field survives the JSON round trip.
                dc.EX_SubPedicurie.Add(new EX_SubPedicurie { Exsp_ID = mark, Exsp_ExamID = exam, Exsp_XValue = 12 });
                dc.Reminder.Add(new Reminder { Remi_ID = reminder, Remi_PatientID = patient, Remi_Message = "Rappel" });
                dc.SaveChanges();
            }

            List<string> ids = new List<string> { patient };
            // The lists are gathered by patient ID. Sub-exams are gathered afterwards from the
            // exam IDs, since they link to exams and not to patients.
            MultiSiteExportVM ms = new MultiSiteExportVM
            {
                Patients = PodosatDataProvider.GetPatientsToExport(ids),
                Appointments = PodosatDataProvider.GetAppointmentsToExport(ids),
                PedicurieExams = PodosatDataProvider.GetPedicurieExamToExport(ids),
                Reminders = PodosatDataProvider.GetPatientRemindersToExport(ids),
            };
            ms.SubPedicuries = PodosatDataProvider.GetSubPedicurieExamToExport(ms.PedicurieExams.Select(ro => ro.Exsp_ID).ToList());
            Assert.Equal(new[] { patient }, ms.Patients.Select(ro => ro.Pati_ID));
            Assert.Equal(new[] { appointment }, ms.Appointments.Select(ro => ro.Appo_ID));
            // The AllPatientsToExport marker in place of an ID widens the export to every patient,
            // including the other one.
            Assert.Contains(PodosatDataProvider.GetPatientsToExport(new List<string> { PodosatDataProvider.AllPatientsToExport }), ro => ro.Pati_ID == other);

            // Going through Json.NET text and back checks that each filled list survives
            // serialisation. A list never set, such as Acquisiitons, reads back as null.
            MultiSiteExportVM read = JsonConvert.DeserializeObject<MultiSiteExportVM>(JsonConvert.SerializeObject(ms));
            Assert.Null(read.Acquisiitons);
            using (Podosat7Entities dc = Database.Open())
            {
                // The receiving site holds none of the rows.
                dc.Patient.Remove(dc.Patient.Find(patient));
                dc.Appointment.Remove(dc.Appointment.Find(appointment));
                dc.EX_Pedicurie.Remove(dc.EX_Pedicurie.Find(exam));
                dc.EX_SubPedicurie.Remove(dc.EX_SubPedicurie.Find(mark));
                dc.Reminder.Remove(dc.Reminder.Find(reminder));
                dc.SaveChanges();
            }

            // The imports run in the order patients, appointments, exams, sub-exams, reminders.
            // Every call except the sub-exam one takes the receiving practitioner.
            foreach (MSEPatient p in read.Patients) PodosatDataProvider.ImportPatientMultiSite(p, prac);
            foreach (MSEAppointment a in read.Appointments) PodosatDataProvider.ImportAppointmentMultiSite(a, prac);
            foreach (MSEEx_Pedicurie e in read.PedicurieExams) PodosatDataProvider.ImportPedicurieExamMultiSite(e, prac);
            foreach (MSEEx_SubPedicurie s in read.SubPedicuries) PodosatDataProvider.ImportSubPedicurieExamMultiSite(s);
            foreach (MSEReminders r in read.Reminders) PodosatDataProvider.ImportPatientReminderMultiSite(r, prac);
            // A second import of the same file adds nothing and fails on nothing.
            PodosatDataProvider.ImportPatientMultiSite(read.Patients[0], NewID());

            using (Podosat7Entities dc = Database.Open())
            {
                // The patient takes prac as its practitioner and takes prac's agency from the
                // Practitioner row added above. The repeat import with a fresh practitioner left
                // both unchanged.
                Patient imported = dc.Patient.Find(patient);
                Assert.Equal("Export", imported.Pati_LastName);
                Assert.Equal(prac, imported.Pati_PracticionerID);
                Assert.Equal(agency, imported.Pati_AgencyID);
                Assert.Equal("Bilan", dc.Appointment.Find(appointment).Appo_Subject);
                Assert.Equal(prac, dc.Appointment.Find(appointment).Appo_PracticionnerID);
                // For exams, the receiving practitioner is written to Exsp_CreatedBy.
                Assert.Equal(prac, dc.EX_Pedicurie.Find(exam).Exsp_CreatedBy);
                Assert.Equal(12, dc.EX_SubPedicurie.Find(mark).Exsp_XValue);
                Assert.Equal(prac, dc.Reminder.Find(reminder).Remi_PractitionerID);
            }
        }
    }
}
