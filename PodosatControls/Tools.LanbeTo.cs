using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls
{
    public static partial class Tools
    {
        private static List<CustomCaption> captionList;

        /// <summary>All captions, read once; MultiLanguageHelper.GetCaption looks them up here first.</summary>
        public static List<CustomCaption> CaptionList
        {
            get => captionList ?? (captionList = PodosatDataProvider.GetAllCaptions(CurrentLanguage));
            set => captionList = value;
        }

        /// <summary>The border of a field in its normal state (BorderActiveBrush marks a field to fill).</summary>
        public static Brush ControlBorderBrush => BorderInactiveBrush;

        public static string UnExpectedErrorMessage = "Une erreur inattendue s'est produite.";

        /// <summary>The program's shared folder (setting NetworkRoot), which holds its Resources.</summary>
        public static string NetworkRoot = ConfigurationManager.AppSettings["NetworkRoot"] ?? DataRoot;

        /// <summary>The address of the program's web service (setting ServiceAddress), ending with '/'.</summary>
        public static string GetServiceAdress()
        {
            string address = ConfigurationManager.AppSettings["ServiceAddress"] ?? "http://localhost/";
            return address.EndsWith("/") ? address : address + "/";
        }
    }
}
