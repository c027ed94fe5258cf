/*
 * One row for the project's recover: material button, thickness list and comment box. It keeps the
 * MaterialVM it was given and never writes to it. A thickness change raises ThicknessChanged with
 * the row, and the handler reads NewThickness. The comment box is hidden by default, and its text
 * is sent on its own when the box loses focus.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>The recover of the project in the summary: its material (a click: MaterialClicked), thickness and comment.</summary>
    public class ucRecoverMaterialLine : UserControl
    {
        public delegate void MaterialClickChangedEventHandler(object sender);
        public delegate void ThicknessChangedEventHandler(object sender);
        public delegate void RecoverCommentChangedHandler(string comment);

        public event MaterialClickChangedEventHandler MaterialClicked;
        public event ThicknessChangedEventHandler ThicknessChanged;
        public event RecoverCommentChangedHandler RecoverCommentChanged;

        private readonly ComboBox cmbThickness = new ComboBox { Width = 70 };
        private readonly TextBox txtComment = new TextBox { Width = 150, Visibility = Visibility.Collapsed };

        public MaterialVM CurrentMaterial { get; }
        /// <summary>
        /// With no selected thickness this reads as 0, not null.
        /// </summary>
        public decimal NewThickness => cmbThickness.SelectedItem as decimal? ?? 0;
        public Visibility CommentVisitility { get => txtComment.Visibility; set => txtComment.Visibility = value; }
        /// <summary>
        /// Setting the comment from code raises no event. Only a focus loss in the box does.
        /// </summary>
        public string RecoverComment { get => txtComment.Text; set => txtComment.Text = value; }

        public ucRecoverMaterialLine(MaterialVM material)
        {
            CurrentMaterial = material;
            cmbThickness.ItemsSource = material.Thicknesses;
            // Looks the value up in the list. The handler on the next line is attached after this,
            // so building the row raises no ThicknessChanged.
            cmbThickness.SelectedItem = material.Thicknesses.FirstOrDefault(ro => ro == material.SelectedThickness);
            cmbThickness.SelectionChanged += (s, e) => ThicknessChanged?.Invoke(this);
            // Unlike the other events, this one passes only the text, not the row.
            txtComment.LostFocus += (s, e) => RecoverCommentChanged?.Invoke(txtComment.Text);
            Button btnMaterial = new Button { Content = material.Name, MinWidth = 120 };
            btnMaterial.Click += (s, e) => MaterialClicked?.Invoke(this);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement element in new UIElement[] { btnMaterial, cmbThickness, txtComment })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}
