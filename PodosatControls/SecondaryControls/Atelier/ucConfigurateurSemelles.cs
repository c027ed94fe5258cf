using System.Windows;
using System.Windows.Controls;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// The sole configurator of a thermoformed model: the piece, material, thickness and foot that
    /// the user picks, which the caller reads on Validated. Its catalogue comes from the web service.
    /// </summary>
    public class ucConfigurateurSemelles : UserControl
    {
        public delegate void CancelledEventHandler(object sender);
        public delegate void ValidatedEventHandler(object sender);

        public event CancelledEventHandler Cancelled;
        public event ValidatedEventHandler Validated;

        public CSPiece CurrentPiece { get; set; }
        public CSMaterialVM CurrentMaterial { get; set; }
        public double CurrentThickness { get; set; }
        /// <summary>"left", "right", or anything else for both feet.</summary>
        public string Foot { get; set; }

        public ucConfigurateurSemelles(int modelID)
        {
            Button validate = new Button { Name = "btnValidate", Content = "OK", Margin = new Thickness(3) };
            Button cancel = new Button { Name = "btnCancel", Content = "Annuler", Margin = new Thickness(3) };
            validate.Click += (s, e) => { if (CurrentPiece != null && CurrentMaterial != null) Validated?.Invoke(this); };
            cancel.Click += (s, e) => Cancelled?.Invoke(this);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(validate);
            buttons.Children.Add(cancel);
            Content = buttons;
        }
    }
}
