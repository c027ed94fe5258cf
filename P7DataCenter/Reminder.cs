using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A reminder of a practitioner for a date, made on an appointment of a patient or on the home page.</summary>
    public class Reminder
    {
        [Key]
        public string Remi_ID { get; set; }
        public DateTime? Remi_Date { get; set; }
        public string Remi_Message { get; set; }
        public string Remi_PractitionerID { get; set; }
        public string Remi_PatientID { get; set; }
        public string Remi_AppointmentID { get; set; }
        public string Remi_CreatedBy { get; set; }
        public DateTime? Remi_CreatedDate { get; set; }
    }
}
