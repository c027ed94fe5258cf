/*
 * One row for the project's template base: template surface, material button, thickness list,
 * velcro box and comment. It keeps no reference to the MaterialVM; the constructor copies what it
 * shows. After that, each change raises an event carrying the row or the comment text, and
 * handlers read NewThickness, VelcroBand and BaseComment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// The template (base) of the project in the summary: its material (a click: MaterialClicked), thickness,
    /// velcro band and comment, each change raising its event.
    /// </summary>
    public class ucTemplateWithMaterialLine : UserControl
    {
        public delegate void LineHandler(object sender);
        public delegate void BaseCommentChangedHandler(string comment);

        public event LineHandler MaterialClicked;
        public event LineHandler ThicknessChanged;
        public event LineHandler VelcroBandChanged;
        public event BaseCommentChangedHandler BaseCommentChanged;

        private readonly ComboBox cmbThickness = new ComboBox { Width = 70 };
        private readonly CheckBox chkVelcro = new CheckBox { Content = "Velcro", VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Visible by default, unlike the comment boxes of the piece and recover lines.
        /// </summary>
        private readonly TextBox txtComment = new TextBox { Width = 150 };

        /// <summary>
        /// With no selected thickness this reads as 0, not null.
        /// </summary>
        public decimal NewThickness => cmbThickness.SelectedItem as decimal? ?? 0;
        public bool? VelcroBand => chkVelcro.IsChecked;
        public Visibility CommentVisitility { get => txtComment.Visibility; set => txtComment.Visibility = value; }
        public string BaseComment { get => txtComment.Text; set => txtComment.Text = value; }

        public ucTemplateWithMaterialLine(MaterialVM material)
        {
            cmbThickness.ItemsSource = material.Thicknesses;
            // Looks the value up in the list. The handler is attached afterwards, so building the
            // row raises no ThicknessChanged.
            cmbThickness.SelectedItem = material.Thicknesses.FirstOrDefault(ro => ro == material.SelectedThickness);
            cmbThickness.SelectionChanged += (s, e) => ThicknessChanged?.Invoke(this);
            chkVelcro.IsChecked = material.VelcroBand;
            // Uses Click, so setting IsChecked from the material on the line above raises nothing.
            chkVelcro.Click += (s, e) => VelcroBandChanged?.Invoke(this);
            // Sent on every focus loss, changed or not.
            txtComment.LostFocus += (s, e) => BaseCommentChanged?.Invoke(txtComment.Text);
            Button btnMaterial = new Button { Content = material.Name, MinWidth = 120 };
            btnMaterial.Click += (s, e) => MaterialClicked?.Invoke(this);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            // The template surface fills a 60-pixel first cell and is not updated after
            // construction.
            foreach (UIElement element in new UIElement[] { new TextBlock { Text = material.TemplateSurface, Width = 60 }, btnMaterial, cmbThickness, chkVelcro, txtComment })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}
