/*
 * Line of the brand list: a name box, a save button, and for an existing brand a button that
 * raises OnSelected so the owner can show its models. Saving writes the brand through
 * PodosatDataProvider.SaveShoeBrand and raises Saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Personnalisation
{
    /// <summary>A shoe brand: its name edited in place (Saved), and a button that shows its models (OnSelected); a null brand's line adds one.</summary>
    public class BrandEditor : UserControl
    {
        public delegate void SavedEventHandler(object sender);
        public delegate void OnSelectedEventHandler(object sender);

        public event SavedEventHandler Saved;
        public event OnSelectedEventHandler OnSelected;

        public Ex_ShoeBrands CurrentBrand { get; private set; }

        public BrandEditor(Ex_ShoeBrands brand)
        {
            CurrentBrand = brand;
            TextBox txtName = new TextBox { Text = brand?.Brand_Name, MinWidth = 150 };
            Button btnSave = new Button { Content = brand == null ? "+" : "OK", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            btnSave.Click += (s, e) =>
            {
                // A name of only spaces is ignored; otherwise the text is stored untrimmed, so "
                // Alpha " is saved with its spaces.
                if (txtName.Text.Trim().Length == 0) return;
                // A new brand gets a GUID ID on its first save only; later clicks on the same line
                // update that brand instead of adding another.
                CurrentBrand = CurrentBrand ?? new Ex_ShoeBrands { Brand_ID = Guid.NewGuid().ToString() };
                CurrentBrand.Brand_Name = txtName.Text;
                PodosatDataProvider.SaveShoeBrand(CurrentBrand);
                Saved?.Invoke(this);
            };
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            line.Children.Add(txtName);
            line.Children.Add(btnSave);
            // The models button is decided at construction, so a "+" line that has just saved
            // still shows none.
            if (brand != null)
            {
                Button btnModels = new Button { Content = ">", Width = 22, Margin = new Thickness(4, 0, 0, 0) };
                btnModels.Click += (s, e) => OnSelected?.Invoke(this);
                line.Children.Add(btnModels);
            }
            Content = line;
        }
    }
}
