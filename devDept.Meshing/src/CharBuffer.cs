// Own code written for the missing type CharBuffer: a fixed character buffer (a C string) whose
// text ends at the first '\0'.
namespace devDept.Meshing
{
    internal sealed class CharBuffer
    {
        private readonly char[] chars;

        public CharBuffer(int size)
        {
            chars = new char[size];
        }

        public char[] GetChars()
        {
            return chars;
        }

        public int GetLength()
        {
            int n = System.Array.IndexOf(chars, '\0');
            return n < 0 ? chars.Length : n;
        }
    }
}
