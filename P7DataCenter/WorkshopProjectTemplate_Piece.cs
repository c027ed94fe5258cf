/*
 * Holds one glued piece of a project model, with the same fields as WorkshopProject_Piece under a
 * Ptpi_ prefix. It has no price or deleted-date column, and it adds the template link and the
 * initial piece ID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A glued piece of a practitioner's project model; Ptpi_InitialPieceID names the project piece it was taken from.</summary>
    public class WorkshopProjectTemplate_Piece
    {
        [Key]
        public string Ptpi_ID { get; set; }
        /// <summary>
        /// The column that WorkshopProjectTemplate's ForeignKey collection reads to gather its
        /// pieces.
        /// </summary>
        public string Ptpi_TemplateID { get; set; }
        /// <summary>
        /// No attribute or navigation property ties this to WorkshopProject_Piece here, so the
        /// entity framework treats it as a plain string.
        /// </summary>
        public string Ptpi_InitialPieceID { get; set; }
        public bool? Ptpi_AboveTemplate { get; set; }
        public bool? Ptpi_CanPlaceAbove { get; set; }
        public string Ptpi_Comment { get; set; }
        public DateTime? Ptpi_Date { get; set; }
        public string Ptpi_Foot { get; set; }
        public bool? Ptpi_FromConfigSemelle { get; set; }
        public string Ptpi_Hardness { get; set; }
        public string Ptpi_ImagePath { get; set; }
        public int? Ptpi_MaterialID { get; set; }
        public int? Ptpi_Order { get; set; }
        public bool? Ptpi_PieceBySize { get; set; }
        public string Ptpi_PieceCode { get; set; }
        public string Ptpi_PieceDisplay { get; set; }
        public int? Ptpi_PieceID { get; set; }
        public string Ptpi_PieceType { get; set; }
        public string Ptpi_StlPath { get; set; }
        public decimal? Ptpi_Thickness { get; set; }
    }
}
