namespace P7DataCenter.Models
{
    /// <summary>A data point of a statistics chart: its category, its figure and the text of its legend.</summary>
    public class ChartObject
    {
        public string Text { get; set; }
        public double Value { get; set; }
        public string LabelText { get; set; }
    }
}
