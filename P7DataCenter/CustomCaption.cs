/*
 * Plain record with one nullable string column per language, alongside its family, code, order and
 * deletion date.
 */
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A caption of the user interface in every language, found by family and code.</summary>
    public class CustomCaption
    {
        [Key]
        public string Capt_ID { get; set; }
        public string Capt_Family { get; set; }
        public string Capt_Code { get; set; }
        public short? Capt_Order { get; set; }
        /// <summary>
        /// Twelve language columns follow; supporting another language means adding a column here.
        /// </summary>
        public string Capt_FR { get; set; }
        public string Capt_EN { get; set; }
        public string Capt_DE { get; set; }
        public string Capt_ES { get; set; }
        public string Capt_IT { get; set; }
        public string Capt_NL { get; set; }
        public string Capt_PT { get; set; }
        public string Capt_PL { get; set; }
        public string Capt_CS { get; set; }
        public string Capt_TR { get; set; }
        public string Capt_CH { get; set; }
        public string Capt_JA { get; set; }
        /// <summary>
        /// Deletion is held as a nullable date rather than a flag.
        /// </summary>
        public System.DateTime? Capt_Deleted { get; set; }
    }
}
