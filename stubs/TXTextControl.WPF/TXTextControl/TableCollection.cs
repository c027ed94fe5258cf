// Stand-in for TX Text Control's TXTextControl.TableCollection. The stand-in editor holds no tables.
namespace TXTextControl
{
    public class TableCollection
    {
        /// <summary>The table at the input position; null: the stand-in editor has none.</summary>
        public Table GetItem()
        {
            return null;
        }
    }
}
