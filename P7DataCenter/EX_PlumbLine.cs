/*
 * Holds one plumb-line examination of an appointment. It keeps text findings for the shoulder, the
 * pelvis and the knees, a grid of fifteen Norm cells, remarks, and who created, updated and
 * validated it, each with a date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The plumb-line examination of an appointment.</summary>
    public class EX_PlumbLine
    {
        /// <summary>
        /// Expl_ID is the key that the [Key] attribute marks, and Expl_AppointmentID below ties the
        /// exam to its appointment.
        /// </summary>
        [Key]
        public string Expl_ID { get; set; }
        public string Expl_AppointmentID { get; set; }
        public string Expl_Scapulum { get; set; }
        public string Expl_Ceinturescapulaire { get; set; }
        public string Expl_Bassin { get; set; }
        public string Expl_Flexum { get; set; }
        public string Expl_Recurvatum { get; set; }
        public string Expl_Ceinturepelvienne { get; set; }
        /// <summary>
        /// The Norm cells form a grid of five rows (l1 to l5) by three columns (m1 to m3), each a
        /// separate property. A new row therefore means three new properties, not an added list
        /// entry.
        /// </summary>
        public string Expl_Norm_l1m1 { get; set; }
        public string Expl_Norm_l1m2 { get; set; }
        public string Expl_Norm_l1m3 { get; set; }
        public string Expl_Norm_l2m1 { get; set; }
        public string Expl_Norm_l2m2 { get; set; }
        public string Expl_Norm_l2m3 { get; set; }
        public string Expl_Norm_l3m1 { get; set; }
        public string Expl_Norm_l3m2 { get; set; }
        public string Expl_Norm_l3m3 { get; set; }
        public string Expl_Norm_l4m1 { get; set; }
        public string Expl_Norm_l4m2 { get; set; }
        public string Expl_Norm_l4m3 { get; set; }
        public string Expl_Norm_l5m1 { get; set; }
        public string Expl_Norm_l5m2 { get; set; }
        public string Expl_Norm_l5m3 { get; set; }
        /// <summary>
        /// Expl_Remarques is the exam's free text, apart from the Norm grid.
        /// </summary>
        public string Expl_Remarques { get; set; }
        public int? Expl_Podosat6ID { get; set; }
        public string Expl_CreatedBy { get; set; }
        public DateTime? Expl_CreatedDate { get; set; }
        public string Ex_Title { get; set; }
        /// <summary>
        /// Unlike EX_Pedicurie, this exam keeps an update date beside the updater, and its
        /// validation fields carry the Expl_ prefix.
        /// </summary>
        public string Expl_UpdatedBy { get; set; }
        public DateTime? Expl_UpdatedDate { get; set; }
        public string Expl_ValidatedBy { get; set; }
        public DateTime? Expl_ValidatedDate { get; set; }
    }
}
