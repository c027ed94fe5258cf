/*
 * Line of a brand's model list: a name box and a save button that store the model through
 * PodosatDataProvider.SaveShoeModel and raise Saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Personnalisation
{
    /// <summary>A shoe model of a brand, its name edited in place (Saved); a null model's line adds one to the brand.</summary>
    public class ModelEditor : UserControl
    {
        public delegate void SavedEventHandler(object sender);

        public event SavedEventHandler Saved;

        public Ex_ShoeModels CurrentModel { get; private set; }

        public ModelEditor(Ex_ShoeModels model, string brandID)
        {
            CurrentModel = model;
            TextBox txtName = new TextBox { Text = model?.Model_Name, MinWidth = 150 };
            Button btnSave = new Button { Content = model == null ? "+" : "OK", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            btnSave.Click += (s, e) =>
            {
                // Whitespace-only names are ignored; other text is saved as typed, spaces
                // included.
                if (txtName.Text.Trim().Length == 0) return;
                // A new model is created once, with a GUID ID and the given brandID; an existing
                // model keeps its own Model_BrandID, since brandID is used only here.
                CurrentModel = CurrentModel ?? new Ex_ShoeModels { Model_ID = Guid.NewGuid().ToString(), Model_BrandID = brandID };
                CurrentModel.Model_Name = txtName.Text;
                PodosatDataProvider.SaveShoeModel(CurrentModel);
                Saved?.Invoke(this);
            };
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            line.Children.Add(txtName);
            line.Children.Add(btnSave);
            Content = line;
        }
    }
}
