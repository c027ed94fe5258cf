namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A mark of a pedicure examination as the multi-site export file (Database.json) holds it: the columns of EX_SubPedicurie.</summary>
    public class MSEEx_SubPedicurie : EX_SubPedicurie
    {
    }
}
