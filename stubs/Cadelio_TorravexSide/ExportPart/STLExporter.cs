// Stand-in for Cadelio_TorravexSide's STLExporter, the panel that exports a project's raw STL files for
// a milling or printing machine: a button that writes the project's pieces (ProjectSTLFiles) into the
// folder that the user chooses, and the list of the files written.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Cadelio_TorravexSide.ExportPart
{
    public class STLExporter : UserControl
    {
        public STLExporter(string projectID)
        {
            TextBlock result = new TextBlock { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
            Button export = new Button { Content = "Exporter les fichiers STL", Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Left };
            export.Click += (s, e) =>
            {
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    List<string> files = ProjectSTLFiles.Export(projectID, dialog.SelectedPath);
                    result.Text = files.Count == 0 ? "Aucun fichier STL à produire pour ce projet (" + projectID + ")" : string.Join("\n", files);
                }
            };
            Content = new StackPanel { Children = { export, result } };
        }
    }
}
