/*
 * Adds the shoe brand and model catalogues and the version table to the shared context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<Ex_ShoeBrands> Ex_ShoeBrands { get; set; }
        public DbSet<Ex_ShoeModels> Ex_ShoeModels { get; set; }
        public DbSet<PodosatVersions> PodosatVersions { get; set; }
    }
}
