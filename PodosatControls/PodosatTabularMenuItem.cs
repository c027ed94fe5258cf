using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls
{
    /// <summary>
    /// One tab of a PodosatTabularMenu: its label is the caption whose code is MenuName (the text
    /// block is named so); a click makes it the menu's active tab and raises Clicked with the tab.
    /// </summary>
    public class PodosatTabularMenuItem : ContentControl
    {
        public delegate void ClickedEventHandler(object sender);

        public event ClickedEventHandler Clicked;

        public static readonly DependencyProperty ActiveProperty = DependencyProperty.Register("Active", typeof(bool), typeof(PodosatTabularMenuItem),
            new PropertyMetadata(false, (d, e) => ((PodosatTabularMenuItem)d).BorderThickness = new Thickness(0, 0, 0, (bool)e.NewValue ? 2 : 0)));

        public bool Active { get => (bool)GetValue(ActiveProperty); set => SetValue(ActiveProperty, value); }

        private string menuName;

        /// <summary>The code of the tab's caption.</summary>
        public string MenuName
        {
            get => menuName;
            set
            {
                menuName = value;
                Content = new TextBlock { Name = value, Text = value };
            }
        }

        /// <summary>The kind of piece that the tab lists.</summary>
        public string PieceType { get; set; }

        public PodosatTabularMenuItem()
        {
            Margin = new Thickness(8, 2, 8, 2);
            Cursor = Cursors.Hand;
            BorderBrush = Brushes.SteelBlue;
            Background = Brushes.Transparent;
            Template = new ControlTemplate(typeof(PodosatTabularMenuItem)) { VisualTree = Border() };
        }

        private static FrameworkElementFactory Border()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(System.Windows.Controls.Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(System.Windows.Controls.Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(System.Windows.Controls.Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return border;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (Parent is Panel panel && panel.Parent is PodosatTabularMenu menu) menu.ActiveMenuItem = this;
            else Active = true;
            Clicked?.Invoke(this);
        }
    }
}
