using System.Runtime.CompilerServices;

// The tests reach the kernel's internal vector helpers and lists.
[assembly: InternalsVisibleTo("Tests")]
