/*
 * One row of the patient's shoe templates, with the size and then the template name side by side.
 */
using System.Windows;
using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>A shoe template associated with the patient: its size and its name.</summary>
    public class AssociatedTemplatesView : UserControl
    {
        public AssociatedTemplatesView(string shoeSize, string template)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 2, 5, 2) };
            // MinWidth 40 reserves the size column, so names start aligned across stacked rows
            // when sizes are narrow.
            panel.Children.Add(new TextBlock { Text = shoeSize, MinWidth = 40 });
            panel.Children.Add(new TextBlock { Text = template });
            Content = panel;
        }
    }
}
