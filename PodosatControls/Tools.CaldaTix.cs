using System.Globalization;
using P7DataCenter;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The reminder mode of the practitioner's profile (code of the captions "reminder-mode"), read by ApplicationHelper.CheckParameters.</summary>
        public static string ReminderMod { get; set; } = PodosatDataProvider.ReminderModeDay;

        /// <summary>Whether the online agenda ClikOdoc is on (global parameter "clikodoc-integration").</summary>
        public static bool ClikodocIntegration { get; set; }

        /// <summary>The FINESS number that the online agenda is opened with (global parameter "finess-number").</summary>
        public static string FinesNumber { get; set; } = "";

        public enum OnlineAgenda
        {
            None,
            ClikOdoc,
            Doctolib
        }

        /// <summary>The online agenda that takes the appointments, where one is on.</summary>
        public static OnlineAgenda OnlineAgendaType()
        {
            return ClikodocIntegration ? OnlineAgenda.ClikOdoc : OnlineAgenda.None;
        }

        /// <summary>The culture of the language at work (FR: fr …); the machine's where the language names none.</summary>
        public static CultureInfo GetCulture()
        {
            try
            {
                return CultureInfo.GetCultureInfo((CurrentLanguage ?? "").ToLowerInvariant());
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>The client of the program's web service.</summary>
        public static Podosat7WebService.ServiceClient GenerateServiceReference()
        {
            return new Podosat7WebService.ServiceClient();
        }
    }
}
