using System;

namespace P7DataCenter.Models
{
    /// <summary>A consultation in the print configurator's list: what the grid shows and the text searched.</summary>
    public class ImpressionConsultationVM
    {
        public string AppointmentID { get; set; }
        public string PatientID { get; set; }
        public DateTime? StartDate { get; set; }
        public string Consultation { get; set; }
        public string Patient { get; set; }
        public string SearchColumn { get; set; }
    }
}
