using P7DataCenter;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The screens whose rights a profile sets (stored by name in ProfilScreenConfiguration.Screen_Type).</summary>
        public enum ScreenTypes
        {
            Home,
            Patient,
            ProtocoledExaminations,
            Examinations,
            Receipt,
            Prescription,
            Orthèse,
            Acquisition,
            Screen,
            Apointments,
            OrthesisList,
            Ecran_Classique_6_0,
            // licence options of the acquisition sources
            ScanUsol,
            ScanIplug,
            ScanFreeStep,
            ScanIOS,
            ScanSigma,
            ScanPodograph,
            ScanVisio,
            // the pedicure examination: its module and its exam screen
            Spec,
            PodosatScreen4,
            // the consultation tray's tabs: orthoses, prescription letters, reports, pedicure certificates
            FormulaAtelier,
            Letters,
            Synthesis,
            Certificates
        }

        /// <summary>The rights of the practitioner's profile on the screen; null where none are set.</summary>
        public static ProfilScreenConfiguration GetScreenRight(ScreenTypes screen)
        {
            return CurrentPrat == null ? null : PodosatDataProvider.GetProfilScreenConfiguration(CurrentPrat.Prac_ProfilID, screen.ToString());
        }
    }
}
