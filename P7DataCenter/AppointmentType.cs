using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A type of appointment (its label is the appointment's reason).</summary>
    public class AppointmentType
    {
        [Key]
        public string Apty_ID { get; set; }
        public string Apty_Label { get; set; }
        public short? Apty_Duration { get; set; }
        public int? Apty_PodosatID { get; set; }
        public string Apty_CreatedBy { get; set; }
        public DateTime? Apty_CreatedDate { get; set; }
    }
}
