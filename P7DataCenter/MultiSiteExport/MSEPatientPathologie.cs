namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A patient's pathology as the multi-site export file (Database.json) holds it: the columns of PatientPathology.</summary>
    public class MSEPatientPathologie : PatientPathology
    {
    }
}
