/*
 * One row per material, whose click means different things depending on SelectionMode: while
 * choosing, it picks the row; otherwise it asks the host to reopen the choice. Thickness and
 * comment edits are reported through their own events, the comment together with the recover flag,
 * so one handler can serve both base and recover rows.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// A material of a base or a recover: its name, reference, hardness, a thickness among its own and a comment.
    /// In selection mode a click picks it (Selected); once picked, a click opens the choice again (OpenClicked).
    /// </summary>
    public class MaterialPresenter : UserControl
    {
        public delegate void MaterialHandler(object sender);
        public delegate void CommentChangedHandler(string comment, bool recover);

        public event MaterialHandler Selected;
        public event MaterialHandler OpenClicked;
        public event MaterialHandler ThicknessChanged;
        public event CommentChangedHandler CommentChanged;

        private readonly ComboBox cmbThickness = new ComboBox { Width = 70, Margin = new Thickness(5, 0, 5, 0) };
        private readonly TextBox txtComment = new TextBox { MinWidth = 150 };
        private readonly bool recover;
        private bool active;

        public MaterialVM CurrentMaterial { get; }
        public bool SelectionMode { get; set; }

        public bool Active
        {
            get => active;
            // Setting it affects this row alone; no other row is cleared here.
            set { active = value; BorderBrush = active ? Tools.BorderActiveBrush : Brushes.Transparent; }
        }

        public decimal? SelectedThickness
        {
            // Null when no thickness is selected.
            get => cmbThickness.SelectedItem as decimal?;
            // Only a value found in the material's own Thicknesses can become the selection.
            set => cmbThickness.SelectedItem = CurrentMaterial.Thicknesses.FirstOrDefault(ro => ro == value);
        }

        public MaterialPresenter(MaterialVM material, decimal? thickness, bool recover, string templateComment, string recoverComment, bool selectionMode)
        {
            CurrentMaterial = material;
            this.recover = recover;
            SelectionMode = selectionMode;
            Cursor = Cursors.Hand;
            BorderThickness = new Thickness(2);
            cmbThickness.ItemsSource = material.Thicknesses;
            // Set before SelectionChanged is hooked, so the initial thickness doesn't raise
            // ThicknessChanged.
            SelectedThickness = thickness;
            cmbThickness.SelectionChanged += (s, e) => ThicknessChanged?.Invoke(this);
            // A recover row edits the recover comment; any other row edits the template comment.
            txtComment.Text = recover ? recoverComment : templateComment;
            txtComment.LostFocus += (s, e) => CommentChanged?.Invoke(txtComment.Text, this.recover);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = material.Name + " (" + material.MaterialRef + ") " + material.Hardness, Width = 220, VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(cmbThickness);
            panel.Children.Add(txtComment);
            Content = panel;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Clicks that land in the comment box, or happen while the thickness list is open, are
            // ignored, so editing a row neither picks it nor reopens the choice.
            if (e.OriginalSource is TextBox || cmbThickness.IsDropDownOpen) return;
            if (SelectionMode)
            {
                Active = true;
                Selected?.Invoke(this);
            }
            else
                OpenClicked?.Invoke(this);
        }
    }
}
