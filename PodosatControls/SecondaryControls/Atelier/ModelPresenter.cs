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
    /// tile that makes one: a click raises Clicked, ShowAddBorder then asks the name, and OK raises Validated.
    /// </summary>
    public class ModelPresenter : UserControl
    {
        public delegate void ModelHandler(object sender);

        public event ModelHandler Clicked;
        public event ModelHandler Applied;
        public event ModelHandler Deleted;
        public event ModelHandler Validated;

        private readonly TextBox txtName = new TextBox { Visibility = Visibility.Collapsed };
        private readonly Button btnOK = new Button { Content = "OK", Visibility = Visibility.Collapsed };

        public ProjectTemplateVM CurrentTemplate { get; }
        public string ModelName => txtName.Text;

        public ModelPresenter(ProjectTemplateVM template)
        {
            CurrentTemplate = template;
            Cursor = Cursors.Hand;
            StackPanel panel = new StackPanel();
            if (template != null)
            {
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
                btnOK.Click += (s, e) => Validated?.Invoke(this);
                panel.Children.Add(txtName);
                panel.Children.Add(btnOK);
            }
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Tools.BorderInactiveBrush, Child = panel };
        }

        /// <summary>Asks the name of the new model.</summary>
        public void ShowAddBorder()
        {
            ((Border)Content).BorderBrush = Tools.BorderActiveBrush;
            txtName.Visibility = btnOK.Visibility = Visibility.Visible;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!(e.OriginalSource is TextBox)) Clicked?.Invoke(this);
        }
    }
}
