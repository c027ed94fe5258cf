/*
 * Adds the patient, city and parameter sets to the shared database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<Patient> Patient { get; set; }
        public DbSet<City> City { get; set; }
        public DbSet<Parameter> Parameter { get; set; }
    }
}
