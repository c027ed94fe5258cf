namespace P7DataCenter.CustomClasses
{
    /// <summary>An item of a list or combo box: the text shown and the value it stands for.</summary>
    public class CustomItem
    {
        public string Display { get; set; }
        public string Value { get; set; }
    }
}
