using System.Linq;

namespace P7DataCenter
{
    /// <summary>The calls of the consultation tray (PodosatConsultations).</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>Frees every record (consultation, patient …) that the practitioner holds (see LockedBy).</summary>
        public static void ClearLockRecords(string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.LockRecord.RemoveRange(dc.LockRecord.Where(ro => ro.Lock_PractitionerID == practitionerID));
                dc.SaveChanges();
            }
        }
    }
}
