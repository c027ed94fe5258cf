/*
 * Plain record of one appointment's frontal and back examination: a long run of findings stored as
 * free-text strings, then remarks, titles and audit fields. Front and back each have their own
 * remark, title and validation pair, so one half can be validated without the other.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The front and back examination of an appointment.</summary>
    public class EX_Body
    {
        /// <summary>
        /// [Key] marks Exbo_ID as the primary key.
        /// </summary>
        [Key]
        public string Exbo_ID { get; set; }
        /// <summary>
        /// Ties the examination to its appointment by ID string.
        /// </summary>
        public string Exbo_AppointmentID { get; set; }
        /// <summary>
        /// Every finding below is a string; this class checks neither values nor ranges.
        /// </summary>
        public string Exbo_Headincline { get; set; }
        public string Exbo_Headheight { get; set; }
        public string Exbo_Shouldertranslation { get; set; }
        public string Exbo_Scolattitude { get; set; }
        public string Exbo_Epineiliaq { get; set; }
        public string Exbo_Bassintranslation { get; set; }
        public string Exbo_Genuvarrum { get; set; }
        public string Exbo_Genuvalgum { get; set; }
        public string Exbo_Inequality { get; set; }
        public string Exbo_Sterno { get; set; }
        public string Exbo_Scalene { get; set; }
        public string Exbo_Iliopsoa { get; set; }
        public string Exbo_Gmcadductors { get; set; }
        public string Exbo_Sartorius { get; set; }
        public string Exbo_Tenser { get; set; }
        public string Exbo_Quadriceps { get; set; }
        public string Exbo_Gracile { get; set; }
        public string Exbo_Tendon { get; set; }
        public string Exbo_Ligament { get; set; }
        public string Exbo_Patte { get; set; }
        public string Exbo_Tibial { get; set; }
        public string Exbo_Extensor { get; set; }
        public string Exbo_Valgus { get; set; }
        public string Exbo_Varus { get; set; }
        public string Exbo_Splenius { get; set; }
        public string Exbo_Trapez { get; set; }
        public string Exbo_Angulaire { get; set; }
        public string Exbo_Rhomboide { get; set; }
        public string Exbo_Dentele { get; set; }
        public string Exbo_Dorsal { get; set; }
        public string Exbo_Gouttier { get; set; }
        public string Exbo_Lombe { get; set; }
        public string Exbo_Gluteal { get; set; }
        public string Exbo_Piriforme { get; set; }
        public string Exbo_Semitendieux { get; set; }
        public string Exbo_Bicepsfemoral { get; set; }
        public string Exbo_Tenseurfl { get; set; }
        public string Exbo_Poplite { get; set; }
        public string Exbo_Gastroclateral { get; set; }
        public string Exbo_Gastrocmedial { get; set; }
        public string Exbo_Tendoncalceneen { get; set; }
        public string Exbo_Tibialposterieur { get; set; }
        public string Exbo_Longflechisseur { get; set; }
        public string Exbo_Aponevrose { get; set; }
        public string Exbo_Fibulaire { get; set; }
        public string Exbo_Abducteurhallux { get; set; }
        public string Exbo_Abductorv { get; set; }
        public string Exbo_Flechisseurorteil { get; set; }
        /// <summary>
        /// Remarks are split between the front and the back examination.
        /// </summary>
        public string Exbo_Remarques_Front { get; set; }
        public string Exbo_Remarques_Back { get; set; }
        public string Exbo_IeType { get; set; }
        public int? Exbo_Podosat6ID { get; set; }
        public string Exbo_CreatedBy { get; set; }
        public DateTime? Exbo_CreatedDate { get; set; }
        /// <summary>
        /// Ex_Title and Ex_BackTitle carry no Exbo_ prefix, unlike the columns around them.
        /// </summary>
        public string Ex_Title { get; set; }
        public string Ex_BackTitle { get; set; }
        /// <summary>
        /// Two more findings follow the titles, also held as strings.
        /// </summary>
        public string Exbo_txtIneqFront { get; set; }
        public string Exbo_EpineiliaqFace { get; set; }
        /// <summary>
        /// A single update stamp covers both halves.
        /// </summary>
        public string Exbo_UpdatedBy { get; set; }
        public DateTime? Exbo_UpdatedDate { get; set; }
        /// <summary>
        /// Back validation: who validated, then the nullable date.
        /// </summary>
        public string Exbo_BackExamValidatedBy { get; set; }
        public DateTime? Exbo_BackExamValidatedDate { get; set; }
        /// <summary>
        /// Frontal validation has its own pair; its date property is named
        /// Exbo_FrontalExamValidationtDate.
        /// </summary>
        public string Exbo_FrontalExamValidatedBy { get; set; }
        public DateTime? Exbo_FrontalExamValidationtDate { get; set; }
    }
}
