// Stand-in for the hidden-string table that the code reads its texts from by number. The table
// itself is not part of the sources: this class decodes nothing and holds no text, it answers
// every number with an empty string.
namespace devDept.Meshing
{
    internal static class ResourceStrings
    {
        public static string Get(int id) => string.Empty;
        public static string GetString(int id) => string.Empty;
        public static string Lookup(int id) => string.Empty;
    }
}
