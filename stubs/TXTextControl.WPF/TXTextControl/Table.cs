// Stand-in for TX Text Control's TXTextControl.Table.
namespace TXTextControl
{
    public class Table
    {
    }
}
