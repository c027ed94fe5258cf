namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A podoscopic examination as the multi-site export file (Database.json) holds it: the columns of EXPodoscopic.</summary>
    public class MSEEx_Podoscopique : EXPodoscopic
    {
    }
}
