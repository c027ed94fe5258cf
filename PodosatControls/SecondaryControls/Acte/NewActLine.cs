/*
 * Lets the user type a new price-list act; the save button checks it, inserts it through
 * PodosatDataProvider and raises Validated. The stored act stays in CurrentActe for the host to
 * read after the event, and is null before the first valid save.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Acte
{
    /// <summary>A new act of the price list, typed in place: description and price; its save stores the act and raises Validated.</summary>
    public class NewActLine : UserControl
    {
        public delegate void ValidatedEventHandler(object sender);

        public event ValidatedEventHandler Validated;

        private readonly TextBox txtDescription = new TextBox { Name = "txtDescription", Margin = new Thickness(5, 0, 5, 0), VerticalContentAlignment = VerticalAlignment.Center };
        private readonly TextBox txtPrice = new TextBox { Name = "txtPrice", Width = 70, Margin = new Thickness(5, 0, 5, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Right };

        public P7DataCenter.Acte CurrentActe { get; private set; }

        public NewActLine()
        {
            Button btnSave = new Button { Name = "btnSave", Content = "✔", MinWidth = 30, Margin = new Thickness(5, 0, 5, 0) };
            btnSave.Click += btnSave_Click;
            DockPanel panel = new DockPanel { Height = 30 };
            // Both are docked right in the order they are added, so the save button sits at the
            // far right with the price to its left, and the description fills the rest.
            DockPanel.SetDock(btnSave, Dock.Right);
            DockPanel.SetDock(txtPrice, Dock.Right);
            panel.Children.Add(btnSave);
            panel.Children.Add(txtPrice);
            panel.Children.Add(txtDescription);
            Content = panel;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The price is read in the language's format or with a point.
            if (string.IsNullOrWhiteSpace(txtDescription.Text)
                || !(decimal.TryParse(txtPrice.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal price) || decimal.TryParse(txtPrice.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out price)))
            {
                // An empty description and an unreadable price give the same message, and nothing
                // is stored.
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "enter-acte"), Tools.ProductName, false);
                return;
            }
            // A fresh Guid string is the key, so each save inserts a new act: pressing save twice
            // stores two acts. Only the description is trimmed.
            CurrentActe = new P7DataCenter.Acte { Acte_ID = Guid.NewGuid().ToString(), Acte_Description = txtDescription.Text.Trim(), Acte_TTC = price, Acte_CreatedBy = Tools.CurrentPrat?.Prac_ID, Acte_CreatedDate = DateTime.Now };
            PodosatDataProvider.InsertActe(CurrentActe);
            Validated?.Invoke(this);
        }
    }
}
