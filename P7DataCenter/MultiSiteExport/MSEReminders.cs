namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A reminder as the multi-site export file (Database.json) holds it: the columns of Reminder.</summary>
    public class MSEReminders : Reminder
    {
    }
}
