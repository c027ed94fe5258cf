using System.Collections.Generic;

namespace P7DataCenter.Models
{
    /// <summary>A question of a protocoled examination with its caption and its possible answers, in their order.</summary>
    public class EPChildVM
    {
        public string Prec_ID { get; set; }
        public string Prec_HeaderID { get; set; }
        public string Prec_Code { get; set; }
        public string Display { get; set; }
        public List<EPResponseVM> Responses { get; set; } = new List<EPResponseVM>();
    }
}
