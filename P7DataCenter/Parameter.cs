using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A setting stored under a profile (a profile, a practitioner, a machine name …) and a name.</summary>
    public class Parameter
    {
        [Key]
        public string Param_ID { get; set; }
        public string Param_AgencyID { get; set; }
        public string Param_ProfilID { get; set; }
        public string Param_Name { get; set; }
        public string Param_Value { get; set; }
        public string Param_CreatedBy { get; set; }
        public DateTime? Param_CreatedDate { get; set; }
        public string Param_UpdatedBy { get; set; }
        public DateTime? Param_UpdatedDate { get; set; }
    }
}
