namespace P7DataCenter.Models
{
    /// <summary>A member of a patient's medical team: the prescriber, his role and whether he is the referring doctor.</summary>
    public class MedicalTeamVM
    {
        public string PrescriptorID { get; set; }
        public string FullName { get; set; }
        public string TypeCode { get; set; }
        public string Type { get; set; }
        public bool MainDoctor { get; set; }
    }
}
