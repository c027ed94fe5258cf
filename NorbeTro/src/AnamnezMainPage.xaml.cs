/*
 * Hosts the patient file pages: on load it shows the general-information tab and, when an admin
 * practitioner opens a patient created by a non-admin, reveals the validator panel filled with the
 * creator, updater and validator IDs. Menu clicks swap the one child of grdLayout for the chosen
 * tab. Validating saves the current practitioner as validator, and Next moves on to the next
 * consultation item.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Patient;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTro
{
    public partial class AnamnezMainPage : UserControl
    {

        public AnamnezMainPage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Default tab for first display; the menu handler clears and replaces it later.
            grdLayout.Children.Add(new PatientTab.GeneralInformations());
            ManageValidationRules();
        }

        private void ManageValidationRules()
        {
            var patient = P7DataCenter.PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            var creatorPrat = P7DataCenter.PodosatDataProvider.GetPractitionerByID(patient.Pati_CreatedBy);

            // Validator appears only for an admin viewer of a record whose creator does not have
            // the admin profile; every other case leaves it hidden.
            if (creatorPrat.Prac_ProfilID != Tools.AdminProfilID && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                // Only the bottom margin changes, to 65; left, top and right keep their current
                // values.
                grdLayout.Margin = new Thickness(grdLayout.Margin.Left, grdLayout.Margin.Top, grdLayout.Margin.Right, 65);
                cvValidator.Visibility = Visibility.Visible;

                cvValidator.CreatedUserID = patient.Pati_CreatedBy;
                cvValidator.UpdatedUserID = patient.Pati_UpdatedBy;
                cvValidator.ValidatedUserID = patient.Pati_ValidatedBy;
            }
        }

        private void cvValidator_Validated(object sender)
        {
            P7DataCenter.PodosatDataProvider.UpdatePatientValidationDate(Tools.CurrentPatient.Pati_ID, Tools.CurrentPrat.Prac_ID);
            // Updates the panel's displayed validator to match what was just saved.
            cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
        }

        private void cvValidator_Next(object sender)
        {
            Tools.NextConsultationItem();
        }

        private void mnMainMenu_MenuClick(object sender)
        {
            // Clearing first keeps exactly one tab; a name matching no case leaves the grid empty.
            grdLayout.Children.Clear();
            // Matching lowercases the menu item's Name, so casing in the markup does not matter.
            switch (((sender as PodosatControls.SecondaryControls.Examinations.MenuItem).Name).ToLower())
            {
                case "btninfo":
                    grdLayout.Children.Add(new PatientTab.GeneralInformations());
                    break;

                case "btnanamnez":
                    grdLayout.Children.Add(new PatientTab.ucAnamnesis());
                    break;

                case "btndivers":
                    grdLayout.Children.Add(new PatientTab.ucDivers());
                    break;

                case "btnmedicalteam":
                    grdLayout.Children.Add(new PatientTab.PatientMedicalTeam());
                    break;

                case "btndocuments":
                    grdLayout.Children.Add(new PelbeTix.DocumentManagerMainPage());
                    break;
            }
        }
    }
}
