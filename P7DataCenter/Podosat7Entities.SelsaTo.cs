/*
 * Adds the appointment, appointment type and anamnesis header sets to the shared database context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<Appointment> Appointment { get; set; }
        public DbSet<AppointmentType> AppointmentType { get; set; }
        public DbSet<InterrogatoryHeader> InterrogatoryHeader { get; set; }
    }
}
