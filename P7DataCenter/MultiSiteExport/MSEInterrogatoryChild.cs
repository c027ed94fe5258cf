namespace P7DataCenter.MultiSiteExport
{
    /// <summary>An anamnesis item as the multi-site export file (Database.json) holds it: the columns of InterrogatoryChild.</summary>
    public class MSEInterrogatoryChild : InterrogatoryChild
    {
    }
}
