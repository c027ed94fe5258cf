// Stand-in for a data contract of the program's web service: a glued piece of an ordered project.
using System;

namespace PodosatControls.Podosat7WebService
{
    /// <summary>
    /// A piece reaches the service only as an element of the pieces array of
    /// ServiceClient.InsertWorkhopProject, passed beside the projects array.
    /// </summary>
    public class SRV_WorkshopProjectPieceVM
    {
        public string Prpi_ID { get; set; }
        public string Prpi_ProjectID { get; set; }
        /// <summary>
        /// These flags are bool?, so each has a third state, null, besides true and false.
        /// </summary>
        public bool? Prpi_AboveTemplate { get; set; }
        public bool? Prpi_CanPlaceAbove { get; set; }
        public string Prpi_Comment { get; set; }
        public DateTime? Prpi_Date { get; set; }
        public string Prpi_Foot { get; set; }
        public bool? Prpi_FromConfigSemelle { get; set; }
        public string Prpi_Hardness { get; set; }
        public int? Prpi_MaterialID { get; set; }
        public int? Prpi_Order { get; set; }
        public string Prpi_PieceDisplay { get; set; }
        public int? Prpi_PieceID { get; set; }
        public string Prpi_PieceType { get; set; }
        /// <summary>
        /// Price and thickness are nullable as well, so null stays distinct from 0.
        /// </summary>
        public decimal? Prpi_Price { get; set; }
        public decimal? Prpi_Thickness { get; set; }
    }
}
