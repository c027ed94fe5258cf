namespace P7DataCenter
{
    /// <summary>A patient as the screens show it: the patient's record, read for a language.</summary>
    public class VPatient : Patient
    {
    }
}
