using System;

namespace P7DataCenter.CustomClasses
{
    /// <summary>Whether a practitioner of the team is free now; when busy, until when.</summary>
    public class TeamStatusVM
    {
        public string PractitionerID { get; set; }
        public string FullName { get; set; }
        public bool IsAvailable { get; set; }
        /// <summary>The status's caption in the language asked.</summary>
        public string Status { get; set; }
        public DateTime? BusyUntil { get; set; }
    }
}
