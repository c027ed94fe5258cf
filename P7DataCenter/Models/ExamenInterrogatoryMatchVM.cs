namespace P7DataCenter.Models
{
    /// <summary>An examination (its code) matched with a heading of the previous version's interview (its RUBRIQUE_ID).</summary>
    public class ExamenInterrogatoryMatchVM
    {
        public string ExamenCode { get; set; }
        public string RubriqueCode { get; set; }
    }
}
