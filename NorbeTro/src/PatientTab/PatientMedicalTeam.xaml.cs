/*
 * Lists the current patient's medical team as one AddPrescriber row per member and saves the whole
 * team whenever a row raises its add or remove event. The consultation lock is read once in the
 * constructor and handed to every loaded row. When option 8 is missing, loading shows a license
 * notice and skips LoadTeam. Each save collects all rows, stores them with the main doctor's id,
 * and rebuilds the rows from the database.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;
using PodosatLogManager;

namespace NorbeTro.PatientTab
{
    /// <summary>
    /// Logique d'interaction pour PatientMedicalTeam.xaml
    /// </summary>
    public partial class PatientMedicalTeam : UserControl
    {
        public string LockedBy { get; set; }
        public PatientMedicalTeam()
        {
            InitializeComponent();
            // Read once, when the control is built; without a current appointment at that point
            // no lock is read.
            if (Tools.CurrentAppointment != null)
                this.LockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "EquipeMedicale");

            if (!Tools.OptionAvailable(8))
            {
                this.brdLicenseInfo.Visibility = System.Windows.Visibility.Visible;
                this.tbLicenseInfo1.Text = Tools.VersionMessage;
                return;
            }
                    
            this.LoadTeam();
        }

        /// <summary>
        /// Clears and rebuilds the rows from the stored team; Tools.CurrentPatient must be set,
        /// since its id is read directly.
        /// </summary>
        private void LoadTeam()
        {
            this.spMedicalMember.Children.Clear();

            foreach (P7DataCenter.Models.MedicalTeamVM md in PodosatDataProvider.GetMedicalTeamOfPatient(Tools.CurrentPatient.Pati_ID, Tools.CurrentLanguage))
            {
                PodosatControls.SecondaryControls.Prescriber.AddPrescriber apMember = new PodosatControls.SecondaryControls.Prescriber.AddPrescriber(md.PrescriptorID, md.TypeCode, md.MainDoctor);
                apMember.LockedBy = this.LockedBy;
                
                // Both events lead to SaveTeamMembers, so any add or remove resends the full team.
                apMember.AddPrescriberButtonClicked += new PodosatControls.SecondaryControls.Prescriber.AddPrescriber.AddPrescriberButtonClickedEventHandler(Presc_AddPrescriberButtonClicked);
                apMember.RemovePrescriberButtonClicked += new PodosatControls.SecondaryControls.Prescriber.AddPrescriber.RemovePrescriberButtonClickedEventHandler(Presc_RemovePrescriberButtonClicked);
                
                this.spMedicalMember.Children.Add(apMember);
            }

            if (!Tools.OptionAvailable(8)) return;
        }

        private void btnNewMedicalMember_Click(object sender, RoutedEventArgs e)
        {
            // Only one unsaved row may exist: while any row reports NewRelation, further clicks do
            // nothing, before any option or lock check runs.
            foreach (object item in this.spMedicalMember.Children)
            {
                if (item is PodosatControls.SecondaryControls.Prescriber.AddPrescriber && (item as PodosatControls.SecondaryControls.Prescriber.AddPrescriber).NewRelation)
                    return;
            }

            if (!Tools.OptionAvailable(8)) { Tools.ShowVersionMessageBox(); return; }

            if (!string.IsNullOrEmpty(this.LockedBy))
            {
                LogManager.TorravexMessageBox(this.LockedBy, Tools.ProductName, false);
                return;
            }

            if (Tools.CurrentPatient != null)
            {                
                // The blank row is created with no prescriber id or type and is not marked as main
                // doctor.
                PodosatControls.SecondaryControls.Prescriber.AddPrescriber apMember = new PodosatControls.SecondaryControls.Prescriber.AddPrescriber(null, null, false);
                
                apMember.AddPrescriberButtonClicked += new PodosatControls.SecondaryControls.Prescriber.AddPrescriber.AddPrescriberButtonClickedEventHandler(Presc_AddPrescriberButtonClicked);
                apMember.RemovePrescriberButtonClicked += new PodosatControls.SecondaryControls.Prescriber.AddPrescriber.RemovePrescriberButtonClickedEventHandler(Presc_RemovePrescriberButtonClicked);
                
                this.spMedicalMember.Children.Add(apMember);
            }

        }

        #region Events

        /// <summary>
        /// Both handlers ignore the sender; the team saved is whatever the panel's rows describe at
        /// that moment.
        /// </summary>
        private void Presc_RemovePrescriberButtonClicked(object sender)
        {
            this.SaveTeamMembers();
        }

        private void Presc_AddPrescriberButtonClicked(object sender)
        {
            this.SaveTeamMembers();           
        }

        #endregion



        /// <summary>
        /// Builds the full team from every AddPrescriber row, including an unsaved new one, and
        /// passes it to the data provider in one call.
        /// </summary>
        private void SaveTeamMembers()
        {
            List<VPrescriber> medicalTeam = new List<VPrescriber>();     
           
            // Stays empty when no row is flagged; if several are, the last flagged row wins, so
            // rows A (main), B, C (main) send C's Pres_ID.
            string mainDoctor = string.Empty;
   
            foreach (var item in this.spMedicalMember.Children)
            {
                if (item is PodosatControls.SecondaryControls.Prescriber.AddPrescriber)
                {

                	VPrescriber currentPrescriber = (item as PodosatControls.SecondaryControls.Prescriber.AddPrescriber).CurrentPrescriber;

                    if ((item as PodosatControls.SecondaryControls.Prescriber.AddPrescriber).MainDoctor)
                    {
                        mainDoctor = (item as PodosatControls.SecondaryControls.Prescriber.AddPrescriber).CurrentPrescriber.Pres_ID;
                    }

                    medicalTeam.Add(currentPrescriber);
                }
            }
            PodosatDataProvider.AssociatePrescribers(Tools.CurrentPatient.Pati_ID, medicalTeam, mainDoctor);

            // Reloading rebuilds every row from the stored team, so a freshly saved new row is
            // replaced by one made from stored data.
            this.LoadTeam();
        }
    }
}
