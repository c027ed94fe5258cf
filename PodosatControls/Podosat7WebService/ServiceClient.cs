// Stand-in for the client of the program's web service (a service reference), which can't be had
// here: the service is not reached.
namespace PodosatControls.Podosat7WebService
{
    public class ServiceClient
    {
        /// <summary>The thermoformed model of the ID; none, as the service is not reached.</summary>
        public OrthesisModelVM GetModelForPositif3DByID(int modelID)
        {
            return null;
        }

        /// <summary>The material of the ID; none, as the service is not reached.</summary>
        public MaterialResult GetMaterialByID(int materialID)
        {
            return null;
        }

        /// <summary>Records a licence activation of the account on the machine; nothing is sent, as the service is not reached.</summary>
        public void TraceActivation(string accountNumber, int offset, string information, string machineName)
        {
        }
    }
}
