/*
 * Reads, adds and deletes WorkshopAcquisitions rows, each call on its own short-lived context. The
 * read returns only the ID and object path of each row. Nothing ties the calls together beyond the
 * shared connection string.
 */
using System.Collections.Generic;
using System.Linq;
using P7DataCenter.Models;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>The patient's acquisitions of one source (Podograph, Visio, …), newest first.</summary>
        public static List<AcquisitionVM> GetWorkShopAcquisitionsBySource(string patientID, string language, string source)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The filter and sort run in SQL. ToList then loads whole rows, and Select keeps
                // the ID and path in memory. An unknown patient or source gives an empty list.
                return dc.WorkshopAcquisitions.Where(ro => ro.Acq_PatientID == patientID && ro.Acq_Source == source)
                    .OrderByDescending(ro => ro.Acq_Date).ToList()
                    .Select(ro => new AcquisitionVM { ID = ro.Acq_ID, ObjectPath = ro.Acq_ObjectPath }).ToList();
            }
        }

        public static void InsertWorkshopAcquisition(WorkshopAcquisitions acquisition)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.WorkshopAcquisitions.Add(acquisition);
                // The caller's object is saved with whatever values it carries; the context that
                // tracked it is disposed right after.
                dc.SaveChanges();
            }
        }

        /// <summary>Deletes the acquisition's record (its files stay where they are).</summary>
        public static void DeleteWorkshopAcquisition(string acquisitionID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopAcquisitions acquisition = dc.WorkshopAcquisitions.FirstOrDefault(ro => ro.Acq_ID == acquisitionID);
                // An unknown ID returns quietly and changes nothing.
                if (acquisition == null) return;
                dc.WorkshopAcquisitions.Remove(acquisition);
                dc.SaveChanges();
            }
        }
    }
}
