/*
 * Reads and writes the workshop's orthesis projects with Entity Framework Core. Each public method
 * opens its own short-lived Podosat7Entities context on MyConnectionString and disposes it before
 * returning, so the entities it hands back are no longer tracked. Saving goes through
 * SaveWorkshopProject, which copies the project's scalar values with Detached and matches its
 * pieces, thermoformed pieces and hollowings against the stored rows with SyncRows.
 * CloneWorkshopProject and ApplyWorkshopTemplate build a project in memory and then hand it to
 * that same save. Projects and templates are removed by stamping their Deleted date, which their
 * list queries filter on, while single pieces are removed outright; the project lists share
 * ToListItems to add patients, creators and captions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using P7DataCenter.Models;

namespace P7DataCenter
{
    /// <summary>The workshop's data: orthesis projects, their pieces, the practitioners' project models and the cart lists.</summary>
    public static partial class PodosatDataProvider
    {
        #region Workshop projects

        /// <summary>
        /// Adds the project as given; Entity Framework's Add also starts tracking the pieces and
        /// other entities reachable from it, so they are inserted by the same SaveChanges.
        /// </summary>
        public static void InsertWorkshopProject(WorkshopProject project)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.WorkshopProject.Add(project);
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// Writes the project and makes its stored pieces, thermoformed pieces and hollowings those of its
        /// collections: rows no longer in them are removed, the others updated or added.
        /// </summary>
        public static void SaveWorkshopProject(WorkshopProject project)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Stamped on the caller's object before its values are copied, so the stored row
                // and the caller's instance carry the same update time.
                project.Proj_UpdatedDate = DateTime.Now;
                WorkshopProject stored = dc.WorkshopProject.FirstOrDefault(ro => ro.Proj_ID == project.Proj_ID);
                // A new project goes in as a Detached copy holding only its scalar values; adding
                // the caller's object itself would make the context track its child collections
                // too, and SyncRows below would then add the same child keys a second time. For an
                // existing row, SetValues copies scalar properties only, which is why the children
                // are handled separately.
                if (stored == null)
                    dc.WorkshopProject.Add(Detached(project));
                else
                    dc.Entry(stored).CurrentValues.SetValues(project);
                // The stored rows are read by project ID with no deleted filter, so a piece marked
                // deleted that the caller no longer holds is removed as well; the attach action
                // sets each wanted row's project ID before it is copied, so rows taken from
                // another project end up under this one.
                SyncRows(dc, dc.WorkshopProject_Piece.Where(ro => ro.Prpi_ProjectID == project.Proj_ID).ToList(), project.WorkshopProject_Piece, ro => ro.Prpi_ID, ro => ro.Prpi_ProjectID = project.Proj_ID);
                // Same matching for thermoformed pieces, keyed by Thpi_ID.
                SyncRows(dc, dc.WorkshopProject_ThermoPieces.Where(ro => ro.Thpi_ProjectID == project.Proj_ID).ToList(), project.WorkshopProject_ThermoPieces, ro => ro.Thpi_ID, ro => ro.Thpi_ProjectID = project.Proj_ID);
                // Same matching for hollowings, keyed by PrHf_ID; a null collection on the project
                // counts as empty, so every stored hollowing of the project is removed.
                SyncRows(dc, dc.WorkhshopProject_HollowingFilling.Where(ro => ro.PrHf_ProjectID == project.Proj_ID).ToList(), project.WorkhshopProject_HollowingFilling, ro => ro.PrHf_ID, ro => ro.PrHf_ProjectID = project.Proj_ID);
                // One SaveChanges writes the project and all three collections together; nothing
                // reaches the database before this call.
                dc.SaveChanges();
            }
        }

        /// <summary>Makes the stored rows those of the wanted list, by key: removes, updates or adds.</summary>
        private static void SyncRows<T>(Podosat7Entities dc, List<T> stored, IEnumerable<T> wanted, Func<T, string> key, Action<T> attach) where T : class
        {
            // A null wanted collection is treated as empty, which removes every stored row; the
            // list copy lets the lookups below run over it more than once.
            List<T> rows = (wanted ?? new List<T>()).ToList();
            // Rows whose key no wanted row carries are marked for removal, e.g. stored "P_1" and
            // "P_2" with wanted "P_2" and "P_3" marks "P_1"; the removal takes effect only at the
            // caller's SaveChanges.
            foreach (T row in stored.Where(s => !rows.Any(w => key(w) == key(s))))
                dc.Remove(row);
            foreach (T row in rows)
            {
                // Runs before the copy, so the foreign key that SetValues or Detached copies is
                // already the parent's.
                attach(row);
                // Continuing the example, "P_2" finds its stored row and takes the wanted row's
                // scalar values in place, while "P_3" has none and is added as a detached copy,
                // leaving the caller's object and its graph untracked by this context.
                T old = stored.FirstOrDefault(s => key(s) == key(row));
                if (old != null)
                    dc.Entry(old).CurrentValues.SetValues(row);
                else
                    dc.Add(Detached(row));
            }
        }

        /// <summary>A copy of the row's values, free of the caller's object graph.</summary>
        private static T Detached<T>(T row) where T : class
        {
            // Activator.CreateInstance needs a public parameterless constructor on T and throws
            // without one.
            T copy = (T)Activator.CreateInstance(typeof(T));
            // Only writable value-type and string properties are copied; nullable dates and
            // numbers count as value types, while navigation references and collections keep
            // whatever the new instance starts with, so the copy holds no link to the caller's
            // related objects.
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && (p.PropertyType.IsValueType || p.PropertyType == typeof(string))))
                property.SetValue(copy, property.GetValue(row));
            return copy;
        }

        /// <summary>Marks the project deleted; it leaves every list.</summary>
        public static void DeleteWorkshopProject(string projectID, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopProject project = dc.WorkshopProject.FirstOrDefault(ro => ro.Proj_ID == projectID);
                // An unknown ID returns without saving anything.
                if (project == null) return;
                // The stamp alone hides the project: GetWorkShopProjects, GetProjectsForAtelier,
                // GetProjectsForPanier and GetWorkShopProjectsWatingAtTorravex all require
                // Proj_Deleted to be null; its pieces stay stored.
                project.Proj_Deleted = DateTime.Now;
                project.Proj_UpdatedBy = practitionerID;
                project.Proj_UpdatedDate = DateTime.Now;
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// A new draft project with the settings and pieces of the project (new IDs, no order, reference or
        /// delivery yet); returns its ID, or null when the project is not found.
        /// </summary>
        public static string CloneWorkshopProject(string projectID, string practitionerID)
        {
            // The piece, thermoformed piece and hollowing collections below are read from the
            // object this call returns; the clone gets only the rows found there.
            WorkshopProject source = GetWorkshopProjectByID(projectID);
            if (source == null) return null;
            // Detached copies every scalar setting of the source; the lines below then give the
            // copy a new identity, a draft status and the practitioner as creator and owner as of
            // now, and clear the audit, shipping, transmission, requested delivery, manufacturer
            // reference and order number fields.
            WorkshopProject clone = Detached(source);
            clone.Proj_ID = Guid.NewGuid().ToString();
            clone.Proj_Status = "draft";
            clone.Proj_Date = clone.Proj_CreatedDate = DateTime.Now;
            clone.Proj_CreatedBy = clone.Proj_PractitionerID = practitionerID;
            clone.Proj_UpdatedBy = null;
            clone.Proj_UpdatedDate = clone.Proj_ShippingDate = clone.Proj_TransmissionDate = clone.Proj_RequestedDeliveryDate = null;
            clone.Proj_Ref = clone.Proj_OrderNo = null;
            foreach (WorkshopProject_Piece piece in source.WorkshopProject_Piece)
            {
                // The copy still carries the source's project ID; SaveWorkshopProject's attach
                // step rewrites it to the clone's ID before inserting.
                WorkshopProject_Piece p = Detached(piece);
                // NewID keeps the prefix of the source piece's ID and draws a new GUID, so the
                // clone's pieces never share keys with the source's.
                p.Prpi_ID = NewID(piece.Prpi_ID);
                clone.WorkshopProject_Piece.Add(p);
            }
            foreach (WorkshopProject_ThermoPieces piece in source.WorkshopProject_ThermoPieces)
            {
                WorkshopProject_ThermoPieces p = Detached(piece);
                p.Thpi_ID = NewID(piece.Thpi_ID);
                clone.WorkshopProject_ThermoPieces.Add(p);
            }
            foreach (WorkhshopProject_HollowingFilling hollowing in source.WorkhshopProject_HollowingFilling)
            {
                WorkhshopProject_HollowingFilling h = Detached(hollowing);
                h.PrHf_ID = NewID(hollowing.PrHf_ID);
                clone.WorkhshopProject_HollowingFilling.Add(h);
            }
            // The clone is not stored yet, so the save takes its insert branch, and since no rows
            // exist under the new ID every copied child is added.
            SaveWorkshopProject(clone);
            return clone.Proj_ID;
        }

        /// <summary>A new ID with the prefix of the old one (e.g. "CorrectionPiece_").</summary>
        private static string NewID(string oldID)
        {
            // The prefix runs up to and including the first underscore: "CorrectionPiece_12ab"
            // gives "CorrectionPiece_" plus a new GUID, "A_B_C" keeps only "A_", and a null ID or
            // one without an underscore gives a bare GUID.
            string prefix = oldID != null && oldID.Contains("_") ? oldID.Substring(0, oldID.IndexOf('_') + 1) : "";
            return prefix + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Changes only Proj_Status and leaves the Updated audit fields and every date as they are,
        /// unlike UpdateWorkshopProjectStatus; an unknown ID does nothing.
        /// </summary>
        public static void SetProjectStatus(string projectID, string status)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopProject project = dc.WorkshopProject.FirstOrDefault(ro => ro.Proj_ID == projectID);
                if (project == null) return;
                project.Proj_Status = status;
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the project's status; a shipping by the manufacturer keeps its date, a transmission to the
        /// patient is dated now.
        /// </summary>
        public static void UpdateWorkshopProjectStatus(string projectID, string status, DateTime? expeditionDate, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopProject project = dc.WorkshopProject.FirstOrDefault(ro => ro.Proj_ID == projectID);
                if (project == null) return;
                project.Proj_Status = status;
                // A null expedition date keeps the stored shipping date; a given one replaces it.
                if (expeditionDate != null)
                    project.Proj_ShippingDate = expeditionDate;
                // The transmission date is restamped with now on every call with this exact status
                // string, not only the first.
                if (status == "transmited-to-patient")
                    project.Proj_TransmissionDate = DateTime.Now;
                project.Proj_UpdatedBy = practitionerID;
                project.Proj_UpdatedDate = DateTime.Now;
                dc.SaveChanges();
            }
        }

        /// <summary>Records the order that the manufacturer took: its reference, order number and requested delivery date.</summary>
        public static void UpdateWorkshopProjectCapronRef(string projectID, string capronRef, string orderNo, DateTime requestedDeliveryDate, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopProject project = dc.WorkshopProject.FirstOrDefault(ro => ro.Proj_ID == projectID);
                if (project == null) return;
                project.Proj_Ref = capronRef;
                project.Proj_OrderNo = orderNo;
                project.Proj_RequestedDeliveryDate = requestedDeliveryDate;
                // This status is one of the two that GetWorkShopProjectsWatingAtTorravex picks up,
                // so the project joins that list once the order is recorded.
                project.Proj_Status = "senttocapron";
                project.Proj_UpdatedBy = practitionerID;
                project.Proj_UpdatedDate = DateTime.Now;
                dc.SaveChanges();
            }
        }

        /// <summary>The IDs of the practitioner's projects that wait at the manufacturer, whose status the service gives.</summary>
        public static List<string> GetWorkShopProjectsWatingAtTorravex(string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Returns IDs only, of the practitioner's projects not marked deleted whose status
                // is one of the two manufacturer states.
                return dc.WorkshopProject.Where(ro => ro.Proj_PractitionerID == practitionerID && ro.Proj_Deleted == null
                    && (ro.Proj_Status == "in-progress-at-torravex" || ro.Proj_Status == "senttocapron")).Select(ro => ro.Proj_ID).ToList();
            }
        }

        #endregion

        #region Lists

        /// <summary>The patient's projects, the latest first.</summary>
        public static List<WorkshopListItemVM> GetWorkShopProjects(string patientID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Sorted newest first by Proj_Date in the query; ToListItems keeps that order.
                return ToListItems(dc, dc.WorkshopProject.Where(ro => ro.Proj_PatientID == patientID && ro.Proj_Deleted == null).OrderByDescending(ro => ro.Proj_Date).ToList(), language);
            }
        }

        /// <summary>
        /// The practitioner's projects from the date on whose status the condition names: a condition such as
        /// " Proj_Status = 'draft' OR Proj_Status = 'cancelled' " keeps the quoted statuses; one that names none
        /// (" 1 = 1 ") keeps all.
        /// </summary>
        public static List<WorkshopListItemVM> GetProjectsForAtelier(string language, string practitionerID, DateTime fromDate, string statusQuery)
        {
            // Only the quoted values are read from the condition: " Proj_Status = 'draft' OR
            // Proj_Status = 'cancelled' " gives "draft" and "cancelled", while column names and
            // operators are not read; a null, empty or unquoted condition yields no values and so
            // no status filter.
            List<string> statuses = Regex.Matches(statusQuery ?? "", "'([^']*)'").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                IQueryable<WorkshopProject> query = dc.WorkshopProject.Where(ro => ro.Proj_PractitionerID == practitionerID && ro.Proj_Deleted == null && ro.Proj_Date >= fromDate);
                if (statuses.Count > 0)
                    query = query.Where(ro => statuses.Contains(ro.Proj_Status));
                return ToListItems(dc, query.OrderByDescending(ro => ro.Proj_Date).ToList(), language);
            }
        }

        /// <summary>
        /// The cart: the practitioner's projects from the date that are made in the practice (intern), or
        /// else those for the manufacturer that are designed ("tosend") or sent but not yet ordered ("uploaded").
        /// </summary>
        public static ObservableCollection<WorkshopListItemVM> GetProjectsForPanier(string language, string practitionerID, DateTime fromDate, bool intern)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                IQueryable<WorkshopProject> query = dc.WorkshopProject.Where(ro => ro.Proj_PractitionerID == practitionerID && ro.Proj_Deleted == null && ro.Proj_Date >= fromDate);
                // Practice-made projects are kept whatever their status, manufacturer projects
                // only in the two cart statuses; a project of any other manufacturing type appears
                // in neither cart.
                query = intern ? query.Where(ro => ro.Proj_ManifacturingType == "INTERN")
                               : query.Where(ro => ro.Proj_ManifacturingType == "TORRAVEX" && (ro.Proj_Status == "tosend" || ro.Proj_Status == "uploaded"));
                return new ObservableCollection<WorkshopListItemVM>(ToListItems(dc, query.OrderByDescending(ro => ro.Proj_Date).ToList(), language));
            }
        }

        /// <summary>
        /// Two queries fetch the patients and creators of all given projects at once rather than
        /// one per project; the projects are then mapped in memory in their given order, with four
        /// captions looked up per project.
        /// </summary>
        private static List<WorkshopListItemVM> ToListItems(Podosat7Entities dc, List<WorkshopProject> projects, string language)
        {
            List<string> patientIDs = projects.Select(ro => ro.Proj_PatientID).Distinct().ToList();
            Dictionary<string, Patient> patients = dc.Patient.Where(ro => patientIDs.Contains(ro.Pati_ID)).ToDictionary(ro => ro.Pati_ID);
            List<string> pracIDs = projects.Select(ro => ro.Proj_CreatedBy).Distinct().ToList();
            // The creator comes from Proj_CreatedBy, not Proj_PractitionerID; for a clone both
            // hold the cloning practitioner.
            Dictionary<string, Practitioner> pracs = dc.Practitioner.Where(ro => pracIDs.Contains(ro.Prac_ID)).ToDictionary(ro => ro.Prac_ID);
            return projects.Select(ro =>
            {
                // A null ID is swapped for "" since a Dictionary throws on a null key; a missing
                // patient or creator leaves the out value null, and the fields below fall back to
                // "" or null.
                patients.TryGetValue(ro.Proj_PatientID ?? "", out Patient patient);
                pracs.TryGetValue(ro.Proj_CreatedBy ?? "", out Practitioner creator);
                // Proj_PatientRef comes from the found patient, so it is "" when the patient is
                // missing even if the project holds an ID; the full name is last name, space,
                // first name, trimmed, so a missing first name leaves no trailing space; a null
                // Proj_Date becomes DateTime.MinValue and null captions become "".
                return new WorkshopListItemVM
                {
                    Proj_ID = ro.Proj_ID,
                    Proj_PatientID = ro.Proj_PatientID,
                    Proj_AppointmentID = ro.Proj_AppointmentID,
                    Proj_Ref = ro.Proj_Ref ?? "",
                    Proj_OrderNo = ro.Proj_OrderNo,
                    Proj_PatientRef = patient?.Pati_ID ?? "",
                    Pati_FullName = patient == null ? "" : (patient.Pati_LastName + " " + patient.Pati_FirstName).Trim(),
                    Proj_Date = ro.Proj_Date ?? DateTime.MinValue,
                    Proj_RequestedDeliveryDate = ro.Proj_RequestedDeliveryDate,
                    Proj_ShippingDate = ro.Proj_ShippingDate,
                    Proj_TransmissionDate = ro.Proj_TransmissionDate,
                    Proj_Name = ro.Proj_Name ?? "",
                    Proj_Type = ro.Proj_Type,
                    Proj_TypeCaption = GetCaptionByFamilyAndCode(language, "workshop-project-types", ro.Proj_Type) ?? "",
                    Proj_Source = ro.Proj_Source,
                    Proj_SourceCaption = GetCaptionByFamilyAndCode(language, "workshop-project-sources", ro.Proj_Source) ?? "",
                    Proj_ManifacturingType = ro.Proj_ManifacturingType,
                    ManifacturingTypeCaption = GetCaptionByFamilyAndCode(language, "manifacturing-types", ro.Proj_ManifacturingType) ?? "",
                    Proj_Status = ro.Proj_Status,
                    Proj_StatusCaption = GetCaptionByFamilyAndCode(language, "workshop-project-status", ro.Proj_Status) ?? "",
                    Proj_Price = ro.Proj_Price,
                    Proj_VATIncludedPrice = ro.Proj_VATIncludedPrice,
                    CreatedProfilID = creator?.Prac_ProfilID,
                    CreatedBy = creator?.Prac_FullName,
                    UpdatedBy = ro.Proj_UpdatedBy
                };
            }).ToList();
        }

        #endregion

        #region Pieces

        public static List<WorkshopProject_Piece> GetPiecesOfProject(string projectID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Pieces marked deleted are skipped and the rest ordered by Prpi_Order; the
                // thermoformed pieces below have no such filter.
                return dc.WorkshopProject_Piece.Where(ro => ro.Prpi_ProjectID == projectID && ro.Prpi_Deleted == null).OrderBy(ro => ro.Prpi_Order).ToList();
            }
        }

        /// <summary>
        /// Every thermoformed piece of the project, ordered by Thpi_Order.
        /// </summary>
        public static List<WorkshopProject_ThermoPieces> GetThermoPiecesOfProject(string projectID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.WorkshopProject_ThermoPieces.Where(ro => ro.Thpi_ProjectID == projectID).OrderBy(ro => ro.Thpi_Order).ToList();
            }
        }

        /// <summary>
        /// Removes the row itself rather than stamping it, unlike projects and templates; an
        /// unknown ID does nothing.
        /// </summary>
        public static void DeleteWorkshopProjectPieceByID(string pieceID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopProject_Piece piece = dc.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == pieceID);
                if (piece == null) return;
                dc.WorkshopProject_Piece.Remove(piece);
                dc.SaveChanges();
            }
        }

        #endregion

        #region Project models

        /// <summary>The practitioner's models for projects of the manufacturing and project type.</summary>
        public static List<WorkshopProjectTemplate> GetProjectTemplates(string practitionerID, string manifacturingType, string projectType)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Templates marked deleted are left out; the oldest come first by creation date.
                return dc.WorkshopProjectTemplate.Where(ro => ro.Prtm_PractitionerID == practitionerID && ro.Prtm_ManifacturingType == manifacturingType
                    && ro.Prtm_Type == projectType && ro.Prtm_Deleted == null).OrderBy(ro => ro.Prtm_CreatedDate).ToList();
            }
        }

        /// <summary>
        /// Adds the template together with the entities reachable from it, in one SaveChanges.
        /// </summary>
        public static void InsertProjectTemplate(WorkshopProjectTemplate template)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.WorkshopProjectTemplate.Add(template);
                dc.SaveChanges();
            }
        }

        public static List<WorkshopProjectTemplate_Piece> GetPiecesOfTemplate(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // No deleted filter applies to template pieces; they come ordered by Ptpi_Order.
                return dc.WorkshopProjectTemplate_Piece.Where(ro => ro.Ptpi_TemplateID == templateID).OrderBy(ro => ro.Ptpi_Order).ToList();
            }
        }

        public static void DeleteWorkshopProjectTemplate(string templateID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopProjectTemplate template = dc.WorkshopProjectTemplate.FirstOrDefault(ro => ro.Prtm_ID == templateID);
                if (template == null) return;
                // Hidden from GetProjectTemplates from now on; the template's pieces stay stored.
                template.Prtm_Deleted = DateTime.Now;
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// Gives the project the model's settings and pieces (in place of its own) and saves it; returns the
        /// project, or null when the model or the project is not found.
        /// </summary>
        public static WorkshopProject ApplyWorkshopTemplate(string templateID, string projectID)
        {
            // Read through a separate call with its own context before the template is loaded.
            WorkshopProject project = GetWorkshopProjectByID(projectID);
            WorkshopProjectTemplate template;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Both template piece collections are read after this context is disposed, so they
                // must come with this query through Include.
                template = dc.WorkshopProjectTemplate.Include(ro => ro.WorkshopProjectTemplate_Piece).Include(ro => ro.WorkshopProjectTemplate_ThermoPieces).FirstOrDefault(ro => ro.Prtm_ID == templateID);
            }
            // Returns null when either is missing, without changing anything.
            if (template == null || project == null) return null;
            // Copies the template's settings field by field; the project's identity, patient,
            // status and dates are kept.
            project.Proj_ARC = template.Prtm_ARC;
            project.Proj_ConfigurateurSemellesConfigID = template.Prtm_ConfigurateurSemellesConfigID;
            project.Proj_FinitionID = template.Prtm_FinitionID;
            project.Proj_FormID = template.Prtm_FormID;
            project.Proj_LeftTemplateOrder = template.Prtm_LeftTemplateOrder;
            project.Proj_RightTemplateOrder = template.Prtm_RightTemplateOrder;
            project.Proj_MACTemplateID = template.Prtm_MACTemplateID;
            project.Proj_SubTemplateID = template.Prtm_SubTemplateID;
            project.Proj_ModelID = template.Prtm_ModelID;
            project.Proj_ModelName = template.Prtm_ModelName;
            project.Proj_Recover = template.Prtm_Recover;
            project.Proj_RecoverMaterialID = template.Prtm_RecoverMaterialID;
            project.Proj_RecoverMaterialThickness = template.Prtm_RecoverMaterialThickness;
            project.Proj_Template = template.Prtm_Template;
            project.Proj_TemplateComment = template.Prtm_TemplateComment;
            project.Proj_TemplateMaterialID = template.Prtm_TemplateMaterialID;
            project.Proj_TemplateSurface = template.Prtm_TemplateSurface;
            project.Proj_TemplateThickness = template.Prtm_TemplateThickness;
            project.Proj_ThermoFormingType = template.Prtm_ThermoFormingType;
            project.Proj_ThermoModelModified = template.Prtm_ThermoModelModified;
            project.Proj_VelcroBand = template.Prtm_VelcroBand;
            // Replaces the project's pieces with new ones built from the template, each with a new
            // ID carrying the prefix of Ptpi_InitialPieceID, this project's ID and today's date;
            // since no new ID matches a stored one, the save removes every previous piece and adds
            // these.
            project.WorkshopProject_Piece = template.WorkshopProjectTemplate_Piece.Select(ro => new WorkshopProject_Piece
            {
                Prpi_ID = NewID(ro.Ptpi_InitialPieceID),
                Prpi_ProjectID = projectID,
                Prpi_AboveTemplate = ro.Ptpi_AboveTemplate,
                Prpi_CanPlaceAbove = ro.Ptpi_CanPlaceAbove,
                Prpi_Comment = ro.Ptpi_Comment,
                Prpi_Date = DateTime.Now,
                Prpi_Foot = ro.Ptpi_Foot,
                Prpi_FromConfigSemelle = ro.Ptpi_FromConfigSemelle,
                Prpi_Hardness = ro.Ptpi_Hardness,
                Prpi_ImagePath = ro.Ptpi_ImagePath,
                Prpi_MaterialID = ro.Ptpi_MaterialID,
                Prpi_Order = ro.Ptpi_Order,
                Prpi_PieceBySize = ro.Ptpi_PieceBySize,
                Prpi_PieceCode = ro.Ptpi_PieceCode,
                Prpi_PieceDisplay = ro.Ptpi_PieceDisplay,
                Prpi_PieceID = ro.Ptpi_PieceID,
                Prpi_PieceType = ro.Ptpi_PieceType,
                Prpi_StlPath = ro.Ptpi_StlPath,
                Prpi_Thickness = ro.Ptpi_Thickness
            }).ToList();
            // Thermoformed pieces are replaced the same way, their ID prefix taken from ThMp_ID;
            // hollowings are not replaced, so the save keeps whatever the loaded project holds.
            project.WorkshopProject_ThermoPieces = template.WorkshopProjectTemplate_ThermoPieces.Select(ro => new WorkshopProject_ThermoPieces
            {
                Thpi_ID = NewID(ro.ThMp_ID),
                Thpi_ProjectID = projectID,
                Thpi_Comment = ro.ThMp_Comment,
                ThMp_CompositionID = ro.ThMp_CompositionID,
                Thpi_Foot = ro.ThMp_Foot,
                Thpi_ImagePath = ro.ThMp_ImagePath,
                Thpi_MaterialCompatibilityID = ro.ThMp_MaterialCompatibilityID,
                Thpi_MaterialLength = ro.ThMp_MaterialLength,
                Thpi_MaterialWidth = ro.ThMp_MaterialWidth,
                Thpi_MaterialName = ro.ThMp_MaterialName,
                Thpi_MaterialRef = ro.ThMp_MaterialRef,
                Thpi_Order = ro.ThMp_Order,
                Thpi_PieceDisplay = ro.ThMp_PieceDisplay,
                Thpi_PieceID = ro.ThMp_PieceID,
                Thpi_PieceType = ro.ThMp_PieceType,
                Thpi_Surface = ro.ThMp_Surface,
                Thpi_Thickness = ro.ThMp_Thickness,
                Thpi_UniqueID = ro.ThMp_UniqueID
            }).ToList();
            SaveWorkshopProject(project);
            // Read again after the save, so the caller gets the project as stored rather than the
            // in-memory object.
            return GetWorkshopProjectByID(projectID);
        }

        #endregion

        #region Acquisitions and appointments

        /// <summary>The patient's acquisitions, the latest first: all of them, or those of the scan type ("3D", "2D").</summary>
        public static List<AcquisitionVM> GetWorkShopAcquisitions(string patientID, string language, string scanType)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                IQueryable<WorkshopAcquisitions> query = dc.WorkshopAcquisitions.Where(ro => ro.Acq_PatientID == patientID);
                // "all" skips the scan type filter; any other value, e.g. "3D", keeps only that
                // type.
                if (scanType != "all")
                    query = query.Where(ro => ro.Acq_ScanType == scanType);
                // Rows are sorted newest first in the query and mapped in memory after ToList;
                // CreatedDate repeats Acq_Date.
                return query.OrderByDescending(ro => ro.Acq_Date).ToList()
                    .Select(ro => new AcquisitionVM { ID = ro.Acq_ID, ObjectPath = ro.Acq_ObjectPath, ScanSource = ro.Acq_Source, Date = ro.Acq_Date, PatientID = ro.Acq_PatientID, AppointmentID = ro.Acq_AppointmentID, CreatedDate = ro.Acq_Date }).ToList();
            }
        }

        public static WorkshopAcquisitions GetAcquisitionByID(string acquisitionID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Null when no acquisition has the ID.
                return dc.WorkshopAcquisitions.FirstOrDefault(ro => ro.Acq_ID == acquisitionID);
            }
        }

        /// <summary>The patient's appointments, the latest first.</summary>
        public static List<Appointment> GetAppointmensOfPatient(string patientID)
        {
            // Delegates to the two-argument overload with an empty second argument.
            return GetAppointmensOfPatient(patientID, string.Empty);
        }

        #endregion
    }
}
