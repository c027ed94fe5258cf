using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace P7DataCenter
{
    /// <summary>A workshop project: a pair of orthoses made for a patient in an appointment.</summary>
    public class WorkshopProject
    {
        [Key]
        public string Proj_ID { get; set; }
        public string Proj_PatientID { get; set; }
        public string Proj_AppointmentID { get; set; }
        public string Proj_Name { get; set; }
        public DateTime? Proj_Date { get; set; }
        public string Proj_Type { get; set; }
        public int? Proj_ModelID { get; set; }
        public int? Proj_MACTemplateID { get; set; }
        public double? Proj_ShoeNumber { get; set; }
        public int? Proj_FinitionID { get; set; }
        public int? Proj_RecoverMaterialID { get; set; }
        public string Proj_RecoverMaterialName { get; set; }
        public string Proj_RecoverMaterialRef { get; set; }
        public DateTime? Proj_Deleted { get; set; }

        [ForeignKey("Thpi_ProjectID")]
        public ICollection<WorkshopProject_ThermoPieces> WorkshopProject_ThermoPieces { get; set; } = new List<WorkshopProject_ThermoPieces>();

        [ForeignKey("Prpi_ProjectID")]
        public ICollection<WorkshopProject_Piece> WorkshopProject_Piece { get; set; } = new List<WorkshopProject_Piece>();
    }
}
