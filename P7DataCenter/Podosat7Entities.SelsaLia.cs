/*
 * Adds the current selection set to the shared database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<CurrentSelection> CurrentSelection { get; set; }
    }
}
