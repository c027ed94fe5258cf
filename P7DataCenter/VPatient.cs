namespace P7DataCenter
{
    /// <summary>A patient as the screens show it: the patient's record, read for a language.</summary>
    public class VPatient : Patient
    {
        // The captions of the record's codes in the language read (GetVPatientByID).
        public string Gender { get; set; }
        public string Title { get; set; }
        public string Country { get; set; }
        public string City_Name { get; set; }
        public string PatientReason { get; set; }
        public string PatientStatus { get; set; }
        public string Profession { get; set; }
        public string Sport1 { get; set; }
        public string Sport2 { get; set; }

        /// <summary>The name the patient goes by: the full name.</summary>
        public string Pati_UsedName => Pati_FullName;
    }
}
