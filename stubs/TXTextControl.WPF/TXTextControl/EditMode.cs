// Stand-in for TX Text Control's TXTextControl.EditMode.
namespace TXTextControl
{
    public enum EditMode
    {
        Edit,
        ReadAndSelect,
        ReadOnly
    }
}
