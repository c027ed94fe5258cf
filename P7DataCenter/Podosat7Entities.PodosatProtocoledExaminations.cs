/*
 * Adds the protocoled examination's header, child, response and answer sets to the shared context.
 * Results are kept in the separate ProtocoledExamResult set.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<ProtocoledExamHeader> ProtocoledExamHeader { get; set; }
        public DbSet<ProtocoledExamChild> ProtocoledExamChild { get; set; }
        public DbSet<ProtocoledExamResponse> ProtocoledExamResponse { get; set; }
        public DbSet<ProtocoledExamAnswer> ProtocoledExamAnswer { get; set; }
    }
}
