namespace P7DataCenter.MultiSiteExport
{
    /// <summary>An acquisition as the multi-site export file (Database.json) holds it: the columns of WorkshopAcquisitions.</summary>
    public class MSEAcquisitions : WorkshopAcquisitions
    {
    }
}
