// Stand-in for a data contract of the program's web service: a thermoformed piece of an ordered project.
namespace PodosatControls.Podosat7WebService
{
    /// <summary>
    /// Thermoformed pieces go to ServiceClient.InsertWorkhopProject in an array of their own, apart
    /// from the glued pieces and the hollowings.
    /// </summary>
    public class SRV_WorkshopProjectThermopiecesVM
    {
        public string Thpi_ID { get; set; }
        public string Thpi_ProjectID { get; set; }
        public int? ThMp_CompositionID { get; set; }
        public string Thpi_Comment { get; set; }
        public string Thpi_Foot { get; set; }
        public string Thpi_ImagePath { get; set; }
        /// <summary>
        /// The material's ID, ref, name, length and width have counterparts of the same types in
        /// ThermoModelCompositionVM, as do the piece's ID, type, display, image path, order and
        /// thickness.
        /// </summary>
        public int? Thpi_MaterialCompatibilityID { get; set; }
        public decimal? Thpi_MaterialLength { get; set; }
        public decimal? Thpi_MaterialWidth { get; set; }
        public string Thpi_MaterialName { get; set; }
        public string Thpi_MaterialRef { get; set; }
        public int? Thpi_Order { get; set; }
        public string Thpi_PairID { get; set; }
        public string Thpi_PieceDisplay { get; set; }
        public int? Thpi_PieceID { get; set; }
        public string Thpi_PieceType { get; set; }
        public decimal? Thpi_Price { get; set; }
        /// <summary>
        /// Surface, like price and thickness, is a nullable decimal, so an unset value is null
        /// rather than 0.
        /// </summary>
        public decimal? Thpi_Surface { get; set; }
        public decimal? Thpi_Thickness { get; set; }
        public string Thpi_UniqueID { get; set; }
    }
}
