// Stand-in for Cadelio_TorravexSide's GCodeGenerator, the panel that makes a project's G-code for the
// milling machine: a plain panel that says the generation is not available here.
using System.Windows.Controls;

namespace Cadelio_TorravexSide.ExportPart
{
    public class GCodeGenerator : UserControl
    {
        public GCodeGenerator(string projectID)
        {
            Content = new TextBlock { Text = "Génération G-code non disponible (" + projectID + ")" };
        }
    }
}
