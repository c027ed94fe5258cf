using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    /// <summary>
    /// The program's database, an EF Core context on PostgreSQL. Each DbSet is named as the code names it;
    /// the parts add theirs in Podosat7Entities.&lt;Part&gt;.cs. Database.EnsureCreated() makes the schema.
    /// </summary>
    public partial class Podosat7Entities : DbContext
    {
        private readonly string connectionString;

        public Podosat7Entities(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbSet<CustomCaption> CustomCaption { get; set; }
        public DbSet<Practitioner> Practitioner { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(connectionString);
        }
    }
}
