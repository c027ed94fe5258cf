namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A pedicure examination as the multi-site export file (Database.json) holds it: the columns of EX_Pedicurie.</summary>
    public class MSEEx_Pedicurie : EX_Pedicurie
    {
    }
}
