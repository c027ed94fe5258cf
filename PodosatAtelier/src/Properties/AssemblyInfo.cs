using System.Runtime.CompilerServices;

// The tests reach the project converter (internal) of the cart's orders.
[assembly: InternalsVisibleTo("Tests")]
