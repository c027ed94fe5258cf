/*
 * Holds one patient's identity, appointment ID and body measurements as plain settable properties;
 * only BirthDate may be left null.
 */
using System;

namespace PrideVik.LIB.Classes
{
    /// <summary>The patient and appointment whose scans MainScene opens (PatientsRoot\Patient_ID\RDV_RDVID).</summary>
    public class Patient
    {
        public string ID { get; set; }
        public string RDVID { get; set; }
        public string Gender { get; set; }
        public string FullName { get; set; }
        public DateTime? BirthDate { get; set; }
        public int ShoeSize { get; set; }
        public int Height { get; set; }
        public int Weight { get; set; }
    }
}
