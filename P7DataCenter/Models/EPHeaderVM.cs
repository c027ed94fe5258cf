namespace P7DataCenter.Models
{
    /// <summary>A protocoled examination as an appointment shows it: its caption, and the score and share of questions answered there.</summary>
    public class EPHeaderVM
    {
        public string HeaderID { get; set; }
        public string Code { get; set; }
        public string ReportCode { get; set; }
        public string Display { get; set; }
        public decimal? CalculatedScore { get; set; }
        public string AnswerCoef { get; set; }
    }
}
