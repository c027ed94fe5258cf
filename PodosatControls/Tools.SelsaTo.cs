using System.IO;
using System.Windows;
using P7DataCenter;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The appointment and the patient whose letters the print configurator makes.</summary>
        public static VAppointment ImpressionSelectedAppointment { get; set; }
        public static VPatient ImpressionSelectedPatient { get; set; }

        /// <summary>Folder of the Anatool 3D images, one subfolder a patient.</summary>
        public static string AnatoolRoot => Path.Combine(DataRoot, "Anatool") + Path.DirectorySeparatorChar;

        /// <summary>Folder of the Word letter templates; its images\ subfolder holds the images they insert.</summary>
        public static string WordTemplatesRoot => Path.Combine(DataRoot, "WordTemplates") + Path.DirectorySeparatorChar;

        /// <summary>The window that owns the dialogs of the parts: the main window.</summary>
        public static Window ParentWindow => MainWindow;

        public static string DeleteItemMessage = "Voulez-vous vraiment supprimer cet élément ?";
    }
}
