// Stand-in for the licence manager's activation helper, the client of the licence server, which can't
// be had here: the server is never reached, so every licence update is refused and no feature is installed.
using System.Collections.Generic;

namespace PodosatLicenseManager.Helpers
{
    public class PodosatActivationHelper
    {
        /// <summary>The licence server's answer to an update: "ok" when granted; null, as it is refused.</summary>
        public string UpdateLicense()
        {
            return null;
        }

        /// <summary>The features that the licence installs: none.</summary>
        public List<string> GetInstalledFeatures()
        {
            return new List<string>();
        }
    }
}
