/*
 * Adds field-level profile settings, patient shoe templates and record locks to the shared
 * database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<ProfilFieldConfiguration> ProfilFieldConfiguration { get; set; }
        public DbSet<PatientTemplate> PatientTemplate { get; set; }
        public DbSet<LockRecord> LockRecord { get; set; }
    }
}
