using System.Collections.Generic;
using System.Linq;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>The acquisition of the ID, or null.</summary>
        public static WorkshopAcquisitions GetWorkshopAcquisitionByID(string acquisitionID)
        {
            return GetAcquisitionByID(acquisitionID);
        }

        /// <summary>The template scale rates of every shoe size.</summary>
        public static List<TemplateDimensionCoeficients> GetTemplateCoeficients()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.TemplateDimensionCoeficients.OrderBy(ro => ro.Coef_Size).ToList();
            }
        }
    }
}
