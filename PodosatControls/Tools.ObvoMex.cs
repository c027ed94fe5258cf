using System.Collections.Generic;
using System.IO;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The practitioners' folders (signature, logo, letterhead), one per practitioner ID.</summary>
        public static string PractitionerRoot => Path.Combine(DataRoot, "Practitioners") + Path.DirectorySeparatorChar;

        public static string FillRequiredFieldsMessage = "Veuillez remplir les champs obligatoires.";

        /// <summary>The features that the licence server reported installed at the last licence update.</summary>
        public static List<string> InstalledFeatures { get; private set; } = new List<string>();

        /// <summary>Takes the features reported by the licence server; the options granted are still only those of the licence held.</summary>
        public static void SetMode(List<string> installedFeatures)
        {
            InstalledFeatures = installedFeatures ?? new List<string>();
        }
    }
}
