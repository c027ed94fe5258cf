using System.Configuration;
using System.IO;
using System.Linq;
using P7DataCenter;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The licence options that the version itself grants or not.</summary>
        public enum Option { Version }

        /// <summary>The installation's workshop client account (the cart and the orders are made with it).</summary>
        public static PodosatVersions CurrentWorkshopClient { get; set; }

        /// <summary>Whether the workshop lists hide the prices (parameter "hide-prices").</summary>
        public static bool HidePrices { get; set; }

        /// <summary>Reads HidePrices from the "hide-prices" parameter ("1": hidden) of the profile of the practitioner at work, where the designers save it.</summary>
        public static void LoadHidePrices() => HidePrices = PodosatDataProvider.GetParameterByProfil(CurrentPrat.Prac_ProfilID, "hide-prices")?.Param_Value == "1";

        /// <summary>The VAT rate of the workshop's prices, in percent, as the web service gives it.</summary>
        public static decimal WorkshopVatRate { get; set; }

        /// <summary>The workshop's first screen: "NewProject" opens a new pair, else the list (setting WorkshopStartupScreen).</summary>
        public static string WorkshopStartupScreen = ConfigurationManager.AppSettings["WorkshopStartupScreen"] ?? "";

        /// <summary>The licence key of the 3D library (setting EyeshotKey).</summary>
        public static string EyeshotKey = ConfigurationManager.AppSettings["EyeshotKey"] ?? "";

        public static string TimeFormat = "{0:HH:mm}";

        public static string ValidateStepMessage = "Voulez-vous valider cette étape ?";

        /// <summary>
        /// The workshop's 3D files (templates' premiers, natural forms, correction STL, materials), ending with the
        /// separator: the setting 3DRoot (as the 3D designer reads it), else the folder TreeD of the data.
        /// </summary>
        public static string TreeDRoot => string.IsNullOrEmpty(ConfigurationManager.AppSettings["3DRoot"]) ? Folder("TreeD") : ConfigurationManager.AppSettings["3DRoot"];

        /// <summary>The thumbnails of the thermoformed models.</summary>
        public static string OrthesisModelsPath => Folder("OrthesisModels");

        /// <summary>The images of the correction pieces, one folder per piece type.</summary>
        public static string CorrectionImagesRoot => Folder("CorrectionImages");

        /// <summary>The practitioners' project models: their preview images and scenes.</summary>
        public static string WorkshopProjectTemplateRoot => Folder("WorkshopProjectTemplates");

        private static string Folder(string name)
        {
            string path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>Shows the wait cursor while the program works.</summary>
        public static void ShowWaiter()
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        }

        public static void HideWaiter()
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>Opens the page in the main window, in a tab of its own (the page's type names it), and selects it.</summary>
        public static void Navigate(object page)
        {
            if (!(MainWindow?.FindName("tabModules") is System.Windows.Controls.TabControl tabs)) return;
            string header = page.GetType().Namespace;
            System.Windows.Controls.TabItem tab = tabs.Items.OfType<System.Windows.Controls.TabItem>().FirstOrDefault(ro => Equals(ro.Tag, header));
            if (tab == null)
            {
                tab = new System.Windows.Controls.TabItem { Header = header, Tag = header };
                tabs.Items.Add(tab);
            }
            tab.Content = page;
            tabs.SelectedItem = tab;
        }
    }
}
