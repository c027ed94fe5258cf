using System.Windows;
using P7DataCenter;

namespace PodosatControls.Helpers
{
    /// <summary>Helpers of the screens.</summary>
    public static class ApplicationHelper
    {
        /// <summary>Gives the element the tooltip of family "tooltips" whose code is the element's name.</summary>
        public static void SetToolTip(FrameworkElement element)
        {
            element.ToolTip = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "tooltips", element.Name);
        }

        /// <summary>
        /// Reads into Tools the settings that the settings pages store as parameters: the online
        /// agenda (global) and the reminder mode of the practitioner's profile.
        /// </summary>
        public static void CheckParameters()
        {
            Parameter clikodoc = PodosatDataProvider.GetParameterByProfil("global-parameter", "clikodoc-integration");
            Tools.ClikodocIntegration = clikodoc != null && clikodoc.Param_Value == "true";
            Tools.FinesNumber = Tools.ClikodocIntegration ? PodosatDataProvider.GetParameterByProfil("global-parameter", "finess-number")?.Param_Value ?? "" : "";
            Parameter reminderMode = Tools.CurrentPrat == null ? null : PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, "reminder-mode");
            Tools.ReminderMod = reminderMode?.Param_Value ?? PodosatDataProvider.ReminderModeDay;
        }

        /// <summary>
        /// The size of a piece that is made per band of two shoe sizes (35-36, 37-38 …) for the shoe size: the
        /// band's first size, e.g. 38 gives 37.
        /// </summary>
        public static int GetPieceSizeFromShoeSize(int shoeSize)
        {
            return shoeSize % 2 == 1 ? shoeSize : shoeSize - 1;
        }
    }
}
