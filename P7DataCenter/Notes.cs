using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A note that a practitioner keeps on the home page.</summary>
    public class Notes
    {
        [Key]
        public string Note_ID { get; set; }
        public string Note_PractitionerID { get; set; }
        public string Note_Text { get; set; }
        public DateTime? Note_CreatedDate { get; set; }
        public DateTime? Note_UpdatedDate { get; set; }
    }
}
