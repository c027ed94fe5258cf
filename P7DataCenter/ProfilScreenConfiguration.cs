using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>What a profile may do on a screen (Screen_Type: the name of a Tools.ScreenTypes value).</summary>
    public class ProfilScreenConfiguration
    {
        [Key]
        public string Screen_ID { get; set; }
        public string Screen_ProfilID { get; set; }
        public string Screen_Type { get; set; }
        public bool? Screen_View { get; set; }
        public bool? Screen_Edit { get; set; }
        public bool? Screen_Create { get; set; }
        public bool? Screen_Delete { get; set; }
    }
}
