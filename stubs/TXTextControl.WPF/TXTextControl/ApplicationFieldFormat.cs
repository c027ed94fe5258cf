// Stand-in for TX Text Control's TXTextControl.ApplicationFieldFormat: the kind of field of a document.
namespace TXTextControl
{
    public enum ApplicationFieldFormat
    {
        MSWord
    }
}
