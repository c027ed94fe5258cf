/*
 * Sets the title of one workshop acquisition, found by its ID, and saves it right away; an unknown
 * ID changes nothing.
 */
using System.Linq;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>Renames the acquisition.</summary>
        public static void UpdateWorkshopAcquisition(string acquisitionID, string title)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                WorkshopAcquisitions acquisition = dc.WorkshopAcquisitions.FirstOrDefault(ro => ro.Acq_ID == acquisitionID);
                // A missing acquisition returns quietly, so the caller gets no sign that nothing
                // was saved.
                if (acquisition == null) return;
                acquisition.Acq_Title = title;
                dc.SaveChanges();
            }
        }
    }
}
