namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A pathology as the multi-site export file (Database.json) holds it: the columns of Pathology.</summary>
    public class MSEPathologie : Pathology
    {
    }
}
