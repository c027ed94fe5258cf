namespace P7DataCenter.Filters
{
    /// <summary>Which appointments GetAppointments lists: those of a patient, with their captions in a language.</summary>
    public class AppointmentFilter
    {
        public string PatientId { get; set; }
        public string Language { get; set; }
    }
}
