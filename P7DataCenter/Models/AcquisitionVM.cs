namespace P7DataCenter.Models
{
    /// <summary>An acquisition of a patient as the scan lists show it: its record and the folder that holds its files.</summary>
    public class AcquisitionVM
    {
        public string ID { get; set; }
        public string ObjectPath { get; set; }
        public string ScanSource { get; set; }
        public System.DateTime? Date { get; set; }
        public string PatientID { get; set; }
        public string AppointmentID { get; set; }
        public System.DateTime? CreatedDate { get; set; }
    }
}
