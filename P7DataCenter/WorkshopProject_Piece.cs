/*
 * Holds one glued piece of a workshop project for one foot, tied to the project by Prpi_ProjectID.
 * It has the same fields as WorkshopProjectTemplate_Piece, plus a price and a deleted date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A glued piece of a workshop project, for one foot.</summary>
    public class WorkshopProject_Piece
    {
        [Key]
        public string Prpi_ID { get; set; }
        /// <summary>
        /// The column that WorkshopProject's ForeignKey collection reads to gather its glued
        /// pieces.
        /// </summary>
        public string Prpi_ProjectID { get; set; }
        public string Prpi_Foot { get; set; }
        public int? Prpi_Order { get; set; }
        public string Prpi_PieceType { get; set; }
        public string Prpi_ImagePath { get; set; }
        public string Prpi_PieceDisplay { get; set; }
        public int? Prpi_MaterialID { get; set; }
        public DateTime? Prpi_Deleted { get; set; }
        public bool? Prpi_AboveTemplate { get; set; }
        public bool? Prpi_CanPlaceAbove { get; set; }
        public string Prpi_Comment { get; set; }
        public DateTime? Prpi_Date { get; set; }
        public bool? Prpi_FromConfigSemelle { get; set; }
        public string Prpi_Hardness { get; set; }
        public bool? Prpi_PieceBySize { get; set; }
        public string Prpi_PieceCode { get; set; }
        public int? Prpi_PieceID { get; set; }
        /// <summary>
        /// A price per piece; Proj_Price on the project is a separate column and is not summed from
        /// these here.
        /// </summary>
        public decimal? Prpi_Price { get; set; }
        public string Prpi_StlPath { get; set; }
        public decimal? Prpi_Thickness { get; set; }
    }
}
