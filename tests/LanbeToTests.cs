/*
 * Tests of the report template and printing data calls in PodosatDataProvider, driven the way the
 * screens named in the comments drive them, against the database reached through Database.Open.
 * The tests cover several areas: template save, row replacement, cloning and deletion; templates
 * chosen by module or by ID; placeholder filling by ParseContent; which parts of an appointment
 * hold data; the printing queue; exam legends; satellite image folders; and header and footer
 * parts. Each test seeds its own rows with new Guid keys, or with Guid-suffixed codes, and asserts
 * only on those, so rows left by other tests do not change the expected results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter;
using P7DataCenter.Models;
using Xunit;

namespace Tests
{
    /// <summary>The report templates and printing (LanbeTo), through the data calls its screens make.</summary>
    public class LanbeToTests
    {
        /// <summary>
        /// Builds an unsaved template row with the given column count and one text cell per content
        /// string. Cells get column indexes 0, 1, 2… in argument order, and each cell points back
        /// to the row's fresh Guid ID. The column count is not checked against the number of
        /// contents.
        /// </summary>
        private static ZalsatiaTemplateRows Row(int columns, params string[] contents)
        {
            ZalsatiaTemplateRows row = new ZalsatiaTemplateRows { Row_ID = Guid.NewGuid().ToString(), Row_ColumnCount = columns };
            for (int i = 0; i < contents.Length; i++)
            {
                row.ZalsatiaRowContent.Add(new ZalsatiaRowContent { Cont_ID = Guid.NewGuid().ToString(), Cont_RowID = row.Row_ID, Cont_ColumIndex = i, Cont_Type = "text", Cont_Content = contents[i], Cont_IsFreeZone = false });
            }
            return row;
        }

        /// <summary>
        /// Saves a patient (first name and birth date set, last name optional) and an appointment
        /// for that patient in one context, then returns only the appointment ID. Tests therefore
        /// reach the patient only through the appointment.
        /// </summary>
        private static string NewAppointment(string patientLastName = null)
        {
            string appointmentID = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                string patientID = Guid.NewGuid().ToString();
                dc.Patient.Add(new Patient { Pati_ID = patientID, Pati_LastName = patientLastName, Pati_FirstName = "Anne", Pati_BirthDate = new DateTime(1980, 5, 17) });
                dc.Appointment.Add(new Appointment { Appo_ID = appointmentID, Appo_PatientID = patientID, Appo_StartDate = new DateTime(2024, 3, 4, 9, 30, 0) });
                dc.SaveChanges();
            }
            return appointmentID;
        }

        [Fact]
        public void TemplateIsSavedWithItsRowsClonedAndDeleted()
        {
            Database.Open().Dispose();
            // TemplateEdit.btnRegister_Click: the template and its name, then its rows in the order shown.
            ZalsatiaReportTemplates template = PodosatDataProvider.InsertOrUpdateReportTemplate("FR", "", "Bilan", false, "walking-exam", true, false);
            // An empty template ID makes InsertOrUpdateReportTemplate create a template, whose
            // generated Temp_ID keys the rows. InsertReportRows reports success with the string
            // "success" rather than a bool.
            Assert.Equal("success", PodosatDataProvider.InsertReportRows(new List<ZalsatiaTemplateRows> { Row(2, "<p>a</p>", "<p>b</p>"), Row(1, "<p>c</p>") }, template.Temp_ID));

            // Rows come back in the order they were saved: column counts 2 then 1. Cells are
            // ordered by Cont_ColumIndex before comparing.
            List<ZalsatiaTemplateRows> rows = PodosatDataProvider.GetTemplateRows(template.Temp_ID);
            Assert.Equal(new int?[] { 2, 1 }, rows.Select(ro => ro.Row_ColumnCount));
            Assert.Equal(new[] { "<p>a</p>", "<p>b</p>" }, rows[0].ZalsatiaRowContent.OrderBy(ro => ro.Cont_ColumIndex).Select(ro => ro.Cont_Content));
            // The template's name is stored as a caption of ReportTemplateFamily whose code is the
            // template ID, here in the FR column because the save used "FR".
            Assert.Equal("Bilan", PodosatDataProvider.GetCaption(PodosatDataProvider.ReportTemplateFamily, template.Temp_ID).Capt_FR);

            // Saving again replaces the rows and renames the template in the language at work.
            PodosatDataProvider.InsertOrUpdateReportTemplate("EN", template.Temp_ID, "Report", false, "walking-exam", true, true);
            // This second row save replaces the first two rows rather than adding to them, so
            // exactly one row with three cells is expected.
            PodosatDataProvider.InsertReportRows(new List<ZalsatiaTemplateRows> { Row(3, "x", "y", "z") }, template.Temp_ID);
            Assert.Equal(3, PodosatDataProvider.GetTemplateRows(template.Temp_ID).Single().ZalsatiaRowContent.Count);
            // The listing's Display is the caption in the requested language, so the EN rename
            // made by the second save is what shows. The last flag of that save is true, and
            // Temp_HasFooter is expected true.
            ReportTemplateVM listed = PodosatDataProvider.GetAvailableReportTemplates("EN").Single(ro => ro.ID == template.Temp_ID);
            Assert.Equal("Report", listed.Display);
            Assert.True(PodosatDataProvider.GetReportTemplateByID(template.Temp_ID).Temp_HasFooter);

            // ModelList.btnClone_Click: a template of the practice's own, with the same rows and name, linked to no module.
            string cloneID = PodosatDataProvider.CloneReportTemplate(template.Temp_ID);
            // The clone gets a new ID, is not a default template and has no module code, yet keeps
            // the cell contents and the EN name of the source.
            ZalsatiaReportTemplates clone = PodosatDataProvider.GetReportTemplateByID(cloneID);
            Assert.NotEqual(template.Temp_ID, cloneID);
            Assert.False(clone.Temp_IsDefaultTemplate);
            Assert.Null(clone.Temp_ModulCode);
            Assert.Equal(new[] { "x", "y", "z" }, clone.ZalsatiaTemplateRows.Single().ZalsatiaRowContent.OrderBy(ro => ro.Cont_ColumIndex).Select(ro => ro.Cont_Content));
            Assert.Equal("Report", PodosatDataProvider.GetAvailableReportTemplates("EN").Single(ro => ro.ID == cloneID).Display);
            // Cloning an ID with no template returns null rather than throwing.
            Assert.Null(PodosatDataProvider.CloneReportTemplate(Guid.NewGuid().ToString()));

            // ModelList.btnDelete_Click: the template goes with its rows and name; its clone stays.
            PodosatDataProvider.DeleteReportTemplate(template.Temp_ID);
            // After deletion the template, its rows and its caption are all gone, while the clone
            // made from it survives as an independent copy.
            Assert.Null(PodosatDataProvider.GetReportTemplateByID(template.Temp_ID));
            Assert.Empty(PodosatDataProvider.GetTemplateRows(template.Temp_ID));
            Assert.Null(PodosatDataProvider.GetCaption(PodosatDataProvider.ReportTemplateFamily, template.Temp_ID));
            Assert.NotNull(PodosatDataProvider.GetReportTemplateByID(cloneID));
        }

        [Fact]
        public void RowsThatCannotBeSavedGiveTheErrorAndKeepTheOldRows()
        {
            // The template is created with an empty module code, and the last assertion expects
            // that code to read back as null.
            Database.Open().Dispose();
            ZalsatiaReportTemplates template = PodosatDataProvider.InsertOrUpdateReportTemplate("FR", "", "Modèle", false, "", false, false);
            PodosatDataProvider.InsertReportRows(new List<ZalsatiaTemplateRows> { Row(1, "old") }, template.Temp_ID);
            // Two rows under one ID: nothing is saved.
            ZalsatiaTemplateRows first = Row(1, "new"), second = Row(1, "new");
            // Giving two rows the same Row_ID makes the batch fail. The result is an error string,
            // not "success", and no exception is thrown.
            second.Row_ID = first.Row_ID;
            Assert.NotEqual("success", PodosatDataProvider.InsertReportRows(new List<ZalsatiaTemplateRows> { first, second }, template.Temp_ID));
            // The single old row and its single "old" cell are still there, so a failed row save
            // leaves the earlier rows in place.
            Assert.Equal("old", PodosatDataProvider.GetTemplateRows(template.Temp_ID).Single().ZalsatiaRowContent.Single().Cont_Content);
            Assert.Null(PodosatDataProvider.GetReportTemplateByID(template.Temp_ID).Temp_ModulCode);
        }

        [Fact]
        public void ReportPicksTemplatesByModuleAndByID()
        {
            Database.Open().Dispose();
            // The module code is unique per run, so the first assertion can expect no default
            // template to be linked to it yet.
            string code = "modul-" + Guid.NewGuid().ToString("N");
            // The fourth argument marks "Système" as a system (default) template and "Perso" as a
            // custom one.
            ZalsatiaReportTemplates system = PodosatDataProvider.InsertOrUpdateReportTemplate("FR", "", "Système", true, "", false, false);
            ZalsatiaReportTemplates custom = PodosatDataProvider.InsertOrUpdateReportTemplate("FR", "", "Perso", false, "", false, false);
            PodosatDataProvider.InsertReportRows(new List<ZalsatiaTemplateRows> { Row(1, "corps") }, custom.Temp_ID);

            // ModelList.btnSave_Click links a system template to a module; the report of that module finds it.
            Assert.Empty(PodosatDataProvider.GetSelectedDefaultTemplates(new List<string> { code }));
            // Only after UpdateReportAssociatedModule links the system template to the code does
            // GetSelectedDefaultTemplates find it. The extra "other" code in the list matches
            // nothing and adds nothing.
            PodosatDataProvider.UpdateReportAssociatedModule(system.Temp_ID, code);
            Assert.Equal(system.Temp_ID, PodosatDataProvider.GetSelectedDefaultTemplates(new List<string> { code, "other" }).Single().Temp_ID);

            // Custom templates are picked by template ID, and the returned template already
            // carries its rows and cells.
            ZalsatiaReportTemplates picked = PodosatDataProvider.GetSelectedCustomTemplates(new List<string> { custom.Temp_ID }).Single();
            Assert.Equal("corps", picked.ZalsatiaTemplateRows.Single().ZalsatiaRowContent.Single().Cont_Content);
        }

        [Fact]
        public void ParseContentFillsTheFieldsOfTheAppointment()
        {
            Database.Open().Dispose();
            // The "&" in the last name checks that substituted values are HTML-encoded.
            string appointmentID = NewAppointment("Dupont & fils");
            string practitionerID = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Practitioner.Add(new Practitioner { Prac_ID = practitionerID, Prac_LastName = "Martin" });
                dc.SaveChanges();
            }
            // Placeholders of the form [_Table.Column_] name Patient, Appointment or Practitioner
            // columns. The second paragraph holds an unknown column, an unknown table,
            // double-underscore tags and a bare bracket tag.
            string html = "<p>[_Patient.Pati_LastName_] [_Patient.Pati_BirthDate_] [_Appointment.Appo_StartDate_] Dr [_Practitioner.Prac_LastName_]</p>"
                + "<p>[_Patient.Nothing_] [_Weather.Today_] [__walking__] [__RPPS_Barcode__] [Orthesis_Plantaire]</p>";

            string parsed = PodosatDataProvider.ParseContent(html, appointmentID, practitionerID, "FR");

            // Known fields are replaced: the name is encoded as &amp;, the birth date is written
            // day/month/year, and the start date is day/month/year hour:minute. Every tag in the
            // second paragraph is left exactly as written.
            Assert.Equal("<p>Dupont &amp; fils 17/05/1980 04/03/2024 09:30 Dr Martin</p><p>[_Patient.Nothing_] [_Weather.Today_] [__walking__] [__RPPS_Barcode__] [Orthesis_Plantaire]</p>", parsed);
            // An appointment that is not there leaves its fields empty.
            Assert.Equal("<p> Dr Martin</p>", PodosatDataProvider.ParseContent("<p>[_Patient.Pati_LastName_] Dr [_Practitioner.Prac_LastName_]</p>", Guid.NewGuid().ToString(), practitionerID, "FR"));
            // A null content string gives an empty string rather than null.
            Assert.Equal("", PodosatDataProvider.ParseContent(null, appointmentID, practitionerID, "FR"));
        }

        [Fact]
        public void FilledPartsOfTheAppointmentAreFound()
        {
            Database.Open().Dispose();
            string appointmentID = NewAppointment();
            string other = NewAppointment();
            using (Podosat7Entities dc = Database.Open())
            {
                // Exams are attached to the first appointment (walking and body) and to the other
                // appointment (shoe). The assertions then check that each appointment only sees
                // its own rows.
                dc.EX_Marche.Add(new EX_Marche { Exma_ID = Guid.NewGuid().ToString(), Exma_AppointmentID = appointmentID });
                dc.EX_Body.Add(new EX_Body { Exbo_ID = Guid.NewGuid().ToString(), Exbo_AppointmentID = appointmentID });
                dc.EX_Shoe.Add(new EX_Shoe { Exsh_ID = Guid.NewGuid().ToString(), Exsh_AppointmentID = other });
                dc.WorkshopAcquisitions.Add(new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_AppointmentID = appointmentID, Acq_Source = "Podograph" });
                dc.ActeDetail.Add(new ActeDetail { Acde_ID = Guid.NewGuid().ToString(), Acde_AppointmentID = appointmentID });
                // Proj_Deleted is set on this project, and GetFilledOrthesis is expected to return
                // nothing, so a deleted project does not count as a filled part.
                dc.WorkshopProject.Add(new WorkshopProject { Proj_ID = Guid.NewGuid().ToString(), Proj_AppointmentID = appointmentID, Proj_Deleted = DateTime.Now });
                dc.ProtocoledExamResult.Add(new ProtocoledExamResult { Prer_ID = Guid.NewGuid().ToString(), Prer_AppointmentID = appointmentID, Prer_ExamCode = "Exam3", Prer_Score = "12" });
                dc.SaveChanges();
            }

            // ContentList disables each part that has no data.
            Assert.Equal(new[] { "body", "walking" }, PodosatDataProvider.GetFilledExams(appointmentID).Select(ro => ro.Code).OrderBy(c => c));
            // Acquisitions are reported under their Acq_Source value, and the ActeDetail row
            // counts as the single filled recette.
            Assert.Equal(new[] { "Podograph" }, PodosatDataProvider.GetFilledAcquisitions(appointmentID).Select(ro => ro.Code));
            Assert.Single(PodosatDataProvider.GetFilledRecettes(appointmentID));
            Assert.Empty(PodosatDataProvider.GetFilledOrthesis(appointmentID));
            // Protocoled exams are reported by their exam code.
            Assert.Equal(new[] { "Exam3" }, PodosatDataProvider.GetFilledProtocoledExams(appointmentID).Select(ro => ro.Code));
            Assert.Equal(new[] { "shoe" }, PodosatDataProvider.GetFilledExams(other).Select(ro => ro.Code));
            Assert.Empty(PodosatDataProvider.GetFilledAcquisitions(other));
        }

        [Fact]
        public void QueuedComparisonsAreListedForTheirAppointment()
        {
            Database.Open().Dispose();
            string appointmentID = NewAppointment();
            // The template's name is the seeded caption of family Template_Name.
            string name = PodosatDataProvider.GetCaptionByFamilyAndCode("FR", "Template_Name", "shoe-exam");
            // The two dates are the compared items' dates. The second call queues an item with
            // null dates for another appointment, which must not appear in this appointment's
            // list.
            PodosatDataProvider.AddToQueue(appointmentID, "shoe-exam", "e1", "e2", new DateTime(2024, 1, 2, 10, 0, 0), new DateTime(2024, 2, 3, 11, 15, 0));
            PodosatDataProvider.AddToQueue(NewAppointment(), "shoe-exam", "e3", "e4", null, null);

            PrintingQueueVM item = PodosatDataProvider.GetPrintingQueue(appointmentID, "FR").Single();
            Assert.Equal(("shoe-exam", "e1", "e2"), (item.Code, item.ID1, item.ID2));
            // The title joins the template name from the Template_Name caption, " : ", then both
            // dates as day/month/year hour:minute separated by " / ".
            Assert.Equal(name + " : 02/01/2024 10:00 / 03/02/2024 11:15", item.Title);
        }

        [Fact]
        public void LegendListsTheCaptionedValuesOfTheExam()
        {
            Database.Open().Dispose();
            string appointmentID = NewAppointment();
            // The caption family is unique per run, so only the three captions seeded here make up
            // the legend.
            string family = "walking-exam-" + Guid.NewGuid().ToString("N");
            string first = Guid.NewGuid().ToString(), latest = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "Neutre", Capt_Order = 1, Capt_FR = "Neutre" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "Lateral", Capt_Order = 2, Capt_FR = "Latéral" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "NotAColumn", Capt_Order = 3, Capt_FR = "?" });
                // The two walking exams differ in CreatedDate. The later one has Neutre "non" and
                // Lateral "2", while the earlier one has only Neutre "oui".
                dc.EX_Marche.Add(new EX_Marche { Exma_ID = first, Exma_AppointmentID = appointmentID, Neutre = "oui", CreatedDate = new DateTime(2024, 1, 1) });
                dc.EX_Marche.Add(new EX_Marche { Exma_ID = latest, Exma_AppointmentID = appointmentID, Neutre = "non", Lateral = "2", CreatedDate = new DateTime(2024, 2, 1) });
                dc.SaveChanges();
            }

            // Without an exam ID the appointment's latest exam of the kind is used; empty values are left out.
            Assert.Equal(latest, PodosatDataProvider.GetLastWalkingExam(appointmentID));
            // Captions follow Capt_Order. Each caption whose code names a filled column of the
            // exam gives a caption item followed by a content item. "NotAColumn" gives nothing.
            Assert.Equal(new[] { "caption:Neutre", "content:non", "caption:Latéral", "content:2" },
                PodosatDataProvider.ReturnExamLegend(family, "", "FR", appointmentID).Select(ro => ro.Type + ":" + ro.Display));
            // With an explicit exam ID the earlier exam is read; its empty Lateral drops that
            // caption entirely.
            Assert.Equal(new[] { "caption:Neutre", "content:oui" },
                PodosatDataProvider.ReturnExamLegend(family, first, "FR", appointmentID).Select(ro => ro.Type + ":" + ro.Display));
            // With the "-compare" suffix each content item holds both exams' values as "first /
            // second". The empty Lateral of the first exam leaves its side blank, giving " / 2".
            Assert.Equal(new[] { "oui / non", " / 2" },
                PodosatDataProvider.ReturnExamLegendCompare(family + "-compare", first, latest, "FR", appointmentID).Where(ro => ro.Type == "content").Select(ro => ro.Display));
            // An appointment with no walking exam gives an empty legend.
            Assert.Empty(PodosatDataProvider.ReturnExamLegend(family, "", "FR", NewAppointment()));
        }

        [Fact]
        public void SatelliteImagesAreFoundInTheLatestAcquisitionFolder()
        {
            Database.Open().Dispose();
            string appointmentID = NewAppointment();
            using (Podosat7Entities dc = Database.Open())
            {
                // Two Podograph acquisitions, one path with a trailing backslash and one without.
                // The later Acq_Date wins, so its last folder, scan-2, is expected.
                dc.WorkshopAcquisitions.Add(new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_AppointmentID = appointmentID, Acq_Source = "Podograph", Acq_ObjectPath = @"C:\Data\Podograph\scan-1\", Acq_Date = new DateTime(2024, 1, 1) });
                dc.WorkshopAcquisitions.Add(new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_AppointmentID = appointmentID, Acq_Source = "Podograph", Acq_ObjectPath = @"C:\Data\Podograph\scan-2", Acq_Date = new DateTime(2024, 2, 1) });
                dc.SaveChanges();
            }
            // The source is taken from the folder after \Satellites\ in the image path, and the
            // result is that source's latest acquisition folder name.
            Assert.Equal("scan-2", PodosatDataProvider.GetSatteliteImageRoot(@"\Satellites\Podograph\left.jpg", appointmentID));
            // The Visio page (ValidateScan) stores its scan's folder under the appointment's VisioScans, where the report reads it.
            string visioFolder = System.IO.Path.Combine("/data/Appointments", appointmentID, "VisioScans", "01_02_2024_10_00_00");
            TestData.Add(new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_AppointmentID = appointmentID, Acq_Source = "Visio", Acq_ObjectPath = visioFolder, Acq_Date = new DateTime(2024, 2, 1) });
            Assert.Equal("01_02_2024_10_00_00", PodosatDataProvider.GetSatteliteImageRoot(@"\Satellites\Visio\Left.png", appointmentID));
            // No scan3D acquisition exists for the appointment, so the root is an empty string
            // rather than null.
            Assert.Equal("", PodosatDataProvider.GetSatteliteImageRoot(@"\Satellites\scan3D\left.jpg", appointmentID));
        }

        [Fact]
        public void HeaderAndFooterPartsAreThePractitionersOwn()
        {
            Database.Open().Dispose();
            string practitionerID = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                // One header part is stored for one practitioner only.
                dc.ZalsatiaReportTemplateStaticContent.Add(new ZalsatiaReportTemplateStaticContent { Stco_ID = Guid.NewGuid().ToString(), Stco_PracID = practitionerID, Stco_Type = "header-left", Stco_Content = "<p>Cabinet</p>" });
                dc.SaveChanges();
            }
            Assert.Equal("<p>Cabinet</p>", PodosatDataProvider.GetStaticReportContentByType("header-left", practitionerID).Stco_Content);
            // Lookups match both type and practitioner, so a different type or a different
            // practitioner returns null.
            Assert.Null(PodosatDataProvider.GetStaticReportContentByType("footer-left", practitionerID));
            Assert.Null(PodosatDataProvider.GetStaticReportContentByType("header-left", Guid.NewGuid().ToString()));
        }
    }
}
