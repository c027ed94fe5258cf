using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls
{
    /// <summary>
    /// The program's state (user, language, patient and appointment at work), its folders and formats,
    /// and the licence check. The start program sets it; each part adds its members in Tools.&lt;Part&gt;.cs.
    /// </summary>
    public static partial class Tools
    {
        public static string ProductName = "Podosat 7";
        public static string ProductVersion = typeof(Tools).Assembly.GetName().Version.ToString();

        /// <summary>The practitioner at work.</summary>
        public static Practitioner CurrentPrat { get; set; }

        /// <summary>The language of the captions: FR, EN, DE …</summary>
        public static string CurrentLanguage { get; set; }

        // Fields of WPF types are kept as object, so that Tools loads where WPF doesn't (tests under Mono).
        private static object mainWindow;
        public static Window MainWindow { get => (Window)mainWindow; set => mainWindow = value; }

        public static string AdminProfilID = "admin";

        public static string DateFormat = "{0:dd/MM/yyyy}";
        public static string DateTimeFormat = "{0:dd/MM/yyyy HH:mm}";

        public static Brush BorderActiveBrush => Brushes.Red;
        public static Brush BorderInactiveBrush => Brushes.Gray;

        /// <summary>Colours of the appointment types, by the order of the types.</summary>
        public static List<string> StaticColors = new List<string> { "#FF4A90D9", "#FF7ED321", "#FFF5A623", "#FFD0021B", "#FF9013FE", "#FF50E3C2", "#FFB8E986", "#FFF8E71C", "#FF8B572A", "#FF417505", "#FFBD10E0", "#FF4A4A4A" };

        /// <summary>Root of the program's data folders (setting DataRoot of the program's .config; empty: the common application data folder).</summary>
        public static string DataRoot = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["DataRoot"]) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Podosat7") : System.Configuration.ConfigurationManager.AppSettings["DataRoot"];
        public static string PatientsRoot => Path.Combine(DataRoot, "Patients") + Path.DirectorySeparatorChar;
        /// <summary>The appointments' folder of the patient at work: PatientsRoot\&lt;Pati_ID&gt;\Appointments\.</summary>
        public static string AppointmentRoot => Path.Combine(PatientsRoot, CurrentPatient?.Pati_ID ?? "", "Appointments") + Path.DirectorySeparatorChar;
        /// <summary>The folder that a backup zips and a restore unzips into: the data folder, ending with a separator.</summary>
        public static string BackupRestoreRoot => DataRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        public static string FreeStepExePath = System.Configuration.ConfigurationManager.AppSettings["FreeStepPath"] ?? @"C:\Program Files\FreeStep\FreeStep.exe";

        /// <summary>
        /// The options of the licence that this installation holds. A licence is granted only by the
        /// licence server; none is held until it grants one, so every option answers no.
        /// </summary>
        private static readonly HashSet<int> LicensedOptions = new HashSet<int>();

        public static string VersionMessage = "Cette fonction n'est pas disponible dans votre version.";

        /// <summary>Whether the licence held grants the option.</summary>
        public static bool OptionAvailable(int option)
        {
            return LicensedOptions.Contains(option);
        }

        public static bool OptionAvailable(Enum option)
        {
            return OptionAvailable(Convert.ToInt32(option));
        }

        public static void ShowVersionMessageBox()
        {
            PodosatLogManager.LogManager.TorravexMessageBox(VersionMessage, ProductName);
        }
    }
}
