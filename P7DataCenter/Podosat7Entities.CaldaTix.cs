/*
 * Adds the home page's note, reminder and screen-rights sets to the shared database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<Notes> Notes { get; set; }
        public DbSet<Reminder> Reminder { get; set; }
        public DbSet<ProfilScreenConfiguration> ProfilScreenConfiguration { get; set; }
    }
}
