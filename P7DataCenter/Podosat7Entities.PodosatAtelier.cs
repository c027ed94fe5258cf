/*
 * Adds the WorkhshopProject_HollowingFilling set and the workshop project template sets, with
 * their pieces and thermo pieces, to the shared context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<WorkhshopProject_HollowingFilling> WorkhshopProject_HollowingFilling { get; set; }
        public DbSet<WorkshopProjectTemplate> WorkshopProjectTemplate { get; set; }
        public DbSet<WorkshopProjectTemplate_Piece> WorkshopProjectTemplate_Piece { get; set; }
        public DbSet<WorkshopProjectTemplate_ThermoPieces> WorkshopProjectTemplate_ThermoPieces { get; set; }
    }
}
