/*
 * Holds one export as lists of row copies, one list per table, plus an error message. Each list's
 * element type is a subclass that adds no members, so every element carries exactly the columns of
 * its base entity.
 */
using System.Collections.Generic;

namespace P7DataCenter.MultiSiteExport
{
    /// <summary>The multi-site export file (Database.json): the chosen patients and the rows that go with them; a group not exported stays null.</summary>
    public class MultiSiteExportVM
    {
        public List<MSEPatient> Patients { get; set; }
        public List<MSECustomCaption> Captions { get; set; }
        public List<MSEAppointment> Appointments { get; set; }
        public List<MSEAppointmentType> AppointmentTypes { get; set; }
        public List<MSEProtocoledExaminationResults> ProtocoledExaminations { get; set; }
        public List<MSEEx_ShoeBrands> ShoeBrands { get; set; }
        public List<MSEEx_ShoeModels> ShoeModels { get; set; }
        public List<MSEEx_Shoe> ShoeExamens { get; set; }
        public List<MSEEx_Body> BodyExamens { get; set; }
        public List<MSEEx_Marche> MarcheExamens { get; set; }
        public List<MSEEx_Podoscopique> PodoscopicExams { get; set; }
        public List<MSEEx_PlumbLine> PlumbLineExams { get; set; }
        public List<MSEEx_Pedicurie> PedicurieExams { get; set; }
        /// <summary>
        /// Marks of the pedicure examinations held in PedicurieExams.
        /// </summary>
        public List<MSEEx_SubPedicurie> SubPedicuries { get; set; }
        public List<MSEInterrogatoryHeader> InterrogatoryHeaders { get; set; }
        public List<MSEInterrogatoryChild> InterrogatoryChilds { get; set; }
        public List<MSEInterrogatory> Interrogatories { get; set; }
        public List<MSEPathologie> Pathologies { get; set; }
        /// <summary>
        /// Each entry links a patient to a pathology by Papa_PatientID and Papa_PathologyID,
        /// matching rows of Patients and Pathologies.
        /// </summary>
        public List<MSEPatientPathologie> PatientPathologies { get; set; }
        /// <summary>
        /// Event_DocumentPath names each event's file; the file's content is not part of these
        /// rows.
        /// </summary>
        public List<MSEPatientEvents> PatientEvents { get; set; }
        public List<MSEReminders> Reminders { get; set; }
        public List<MSEAcquisitions> Acquisiitons { get; set; }
        public string ErrorMessage { get; set; }
    }
}
