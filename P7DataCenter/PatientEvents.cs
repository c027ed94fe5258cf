using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>An event of a patient's history, with the file attached to it (under PatientEventDocuments/&lt;Event_ID&gt;).</summary>
    public class PatientEvents
    {
        [Key]
        public string Event_ID { get; set; }
        public string Event_PatientID { get; set; }
        public string Event_Type { get; set; }
        public string Event_DocumentPath { get; set; }
        public int? Event_Year { get; set; }
        public string Event_Month { get; set; }
        public string Event_Name { get; set; }
        public string Event_Informations { get; set; }
        public string Event_CreatedBy { get; set; }
        public System.DateTime? Event_CreatedDate { get; set; }
    }
}
