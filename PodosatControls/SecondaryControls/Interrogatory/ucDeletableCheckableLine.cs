namespace PodosatControls.SecondaryControls.Interrogatory
{
    /// <summary>An item of an anamnesis or examination header in the settings (or the line of a new item).</summary>
    public class ucDeletableCheckableLine : CheckableItemLine
    {
        public string ChildID => ItemID;

        public ucDeletableCheckableLine(string headerID, string childID, string label, bool isChecked, bool isNew)
            : base(headerID, childID, label, isChecked, isNew)
        {
        }
    }
}
