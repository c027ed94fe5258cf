using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A pathology that patients are marked with.</summary>
    public class Pathology
    {
        [Key]
        public string Path_ID { get; set; }
        public string Path_Name { get; set; }
        public string Path_Podosat6ID { get; set; }
    }
}
