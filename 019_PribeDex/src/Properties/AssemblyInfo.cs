using System.Runtime.CompilerServices;

// The tests reach UserMethods.Scan.
[assembly: InternalsVisibleTo("Tests")]
