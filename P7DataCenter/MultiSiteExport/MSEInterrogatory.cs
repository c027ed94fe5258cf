namespace P7DataCenter.MultiSiteExport
{
    /// <summary>An anamnesis answer as the multi-site export file (Database.json) holds it: the columns of Interrogatory.</summary>
    public class MSEInterrogatory : Interrogatory
    {
    }
}
