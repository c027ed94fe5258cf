namespace P7DataCenter.Models
{
    /// <summary>A user profile of a list: its ID and its name in the language.</summary>
    public class ProfilVM
    {
        public string ID { get; set; }
        public string Display { get; set; }
    }
}
