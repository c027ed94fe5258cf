using System.Configuration;
using System.Linq;
using System.Windows;
using P7DataCenter;
using PodosatControls;
using PodosatLogManager;

namespace Podosat7
{
    /// <summary>The start: opens the database, sets the language and the practitioner at work, shows the main window.</summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                PodosatDataProvider.EnsureDatabase();
                Tools.CurrentLanguage = ConfigurationManager.AppSettings["Language"] ?? "FR";
                SetCurrentPrat(ConfigurationManager.AppSettings["PractitionerID"] ?? "admin");
                CopyTemplateImages();
                Tools.MainWindow = new MainWindow();
                Tools.MainWindow.Show();
            }
            catch (System.Exception ex)
            {
                LogManager.ParseError(ex, "Application_Startup");
                Shutdown();
            }
        }

        /// <summary>Sets the practitioner at work as the database holds it: at the start, and again when the account is saved.</summary>
        public static void SetCurrentPrat(string pracID)
        {
            Tools.CurrentPrat = PodosatDataProvider.GetPractitionerByID(pracID) ?? CreateAdministrator(pracID);
            Tools.LoadHidePrices();
        }

        /// <summary>
        /// The pictures that the report editor and the print configurator insert from the templates' folder under the
        /// data root (Tools.WordTemplatesRoot): the blank placeholders shipped beside the program are copied there where missing.
        /// </summary>
        private static void CopyTemplateImages()
        {
            string shipped = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WordTemplates");
            if (!System.IO.Directory.Exists(shipped)) return;
            foreach (string file in System.IO.Directory.GetFiles(shipped, "*", System.IO.SearchOption.AllDirectories))
            {
                string target = System.IO.Path.Combine(Tools.WordTemplatesRoot, file.Substring(shipped.Length + 1));
                if (System.IO.File.Exists(target)) continue;
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                System.IO.File.Copy(file, target);
            }
        }

        /// <summary>A new database gets its first user, the administrator, in its agency, whose profile has every right on every screen.</summary>
        private static Practitioner CreateAdministrator(string pracID)
        {
            Practitioner admin = new Practitioner { Prac_ID = pracID, Prac_FullName = "Administrator", Prac_ProfilID = Tools.AdminProfilID, Prac_Type = "sys-admin", Prac_Language = Tools.CurrentLanguage, Prac_CreatedDate = System.DateTime.Now };
            using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
            {
                admin.Prac_AgencyID = dc.Agency.Select(ro => ro.Agen_ID).FirstOrDefault();
                dc.Practitioner.Add(admin);
                foreach (Tools.ScreenTypes screen in System.Enum.GetValues(typeof(Tools.ScreenTypes)))
                {
                    dc.ProfilScreenConfiguration.Add(new ProfilScreenConfiguration { Screen_ID = System.Guid.NewGuid().ToString(), Screen_ProfilID = Tools.AdminProfilID, Screen_Type = screen.ToString(), Screen_View = true, Screen_Edit = true, Screen_Create = true, Screen_Delete = true });
                }
                dc.SaveChanges();
            }
            return admin;
        }
    }
}
