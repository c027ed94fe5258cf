namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A body examination as the multi-site export file (Database.json) holds it: the columns of EX_Body.</summary>
    public class MSEEx_Body : EX_Body
    {
    }
}
