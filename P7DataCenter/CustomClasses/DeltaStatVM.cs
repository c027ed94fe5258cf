namespace P7DataCenter.CustomClasses
{
    /// <summary>A count of today and its difference with yesterday's.</summary>
    public class DeltaStatVM
    {
        public int TodaysCount { get; set; }
        public int Delta { get; set; }
    }
}
