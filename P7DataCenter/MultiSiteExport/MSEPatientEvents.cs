namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A patient's event as the multi-site export file (Database.json) holds it: the columns of PatientEvents.</summary>
    public class MSEPatientEvents : PatientEvents
    {
    }
}
