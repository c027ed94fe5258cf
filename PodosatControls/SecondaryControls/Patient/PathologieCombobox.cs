using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>
    /// A pathology of the patient chosen in the list of pathologies (Path_ID), with a button that removes
    /// the choice. A change raises SelectionChanged; the removal takes the box off its panel and raises Removed.
    /// </summary>
    public class PathologieCombobox : UserControl
    {
        public delegate void SelectionChangedHandler(object sender, object newValue);
        public delegate void RemovedHandler(object sender);

        public event SelectionChangedHandler SelectionChanged;
        public event RemovedHandler Removed;

        private readonly ComboBox cmbPathology = new ComboBox { MinWidth = 150, DisplayMemberPath = "Path_Name", SelectedValuePath = "Path_ID" };

        public string Path_ID
        {
            get => cmbPathology.SelectedValue as string;
            set => cmbPathology.SelectedValue = value;
        }

        /// <param name="first">The first box of an empty list: it has nothing to remove.</param>
        public PathologieCombobox(bool first)
        {
            Margin = new Thickness(0, 0, 5, 5);
            cmbPathology.ItemsSource = PodosatDataProvider.GetAllPathologies();
            cmbPathology.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, cmbPathology.SelectedValue);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(cmbPathology);
            if (!first)
            {
                Button btnRemove = new Button { Content = "✕", Margin = new Thickness(2, 0, 0, 0) };
                btnRemove.Click += (s, e) =>
                {
                    (Parent as Panel)?.Children.Remove(this);
                    Removed?.Invoke(this);
                };
                panel.Children.Add(btnRemove);
            }
            Content = panel;
        }
    }
}
