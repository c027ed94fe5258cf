namespace P7DataCenter.Models
{
    /// <summary>The content of a column of a template block, as the editor saves it: its kind, its HTML, whether it is left free.</summary>
    public class BlockContentVM
    {
        public BlockContentVM(string type, string content)
        {
            Type = type;
            Content = content;
        }

        public string Type { get; set; }
        public string Content { get; set; }
        public bool IsFreeZone { get; set; }
    }
}
