// Own code written for the missing type Index, the entry type of IndexBuffer. Its callers only
// copy it, so it holds one index value.
namespace devDept.Meshing
{
    internal struct Index
    {
        public uint Value;

        public Index(uint value)
        {
            Value = value;
        }
    }
}
