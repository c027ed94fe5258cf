using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// A piece of the thermoformed model in the summary: its name, material (a click: MaterialClicked) and one of
    /// its thicknesses (ThicknessChanged); X deletes it (PieceDeleted). It can be dragged to another order.
    /// </summary>
    public class ucThermoPieceLine : UserControl
    {
        public delegate void ThicknessChangedEventHandler(decimal thickness, string pieceID);
        public delegate void MaterialClickedEventHandler(object sender);
        public delegate void PieceDeletedEventHandler(WorkshopProject_ThermoPieces piece);

        public event ThicknessChangedEventHandler ThicknessChanged;
        public event MaterialClickedEventHandler MaterialClicked;
        public event PieceDeletedEventHandler PieceDeleted;

        public WorkshopProject_ThermoPieces CurrentPiece { get; }

        /// <summary>Whether the piece has one thickness only.</summary>
        public bool FixedThickness { get; }

        public bool Dragable { get; set; } = true;

        private readonly TextBlock txtOrder = new TextBlock { Width = 20 };

        /// <summary>The line's place in its list, from 1.</summary>
        public int Order => (Parent as Panel)?.Children.IndexOf(this) + 1 ?? 0;

        /// <summary>Shows the line's place in its list.</summary>
        public void ShowOrder() => txtOrder.Text = Order.ToString();

        public ucThermoPieceLine(WorkshopProject_ThermoPieces piece, List<decimal> thicknesses)
        {
            CurrentPiece = piece;
            FixedThickness = thicknesses.Count <= 1;
            ComboBox cmbThickness = new ComboBox { ItemsSource = thicknesses, Width = 70, IsEnabled = !FixedThickness };
            if (piece.Thpi_Thickness.HasValue) cmbThickness.SelectedItem = piece.Thpi_Thickness.Value;
            cmbThickness.SelectionChanged += (s, e) => { if (cmbThickness.SelectedItem is decimal t) ThicknessChanged?.Invoke(t, piece.Thpi_ID); };
            Button btnMaterial = new Button { Content = piece.Thpi_MaterialName ?? piece.Thpi_MaterialRef, MinWidth = 120 };
            btnMaterial.Click += (s, e) => MaterialClicked?.Invoke(this);
            Button btnDelete = new Button { Content = "X" };
            btnDelete.Click += (s, e) => PieceDeleted?.Invoke(piece);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement element in new UIElement[] { txtOrder, new TextBlock { Text = piece.Thpi_PieceDisplay, Width = 120 }, btnMaterial, cmbThickness, btnDelete })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}
