using System.Configuration;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The folder of the Anaël teletransmission program, ending with a separator (setting AnaelRoot of the program's .config).</summary>
        public static string AnaelRoot = ConfigurationManager.AppSettings["AnaelRoot"] ?? @"C:\Program Files (x86)\Anael\";
    }
}
