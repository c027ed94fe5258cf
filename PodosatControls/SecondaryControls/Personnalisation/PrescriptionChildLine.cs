namespace PodosatControls.SecondaryControls.Personnalisation
{
    /// <summary>A prescription line of a header in the settings (or the line of a new one).</summary>
    public class PrescriptionChildLine : CheckableItemLine
    {
        public string ChildID => ItemID;

        public PrescriptionChildLine(string headerID, string childID, string display, bool isChecked, bool isNew)
            : base(headerID, childID, display, isChecked, isNew)
        {
        }
    }
}
