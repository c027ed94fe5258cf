using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A mark on an image of a pedicure examination (Exsp_ExamID).</summary>
    public class EX_SubPedicurie
    {
        [Key]
        public string Exsp_ID { get; set; }
        public string Exsp_ExamID { get; set; }
        public string Exsp_ImageName { get; set; }
        public int? Exsp_XValue { get; set; }
        public int? Exsp_YValue { get; set; }
        /// <summary>The size of the mark (1 to 3).</summary>
        public int? Exsp_Size { get; set; }
        /// <summary>The number of the mark among the exam's marks of its pathology (1, 2 …).</summary>
        public int? Exsp_Index { get; set; }
    }
}
