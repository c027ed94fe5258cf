using System.Runtime.CompilerServices;

// The tests reach MD5Helper, which is internal.
[assembly: InternalsVisibleTo("Tests")]
