namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A shoe examination as the multi-site export file (Database.json) holds it: the columns of EX_Shoe.</summary>
    public class MSEEx_Shoe : EX_Shoe
    {
    }
}
