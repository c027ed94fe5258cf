/*
 * Drives the podograph acquisition calls of PodosatDataProvider against the shared test database:
 * each test inserts WorkshopAcquisitions rows, then reads them back by patient and source. Every
 * test makes a new Guid patient, so rows that other tests or earlier runs left behind never enter
 * the lists it checks. Database.Open().Dispose() runs first so the database name and schema are
 * set before the provider's static calls.
 */
using System;
using System.Linq;
using P7DataCenter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The podograph screen (ucMain, WPF) through its data calls: ValidateScan inserts the
    /// acquisition, LoadScans lists the patient's "Podograph" acquisitions, Pp_Deleted deletes one.
    /// </summary>
    public class Cadelio_PodographScannerTests
    {
        /// <summary>
        /// Each row gets a fresh Guid id, and its ObjectPath comes from the date as
        /// dd_MM_yyyy_HH_mm_ss: 2 March 2024 09:30 gives "/data/02_03_2024_09_30_00", the value the
        /// listing test checks.
        /// </summary>
        private static WorkshopAcquisitions Acquisition(string patientID, string source, DateTime date)
        {
            return new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_PatientID = patientID, Acq_AppointmentID = "appo", Acq_Source = source, Acq_ScanType = "2D", Acq_ObjectPath = "/data/" + date.ToString("dd_MM_yyyy_HH_mm_ss"), Acq_Title = "", Acq_Date = date };
        }

        [Fact]
        public void SavedScansAreListedForThePatientNewestFirst()
        {
            Database.Open().Dispose();
            string patient = Guid.NewGuid().ToString();
            WorkshopAcquisitions older = Acquisition(patient, "Podograph", new DateTime(2024, 3, 1, 10, 0, 0));
            WorkshopAcquisitions newer = Acquisition(patient, "Podograph", new DateTime(2024, 3, 2, 9, 30, 0));
            PodosatDataProvider.InsertWorkshopAcquisition(older);
            PodosatDataProvider.InsertWorkshopAcquisition(newer);
            // Another source of the same patient, and another patient's podograph, stay out.
            PodosatDataProvider.InsertWorkshopAcquisition(Acquisition(patient, "Visio", new DateTime(2024, 3, 3)));
            // A podograph of a new Guid patient is listed under that patient only.
            PodosatDataProvider.InsertWorkshopAcquisition(Acquisition(Guid.NewGuid().ToString(), "Podograph", new DateTime(2024, 3, 3)));

            // "FR" is the language argument; the source filter "Podograph" must match Acq_Source
            // exactly as inserted.
            var scans = PodosatDataProvider.GetWorkShopAcquisitionsBySource(patient, "FR", "Podograph");

            // Newest date first, and the Visio row and the other patient's row are absent.
            Assert.Equal(new[] { newer.Acq_ID, older.Acq_ID }, scans.Select(ro => ro.ID));
            Assert.Equal("/data/02_03_2024_09_30_00", scans[0].ObjectPath);
        }

        [Fact]
        public void DeletedScanLeavesTheListAndUnknownIDsChangeNothing()
        {
            Database.Open().Dispose();
            string patient = Guid.NewGuid().ToString();
            WorkshopAcquisitions kept = Acquisition(patient, "Podograph", new DateTime(2024, 4, 1));
            WorkshopAcquisitions deleted = Acquisition(patient, "Podograph", new DateTime(2024, 4, 2));
            PodosatDataProvider.InsertWorkshopAcquisition(kept);
            PodosatDataProvider.InsertWorkshopAcquisition(deleted);

            PodosatDataProvider.DeleteWorkshopAcquisition(deleted.Acq_ID);
            // Deleting an id that matches no row must neither throw nor remove anything, so the
            // kept scan stays listed.
            PodosatDataProvider.DeleteWorkshopAcquisition(Guid.NewGuid().ToString());

            Assert.Equal(new[] { kept.Acq_ID }, PodosatDataProvider.GetWorkShopAcquisitionsBySource(patient, "FR", "Podograph").Select(ro => ro.ID));
        }
    }
}
