namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A caption as the multi-site export file (Database.json) holds it: the columns of CustomCaption.</summary>
    public class MSECustomCaption : CustomCaption
    {
    }
}
