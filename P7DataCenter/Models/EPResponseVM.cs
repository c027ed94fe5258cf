namespace P7DataCenter.Models
{
    /// <summary>A possible answer of a question: its caption and its points.</summary>
    public class EPResponseVM
    {
        public string ResponseID { get; set; }
        public string Display { get; set; }
        public decimal? Value { get; set; }
    }
}
