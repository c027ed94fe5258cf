// Stand-in for a data contract of the program's web service: the delivery address of a workshop client.
namespace PodosatControls.Podosat7WebService
{
    public class ClientAddressVM
    {
        public string Contact { get; set; }
        public string Address { get; set; }
        public string AdditionalAddress { get; set; }
        public string PostCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }
}
