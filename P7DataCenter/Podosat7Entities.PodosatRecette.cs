/*
 * Adds the set of appointment payments to the shared database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<Payments> Payments { get; set; }
    }
}
