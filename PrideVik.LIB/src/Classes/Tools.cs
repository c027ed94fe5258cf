/*
 * Holds application-wide static settings: folders for 3D files built from the TreeD root, values
 * read from the application's config file, display flags, correction coefficients and limits, UI
 * brushes and thermo piece names. Fields initialize in textual order when the class is first
 * touched, so each path built from Root sees Root already set.
 */
using System.Windows.Media;
using System.Configuration;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Data.SQLite;
using devDept.Eyeshot;
using P7DataCenter;
using System.Windows;

namespace PrideVik.LIB.Classes
{
    public static class Tools
    {
        public static string ClientUID = "";
        /// <summary>The 3D files' folder, the one the downloads go to: the setting 3DRoot, else the data's TreeD folder.</summary>
        public static string Root = PodosatControls.Tools.TreeDRoot;
        public static string LocalRoot = ConfigurationManager.AppSettings["LocalRoot"];
        /// <summary>
        /// These paths are computed once from Root, so assigning Root later does not update them.
        /// </summary>
        public static string BasesRoot = Root + @"3DFiles\Bases\";
        public static string PremierRoot = Root + @"3DFiles\Premiers\";
        public static string CorrectionsRoot = Root + @"3DFiles\Corrections\";
        public static string ThermoPiecesRoot = Root + @"3DFiles\CorrectionsForThermo\";
        public static string PiecesRoot = Root + @"3DFiles\Pieces\";
        public static string MaterialRoot = Root + @"3DFiles\Material\";
        /// <summary>
        /// A missing config key yields null, and concatenating null adds nothing. For example,
        /// without NetworkRoot, PatientsRoot is just "Patients\".
        /// </summary>
        public static string PatientsRoot = ConfigurationManager.AppSettings["NetworkRoot"] + "Patients\\";
        public static string SystemObjectsRoot = Root + @"3DFiles\System\\";
        public static string MeshLabRoot = LocalRoot + @"Scanner\lib\MeshLabServer\";
        public static bool BlinkActivated = false;
        public static bool Transparency = false;
        public static bool SpeechActivated = false;
        /// <summary>The PC whose scanner this one follows (FollowedPC setting); empty when it drives its own.</summary>
        public static string FollowedPC = ConfigurationManager.AppSettings["FollowedPC"];
        /// <summary>
        /// SqliteHelper copies this value into its connection string when it initializes, so
        /// changing it afterwards has no effect there.
        /// </summary>
        public static string DbPath = ConfigurationManager.AppSettings["DbPath"];
        public static double CorrectionCoeficiant = 0.6; // Accentuation globale
        public static double FootCoeficiant = 0.05;         // Voute
        /// <summary>
        /// Declared without an initializer, so it is null until assigned.
        /// </summary>
        public static List<TemplateDimensionCoeficients> PieceCoefs;
        public static double ArchHeightCoeficiant = 1; //Accentuation Voûte
        public static string MillingBlockPath = Root + @"3DFiles\MillingBlock\";
        internal static string EyeShotKey = "YOUR-EYESHOT-LICENSE-KEY";
        public static List<string> phraseList = new List<string> { "Scan gauche", "Scan droit" };
        public static double ImageOpacity = 0.45;

        
        public static SolidColorBrush colorForegroundTextNormal = new SolidColorBrush(Color.FromArgb(255, 109, 125, 148));
        public static SolidColorBrush colorForegroundTextActif = new SolidColorBrush(Color.FromArgb(255, 111, 93, 245));
        public static SolidColorBrush colorLineNormal = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 206, 206, 206));
        /// <summary>
        /// These pairs are upper case while ThermoPieceList holds lower-case names, so comparing
        /// the two needs case-insensitive matching.
        /// </summary>
        public static List<KeyValuePair<string, string>> TouchingThermoPieces = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("CSP", "VOUTE")
        };
        public static double SupinationMaxValue = 12;
        public static double PronationMaxValue = 12;
        public static double FrontalMaxValue = 6;
        public static double BackMaxValue = 12;
        public static double HeelRingMaxValue = 12;
        public static List<string> ThermoPieceList = new List<string>
        {
            "csp","epi","voute"
        };

    }

}
