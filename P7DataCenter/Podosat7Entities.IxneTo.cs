/*
 * Adds the patient-to-pathology and patient-to-prescriber link tables to the shared context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<PatientPathology> PatientPathology { get; set; }
        public DbSet<PatientPrescriber> PatientPrescriber { get; set; }
    }
}
