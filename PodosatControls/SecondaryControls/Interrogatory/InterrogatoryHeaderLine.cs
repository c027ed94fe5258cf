namespace PodosatControls.SecondaryControls.Interrogatory
{
    /// <summary>An anamnesis header of the settings (or the line of a new header); HeaderCode names its items.</summary>
    public class InterrogatoryHeaderLine : CheckableItemLine
    {
        public string HeaderCode { get; set; }

        public InterrogatoryHeaderLine(string headerID, string text, bool isChecked, bool isNew)
            : base(headerID, headerID, text, isChecked, isNew)
        {
        }
    }
}
