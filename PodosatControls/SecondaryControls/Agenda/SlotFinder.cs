/*
 * Gathers the criteria of a free-slot search in a small form and exposes them as read-only
 * properties. Triggered carries only the finder, so the host reads MotifID, PractitionerID, RoomID
 * and Duration from it when handling the event. Choosing a motif overwrites the typed duration
 * with the motif's Tag when that Tag is a whole number. The lists are loaded once in the
 * constructor, for the current practitioner's agency and the current language.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter;
using P7DataCenter.CustomClasses;

namespace PodosatControls.SecondaryControls.Agenda
{
    /// <summary>
    /// The agenda's search of free slots: a motif (which gives its duration), a practitioner, a room
    /// and a duration in minutes. Searching raises Triggered; closing raises Closed and takes the
    /// finder out of its panel.
    /// </summary>
    public class SlotFinder : UserControl
    {
        public delegate void SlotFinderEventHandler(Object sender);
        public event SlotFinderEventHandler Triggered;
        public event SlotFinderEventHandler Closed;

        /// <summary>
        /// The motif and practitioner lists use Display for the shown text and Value for
        /// SelectedValue; the room list sets neither and is read through its CaptionVM item.
        /// </summary>
        private readonly ComboBox cmbMotif = new ComboBox { Name = "cmbMotif", DisplayMemberPath = "Display", SelectedValuePath = "Value", Margin = new Thickness(0, 0, 0, 5) };
        private readonly ComboBox cmbPractitioner = new ComboBox { Name = "cmbPractitioner", DisplayMemberPath = "Display", SelectedValuePath = "Value", Margin = new Thickness(0, 0, 0, 5) };
        private readonly ComboBox cmbRoom = new ComboBox { Name = "cmbRoom", Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox txtDuration = new TextBox { Name = "txtDuration", Text = "30", Margin = new Thickness(0, 0, 0, 5) };

        /// <summary>
        /// Each returns null when nothing is chosen, and RoomID is also null when the selected room
        /// is not a CaptionVM.
        /// </summary>
        public string MotifID => cmbMotif.SelectedValue as string;
        public string PractitionerID => cmbPractitioner.SelectedValue as string;
        public string RoomID => (cmbRoom.SelectedItem as CaptionVM)?.Code;

        /// <summary>The duration typed, in minutes; 0 where it is no whole number.</summary>
        public int Duration => int.TryParse(txtDuration.Text, out int minutes) ? minutes : 0;

        public SlotFinder()
        {
            Background = Brushes.White;
            cmbMotif.ItemsSource = PodosatDataProvider.GetAppoinmentTypes(Tools.CurrentLanguage);
            cmbMotif.SelectionChanged += (s, e) =>
            {
                // Any whole-number Tag is copied, including 0 or a negative value, so a motif
                // tagged 0 sets the duration to 0.
                if (cmbMotif.SelectedItem is CustomItem motif && int.TryParse(motif.Tag, out int minutes)) txtDuration.Text = minutes.ToString();
            };
            cmbPractitioner.ItemsSource = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat?.Prac_AgencyID, Tools.CurrentLanguage);
            // Preselects the logged-in practitioner; with none, the list starts with no selection.
            cmbPractitioner.SelectedValue = Tools.CurrentPrat?.Prac_ID;
            MultiLanguageHelper.FillCombobox(cmbRoom, "Appo_Room", "", true);
            Button btnSearchSlot = new Button { Name = "btnSearchSlot", Content = "Rechercher", Margin = new Thickness(2) };
            Button btnCloseSlot = new Button { Name = "btnCloseSlot", Content = "Fermer", Margin = new Thickness(2) };
            btnSearchSlot.Click += (s, e) => Triggered?.Invoke(this);
            btnCloseSlot.Click += (s, e) =>
            {
                // Closed is raised while the finder is still in its parent. Removal only happens
                // when that parent is a Panel.
                Closed?.Invoke(this);
                (Parent as Panel)?.Children.Remove(this);
            };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnCloseSlot);
            buttons.Children.Add(btnSearchSlot);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Name = "tbSlotMotif", Text = "Motif" });
            panel.Children.Add(cmbMotif);
            panel.Children.Add(new TextBlock { Name = "tbSlotPractitioner", Text = "Praticien" });
            panel.Children.Add(cmbPractitioner);
            panel.Children.Add(new TextBlock { Name = "tbSlotRoom", Text = "Salle" });
            panel.Children.Add(cmbRoom);
            panel.Children.Add(new TextBlock { Name = "tbSlotDuration", Text = "Durée (min)" });
            panel.Children.Add(txtDuration);
            panel.Children.Add(buttons);
            Content = panel;
            MultiLanguageHelper.InitialiseUserInterface(panel, "SlotFinder");
        }
    }
}
