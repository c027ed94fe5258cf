/*
 * Adds report templates, the printing queue, protocoled exam results, workshop projects and
 * templates, and acquisitions to the shared context.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<ZalsatiaReportTemplates> ZalsatiaReportTemplates { get; set; }
        public DbSet<ZalsatiaTemplateRows> ZalsatiaTemplateRows { get; set; }
        public DbSet<ZalsatiaRowContent> ZalsatiaRowContent { get; set; }
        public DbSet<ZalsatiaReportTemplateStaticContent> ZalsatiaReportTemplateStaticContent { get; set; }
        public DbSet<ReportPrintingQueue> ReportPrintingQueue { get; set; }
        /// <summary>
        /// The multi-site export carries these rows in its ProtocoledExaminations list.
        /// </summary>
        public DbSet<ProtocoledExamResult> ProtocoledExamResult { get; set; }
        public DbSet<WorkshopProject> WorkshopProject { get; set; }
        public DbSet<WorkshopProject_ThermoPieces> WorkshopProject_ThermoPieces { get; set; }
        public DbSet<WorkshopProject_Piece> WorkshopProject_Piece { get; set; }
        public DbSet<Templates> Templates { get; set; }
        /// <summary>
        /// The acquisition read, insert and delete methods all work on this set, and the export's
        /// acquisitions derive from its entity.
        /// </summary>
        public DbSet<WorkshopAcquisitions> WorkshopAcquisitions { get; set; }
    }
}
