// Own code written for the missing helper TextFormatter: centres text in a field of the given
// width, padded with the fill text.

namespace devDept.Meshing
{
    internal static class TextFormatter
    {
        public static string Format(string text, int start, int width, string fill)
        {
            string pad = string.IsNullOrEmpty(fill) ? " " : fill;
            int left = System.Math.Max(0, (width - text.Length) / 2 - start);
            var sb = new System.Text.StringBuilder();
            while (sb.Length < left)
            {
                sb.Append(pad);
            }
            sb.Append(text);
            while (sb.Length < width)
            {
                sb.Append(pad);
            }
            return sb.ToString();
        }
    }
}
