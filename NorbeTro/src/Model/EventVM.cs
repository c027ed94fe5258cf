/*
 * Holds one patient event as plain settable properties with no logic; only the year is numeric and
 * nullable, while month and date stay free-form strings.
 */
using P7DataCenter;

using PelbeTix.Model;
using PelbeTix;

namespace NorbeTro.Model
{
    public class EventVM
    {
        public string EventID { get; set; }
        public string PatientID { get; set; }

        public int? EventYear { get; set; }
        public string EventMonth { get; set; }
        public string EventDate { get; set; }

        public string EventType { get; set; }
        public string EventName { get; set; }
        public string EventInformations { get; set; }

        public string DocumentPath { get; set; }
        
    }
}
