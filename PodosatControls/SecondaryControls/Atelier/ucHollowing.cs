/*
 * Shows one hollowing-filling record as a row and writes edits straight into CurrentHollowing. The
 * description and thickness are copied when their box loses focus, and then Updated is raised so
 * the caller can save. The three buttons only raise events; adding, removing and deleting are done
 * by the handlers. LoadElement refreshes the row after the record changes elsewhere.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// A hollowing of the project in the summary: its type, filling and thickness (editable: Updated), with buttons
    /// to add a filling (AddMaterialClicked), remove it (FillingRemoved) or delete the hollowing (Deleted).
    /// </summary>
    public class ucHollowing : UserControl
    {
        public delegate void HollowingHandler(object sender);
        public delegate void FillingRemovedHandler(object sender, string hollowingID);

        public event HollowingHandler Deleted;
        public event HollowingHandler Updated;
        public event HollowingHandler AddMaterialClicked;
        public event FillingRemovedHandler FillingRemoved;

        private readonly TextBlock tbType = new TextBlock { Width = 150 };
        private readonly TextBox txtDescription = new TextBox { Width = 150 };
        private readonly TextBox txtThickness = new TextBox { Width = 50 };

        /// <summary>
        /// The row edits the very object it was given, not a copy, so the caller's record changes
        /// on each focus loss.
        /// </summary>
        public WorkhshopProject_HollowingFilling CurrentHollowing { get; set; }

        public ucHollowing(WorkhshopProject_HollowingFilling hollowing)
        {
            CurrentHollowing = hollowing;
            Button btnMaterial = new Button { Content = "+" };
            Button btnRemoveFilling = new Button { Content = "−" };
            Button btnDelete = new Button { Content = "X" };
            btnMaterial.Click += (s, e) => AddMaterialClicked?.Invoke(this);
            // The ID is read at click time. If CurrentHollowing has been replaced, the new
            // record's ID is sent.
            btnRemoveFilling.Click += (s, e) => FillingRemoved?.Invoke(this, CurrentHollowing.PrHf_ID);
            btnDelete.Click += (s, e) => Deleted?.Invoke(this);
            // Updated fires on every focus loss, even when the text has not changed.
            txtDescription.LostFocus += (s, e) => { CurrentHollowing.PrHf_MaterialDescription = txtDescription.Text; Updated?.Invoke(this); };
            txtThickness.LostFocus += (s, e) =>
            {
                // Parsed with the current culture. Text that is not a number, or an empty box,
                // stores null: "abc" gives null, while "2,5" under a French culture gives 2.5.
                CurrentHollowing.PrHf_Thickness = decimal.TryParse(txtThickness.Text, out decimal thickness) ? thickness : (decimal?)null;
                Updated?.Invoke(this);
            };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement element in new UIElement[] { tbType, txtDescription, txtThickness, btnMaterial, btnRemoveFilling, btnDelete })
                panel.Children.Add(element);
            Content = panel;
            // Fills the row from the record given to the constructor. Without this call the
            // controls start empty.
            LoadElement();
        }

        /// <summary>Shows CurrentHollowing.</summary>
        public void LoadElement()
        {
            tbType.Text = CurrentHollowing.PrHf_Type;
            txtDescription.Text = CurrentHollowing.PrHf_MaterialDescription;
            // A null thickness shows as an empty box.
            txtThickness.Text = CurrentHollowing.PrHf_Thickness?.ToString();
        }
    }
}
