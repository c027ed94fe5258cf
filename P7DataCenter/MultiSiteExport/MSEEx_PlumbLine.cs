namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A plumb-line examination as the multi-site export file (Database.json) holds it: the columns of EX_PlumbLine.</summary>
    public class MSEEx_PlumbLine : EX_PlumbLine
    {
    }
}
