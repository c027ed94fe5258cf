// Stand-in for TX Text Control's TXTextControl.DataVisualization.DrawingCollection. The stand-in editor holds no drawings.
namespace TXTextControl.DataVisualization
{
    public class DrawingCollection
    {
        /// <summary>The activated drawing; null: the stand-in editor has none.</summary>
        public DrawingFrame GetActivatedItem()
        {
            return null;
        }
    }
}
