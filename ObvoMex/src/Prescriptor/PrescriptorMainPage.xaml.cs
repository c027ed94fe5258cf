/*
 * Lists the prescribers of the current practitioner's agency in a grid and hosts an editor in a
 * border panel for creating or editing one. The New button and a grid double-click each build a
 * fresh editor, wire its save and cancel events, and show the panel. Save or cancel hides and
 * empties the panel, and save also reloads the grid.
 */
using P7DataCenter;
using PodosatControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoMex.Prescriptor
{
    public partial class PrescriptorMainPage : UserControl
    {
        public PrescriptorMainPage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPrescribers();
        }

        private void LoadPrescribers()
        {
            // The list is filtered by the current practitioner's agency ID, and this runs both on
            // load and after each save.
            grdPatients.ItemsSource = PodosatDataProvider.GetPrescribersForAdmin(Tools.CurrentPrat.Prac_AgencyID);
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            brdCrud.Child = null; // Remove previous

            // An empty ID opens the editor for a new prescriber, while the double-click path
            // passes the selected row's ID instead.
            PrescriberEdit pe = new PrescriberEdit(string.Empty);
            pe.Saved += new PrescriberEdit.SavedEventHandler(Pe_Saved);
            pe.Cancelled += new PrescriberEdit.CancelledEventHandler(Pe_Cancelled);

            brdCrud.Child = pe;
            brdCrud.Visibility = Visibility.Visible;
        }

        private void Pe_Cancelled(object sender)
        {
            brdCrud.Visibility = Visibility.Collapsed;
            brdCrud.Child = null;
        }

        private void Pe_Saved(object sender)
        {
            brdCrud.Visibility = Visibility.Collapsed;
            brdCrud.Child = null;
            // Reloading makes the grid show the record that was just saved.
            LoadPrescribers();
        }

        private void grdPatients_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Prescriber selected = grdPatients.SelectedItem as Prescriber;
            // With no Prescriber selected, the double-click opens nothing.
            if (selected == null)
                return;

            brdCrud.Child = null; // Remove previous

            PrescriberEdit pe = new PrescriberEdit(selected.Pres_ID);
            pe.Saved += new PrescriberEdit.SavedEventHandler(Pe_Saved);
            pe.Cancelled += new PrescriberEdit.CancelledEventHandler(Pe_Cancelled);

            brdCrud.Child = pe;
            brdCrud.Visibility = Visibility.Visible;
        }
    }
}
