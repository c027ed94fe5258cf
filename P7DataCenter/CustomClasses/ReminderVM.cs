namespace P7DataCenter.CustomClasses
{
    /// <summary>A reminder with the name of its patient, as the home page lists it.</summary>
    public class ReminderVM : Reminder
    {
        public string PatientFullName { get; set; }
    }
}
