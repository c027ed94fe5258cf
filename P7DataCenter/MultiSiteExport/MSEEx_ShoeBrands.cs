namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A shoe brand as the multi-site export file (Database.json) holds it: the columns of Ex_ShoeBrands.</summary>
    public class MSEEx_ShoeBrands : Ex_ShoeBrands
    {
    }
}
