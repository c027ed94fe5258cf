namespace SelsaLia.Model
{
    /// <summary>A scan sent by the iOS application: the patient's number and the scan's PLY text.</summary>
    public class PatientScan
    {
        public string PatientNo { get; set; }
        public string PlyFile { get; set; }
    }
}
