/*
 * A dialog built in code asks for a post code, pre-filled by the caller, and a city name, then
 * stores a new city. Saving needs both fields to be non-blank. It then inserts the city through
 * PodosatDataProvider and closes with DialogResult true. The cancel button closes the window
 * without inserting anything. Captions of family "CityCreator" replace the French default texts,
 * matched by element name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls
{
    /// <summary>A window that adds a city (name and post code) to the list of cities; City holds it once the window says yes.</summary>
    public class CityCreator : Window
    {
        private readonly TextBox txtPostCode = new TextBox { Name = "txtPostCode", Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox txtName = new TextBox { Name = "txtName", Margin = new Thickness(0, 0, 0, 5) };
        private readonly string country;

        /// <summary>
        /// Null unless the save succeeded.
        /// </summary>
        public City City { get; private set; }

        public CityCreator(string postCode, string country)
        {
            this.country = country;
            Title = Tools.ProductName;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            txtPostCode.Text = postCode;
            // IsDefault lets Enter trigger the save, and IsCancel on the other button lets Escape
            // close the window with no city.
            Button btnSave = new Button { Name = "btnSave", Content = "OK", MinWidth = 80, IsDefault = true, Margin = new Thickness(0, 0, 5, 0) };
            Button btnCancel = new Button { Name = "btnCancel", Content = "Annuler", MinWidth = 80, IsCancel = true };
            btnSave.Click += BtnSave_Click;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnSave);
            buttons.Children.Add(btnCancel);
            StackPanel root = new StackPanel { Name = "Layoutroot", Margin = new Thickness(10) };
            root.Children.Add(new TextBlock { Name = "tbPostCode", Text = "Code postal" });
            root.Children.Add(txtPostCode);
            root.Children.Add(new TextBlock { Name = "tbName", Text = "Ville" });
            root.Children.Add(txtName);
            root.Children.Add(buttons);
            Content = root;
            // Runs after the whole tree is built, so every named element is reached. Where the
            // family has no caption for an element, its text set above stays.
            MultiLanguageHelper.InitialiseUserInterface(root, "CityCreator");
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(txtPostCode.Text))
            {
                // Both borders are marked even when only one field is blank, and the window stays
                // open.
                txtName.BorderBrush = txtPostCode.BorderBrush = Tools.BorderActiveBrush;
                return;
            }
            // A new GUID is the key, both texts are trimmed, and the country is the one given to
            // the constructor.
            City = new City { City_ID = Guid.NewGuid().ToString(), City_Name = txtName.Text.Trim(), City_PostCode = txtPostCode.Text.Trim(), City_Country = country };
            PodosatDataProvider.InsertCity(City);
            // Setting DialogResult closes a window opened with ShowDialog.
            DialogResult = true;
        }
    }
}
