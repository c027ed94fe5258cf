/*
 * Adds the prescription header, line and prescription sets to the shared database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<PrescriptionHeader> PrescriptionHeader { get; set; }
        public DbSet<PrescriptionLine> PrescriptionLine { get; set; }
        public DbSet<Prescription> Prescription { get; set; }
    }
}
