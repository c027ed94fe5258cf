/*
 * Holds one thermoformed piece of a project model, with the same fields as
 * WorkshopProject_ThermoPieces under a ThMp_ prefix. It has no pair or price column.
 */
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A thermoformed piece of a practitioner's project model.</summary>
    public class WorkshopProjectTemplate_ThermoPieces
    {
        [Key]
        public string ThMp_ID { get; set; }
        /// <summary>
        /// The column that WorkshopProjectTemplate's ForeignKey collection reads to gather its
        /// thermoformed pieces.
        /// </summary>
        public string ThMp_TemplateID { get; set; }
        public string ThMp_Comment { get; set; }
        public int? ThMp_CompositionID { get; set; }
        public string ThMp_Foot { get; set; }
        public string ThMp_ImagePath { get; set; }
        public int? ThMp_MaterialCompatibilityID { get; set; }
        public decimal? ThMp_MaterialLength { get; set; }
        public decimal? ThMp_MaterialWidth { get; set; }
        public string ThMp_MaterialName { get; set; }
        public string ThMp_MaterialRef { get; set; }
        public int? ThMp_Order { get; set; }
        public string ThMp_PieceDisplay { get; set; }
        public int? ThMp_PieceID { get; set; }
        public string ThMp_PieceType { get; set; }
        public decimal? ThMp_Surface { get; set; }
        public decimal? ThMp_Thickness { get; set; }
        /// <summary>
        /// A second string identifier beside the key ThMp_ID; the two are separate columns and
        /// nothing here keeps them related.
        /// </summary>
        public string ThMp_UniqueID { get; set; }
    }
}
