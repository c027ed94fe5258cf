// Stand-in for TX Text Control's TXTextControl.InsertionMode.
namespace TXTextControl
{
    public enum InsertionMode
    {
        Insert,
        Overtype
    }
}
