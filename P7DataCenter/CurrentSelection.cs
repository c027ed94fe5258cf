using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>Where a practitioner was last at work on a computer: the screen (location), the patient and the appointment.</summary>
    public class CurrentSelection
    {
        [Key]
        public string Select_ID { get; set; }
        public string Select_PractitionerID { get; set; }
        public string Select_PCName { get; set; }
        public int Select_Location { get; set; }
        public string Select_PatientID { get; set; }
        public string Select_AppointmentID { get; set; }
        public DateTime? Select_UpdatedDate { get; set; }
    }
}
