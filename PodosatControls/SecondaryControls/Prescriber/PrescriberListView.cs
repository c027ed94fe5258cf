/*
 * Draws a read-only medical team row in a three-column grid. A star for the referring doctor sits
 * in an auto-sized first column, and the role and the name share the remaining width equally.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Prescriber
{
    /// <summary>A member of the patient's medical team as the file shows it: referring doctor mark, role and name.</summary>
    public class PrescriberListView : UserControl
    {
        public PrescriberListView(MedicalTeamVM member)
        {
            Grid grid = new Grid { Margin = new Thickness(5, 2, 5, 2) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // MinWidth keeps the first column the same width in every row, because each row has
            // its own grid and an empty text would otherwise take no width.
            TextBlock main = new TextBlock { Text = member.MainDoctor ? "★" : "", MinWidth = 20 };
            TextBlock type = new TextBlock { Text = member.Type };
            TextBlock name = new TextBlock { Text = member.FullName };
            Grid.SetColumn(type, 1);
            Grid.SetColumn(name, 2);
            grid.Children.Add(main);
            grid.Children.Add(type);
            grid.Children.Add(name);
            Content = grid;
        }
    }
}
