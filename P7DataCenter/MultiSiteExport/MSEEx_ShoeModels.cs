namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A shoe model as the multi-site export file (Database.json) holds it: the columns of Ex_ShoeModels.</summary>
    public class MSEEx_ShoeModels : Ex_ShoeModels
    {
    }
}
