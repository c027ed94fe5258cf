namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A patient as the multi-site export file (Database.json) holds it: the columns of Patient.</summary>
    public class MSEPatient : Patient
    {
    }
}
