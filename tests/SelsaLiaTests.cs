/*
 * These tests drive the provider calls that the acquisitions and examinations screens use, against
 * a shared test database. Each test makes its own appointment, with a new patient ID, through
 * TestData.NewAppointment. It then inserts exam rows, updates them, clones them or deletes them
 * through PodosatDataProvider. Finally it reads them back through the same provider. Because the
 * tests share one database, each test finds its rows through fresh GUIDs and not through counts
 * over whole tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter;
using P7DataCenter.Models;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The data calls of the acquisitions and examinations screens (SelsaLia).</summary>
    public class SelsaLiaTests
    {
        /// <summary>
        /// Inserts a walking exam that has only its identity, its appointment, its creation time,
        /// its creator "prac1" and its optional antalgique value, and returns what
        /// InsertMarcheExamen gives back, so its Exma_ID can be used in later calls.
        /// </summary>
        private static EX_Marche NewWalkingExam(string appointmentID, DateTime created, string antalgique = null)
        {
            return PodosatDataProvider.InsertMarcheExamen(new EX_Marche { Exma_ID = Guid.NewGuid().ToString(), Exma_AppointmentID = appointmentID, CreatedDate = created, CreatedBy = "prac1", Antalgique = antalgique });
        }

        [Fact]
        public void MenuOpensTheAppointmentsLatestWalkingExamAndEditsAreKept()
        {
            Database.Open().Dispose();
            string app = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);
            // With no exam stored yet for the appointment, the lookup gives null and not an empty
            // ID.
            Assert.Null(PodosatDataProvider.GetLastWalkingExam(app));
            // The two exams are one hour apart, so the one created now is the expected result of
            // GetLastWalkingExam, whatever order the rows come back in.
            NewWalkingExam(app, DateTime.Now.AddHours(-1));
            EX_Marche latest = NewWalkingExam(app, DateTime.Now);

            string opened = PodosatDataProvider.GetLastWalkingExam(app);
            // GetLastWalkingExam returns the exam ID as a string, which GetMarcheExamByID then
            // turns back into the full record.
            Assert.Equal(latest.Exma_ID, opened);

            // A left-side click on "antalgique" then the title, as the walking screen saves them.
            EX_Marche exam = PodosatDataProvider.GetMarcheExamByID(opened);
            exam.Antalgique = "G";
            exam.Ex_Title = "Contrôle";
            exam.UpdatedBy = "prac2";
            PodosatDataProvider.UpdateMarcheExamen(exam);

            EX_Marche stored = PodosatDataProvider.GetMarcheExamByID(opened);
            Assert.Equal("G", stored.Antalgique);
            Assert.Equal("Contrôle", stored.Ex_Title);
            Assert.Equal("prac2", stored.UpdatedBy);

            // A reset saves a new record of the same ID: the exam keeps its creator, whom the next load reads.
            PodosatDataProvider.UpdateMarcheExamen(new EX_Marche { Exma_ID = opened, Exma_AppointmentID = app });
            stored = PodosatDataProvider.GetMarcheExamByID(opened);
            // The tuple compares both values in one assertion: the creator set at insert survives,
            // and the antalgique set before is cleared because the new record leaves it null.
            Assert.Equal(("prac1", null), (stored.CreatedBy, stored.Antalgique));
        }

        [Fact]
        public void EachExamTypeIsStoredWithTheColumnsItsScreenWrites()
        {
            Database.Open().Dispose();
            string app = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);

            // Each exam type goes through the same cycle: insert with only its ID, appointment and
            // creation date, set the screen's fields, update, then read back by way of the
            // GetLast…Exam ID. The array comparison shows that the update wrote every one of those
            // columns.
            EX_Shoe shoe = PodosatDataProvider.InsertShoeExamen(new EX_Shoe { Exsh_ID = Guid.NewGuid().ToString(), Exsh_AppointmentID = app, Exsh_CreatedDate = DateTime.Now });
            shoe.Brand = "B1"; shoe.Model = "M1"; shoe.ShoeType = "ville"; shoe.InsoleType = "fine"; shoe.Exsh_Pronation = "GD";
            PodosatDataProvider.UpdateShoeExamen(shoe);
            EX_Shoe storedShoe = PodosatDataProvider.GetShoeExamByID(PodosatDataProvider.GetLastShoeExam(app));
            Assert.Equal(new[] { "B1", "M1", "ville", "fine", "GD" }, new[] { storedShoe.Brand, storedShoe.Model, storedShoe.ShoeType, storedShoe.InsoleType, storedShoe.Exsh_Pronation });

            EX_Body body = PodosatDataProvider.InsertBodyExamen(new EX_Body { Exbo_ID = Guid.NewGuid().ToString(), Exbo_AppointmentID = app, Exbo_CreatedDate = DateTime.Now });
            body.Exbo_Headincline = "D"; body.Exbo_txtIneqFront = "MG"; body.Exbo_Inequality = "1.5"; body.Ex_Title = "face"; body.Ex_BackTitle = "dos";
            PodosatDataProvider.UpdateBodyExamen(body);
            EX_Body storedBody = PodosatDataProvider.GetBodyExamByID(PodosatDataProvider.GetLastBodyExam(app));
            Assert.Equal(new[] { "D", "MG", "1.5", "face", "dos" }, new[] { storedBody.Exbo_Headincline, storedBody.Exbo_txtIneqFront, storedBody.Exbo_Inequality, storedBody.Ex_Title, storedBody.Ex_BackTitle });

            EX_PlumbLine plumb = PodosatDataProvider.InsertPlumbLineExamen(new EX_PlumbLine { Expl_ID = Guid.NewGuid().ToString(), Expl_AppointmentID = app, Expl_CreatedDate = DateTime.Now });
            plumb.Expl_Norm_l2m3 = "x"; plumb.Expl_ValidatedBy = "admin";
            PodosatDataProvider.UpdatePlumbLineExamen(plumb);
            EX_PlumbLine storedPlumb = PodosatDataProvider.GetPlumbLineExamByID(PodosatDataProvider.GetLastPlumbLineExam(app));
            Assert.Equal(new[] { "x", "admin" }, new[] { storedPlumb.Expl_Norm_l2m3, storedPlumb.Expl_ValidatedBy });

            EXPodoscopic podo = PodosatDataProvider.InsertPodoscopyExamen(new EXPodoscopic { Expo_ID = Guid.NewGuid().ToString(), Expo_AppointmentID = app, Expo_CreatedDate = DateTime.Now });
            podo.Expo_I13 = "G"; podo.Expo_Remarques = "appui externe";
            PodosatDataProvider.UpdatePodoscopyExamen(podo);
            EXPodoscopic storedPodo = PodosatDataProvider.GetPodoscopyExamByID(PodosatDataProvider.GetLastPodoscopyExam(app));
            Assert.Equal(new[] { "G", "appui externe" }, new[] { storedPodo.Expo_I13, storedPodo.Expo_Remarques });
        }

        [Fact]
        public void CloneCopiesTheFindingsIntoTheCurrentExamButNotItsIdentityOrValidation()
        {
            Database.Open().Dispose();
            string oldApp = NewAppointment("P" + Guid.NewGuid(), DateTime.Today.AddDays(-30));
            string app = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);
            // A fixed timestamp with whole seconds gives an exact value to compare CreatedDate
            // with after the clone.
            DateTime created = new DateTime(2024, 1, 2, 3, 4, 5);
            // The source belongs to another appointment and is created 30 days before the target,
            // so a copied identity or date would show in the assertions below.
            EX_Marche from = NewWalkingExam(oldApp, created.AddDays(-30), "GD");
            from.Steppage = "D"; from.Remarques = "boiterie légère"; from.ValidatedBy = "admin";
            // ValidatedBy is saved on the source so that the test can show that validation is not
            // carried over by the clone.
            PodosatDataProvider.UpdateMarcheExamen(from);
            EX_Marche to = NewWalkingExam(app, created);

            // The clone reports success with true. Its third argument becomes the target's
            // UpdatedBy, as the last assertion below checks.
            Assert.True(PodosatDataProvider.CloneWalkingExamination(from.Exma_ID, to.Exma_ID, "prac9"));

            EX_Marche cloned = PodosatDataProvider.GetMarcheExamByID(to.Exma_ID);
            Assert.Equal("GD", cloned.Antalgique);
            Assert.Equal("D", cloned.Steppage);
            Assert.Equal("boiterie légère", cloned.Remarques);
            // Appointment and creation date stay those of the target, and findings come from the
            // source. ValidatedBy ends up null even though the source has one.
            Assert.Equal(app, cloned.Exma_AppointmentID);
            Assert.Equal(created, cloned.CreatedDate);
            Assert.Null(cloned.ValidatedBy);
            Assert.Equal("prac9", cloned.UpdatedBy);
            // The source is left as it was.
            Assert.Equal(oldApp, PodosatDataProvider.GetMarcheExamByID(from.Exma_ID).Exma_AppointmentID);
        }

        [Fact]
        public void CloneOfAMissingExamFailsAndChangesNothing()
        {
            Database.Open().Dispose();
            string app = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);
            // The Valgus value is the marker that the failed clones below must leave untouched.
            EX_Body body = PodosatDataProvider.InsertBodyExamen(new EX_Body { Exbo_ID = Guid.NewGuid().ToString(), Exbo_AppointmentID = app, Exbo_Valgus = "G" });

            // An unknown source ID makes the clone return false.
            Assert.False(PodosatDataProvider.CloneBodyExamination(Guid.NewGuid().ToString(), body.Exbo_ID, "prac1"));
            // A body exam ID passed as the source of a shoe clone matches no shoe exam, so this
            // clone also returns false.
            Assert.False(PodosatDataProvider.CloneShoeExamination(body.Exbo_ID, Guid.NewGuid().ToString(), "prac1"));
            Assert.Equal("G", PodosatDataProvider.GetBodyExamByID(body.Exbo_ID).Exbo_Valgus);
        }

        [Fact]
        public void HistoryListsThePatientsAppointmentsLatestFirstWithoutTheOpenExam()
        {
            Database.Open().Dispose();
            string patient = "P" + Guid.NewGuid();
            // The patient's appointments fall 60, 30 and 10 days back, and the one for another
            // patient is today. The expected order in the history is 10, 30, then 60 days back,
            // which means the latest comes first.
            string first = NewAppointment(patient, DateTime.Today.AddDays(-60));
            string second = NewAppointment(patient, DateTime.Today.AddDays(-30));
            string empty = NewAppointment(patient, DateTime.Today.AddDays(-10));
            string other = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);
            EX_Marche a = NewWalkingExam(first, DateTime.Today.AddDays(-60));
            // b2 is inserted before b1 but is created one day later. The expected list b1, b2
            // therefore shows that exams in an appointment are ordered by creation date, oldest
            // first, and not by insert order.
            EX_Marche b2 = NewWalkingExam(second, DateTime.Today.AddDays(-29));
            EX_Marche b1 = NewWalkingExam(second, DateTime.Today.AddDays(-30));
            NewWalkingExam(other, DateTime.Today);
            EX_Body body = PodosatDataProvider.InsertBodyExamen(new EX_Body { Exbo_ID = Guid.NewGuid().ToString(), Exbo_AppointmentID = first, Exbo_CreatedDate = DateTime.Today, Ex_Title = "face", Ex_BackTitle = "dos", Exbo_Remarques_Front = "rf", Exbo_Remarques_Back = "rb" });

            // Exam a is passed as the open exam, so it is left out. The first appointment is still
            // listed, with an empty list, as is the appointment that never had an exam.
            List<ExaminationHistoryVM> history = PodosatDataProvider.GetExaminationHistory(patient, PodosatDataProvider.ExamType.WALKING, a.Exma_ID);

            Assert.Equal(new[] { empty, second, first }, history.Select(ro => ro.AppointmentID));
            Assert.Empty(history[0].ExaminationList);
            Assert.Equal(new[] { b1.Exma_ID, b2.Exma_ID }, history[1].ExaminationList.Select(ro => ro.ExamID));
            Assert.Empty(history[2].ExaminationList);

            // Front and back read the same body exam under their own title and remarks.
            ExaminationVM front = PodosatDataProvider.GetExaminationHistory(patient, PodosatDataProvider.ExamType.Face, null).SelectMany(ro => ro.ExaminationList).Single();
            ExaminationVM back = PodosatDataProvider.GetExaminationHistory(patient, PodosatDataProvider.ExamType.BACK, null).SelectMany(ro => ro.ExaminationList).Single();
            Assert.Equal(new[] { body.Exbo_ID, "face", "rf" }, new[] { front.ExamID, front.Title, front.Comment });
            Assert.Equal(new[] { body.Exbo_ID, "dos", "rb" }, new[] { back.ExamID, back.Title, back.Comment });
        }

        [Fact]
        public void DeletingAnExamOfTheHistoryRemovesOnlyThatExam()
        {
            Database.Open().Dispose();
            string app = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);
            EX_Marche kept = NewWalkingExam(app, DateTime.Now.AddMinutes(-5));
            EX_Marche deleted = NewWalkingExam(app, DateTime.Now);

            // The delete takes the exam type and the exam ID. After it, the earlier exam becomes
            // the latest one again for the appointment.
            PodosatDataProvider.DeleteExamination(PodosatDataProvider.ExamType.Walking, deleted.Exma_ID);

            Assert.Null(PodosatDataProvider.GetMarcheExamByID(deleted.Exma_ID));
            Assert.Equal(kept.Exma_ID, PodosatDataProvider.GetLastWalkingExam(app));
            // An unknown ID is no error.
            PodosatDataProvider.DeleteExamination(PodosatDataProvider.ExamType.PLUMB, Guid.NewGuid().ToString());
        }

        [Fact]
        public void OpeningASourceKeepsOneCurrentSelectionPerPractitionerAndComputer()
        {
            Database.Open().Dispose();
            string prac = "prac-" + Guid.NewGuid();
            // The three saves use one practitioner. The first two share PC1, and the third is on
            // PC2.
            PodosatDataProvider.InsertOrUpdateCurrentSelection(prac, new CurrentSelection { Select_Location = 3, Select_PatientID = "P1", Select_AppointmentID = "A1", Select_PCName = "PC1" });
            PodosatDataProvider.InsertOrUpdateCurrentSelection(prac, new CurrentSelection { Select_Location = 4, Select_PatientID = "P2", Select_AppointmentID = null, Select_PCName = "PC1" });
            PodosatDataProvider.InsertOrUpdateCurrentSelection(prac, new CurrentSelection { Select_Location = 1, Select_PatientID = "P3", Select_PCName = "PC2" });

            using (Podosat7Entities dc = Database.Open())
            {
                List<CurrentSelection> rows = dc.CurrentSelection.Where(ro => ro.Select_PractitionerID == prac).OrderBy(ro => ro.Select_PCName).ToList();
                // One row is kept for each computer. The second save on PC1 replaced the first one
                // and did not add a row.
                Assert.Equal(2, rows.Count);
                // The replacing save overwrites every field, so its null appointment ID clears the
                // earlier "A1" and is not merged with it. Ordering by PC name puts PC1 first.
                Assert.Equal(new object[] { 4, "P2", null }, new object[] { rows[0].Select_Location, rows[0].Select_PatientID, rows[0].Select_AppointmentID });
                Assert.Equal("P3", rows[1].Select_PatientID);
            }
        }

        [Fact]
        public void PatientInformationsBeforeAScanAreSavedOnThePatient()
        {
            Database.Open().Dispose();
            Patient patient = new Patient { Pati_ID = Guid.NewGuid().ToString(), Pati_LastName = "Martin", Pati_Height = 170 };
            // The first SavePatient inserts the patient. The second one, on the record read back,
            // updates that same row.
            PodosatDataProvider.SavePatient(patient, "FR");

            Patient edited = PodosatDataProvider.GetPatientByID(patient.Pati_ID);
            edited.Pati_Weight = 72.5m;
            edited.Pati_FootSize = 42.5m;
            edited.Pati_UpdatedBy = "prac1";
            PodosatDataProvider.SavePatient(edited, "FR");

            Patient stored = PodosatDataProvider.GetPatientByID(patient.Pati_ID);
            Assert.Equal(72.5m, stored.Pati_Weight);
            Assert.Equal(42.5m, stored.Pati_FootSize);
            // Height and last name were set only at insert, so they show that the update kept the
            // columns it did not change.
            Assert.Equal(170m, stored.Pati_Height);
            Assert.Equal("Martin", stored.Pati_LastName);
        }
    }
}
