namespace P7DataCenter.CustomClasses
{
    /// <summary>A caption of a family in the language at work: its code and the text shown.</summary>
    public class CaptionVM
    {
        public string Family { get; set; }
        public string Code { get; set; }
        public string Display { get; set; }

        public override string ToString()
        {
            return Display;
        }
    }
}
