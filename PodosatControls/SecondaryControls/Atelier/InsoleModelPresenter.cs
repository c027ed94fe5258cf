/*
 * Shows one orthesis model as a clickable tile and keeps a single selection among the tiles that
 * share its parent panel, so the host only needs to handle Clicked.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>A thermoformed model to pick: its thumbnail and name; a click raises Clicked, Selected marks the choice.</summary>
    public class InsoleModelPresenter : UserControl
    {
        public delegate void ClickedHandler(object sender);

        public event ClickedHandler Clicked;

        private bool selected;

        public OrthesisModelVM CurrentModel { get; }

        public bool Selected
        {
            get => selected;
            set { selected = value; BorderBrush = selected ? Tools.BorderActiveBrush : Brushes.Transparent; }
        }

        public InsoleModelPresenter(OrthesisModelVM model)
        {
            CurrentModel = model;
            Cursor = Cursors.Hand;
            BorderThickness = new Thickness(2);
            StackPanel panel = new StackPanel { Width = 100 };
            // The thumbnail is looked up as Model_Ref plus ".jpg" in the models folder; when that
            // file is missing the tile shows only the name.
            string thumbnail = Tools.OrthesisModelsPath + model.Model_Ref + ".jpg";
            if (File.Exists(thumbnail))
                panel.Children.Add(new Image { Source = new BitmapImage(new System.Uri(thumbnail)) });
            panel.Children.Add(new TextBlock { Text = model.Model_Name, TextWrapping = TextWrapping.Wrap });
            Content = panel;
            // Sets the transparent brush, so an unselected tile still reserves its 2-pixel border
            // and doesn't shift when selected.
            Selected = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Selects this tile and clears every other presenter in the same panel before raising
            // Clicked; outside a Panel only the event is raised and no selection changes.
            if (Parent is Panel siblings)
                foreach (object other in siblings.Children)
                    if (other is InsoleModelPresenter imp) imp.Selected = imp == this;
            Clicked?.Invoke(this);
        }
    }
}
