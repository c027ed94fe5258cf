/*
 * Lists the current agency's practitioners in a grid and opens one PractitionerEdit in the brdCrud
 * border, from the New button with an empty ID or from a double-clicked row with its Prac_ID;
 * Saved or Cancelled hides the editor, and only Saved reloads the grid.
 */
using P7DataCenter;
using PodosatControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoMex.Practitioner
{
    /// <summary>
    /// Interaction logic for PractitionerMainPage.xaml
    /// </summary>
    public partial class PractitionerMainPage : UserControl
    {
        public PractitionerMainPage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPractitioners();
        }

        private void LoadPractitioners()
        {
            // Tools.CurrentPrat is dereferenced here, so it has to be set before Loaded fires.
            grdPatients.ItemsSource = PodosatDataProvider.GetPractitionersForAdmin(Tools.CurrentPrat.Prac_AgencyID);
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Detaches any editor still shown before the new one takes its place.
            brdCrud.Child = null;
            var pe = new PractitionerEdit(string.Empty);
            pe.Saved += Pe_Saved;
            pe.Cancelled += Pe_Cancelled;
            brdCrud.Child = pe;
            brdCrud.Visibility = Visibility.Visible;
        }

        private void Pe_Cancelled(object sender)
        {
            brdCrud.Visibility = Visibility.Collapsed;
            // Drops the editor without reloading the grid.
            brdCrud.Child = null;
        }

        private void Pe_Saved(object sender)
        {
            brdCrud.Visibility = Visibility.Collapsed;
            brdCrud.Child = null;
            // Reloads so the grid reflects what the editor saved.
            LoadPractitioners();
        }

        private void grdPatients_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selected = grdPatients.SelectedItem as P7DataCenter.Practitioner;
            // With no row selected, or an item that is not a Practitioner, the cast yields null
            // and no editor opens.
            if (selected == null)
                return;
            brdCrud.Child = null;
            var pe = new PractitionerEdit(selected.Prac_ID);
            pe.Saved += Pe_Saved;
            pe.Cancelled += Pe_Cancelled;
            brdCrud.Child = pe;
            brdCrud.Visibility = Visibility.Visible;
        }
    }
}
