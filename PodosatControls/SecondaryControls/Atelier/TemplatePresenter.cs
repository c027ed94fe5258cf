/*
 * Shows one template to choose as an image above a centred, wrapping caption inside a 2-pixel
 * border. It keeps a single choice among its siblings: releasing the left button marks this
 * presenter active, clears every other TemplatePresenter in the same parent Panel, then raises
 * Clicked. The Active setter is the only place that changes the border colour, so setting Active
 * from code gives the same highlight as a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>A sole template (or one of its shapes) to pick: its image and name; a click raises Clicked, Active marks the choice.</summary>
    public class TemplatePresenter : UserControl
    {
        public delegate void ClickedHandler(object sender);

        public event ClickedHandler Clicked;

        private readonly Image image = new Image { Height = 60 };
        private readonly TextBlock tbName = new TextBlock { TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap };
        private bool active;

        public int TemplateID { get; set; }
        public int SubTemplateID { get; set; }
        public int MinSize { get; set; }
        public int MaxSize { get; set; }
        public string TemplateName { get; set; }
        public ImageSource ImagePath { get => image.Source; set => image.Source = value; }
        public string TemplateDisplay { get => tbName.Text; set => tbName.Text = value; }

        public bool Active
        {
            get => active;
            // The active state is shown only through the border brush. Nothing else in this class
            // reads the flag.
            set { active = value; BorderBrush = active ? Tools.BorderActiveBrush : Brushes.Transparent; }
        }

        public TemplatePresenter()
        {
            Cursor = Cursors.Hand;
            BorderThickness = new Thickness(2);
            StackPanel panel = new StackPanel();
            panel.Children.Add(image);
            panel.Children.Add(tbName);
            Content = panel;
            // Goes through the setter so the border starts as an explicit transparent brush
            // instead of unset.
            Active = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Only a direct parent of type Panel is searched. Under any other parent nothing is
            // marked, not even this presenter, although Clicked is still raised.
            if (Parent is Panel siblings)
                foreach (object other in siblings.Children)
                    if (other is TemplatePresenter tp) tp.Active = tp == this;
            // Raised after the marking, so handlers already see Active true on the sender and
            // false on its siblings.
            Clicked?.Invoke(this);
        }
    }
}
