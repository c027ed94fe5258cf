/*
 * Hosts the statistics views in brdContainer: each tab click replaces the container's child with a
 * newly built patients, consultations or revenue view. The constructor opens on the patients view
 * and shows the license banner when option 4 is unavailable.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using PodosatControls;
using IxneTo.Patients;
using System.Windows.Controls;

namespace IxneTo
{
    /// <summary>
    /// Gestion des onglets en couleur puis chargement des modules fils
    /// </summary>
    public partial class StatisticsMain
    {
        public StatisticsMain()
        {
            this.InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "StatisticsMain");

            // Calls the tab handler directly; the sender is not used.
            tab_Patients_Clicked(this.tab_Patients);

            if (!Tools.OptionAvailable(4))
            {
                this.grdLicenseInfo.Visibility = System.Windows.Visibility.Visible;
                this.tbLicenseInfo.Text = Tools.VersionMessage;
            }
            else
                this.grdLicenseInfo.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void tab_Patients_Clicked(object sender)
        {
            // A fresh control each click, so a view's filters and its Loaded setup start over
            // every time its tab is chosen.
            this.brdContainer.Child = new PatientsMain();
        }

        private void Tab_Consultations_Clicked(object sender)
        {
            this.brdContainer.Child = new Consultations();
        }

        private void Tab_Recettes_Clicked(object sender)
        {
            this.brdContainer.Child = new Recettes();
        }
    }
}
