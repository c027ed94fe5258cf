using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A piece of a thermoformed model of a workshop project, for one foot.</summary>
    public class WorkshopProject_ThermoPieces
    {
        [Key]
        public string Thpi_ID { get; set; }
        public string Thpi_ProjectID { get; set; }
        public string Thpi_Foot { get; set; }
        public int? Thpi_Order { get; set; }
        public string Thpi_ImagePath { get; set; }
        public string Thpi_PieceDisplay { get; set; }
        public string Thpi_MaterialRef { get; set; }
        public string Thpi_MaterialName { get; set; }
        public double? Thpi_Thickness { get; set; }
    }
}
