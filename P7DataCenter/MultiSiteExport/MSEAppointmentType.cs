namespace P7DataCenter.MultiSiteExport
{
    /// <summary>An appointment type as the multi-site export file (Database.json) holds it: the columns of AppointmentType.</summary>
    public class MSEAppointmentType : AppointmentType
    {
    }
}
