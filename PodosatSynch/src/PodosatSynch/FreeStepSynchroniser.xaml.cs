/*
 * Handles the button that copies patients from the external FreeStep source into the Podosat 7
 * store. The click builds an external synchroniser for the current practitioner, gives it the full
 * city and practitioner lists, fetches its patients, strips accents from their name fields,
 * inserts each one, and writes each new local id back to the external side. Two progress bars only
 * jump from empty to full, one after the fetch and one after the loop. Any exception stops the run
 * and is handed to the log manager instead of the success message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using P7DataCenter;
using PodosatLogManager;
using PodosatSynch;

namespace PodosatSynch
{
    /// <summary>
    /// Interaction logic for FreeStepSynchroniser.xaml
    /// </summary>
    public partial class FreeStepSynchroniser : UserControl
    {
        public Practitioner CurrentPrac { get; set; }

        /// <summary>
        /// The practitioner passed in is kept and handed to the external synchroniser on each
        /// click.
        /// </summary>
        public FreeStepSynchroniser(Practitioner _curentPrac)
        {
            InitializeComponent();
            this.CurrentPrac = _curentPrac;
        }

        private void btnSynchronise_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                prgPodosat7.Value = 0;
                prgPodosat6.Value = 0;

                var fr = new P7DataCenter.ExternalSynchronisers.FreeStepSynchroniser(CurrentPrac);
                // Cities and practitioners are set on the synchroniser before GetFreeStepPatients
                // runs, so they are in place when the fetch runs.
                fr.cities = P7DataCenter.PodosatDataProvider.GetAllCities();
                fr.practitioners = P7DataCenter.PodosatDataProvider.GetPractitionersRaw();

                List<Patient> pats = fr.GetFreeStepPatients();
                prgPodosat6.Value = prgPodosat6.Maximum;

                foreach (Patient p in pats)
                {
                    p.Pati_FirstName = PodosatControls.Tools.RemoveAccents(p.Pati_FirstName);
                    p.Pati_LastName = PodosatControls.Tools.RemoveAccents(p.Pati_LastName);
                    p.Pati_FullName = PodosatControls.Tools.RemoveAccents(p.Pati_FullName);
                    p.Pati_FirstNameIfDiff = PodosatControls.Tools.RemoveAccents(p.Pati_FirstNameIfDiff);
                    p.Pati_LastNameIfDiff = PodosatControls.Tools.RemoveAccents(p.Pati_LastNameIfDiff);
                    P7DataCenter.PodosatDataProvider.InsertSinglePatient(p);
                    // This runs after the insert, so it sends the Pati_ID value the patient holds
                    // once InsertSinglePatient has returned.
                    fr.UpateFreeStepPatientPodosat7ID(p.Pati_FreeStepID, p.Pati_ID);
                   
                }

                prgPodosat7.Value = prgPodosat7.Maximum;
                LogManager.TorravexMessageBox("Synchronisation réussie.", "", false);
            }
            catch (Exception ex)
            {
                // A failure partway through the loop skips the rest and the success message, and
                // no undo step runs for patients already inserted and updated.
                LogManager.ParseError(ex, "SynchroniseAllFreeStepPatients", true);
            }

        }
    }
}
