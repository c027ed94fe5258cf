/*
 * Covers the workshop project calls: inserting, saving, deleting, cloning and listing projects,
 * and applying a practitioner's template. It also covers the tab and cart lists filtered by status
 * and manufacturing type, the manufacturer's order and shipping steps, the scan list, converting a
 * stored project to the server model, and reading the hide-prices setting. Project and Piece build
 * unsaved rows with fresh IDs and fixed fields. Most tests insert these through
 * PodosatDataProvider and check them again after GetWorkshopProjectByID. The hide-prices test
 * changes static state on PodosatControls.Tools and puts it back in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter;
using Xunit;

namespace Tests
{
    public class PodosatAtelierTests
    {
        /// <summary>
        /// The manufacturing type defaults to TORRAVEX; tests of the intern path pass INTERN.
        /// </summary>
        private static WorkshopProject Project(string prac, string patient, string status, DateTime date, string manufacturing = "TORRAVEX")
        {
            // Each project gets fresh project and appointment IDs. ShoeNumber 40 is later checked
            // to reach the server model as a byte.
            return new WorkshopProject
            {
                Proj_ID = Guid.NewGuid().ToString(), Proj_PractitionerID = prac, Proj_CreatedBy = prac, Proj_PatientID = patient,
                Proj_AppointmentID = Guid.NewGuid().ToString(), Proj_Status = status, Proj_Date = date, Proj_Name = "Paire",
                Proj_Type = "CLASSIQUE-GLUED", Proj_ManifacturingType = manufacturing, Proj_ShoeNumber = 40
            };
        }

        private static WorkshopProject_Piece Piece(string id, string foot, int order)
        {
            // The thickness of 3 is what the conversion test expects back on the server piece.
            return new WorkshopProject_Piece { Prpi_ID = id, Prpi_Foot = foot, Prpi_Order = order, Prpi_PieceID = 7, Prpi_PieceCode = "2050", Prpi_Thickness = 3m };
        }

        [Fact]
        public void NewPairIsListedForItsPatientLatestFirst()
        {
            Database.Open().Dispose();
            string prac = Guid.NewGuid().ToString(), patient = Guid.NewGuid().ToString();
            WorkshopProject older = Project(prac, patient, "draft", new DateTime(2024, 1, 5));
            WorkshopProject newer = Project(prac, patient, "draft", new DateTime(2024, 3, 5));
            // Only the newer project has prices. The list exposes them as Proj_PriceHT and
            // Proj_PriceTTC, taken from Proj_Price and Proj_VATIncludedPrice.
            newer.Proj_Price = 100m;
            newer.Proj_VATIncludedPrice = 120m;
            PodosatDataProvider.InsertWorkshopProject(older);
            PodosatDataProvider.InsertWorkshopProject(newer);
            // This project belongs to another patient and must not appear in the list.
            PodosatDataProvider.InsertWorkshopProject(Project(prac, Guid.NewGuid().ToString(), "draft", DateTime.Now));

            var list = PodosatDataProvider.GetWorkShopProjects(patient, "FR");
            Assert.Equal(new[] { newer.Proj_ID, older.Proj_ID }, list.Select(ro => ro.Proj_ID));
            Assert.Equal(((decimal?)100m, (decimal?)120m), (list[0].Proj_PriceHT, list[0].Proj_PriceTTC));

            // Deletion takes the acting practitioner and sets Proj_Deleted: the row still loads by
            // ID but leaves the patient's list.
            PodosatDataProvider.DeleteWorkshopProject(older.Proj_ID, prac);
            Assert.Equal(new[] { newer.Proj_ID }, PodosatDataProvider.GetWorkShopProjects(patient, "FR").Select(ro => ro.Proj_ID));
            Assert.NotNull(PodosatDataProvider.GetWorkshopProjectByID(older.Proj_ID).Proj_Deleted);
        }

        [Fact]
        public void SavingTheDesignMakesTheStoredPiecesThoseOfTheProject()
        {
            Database.Open().Dispose();
            WorkshopProject project = Project(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "draft", DateTime.Now);
            string kept = "CorrectionPiece_" + Guid.NewGuid(), dropped = "CorrectionPiece_" + Guid.NewGuid();
            project.WorkshopProject_Piece.Add(Piece(kept, "left", 1));
            project.WorkshopProject_Piece.Add(Piece(dropped, "right", 1));
            PodosatDataProvider.InsertWorkshopProject(project);

            WorkshopProject edited = PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID);
            // On the loaded project, one piece is removed and another's thickness changed, a piece
            // and a hollowing row are added, and a scalar field is changed. SaveWorkshopProject
            // must write all of these.
            edited.WorkshopProject_Piece.Remove(edited.WorkshopProject_Piece.First(ro => ro.Prpi_ID == dropped));
            edited.WorkshopProject_Piece.First().Prpi_Thickness = 4.5m;
            edited.WorkshopProject_Piece.Add(Piece("CorrectionPiece_new" + Guid.NewGuid(), "left", 2));
            edited.WorkhshopProject_HollowingFilling.Add(new WorkhshopProject_HollowingFilling { PrHf_ID = "Hollowing-" + Guid.NewGuid(), PrHf_Foot = "left", PrHf_Type = "heel" });
            edited.Proj_TemplateMaterialID = 12;
            PodosatDataProvider.SaveWorkshopProject(edited);

            WorkshopProject stored = PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID);
            Assert.Equal(12, stored.Proj_TemplateMaterialID);
            // Two pieces remain: the kept one and the new one.
            Assert.Equal(2, stored.WorkshopProject_Piece.Count);
            Assert.DoesNotContain(stored.WorkshopProject_Piece, ro => ro.Prpi_ID == dropped);
            Assert.Equal(4.5m, stored.WorkshopProject_Piece.First(ro => ro.Prpi_ID == kept).Prpi_Thickness);
            Assert.Single(stored.WorkhshopProject_HollowingFilling);
            // GetPiecesOfProject reads the stored pieces, and among those of order 1 only the kept
            // piece remains.
            Assert.Equal(new[] { kept }, PodosatDataProvider.GetPiecesOfProject(project.Proj_ID).Where(ro => ro.Prpi_Order == 1).Select(ro => ro.Prpi_ID));

            // After deleting the kept piece by ID only the new one is left, which shows the
            // dropped piece was removed from the store as well.
            PodosatDataProvider.DeleteWorkshopProjectPieceByID(kept);
            Assert.Single(PodosatDataProvider.GetPiecesOfProject(project.Proj_ID));
        }

        [Fact]
        public void CloneIsANewDraftWithCopiesOfThePieces()
        {
            Database.Open().Dispose();
            string prac = Guid.NewGuid().ToString(), cloner = Guid.NewGuid().ToString();
            // The source has an order status, a manufacturer reference and an order number, none
            // of which the clone may carry over.
            WorkshopProject project = Project(prac, Guid.NewGuid().ToString(), "senttocapron", new DateTime(2024, 2, 1));
            project.Proj_Ref = "CAP-1";
            project.Proj_OrderNo = "42";
            project.Proj_TemplateThickness = 3m;
            project.WorkshopProject_Piece.Add(Piece("CorrectionPiece_" + Guid.NewGuid(), "left", 1));
            project.WorkshopProject_ThermoPieces.Add(new WorkshopProject_ThermoPieces { Thpi_ID = Guid.NewGuid().ToString(), Thpi_Foot = "right", Thpi_Thickness = 2m });
            PodosatDataProvider.InsertWorkshopProject(project);

            // CloneWorkshopProject returns the new project's ID, or null when the source ID is
            // unknown, as the last check shows.
            string cloneID = PodosatDataProvider.CloneWorkshopProject(project.Proj_ID, cloner);
            WorkshopProject clone = PodosatDataProvider.GetWorkshopProjectByID(cloneID);
            Assert.NotEqual(project.Proj_ID, cloneID);
            Assert.Equal("draft", clone.Proj_Status);
            Assert.Null(clone.Proj_Ref);
            Assert.Null(clone.Proj_OrderNo);
            // The clone is owned by the caller given, not by the source's creator, while design
            // fields such as thickness are copied.
            Assert.Equal(cloner, clone.Proj_CreatedBy);
            Assert.Equal(3m, clone.Proj_TemplateThickness);
            WorkshopProject_Piece piece = Assert.Single(clone.WorkshopProject_Piece);
            // Pieces are copied under new IDs that keep the CorrectionPiece_ prefix, and thermo
            // pieces are copied too.
            Assert.StartsWith("CorrectionPiece_", piece.Prpi_ID);
            Assert.NotEqual(project.WorkshopProject_Piece.First().Prpi_ID, piece.Prpi_ID);
            Assert.Equal(2m, Assert.Single(clone.WorkshopProject_ThermoPieces).Thpi_Thickness);
            // The source still has its one piece, so cloning copied the pieces and did not move
            // them.
            Assert.Single(PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID).WorkshopProject_Piece);
            Assert.Null(PodosatDataProvider.CloneWorkshopProject(Guid.NewGuid().ToString(), cloner));
        }

        [Fact]
        public void PractitionerModelIsAppliedWithItsSettingsAndPieces()
        {
            Database.Open().Dispose();
            string prac = Guid.NewGuid().ToString();
            WorkshopProjectTemplate template = new WorkshopProjectTemplate
            {
                Prtm_ID = Guid.NewGuid().ToString(), Prtm_PractitionerID = prac, Prtm_ManifacturingType = "INTERN", Prtm_Type = "CLASSIQUE-GLUED",
                Prtm_MACTemplateID = 2, Prtm_SubTemplateID = 5, Prtm_TemplateMaterialID = 9, Prtm_TemplateThickness = 3m, Prtm_RefShoeSize = 39, Prtm_CreatedDate = DateTime.Now
            };
            // A template piece keeps the ID of the piece it was made from in Ptpi_InitialPieceID.
            template.WorkshopProjectTemplate_Piece.Add(new WorkshopProjectTemplate_Piece { Ptpi_ID = Guid.NewGuid().ToString(), Ptpi_InitialPieceID = "CorrectionPiece_abc", Ptpi_Foot = "left", Ptpi_PieceCode = "2050", Ptpi_Order = 1 });
            PodosatDataProvider.InsertProjectTemplate(template);
            // A second template with another manufacturing type must not match the INTERN filter.
            PodosatDataProvider.InsertProjectTemplate(new WorkshopProjectTemplate { Prtm_ID = Guid.NewGuid().ToString(), Prtm_PractitionerID = prac, Prtm_ManifacturingType = "TORRAVEX", Prtm_Type = "CLASSIQUE-GLUED" });

            Assert.Equal(new[] { template.Prtm_ID }, PodosatDataProvider.GetProjectTemplates(prac, "INTERN", "CLASSIQUE-GLUED").Select(ro => ro.Prtm_ID));
            Assert.Equal("CorrectionPiece_abc", Assert.Single(PodosatDataProvider.GetPiecesOfTemplate(template.Prtm_ID)).Ptpi_InitialPieceID);

            WorkshopProject project = Project(prac, Guid.NewGuid().ToString(), "draft", DateTime.Now, "INTERN");
            // The project starts with a right-foot piece, and applying the template leaves only
            // the template's left one.
            project.WorkshopProject_Piece.Add(Piece("CorrectionPiece_" + Guid.NewGuid(), "right", 1));
            PodosatDataProvider.InsertWorkshopProject(project);
            // ApplyWorkshopTemplate copies the template's settings and pieces onto the project and
            // returns it. An unknown template ID gives null.
            WorkshopProject applied = PodosatDataProvider.ApplyWorkshopTemplate(template.Prtm_ID, project.Proj_ID);
            Assert.Equal(2, applied.Proj_MACTemplateID);
            Assert.Equal(5, applied.Proj_SubTemplateID);
            Assert.Equal(3m, applied.Proj_TemplateThickness);
            WorkshopProject_Piece piece = Assert.Single(applied.WorkshopProject_Piece);
            Assert.Equal("2050", piece.Prpi_PieceCode);
            Assert.Equal("left", piece.Prpi_Foot);
            Assert.Null(PodosatDataProvider.ApplyWorkshopTemplate(Guid.NewGuid().ToString(), project.Proj_ID));

            PodosatDataProvider.DeleteWorkshopProjectTemplate(template.Prtm_ID);
            Assert.Empty(PodosatDataProvider.GetProjectTemplates(prac, "INTERN", "CLASSIQUE-GLUED"));
        }

        [Fact]
        public void WorkshopTabsKeepTheStatusesThatTheirConditionNames()
        {
            Database.Open().Dispose();
            string prac = Guid.NewGuid().ToString(), patient = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Patient.Add(new Patient { Pati_ID = patient, Pati_FirstName = "Anne", Pati_LastName = "Roux" });
                dc.SaveChanges();
            }
            WorkshopProject draft = Project(prac, patient, "draft", new DateTime(2024, 5, 2));
            WorkshopProject ready = Project(prac, patient, "ready-to-ship-to-patient", new DateTime(2024, 5, 3));
            WorkshopProject shipped = Project(prac, patient, "shipped-by-torravex", new DateTime(2024, 5, 4));
            // "old" predates the start date of the first two queries, and a fifth project belongs
            // to another practitioner. The count of 4 with an earlier start shows that the
            // practitioner filter holds and that the date is what dropped "old".
            WorkshopProject old = Project(prac, patient, "draft", new DateTime(2019, 5, 4));
            foreach (WorkshopProject p in new[] { draft, ready, shipped, old }) PodosatDataProvider.InsertWorkshopProject(p);
            PodosatDataProvider.InsertWorkshopProject(Project(Guid.NewGuid().ToString(), patient, "draft", new DateTime(2024, 5, 2)));

            // The status condition is passed as text, in the form the tabs use.
            var drafts = PodosatDataProvider.GetProjectsForAtelier("FR", prac, new DateTime(2024, 1, 1), " Proj_Status = 'draft' ");
            Assert.Equal(new[] { draft.Proj_ID }, drafts.Select(ro => ro.Proj_ID));
            // The patient's full name is last name, then first name.
            Assert.Equal("Roux Anne", drafts[0].Pati_FullName);
            Assert.Equal("draft", drafts[0].Proj_StatusCaption);
            var readyTab = PodosatDataProvider.GetProjectsForAtelier("FR", prac, new DateTime(2024, 1, 1), " Proj_Status = 'ready-to-ship-to-patient' OR Proj_Status = 'shipped-by-torravex' ");
            // Within a tab the latest Proj_Date comes first, so the shipped project, dated a day
            // after the ready one, leads.
            Assert.Equal(new[] { shipped.Proj_ID, ready.Proj_ID }, readyTab.Select(ro => ro.Proj_ID));
            Assert.Equal(4, PodosatDataProvider.GetProjectsForAtelier("FR", prac, new DateTime(2000, 1, 1), " 1 = 1 ").Count);
        }

        [Fact]
        public void CartHoldsDesignedManufacturerProjectsOrInternOnes()
        {
            Database.Open().Dispose();
            string prac = Guid.NewGuid().ToString(), patient = Guid.NewGuid().ToString();
            WorkshopProject toSend = Project(prac, patient, "tosend", DateTime.Now);
            WorkshopProject uploaded = Project(prac, patient, "uploaded", DateTime.Now.AddMinutes(-1));
            WorkshopProject draft = Project(prac, patient, "draft", DateTime.Now);
            WorkshopProject intern = Project(prac, patient, "draft", DateTime.Now, "INTERN");
            foreach (WorkshopProject p in new[] { toSend, uploaded, draft, intern }) PodosatDataProvider.InsertWorkshopProject(p);

            // With false, the cart lists non-INTERN projects whose status is tosend or uploaded,
            // latest first, and drafts stay out. With true, it lists INTERN projects, here a
            // draft.
            Assert.Equal(new[] { toSend.Proj_ID, uploaded.Proj_ID }, PodosatDataProvider.GetProjectsForPanier("FR", prac, new DateTime(2000, 1, 1), false).Select(ro => ro.Proj_ID));
            Assert.Equal(new[] { intern.Proj_ID }, PodosatDataProvider.GetProjectsForPanier("FR", prac, new DateTime(2000, 1, 1), true).Select(ro => ro.Proj_ID));
            PodosatDataProvider.SetProjectStatus(toSend.Proj_ID, "uploaded");
            Assert.Equal("uploaded", PodosatDataProvider.GetWorkshopProjectByID(toSend.Proj_ID).Proj_Status);
        }

        [Fact]
        public void OrderedProjectWaitsAtTheManufacturerUntilShippedAndTransmitted()
        {
            Database.Open().Dispose();
            string prac = Guid.NewGuid().ToString();
            WorkshopProject project = Project(prac, Guid.NewGuid().ToString(), "uploaded", DateTime.Now);
            PodosatDataProvider.InsertWorkshopProject(project);
            DateTime desired = new DateTime(2024, 6, 10);

            // Recording the manufacturer's reference, order number and desired delivery date also
            // moves the status to senttocapron.
            PodosatDataProvider.UpdateWorkshopProjectCapronRef(project.Proj_ID, "CAP-77", "O-9", desired, prac);
            WorkshopProject ordered = PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID);
            Assert.Equal(("CAP-77", "O-9", desired, "senttocapron"), (ordered.Proj_Ref, ordered.Proj_OrderNo, ordered.Proj_RequestedDeliveryDate.Value, ordered.Proj_Status));
            // The waiting list returns bare project IDs for the practitioner.
            Assert.Equal(new[] { project.Proj_ID }, PodosatDataProvider.GetWorkShopProjectsWatingAtTorravex(prac));

            DateTime shippedOn = new DateTime(2024, 6, 8);
            // The shipped status with a date sets Proj_ShippingDate and takes the project off the
            // waiting list.
            PodosatDataProvider.UpdateWorkshopProjectStatus(project.Proj_ID, "shipped-by-torravex", shippedOn, prac);
            Assert.Empty(PodosatDataProvider.GetWorkShopProjectsWatingAtTorravex(prac));
            Assert.Equal(shippedOn, PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID).Proj_ShippingDate);

            // A later status with a null date keeps the shipping date and stamps a transmission
            // date.
            PodosatDataProvider.UpdateWorkshopProjectStatus(project.Proj_ID, "transmited-to-patient", null, prac);
            WorkshopProject transmitted = PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID);
            Assert.Equal(shippedOn, transmitted.Proj_ShippingDate);
            Assert.NotNull(transmitted.Proj_TransmissionDate);
        }

        [Fact]
        public void NewPairScansAreThePatientsOfTheAskedType()
        {
            string patient = Guid.NewGuid().ToString();
            string scan3D = Guid.NewGuid().ToString(), scan2D = Guid.NewGuid().ToString();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.WorkshopAcquisitions.Add(new WorkshopAcquisitions { Acq_ID = scan3D, Acq_PatientID = patient, Acq_AppointmentID = "A1", Acq_ScanType = "3D", Acq_Source = "TORRAVEX3D", Acq_ObjectPath = @"C:\scans\a\", Acq_Date = new DateTime(2024, 1, 1) });
                dc.WorkshopAcquisitions.Add(new WorkshopAcquisitions { Acq_ID = scan2D, Acq_PatientID = patient, Acq_ScanType = "2D", Acq_Source = "Podograph", Acq_Date = new DateTime(2024, 2, 1) });
                // This scan belongs to another patient and must not show.
                dc.WorkshopAcquisitions.Add(new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_PatientID = Guid.NewGuid().ToString(), Acq_ScanType = "3D" });
                dc.SaveChanges();
            }

            // "all" lists both types. The 2D scan, with the later date, comes first.
            Assert.Equal(new[] { scan2D, scan3D }, PodosatDataProvider.GetWorkShopAcquisitions(patient, "FR", "all").Select(ro => ro.ID));
            // The "3D" filter keeps only the scan of that type, mapped to a view model that
            // carries source and path.
            var only3D = Assert.Single(PodosatDataProvider.GetWorkShopAcquisitions(patient, "FR", "3D"));
            Assert.Equal(("TORRAVEX3D", @"C:\scans\a\"), (only3D.ScanSource, only3D.ObjectPath));
            // The acquisitions list's columns: patient, appointment and date of the record.
            Assert.Equal((patient, "A1", (DateTime?)new DateTime(2024, 1, 1)), (only3D.PatientID, only3D.AppointmentID, only3D.CreatedDate));
            Assert.Equal("Podograph", PodosatDataProvider.GetAcquisitionByID(scan2D).Acq_Source);
        }

        [Fact]
        public void OrderSendsTheStoredProjectAndItsPiecesWithServiceDefaults()
        {
            Database.Open().Dispose();
            WorkshopProject project = Project(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "tosend", new DateTime(2024, 4, 2));
            project.Proj_TemplateThickness = 3m;
            project.WorkshopProject_Piece.Add(Piece("CorrectionPiece_" + Guid.NewGuid(), "left", 1));
            project.WorkshopProject_ThermoPieces.Add(new WorkshopProject_ThermoPieces { Thpi_ID = Guid.NewGuid().ToString(), Thpi_Foot = "right", ThMp_CompositionID = 4 });
            project.WorkhshopProject_HollowingFilling.Add(new WorkhshopProject_HollowingFilling { PrHf_ID = "Hollowing-" + Guid.NewGuid(), PrHf_Foot = "left", PrHf_Type = "heel" });
            PodosatDataProvider.InsertWorkshopProject(project);

            // As Panier.StartUpload does: the stored project, then each of its rows.
            WorkshopProject stored = PodosatDataProvider.GetWorkshopProjectByID(project.Proj_ID);
            // The converter maps the stored entity to the server model. ShoeNumber 40 becomes a
            // byte, and the fields left unset come out as 0, 0, false and null, as the next
            // assertion shows.
            var srv = PodosatAtelier.Helpers.ProjectConverter.LocalProjectToSrvProject(stored);
            Assert.Equal((project.Proj_ID, new DateTime(2024, 4, 2), "tosend", (byte)40, (decimal?)3m), (srv.Proj_ID, srv.Proj_Date, srv.Proj_Status, srv.Proj_ShoeNumber, srv.Proj_TemplateThickness));
            Assert.Equal((0, 0m, false, (int?)null), (srv.Proj_MACTemplateID, srv.Proj_Price, srv.Proj_Recover, srv.Proj_RightTemplateOrder));
            // Each child row is converted on its own and carries the project ID as its own link
            // field.
            var piece = PodosatAtelier.Helpers.ProjectConverter.LocalPiecetoSrvPiece(Assert.Single(stored.WorkshopProject_Piece));
            Assert.Equal((project.Proj_ID, "left", (decimal?)3m), (piece.Prpi_ProjectID, piece.Prpi_Foot, piece.Prpi_Thickness));
            var thermo = PodosatAtelier.Helpers.ProjectConverter.LocalThermoPieceToSrvPiece(Assert.Single(stored.WorkshopProject_ThermoPieces));
            Assert.Equal((project.Proj_ID, (int?)4), (thermo.Thpi_ProjectID, thermo.ThMp_CompositionID));
            var hollowing = PodosatAtelier.Helpers.ProjectConverter.LocalHollowingToSrvHollowing(Assert.Single(stored.WorkhshopProject_HollowingFilling));
            Assert.Equal((project.Proj_ID, "heel"), (hollowing.PrHf_ProjectID, hollowing.PrHf_Type));
        }

        [Fact]
        public void HiddenPricesAreReadBackFromTheProfileAsTheStartReadsThem()
        {
            Database.Open().Dispose();
            // CurrentPrat and HidePrices are static and shared, so the current practitioner is
            // saved here and both are reset in the finally block.
            Practitioner saved = PodosatControls.Tools.CurrentPrat;
            PodosatControls.Tools.CurrentPrat = new Practitioner { Prac_ID = Guid.NewGuid().ToString(), Prac_ProfilID = Guid.NewGuid().ToString() };
            try
            {
                // A fresh profile has no hide-prices parameter, and LoadHidePrices then leaves
                // HidePrices false.
                PodosatControls.Tools.LoadHidePrices();
                Assert.False(PodosatControls.Tools.HidePrices);
                // As the designers' hide and show buttons save it.
                foreach (string value in new[] { "1", "0" })
                {
                    // Each pass uses a new Param_ID. InsertOrUpdateParameter matches on profile
                    // and name, so the second pass overwrites 1 with 0. LoadHidePrices reads 1 as
                    // true and 0 as false.
                    PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ID = Guid.NewGuid().ToString(), Param_Name = "hide-prices", Param_Value = value, Param_ProfilID = PodosatControls.Tools.CurrentPrat.Prac_ProfilID }, PodosatControls.Tools.CurrentPrat.Prac_ID);
                    PodosatControls.Tools.LoadHidePrices();
                    Assert.Equal(value == "1", PodosatControls.Tools.HidePrices);
                }
            }
            finally
            {
                PodosatControls.Tools.CurrentPrat = saved;
                // HidePrices is reset to false, not to a saved value.
                PodosatControls.Tools.HidePrices = false;
            }
        }

        [Fact]
        public void OrderOfAProjectWithoutDateFails()
        {
            // Without Proj_Date, the conversion throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => PodosatAtelier.Helpers.ProjectConverter.LocalProjectToSrvProject(new WorkshopProject { Proj_ID = Guid.NewGuid().ToString() }));
        }
    }
}
