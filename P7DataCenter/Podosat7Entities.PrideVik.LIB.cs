/*
 * Adds the set of template dimension coefficients to the shared context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<TemplateDimensionCoeficients> TemplateDimensionCoeficients { get; set; }
    }
}
