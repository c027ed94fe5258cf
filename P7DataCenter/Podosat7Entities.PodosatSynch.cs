/*
 * Adds the largest group of sets to the shared context: acts and their details, agencies, banks,
 * card readers, the examination tables, anamnesis answers and items, pathologies, the free
 * pedicure captions and prescribers.
 */
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    public partial class Podosat7Entities
    {
        public DbSet<Acte> Acte { get; set; }
        public DbSet<ActeDetail> ActeDetail { get; set; }
        public DbSet<Agency> Agency { get; set; }
        public DbSet<Bank> Bank { get; set; }
        public DbSet<CardReader> CardReader { get; set; }
        public DbSet<EXPodoscopic> EXPodoscopic { get; set; }
        public DbSet<EX_Body> EX_Body { get; set; }
        public DbSet<EX_Marche> EX_Marche { get; set; }
        /// <summary>
        /// Pedicure examinations and, two lines below, their marks; the multi-site export carries
        /// both.
        /// </summary>
        public DbSet<EX_Pedicurie> EX_Pedicurie { get; set; }
        public DbSet<EX_PlumbLine> EX_PlumbLine { get; set; }
        public DbSet<EX_Shoe> EX_Shoe { get; set; }
        public DbSet<EX_SubPedicurie> EX_SubPedicurie { get; set; }
        public DbSet<Interrogatory> Interrogatory { get; set; }
        public DbSet<InterrogatoryChild> InterrogatoryChild { get; set; }
        public DbSet<Pathology> Pathology { get; set; }
        public DbSet<PedicurieOther> PedicurieOther { get; set; }
        public DbSet<Prescriber> Prescriber { get; set; }
    }
}
