using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A record (Lock_Type "consultation", "patient" …, and its ID) that a practitioner holds while working on it.</summary>
    public class LockRecord
    {
        [Key]
        public string Lock_ID { get; set; }
        public string Lock_Type { get; set; }
        public string Lock_ObjectID { get; set; }
        public string Lock_PractitionerID { get; set; }
        public DateTime? Lock_Date { get; set; }
    }
}
