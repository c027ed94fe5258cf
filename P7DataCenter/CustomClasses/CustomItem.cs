namespace P7DataCenter.CustomClasses
{
    /// <summary>An item of a list or combo box: the text shown and the value it stands for.</summary>
    public class CustomItem
    {
        public string Display { get; set; }
        public string Value { get; set; }
        /// <summary>A further value of the item (a city's post code, a reason's duration …).</summary>
        public string Tag { get; set; }
        /// <summary>The text and the further value together (a city's name and post code, for the open list).</summary>
        public string CombinedValue => string.IsNullOrEmpty(Tag) ? Display : Display + " (" + Tag + ")";
    }
}
