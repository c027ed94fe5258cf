namespace P7DataCenter.MultiSiteExport
{
    /// <summary>An anamnesis header as the multi-site export file (Database.json) holds it: the columns of InterrogatoryHeader.</summary>
    public class MSEInterrogatoryHeader : InterrogatoryHeader
    {
    }
}
