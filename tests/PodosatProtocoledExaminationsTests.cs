/*
 * Tests the protocoled examinations against the database: headers and their questions in order,
 * answers saved per appointment with the score and "answered/questions" coefficient they give,
 * reset, history with copying between appointments, and the validation stamps on the appointment.
 * NewExam writes a header, its questions and three responses per question with IDs built from the
 * header ID, so Response can name the answer worth a given number of points without a query. As
 * the assertions show, a score is the sum of the chosen responses' values and is null when nothing
 * is answered. Each test uses fresh codes and appointments, and filters shared lists down to its
 * own rows.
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
    /// <summary>The protocoled examinations of an appointment (PodosatProtocoledExaminations), through the data calls its screen makes.</summary>
    public class PodosatProtocoledExaminationsTests
    {
        /// <summary>An examination of the code with questions worth 0/1/2 points each (answers in reverse order of storing), and its ID.</summary>
        private static string NewExam(string code, int questions, int order = 1)
        {
            // Question and response IDs are built from this ID, which Response relies on.
            string headerID = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.ProtocoledExamHeader.Add(new ProtocoledExamHeader { Preh_ID = headerID, Preh_Code = code, Preh_ReportCode = "report-" + code, Preh_Order = order });
                for (int q = 0; q < questions; q++)
                {
                    string childID = headerID + "-q" + q;
                    // Order runs against q: with 2 questions q0 gets order 2 and q1 order 1, so q1
                    // is listed first.
                    dc.ProtocoledExamChild.Add(new ProtocoledExamChild { Prec_ID = childID, Prec_HeaderID = headerID, Prec_Code = "q" + q, Prec_Order = questions - q });
                    for (int r = 0; r < 3; r++)
                        dc.ProtocoledExamResponse.Add(new ProtocoledExamResponse { Prrs_ID = childID + "-r" + r, Prrs_ChildID = childID, Prrs_Code = "r" + r, Prrs_Value = r, Prrs_Order = 3 - r });
                }
                dc.SaveChanges();
            }
            return headerID;
        }

        /// <summary>
        /// For example Response(h, 1, 2) is h + "-q1-r2", the 2-point answer to question 1.
        /// </summary>
        private static string Response(string headerID, int question, int points) => headerID + "-q" + question + "-r" + points;

        [Fact]
        public void ExaminationsAndQuestionsAreListedInOrderWithTheirCaptions()
        {
            // ucMain.LoadHeaders, then Header_Click: the examinations of the appointment, then one's questions.
            string code = "Exam-" + Guid.NewGuid();
            string second = NewExam(code, 2, order: 2);
            // Created after the other header but with order 1, so it lists first: order, not
            // insertion, sets the sequence.
            string first = NewExam("Other-" + Guid.NewGuid(), 1, order: 1);
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = "protocoled-exams", Capt_Code = code, Capt_FR = "AOFAS hallux", Capt_EN = "AOFAS big toe" });
                dc.SaveChanges();
            }
            string appointmentID = NewAppointment();

            // Other tests' headers are in the same table, so only this test's two are kept.
            List<EPHeaderVM> headers = PodosatDataProvider.GetEPHeaders("EN", appointmentID).Where(ro => ro.HeaderID == first || ro.HeaderID == second).ToList();
            Assert.Equal(new[] { first, second }, headers.Select(ro => ro.HeaderID));
            // The caption is found by the header's code and chosen by the "EN" language argument.
            Assert.Equal("AOFAS big toe", headers[1].Display);
            Assert.Equal("report-" + code, headers[1].ReportCode);
            // Without answers the score is null, not 0, and the coefficient reads "0/2" for two
            // questions.
            Assert.Null(headers[1].CalculatedScore);
            Assert.Equal("0/2", headers[1].AnswerCoef);

            List<EPChildVM> children = PodosatDataProvider.GetEPChildren("EN", second);
            Assert.Equal(new[] { "q1", "q0" }, children.Select(ro => ro.Prec_Code));
            Assert.All(children, ro => Assert.Equal(second, ro.Prec_HeaderID));
            Assert.Equal(new[] { "r2", "r1", "r0" }, children[0].Responses.Select(ro => ro.Display));
            Assert.Equal(new decimal?[] { 2, 1, 0 }, children[0].Responses.Select(ro => ro.Value));
        }

        [Fact]
        public void AnsweringRescoresTheExaminationAndStoresItsResult()
        {
            // EPChildPresenter's answer, then ucMain.Cp_ScoreChanged: GetScore and GetCoef of the examination.
            string code = "Exam-" + Guid.NewGuid();
            string headerID = NewExam(code, 3);
            string appointmentID = NewAppointment();

            PodosatDataProvider.SaveEPAnswer(appointmentID, headerID + "-q0", Response(headerID, 0, 2), "prac");
            PodosatDataProvider.SaveEPAnswer(appointmentID, headerID + "-q1", Response(headerID, 1, 1), "prac");
            // 2 + 1 = 3 points; 2 of 3 questions answered gives "2/3".
            Assert.Equal(3m, PodosatDataProvider.GetCalculatedScoreOfEPHeader(headerID, appointmentID));
            Assert.Equal("2/3", PodosatDataProvider.GetResponseCoef(headerID, appointmentID));
            Assert.Equal(Response(headerID, 0, 2), PodosatDataProvider.GetEPAnswer(appointmentID, headerID + "-q0"));
            // The filled list shows the score as text.
            Assert.Equal("3", PodosatDataProvider.GetFilledProtocoledExams(appointmentID).Single(ro => ro.Code == code).Display);

            // A new answer to a question replaces the old one; none clears it.
            PodosatDataProvider.SaveEPAnswer(appointmentID, headerID + "-q0", Response(headerID, 0, 0), "prac");
            // A 0-point answer replaces the 2-point one: 0 + 1 = 1, and the question still counts
            // as answered, so "2/3" stays.
            Assert.Equal(1m, PodosatDataProvider.GetCalculatedScoreOfEPHeader(headerID, appointmentID));
            Assert.Equal("2/3", PodosatDataProvider.GetResponseCoef(headerID, appointmentID));
            // A null response removes the answer; with none left the score is null and the exam
            // drops out of the filled list.
            PodosatDataProvider.SaveEPAnswer(appointmentID, headerID + "-q0", null, "prac");
            PodosatDataProvider.SaveEPAnswer(appointmentID, headerID + "-q1", null, "prac");
            Assert.Null(PodosatDataProvider.GetCalculatedScoreOfEPHeader(headerID, appointmentID));
            Assert.Equal("0/3", PodosatDataProvider.GetResponseCoef(headerID, appointmentID));
            Assert.Empty(PodosatDataProvider.GetFilledProtocoledExams(appointmentID));

            // The answers of another appointment count there only.
            Assert.Null(PodosatDataProvider.GetCalculatedScoreOfEPHeader(headerID, NewAppointment()));
        }

        [Fact]
        public void ResetClearsTheSelectedExaminationOrAllOfTheAppointment()
        {
            // ucMain.btnReinit_Click: with a header selected, that one; without, every examination.
            string exam1 = NewExam("Exam-" + Guid.NewGuid(), 1);
            string exam2 = NewExam("Exam-" + Guid.NewGuid(), 1);
            string appointmentID = NewAppointment();
            string otherAppointmentID = NewAppointment();
            foreach (string appo in new[] { appointmentID, otherAppointmentID })
            {
                PodosatDataProvider.SaveEPAnswer(appo, exam1 + "-q0", Response(exam1, 0, 2), "prac");
                PodosatDataProvider.SaveEPAnswer(appo, exam2 + "-q0", Response(exam2, 0, 1), "prac");
            }

            // With a header ID only that examination of this appointment is cleared; exam2 keeps
            // its 1 point.
            PodosatDataProvider.ResetProtocoledExamination(appointmentID, exam1);
            Assert.Null(PodosatDataProvider.GetCalculatedScoreOfEPHeader(exam1, appointmentID));
            Assert.Equal(1m, PodosatDataProvider.GetCalculatedScoreOfEPHeader(exam2, appointmentID));
            Assert.Single(PodosatDataProvider.GetFilledProtocoledExams(appointmentID));

            // With null every examination of the appointment is cleared, while the other
            // appointment keeps both.
            PodosatDataProvider.ResetProtocoledExamination(appointmentID, null);
            Assert.Null(PodosatDataProvider.GetCalculatedScoreOfEPHeader(exam2, appointmentID));
            Assert.Empty(PodosatDataProvider.GetFilledProtocoledExams(appointmentID));
            Assert.Equal(2, PodosatDataProvider.GetFilledProtocoledExams(otherAppointmentID).Count);
        }

        [Fact]
        public void HistoryListsThePatientsOtherAppointmentsAndCopiesAnExamination()
        {
            // ucMain.ShowHistory, then a HistoryPresenter's copy (NeedsRefresh reloads the headers).
            string patientID = Guid.NewGuid().ToString();
            string older = NewAppointment(patientID, new DateTime(2023, 1, 10));
            string old = NewAppointment(patientID, new DateTime(2023, 6, 10));
            string current = NewAppointment(patientID, new DateTime(2024, 1, 10));
            string deleted = NewAppointment(patientID, new DateTime(2023, 9, 10));
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Appointment.First(ro => ro.Appo_ID == deleted).Appo_Deleted = DateTime.Now;
                dc.SaveChanges();
            }
            // The current and the deleted appointment are left out, the rest come latest first
            // (June before January 2023).
            Assert.Equal(new[] { old, older }, PodosatDataProvider.GetAppointmensOfPatient(patientID, current).Select(ro => ro.Appo_ID));

            string exam = NewExam("Exam-" + Guid.NewGuid(), 2);
            PodosatDataProvider.SaveEPAnswer(old, exam + "-q0", Response(exam, 0, 2), "prac");
            PodosatDataProvider.SaveEPAnswer(old, exam + "-q1", Response(exam, 1, 2), "prac");
            // The current appointment's own q1 answer (0 points) is overwritten by the copy: 2 + 2
            // = 4 and "2/2"; the source keeps its answers.
            PodosatDataProvider.SaveEPAnswer(current, exam + "-q1", Response(exam, 1, 0), "prac");
            PodosatDataProvider.CopyProtocoledExamination(old, current, exam, "prac");
            Assert.Equal(4m, PodosatDataProvider.GetCalculatedScoreOfEPHeader(exam, current));
            Assert.Equal("2/2", PodosatDataProvider.GetResponseCoef(exam, current));
            Assert.Equal(4m, PodosatDataProvider.GetCalculatedScoreOfEPHeader(exam, old));
        }

        [Fact]
        public void ValidationStampsTheCreatorOnceThenUpdaterAndValidator()
        {
            // Cp_ScoreChanged records the updater; cvValidator_Validated the validator, read back by GetVAppointmentByID.
            string appointmentID = NewAppointment();
            // The first stamp sets the creator; the second changes only the updater, and an empty
            // validator leaves the validator as it is.
            PodosatDataProvider.UpdateAppointmentValidation(appointmentID, "prac1", string.Empty);
            PodosatDataProvider.UpdateAppointmentValidation(appointmentID, "prac2", string.Empty);
            // An empty practitioner doesn't overwrite the updater; only the validator is set.
            PodosatDataProvider.UpdateAppointmentValidation(appointmentID, string.Empty, "admin");

            VAppointment appointment = PodosatDataProvider.GetVAppointmentByID(appointmentID);
            Assert.Equal("prac1", appointment.Appo_ProtocoledExamICreatedBy);
            Assert.Equal("prac2", appointment.Appo_ProtocoledExamUpdatedBy);
            Assert.Equal("admin", appointment.Appo_ProtocoloedExamValidatedBy);
            // The other module's stamps on the same appointment stay untouched.
            Assert.Null(appointment.Appo_ActeDetailCreatedBy);
        }
    }
}
