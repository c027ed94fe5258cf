using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A glued piece of a workshop project, for one foot.</summary>
    public class WorkshopProject_Piece
    {
        [Key]
        public string Prpi_ID { get; set; }
        public string Prpi_ProjectID { get; set; }
        public string Prpi_Foot { get; set; }
        public int? Prpi_Order { get; set; }
        public string Prpi_PieceType { get; set; }
        public string Prpi_ImagePath { get; set; }
        public string Prpi_PieceDisplay { get; set; }
        public int? Prpi_MaterialID { get; set; }
        public DateTime? Prpi_Deleted { get; set; }
    }
}
