using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The installation's workshop client account, as the licence activation recorded it.</summary>
    public class PodosatVersions
    {
        [Key]
        public string Vers_ID { get; set; }
        public string Vers_AccountNumber { get; set; }
    }
}
