using System.IO;

namespace PelbeTix.Model
{
    /// <summary>A document of the patient as the lists show it: its file, a label and a line of details.</summary>
    public class DocumentInfo
    {
        public string DocumentPath { get; set; }
        public string Informations { get; set; }
        public string FriendlyName { get; set; }

        /// <summary>The file's extension with its dot, as the file names it (e.g. ".pdf"); "" without one.</summary>
        public string Extension => Path.GetExtension(DocumentPath) ?? "";
    }
}
