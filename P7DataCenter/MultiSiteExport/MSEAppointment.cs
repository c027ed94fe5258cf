namespace P7DataCenter.MultiSiteExport
{
    /// <summary>An appointment as the multi-site export file (Database.json) holds it: the columns of Appointment.</summary>
    public class MSEAppointment : Appointment
    {
    }
}
