/*
 * One class serves two kinds of tiles: a stored project template with Apply and Delete buttons,
 * or, when given null, the tile that creates a new model. For the creation tile, the host answers
 * Clicked by calling ShowAddBorder and then reads ModelName when Validated fires; the presenter
 * itself stores nothing.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// A practitioner's project model: its preview and name, with Apply and Delete. Without a model it is the
    /// tile that makes one: a click raises Clicked, ShowAddBorder then asks the name, and OK raises Validated
    /// (Cancel raises Cancelled).
    /// </summary>
    public class ModelPresenter : UserControl
    {
        public delegate void ClickedEventHandler(object sender);
        public delegate void ApplyEventHandler(object sender);
        public delegate void DeleteEventhandler(object sender);
        public delegate void ValidatedEventHandler(object sender);
        public delegate void CancelledEventhandler(object sender);

        public event ClickedEventHandler Clicked;
        public event ApplyEventHandler Applied;
        public event DeleteEventhandler Deleted;
        public event ValidatedEventHandler Validated;
        public event CancelledEventhandler Cancelled;

        /// <summary>
        /// The name box and the OK and Cancel buttons start collapsed and are placed in the panel
        /// only for the creation tile.
        /// </summary>
        private readonly TextBox txtName = new TextBox { Visibility = Visibility.Collapsed };
        private readonly Button btnOK = new Button { Content = "OK", Visibility = Visibility.Collapsed };
        private readonly Button btnCancel = new Button { Content = "Annuler", Visibility = Visibility.Collapsed };

        public ProjectTemplateVM CurrentTemplate { get; }
        /// <summary>
        /// The text typed into the creation tile; for a template tile it stays empty, because its
        /// name box is never shown.
        /// </summary>
        public string ModelName => txtName.Text;

        public ModelPresenter(ProjectTemplateVM template)
        {
            CurrentTemplate = template;
            Cursor = Cursors.Hand;
            StackPanel panel = new StackPanel();
            if (template != null)
            {
                // The preview path is the template's ImagePath appended to the workshop template
                // root; a missing file leaves only the name and buttons.
                string image = Tools.WorkshopProjectTemplateRoot + template.ImagePath;
                if (File.Exists(image))
                    panel.Children.Add(new Image { Height = 110, Source = new BitmapImage(new System.Uri(image)) });
                panel.Children.Add(new TextBlock { Text = template.Display, TextWrapping = TextWrapping.Wrap });
                Button btnApply = new Button { Content = "Appliquer" };
                Button btnDelete = new Button { Content = "Supprimer" };
                btnApply.Click += (s, e) => Applied?.Invoke(this);
                btnDelete.Click += (s, e) => Deleted?.Invoke(this);
                panel.Children.Add(btnApply);
                panel.Children.Add(btnDelete);
            }
            else
            {
                panel.Children.Add(new TextBlock { Text = "+", FontSize = 40, HorizontalAlignment = HorizontalAlignment.Center });
                // OK only raises Validated; the name box and buttons stay visible afterwards.
                btnOK.Click += (s, e) => Validated?.Invoke(this);
                panel.Children.Add(txtName);
                // Cancel restores the collapsed, inactive look before raising Cancelled, so the
                // tile is ready for another click.
                btnCancel.Click += (s, e) =>
                {
                    txtName.Visibility = btnOK.Visibility = btnCancel.Visibility = Visibility.Collapsed;
                    ((Border)Content).BorderBrush = Tools.BorderInactiveBrush;
                    Cancelled?.Invoke(this);
                };
                panel.Children.Add(btnOK);
                panel.Children.Add(btnCancel);
            }
            // ShowAddBorder and the Cancel handler cast Content to this Border, so it must stay
            // the outermost element.
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Tools.BorderInactiveBrush, Child = panel };
        }

        /// <summary>Asks the name of the new model.</summary>
        public void ShowAddBorder()
        {
            ((Border)Content).BorderBrush = Tools.BorderActiveBrush;
            txtName.Visibility = btnOK.Visibility = btnCancel.Visibility = Visibility.Visible;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Clicks inside the name box don't raise Clicked, so typing a name doesn't restart the
            // creation.
            if (!(e.OriginalSource is TextBox)) Clicked?.Invoke(this);
        }
    }
}
