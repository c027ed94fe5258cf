using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The captions of the four free marks of the pedicure examination.</summary>
    public class PedicurieOther
    {
        [Key]
        public string Pedi_ID { get; set; }
        public string Pedi_Other1 { get; set; }
        public string pedi_Other2 { get; set; }
        public string Pedi_Other3 { get; set; }
        public string Pedi_Other4 { get; set; }
    }
}
