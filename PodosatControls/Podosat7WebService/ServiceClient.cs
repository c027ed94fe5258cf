// Stand-in for the client of the program's web service (a service reference), which can't be had
// here: the service is not reached.
namespace PodosatControls.Podosat7WebService
{
    public class ServiceClient
    {
    }
}
