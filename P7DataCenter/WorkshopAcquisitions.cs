using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>An acquisition (podograph, Visio, 3D scan, …) of a patient, stored under Acq_ObjectPath.</summary>
    public class WorkshopAcquisitions
    {
        [Key]
        public string Acq_ID { get; set; }
        public string Acq_PatientID { get; set; }
        public string Acq_AppointmentID { get; set; }
        public string Acq_Source { get; set; }
        public string Acq_ScanType { get; set; }
        public string Acq_ObjectPath { get; set; }
        public string Acq_Title { get; set; }
        public DateTime? Acq_Date { get; set; }
    }
}
