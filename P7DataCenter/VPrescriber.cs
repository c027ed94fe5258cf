namespace P7DataCenter
{
    /// <summary>A prescriber as a patient's medical team holds him: the prescriber and his role (a code of family "Prescriber_Type").</summary>
    public class VPrescriber : Prescriber
    {
        public string TypeCode { get; set; }
    }
}
