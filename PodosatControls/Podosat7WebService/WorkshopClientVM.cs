// Stand-in for a data contract of the program's web service: a workshop client account.
namespace PodosatControls.Podosat7WebService
{
    public class WorkshopClientVM
    {
        public string AccountNumber { get; set; }
        public string Email { get; set; }
    }
}
