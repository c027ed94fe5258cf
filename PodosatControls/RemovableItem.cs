using System.Windows;
using System.Windows.Controls;

namespace PodosatControls
{
    /// <summary>A chosen patient of a list: the name and a button that takes the line off its panel.</summary>
    public class RemovableItem : UserControl
    {
        private readonly TextBlock tbName = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        public string PatientID { get; set; }

        public string PatientName { get => tbName.Text; set => tbName.Text = value; }

        public RemovableItem()
        {
            Button btnRemove = new Button { Content = "x", Width = 20, Margin = new Thickness(5, 0, 0, 0) };
            btnRemove.Click += (s, e) => (Parent as Panel)?.Children.Remove(this);
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            line.Children.Add(tbName);
            line.Children.Add(btnRemove);
            Content = line;
        }
    }
}
