/*
 * Exercises the pedicure examination's data calls against the database: creating an exam for an
 * appointment, finding the latest one, saving its comments and title, storing and changing marks,
 * cloning one exam onto another, and listing the patient's history. NewExam and Drop insert rows
 * the way the screen does, with "prac1" as creator and "prac2" as the author of marks and updates,
 * so assertions can tell creator from updater. Each test builds its own patient and appointments
 * from fresh GUIDs, so tests don't see each other's rows. The last test reads the exam's XAML from
 * the source tree and checks its comment tags against EX_Pedicurie's properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using P7DataCenter;
using P7DataCenter.Models;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The data calls of the pedicure examination (PodosatPedicuryModul): the exam, its comments and its marks.</summary>
    public class PodosatPedicuryModulTests
    {
        // As the exam screen's constructor creates an exam where the appointment has none.
        private static EX_Pedicurie NewExam(string appointmentID, DateTime created)
        {
            // The creator is fixed at "prac1"; the object the provider returns is the one tests
            // use for Exsp_ID and Exsp_AppointmentID.
            return PodosatDataProvider.InsertPedicurieExamen(new EX_Pedicurie { Exsp_AppointmentID = appointmentID, Exsp_ID = Guid.NewGuid().ToString(), Exsp_CreatedDate = created, Exsp_CreatedBy = "prac1" });
        }

        // As piedsRcv_PreviewMouseLeftButtonUp stores a mark pulled from the pathology list.
        private static EX_SubPedicurie Drop(string examID, string pathology, int x, int y)
        {
            // Index and size are left unset and filled by the provider (first mark of a pathology
            // gets index 1, size 1). The author passed here also becomes the parent exam's
            // UpdatedBy, as checked below.
            return PodosatDataProvider.InsertSubPedicurieExamen(new EX_SubPedicurie { Exsp_ExamID = examID, Exsp_ID = Guid.NewGuid().ToString(), Exsp_ImageName = pathology, Exsp_XValue = x, Exsp_YValue = y }, "prac2");
        }

        [Fact]
        public void MenuOpensTheLatestExamAndCommentsAndTitleAreSaved()
        {
            Database.Open().Dispose();
            string app = NewAppointment("P" + Guid.NewGuid(), DateTime.Today);
            // An appointment with no exam gives null, not an empty ID.
            Assert.Null(PodosatDataProvider.GetLastPedicurieExam(app));
            NewExam(app, DateTime.Now.AddHours(-1));
            EX_Pedicurie latest = NewExam(app, DateTime.Now);
            Assert.Equal(latest.Exsp_ID, PodosatDataProvider.GetLastPedicurieExam(app));

            // A comment and the title changed: the screen saves the whole exam each time.
            EX_Pedicurie exam = PodosatDataProvider.GetPedicurieExamByID(latest.Exsp_ID);
            exam.Exsp_Cor = "cor dorsal";
            exam.Ex_Title = "Contrôle";
            // Phraser_Saved saves the remark built from the exam's checklist.
            exam.Exsp_Notes = "Ongle incarné\nMycose";
            // Saves the whole exam object and stamps UpdatedBy with the given practitioner, while
            // Exsp_CreatedBy keeps "prac1".
            PodosatDataProvider.UpdatePedicurieExamen(exam, "prac2");

            EX_Pedicurie stored = PodosatDataProvider.GetPedicurieExamByID(latest.Exsp_ID);
            Assert.Equal("cor dorsal", stored.Exsp_Cor);
            Assert.Equal("Contrôle", stored.Ex_Title);
            Assert.Equal("Ongle incarné\nMycose", stored.Exsp_Notes);
            Assert.Equal("prac2", stored.UpdatedBy);
            Assert.Equal("prac1", stored.Exsp_CreatedBy);
        }

        [Fact]
        public void MarksAreNumberedByPathologyMovedResizedAndDeleted()
        {
            Database.Open().Dispose();
            EX_Pedicurie exam = NewExam(NewAppointment("P" + Guid.NewGuid(), DateTime.Today), DateTime.Now);

            EX_SubPedicurie first = Drop(exam.Exsp_ID, "Mycose", 100, 120);
            EX_SubPedicurie second = Drop(exam.Exsp_ID, "Mycose", 200, 220);
            EX_SubPedicurie other = Drop(exam.Exsp_ID, "Durillon", 300, 320);
            // Indexes count per pathology: Mycose gets 1 then 2, while Durillon starts again at 1.
            Assert.Equal(new int?[] { 1, 2, 1 }, new[] { first.Exsp_Index, second.Exsp_Index, other.Exsp_Index });
            Assert.Equal(1, first.Exsp_Size);
            Assert.Equal("prac2", PodosatDataProvider.GetPedicurieExamByID(exam.Exsp_ID).UpdatedBy);

            // A drop moves it (the size stays), a double click stores the size.
            PodosatDataProvider.UpdateSubPedicurieExamen(first.Exsp_ID, 110, 130);
            // With a size argument the size is stored (3); the call without one only moves the
            // mark and keeps size 1.
            PodosatDataProvider.UpdateSubPedicurieExamen(second.Exsp_ID, 200, 220, 3);
            EX_SubPedicurie moved = PodosatDataProvider.GetSubPedicurieLineByID(first.Exsp_ID);
            Assert.Equal(new int?[] { 110, 130, 1 }, new[] { moved.Exsp_XValue, moved.Exsp_YValue, moved.Exsp_Size });
            Assert.Equal(3, PodosatDataProvider.GetSubPedicurieLineByID(second.Exsp_ID).Exsp_Size);

            // A drop in the bin deletes it; the next mark of that pathology follows the highest left.
            PodosatDataProvider.DeleteSubPedicurieExamen(first.Exsp_ID);
            Assert.Equal(new[] { "Durillon", "Mycose" }, PodosatDataProvider.GetSubPedicurieExamByID(exam.Exsp_ID).Select(ro => ro.Exsp_ImageName).OrderBy(ro => ro));
            // After index 1 is deleted, the remaining Mycose has index 2, so the next gets 3: the
            // highest left plus one, where a count plus one would give 2.
            Assert.Equal(3, Drop(exam.Exsp_ID, "Mycose", 10, 10).Exsp_Index);
            Assert.Null(PodosatDataProvider.GetSubPedicurieLineByID(first.Exsp_ID));
        }

        [Fact]
        public void CloneCopiesCommentsAndReplacesTheMarksOfTheCurrentExam()
        {
            Database.Open().Dispose();
            string patient = "P" + Guid.NewGuid();
            // Source exam 30 days earlier, given a comment and a validator that the clone must not
            // carry over.
            EX_Pedicurie from = NewExam(NewAppointment(patient, DateTime.Today.AddDays(-30)), DateTime.Now.AddDays(-30));
            from.Exsp_Verrue = "plantaire";
            from.ValidatedBy = "admin";
            PodosatDataProvider.UpdatePedicurieExamen(from, "prac1");
            Drop(from.Exsp_ID, "Verrue", 50, 60);
            EX_Pedicurie to = NewExam(NewAppointment(patient, DateTime.Today), DateTime.Now);
            // A mark already on the target, which the clone replaces.
            EX_SubPedicurie old = Drop(to.Exsp_ID, "Core", 1, 2);

            // Cloning copies the comment fields, keeps the target's appointment, clears
            // ValidatedBy, stamps the caller as updater and replaces the target's marks with
            // copies of the source's, leaving the source's marks in place.
            Assert.True(PodosatDataProvider.ClonePedicuryExamination(from.Exsp_ID, to.Exsp_ID, "prac3"));

            EX_Pedicurie cloned = PodosatDataProvider.GetPedicurieExamByID(to.Exsp_ID);
            Assert.Equal("plantaire", cloned.Exsp_Verrue);
            Assert.Equal(to.Exsp_AppointmentID, cloned.Exsp_AppointmentID);
            Assert.Null(cloned.ValidatedBy);
            Assert.Equal("prac3", cloned.UpdatedBy);
            EX_SubPedicurie mark = Assert.Single(PodosatDataProvider.GetSubPedicurieExamByID(to.Exsp_ID));
            Assert.Equal(new object[] { "Verrue", 50, 60 }, new object[] { mark.Exsp_ImageName, mark.Exsp_XValue, mark.Exsp_YValue });
            Assert.Single(PodosatDataProvider.GetSubPedicurieExamByID(from.Exsp_ID));
            // An unknown source ID returns false instead of throwing.
            Assert.False(PodosatDataProvider.ClonePedicuryExamination("missing", to.Exsp_ID, "prac3"));
        }

        [Fact]
        public void HistoryGroupsThePatientsOtherPedicureExamsByAppointment()
        {
            Database.Open().Dispose();
            string patient = "P" + Guid.NewGuid();
            string older = NewAppointment(patient, DateTime.Today.AddDays(-10));
            string today = NewAppointment(patient, DateTime.Today);
            EX_Pedicurie past = NewExam(older, DateTime.Now.AddDays(-10));
            past.Ex_Title = "Bilan";
            PodosatDataProvider.UpdatePedicurieExamen(past, "prac1");
            EX_Pedicurie current = NewExam(today, DateTime.Now);

            var history = PodosatDataProvider.GetExaminationHistory(patient, PodosatDataProvider.ExamType.Spec, current.Exsp_ID);

            // Groups come latest appointment first; today's group is present but empty because its
            // only exam is the current one, which is left out.
            Assert.Equal(new[] { today, older }, history.Select(ro => ro.AppointmentID));
            Assert.Empty(history[0].ExaminationList);
            ExaminationVM shown = Assert.Single(history[1].ExaminationList);
            Assert.Equal(past.Exsp_ID, shown.ExamID);
            Assert.Equal("Bilan", shown.Title);
        }

        [Fact]
        public void EachCommentTagNamesAStringPropertyOfTheExam()
        {
            // CallerFilePath gives this source file's compile-time path, so the XAML is found
            // relative to the source tree, not the build output.
            string xaml = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "PodosatPedicuryModul", "src", "PedicurieExam.xaml");
            var tags = XDocument.Load(xaml).Descendants().Where(ro => ro.Name.LocalName == "PedicuryComment").Select(ro => (string)ro.Attribute("Tag")).ToList();

            // The count is pinned, so adding or removing a PedicuryComment in the XAML means
            // changing it here too.
            Assert.Equal(22, tags.Count);
            // A tag naming no property makes GetProperty return null, and the null-conditional
            // turns that into a failed comparison, so a misspelled tag fails here.
            Assert.All(tags, tag => Assert.Equal(typeof(string), typeof(EX_Pedicurie).GetProperty(tag)?.PropertyType));
        }

        private static string SourceFile([CallerFilePath] string path = null) => path;
    }
}
