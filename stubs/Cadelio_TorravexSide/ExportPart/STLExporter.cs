// Stand-in for Cadelio_TorravexSide's STLExporter, the panel that exports a project's raw STL files for
// a milling or printing machine: a plain panel that says the export is not available here.
using System.Windows.Controls;

namespace Cadelio_TorravexSide.ExportPart
{
    public class STLExporter : UserControl
    {
        public STLExporter(string projectID)
        {
            Content = new TextBlock { Text = "Export STL non disponible (" + projectID + ")" };
        }
    }
}
