using System;

namespace P7DataCenter.Models
{
    /// <summary>A line of the takings list: an act done at an appointment and what it brought in.</summary>
    public class ActeListVM
    {
        public DateTime? Date { get; set; }
        public string Patient { get; set; }
        public string Practitioner { get; set; }
        public string Label { get; set; }
        public decimal Amount { get; set; }
    }
}
