namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A walking examination as the multi-site export file (Database.json) holds it: the columns of EX_Marche.</summary>
    public class MSEEx_Marche : EX_Marche
    {
    }
}
