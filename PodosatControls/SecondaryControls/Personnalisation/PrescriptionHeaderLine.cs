namespace PodosatControls.SecondaryControls.Personnalisation
{
    /// <summary>A prescription header of the settings (or the line of a new header).</summary>
    public class PrescriptionHeaderLine : CheckableItemLine
    {
        public string ObjectID => ItemID;

        public PrescriptionHeaderLine(string headerID, string display, bool isChecked, bool isNew)
            : base(headerID, headerID, display, isChecked, isNew)
        {
        }
    }
}
