namespace P7DataCenter.Models
{
    /// <summary>A queued comparison: the template code and the two exams compared.</summary>
    public class PrintingQueueVM
    {
        public string Code { get; set; }
        public string ID1 { get; set; }
        public string ID2 { get; set; }
        public string ExamName { get; set; }
        public string Title { get; set; }
    }
}
