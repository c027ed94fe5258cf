/*
 * Hosts the patient statistics views and shows one chart control at a time inside grdNavigation.
 * Each button handler first checks that the GestionListes module option is available and, only if
 * it is, swaps the grid's content for a newly built chart control. On load the age pyramid is
 * added, so it is the view shown first.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Statistics;
using System.Windows;
using System.Windows.Controls;


namespace IxneTo.Patients
{
    public partial class PatientsMain : UserControl
    {
        public PatientsMain()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the named elements under Layoutroot exist
            // only once it has built the XAML tree; the key selects this view's translated texts.
            MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "StatisticsPatientsMain");
        }

        private void btnAge_Click(object sender)
        {

            // If the option is unavailable the handler returns at once, so the chart already on
            // screen stays as it is.
            if (!Tools.OptionAvailable(Tools.ModuleNumber.GestionListes))
            {
                return;
            }

            // Clearing before adding keeps exactly one chart in the grid; each click builds a
            // fresh control, whose own Loaded handler then loads its data again.
            this.grdNavigation.Children.Clear();
            this.grdNavigation.Children.Add(new ucPyramide());
        }

        private void btnGender_Click(object sender)
        {

            if (!Tools.OptionAvailable(Tools.ModuleNumber.GestionListes))
            {
                return;
            }

            this.grdNavigation.Children.Clear();
            this.grdNavigation.Children.Add(new ucByGender());
        }

        private void btnMotif_Click(object sender)
        {
            if (!Tools.OptionAvailable(Tools.ModuleNumber.GestionListes))
            {
                return;
            }

            this.grdNavigation.Children.Clear();
            this.grdNavigation.Children.Add(new ucByConsultationType());
        }

        private void btnPathologie_Click(object sender)
        {
            if (!Tools.OptionAvailable(Tools.ModuleNumber.GestionListes))
            {
                return;
            }

            this.grdNavigation.Children.Clear();
            this.grdNavigation.Children.Add(new ucByPathology());
        }

        private void btnSecteur_Click(object sender)
        {
            if (!Tools.OptionAvailable(Tools.ModuleNumber.GestionListes))
            {
                return;
            }

            this.grdNavigation.Children.Clear();
            this.grdNavigation.Children.Add(new ucByRegion());
        }

        private void btnSentBy_Click(object sender)
        {
            if (!Tools.OptionAvailable(Tools.ModuleNumber.GestionListes))
            {
                return;
            }

            this.grdNavigation.Children.Clear();
            this.grdNavigation.Children.Add(new ucBySenderPractitioner());
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Adds the age pyramid without clearing the grid and without the module check that the
            // age button applies.
            this.grdNavigation.Children.Add(new ucPyramide());
        }
    }
}
