using System;
using System.Collections.Generic;
using System.Linq;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        public static Patient GetPatientByID(string id)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Patient.FirstOrDefault(ro => ro.Pati_ID == id);
            }
        }

        /// <summary>Writes the patient's record: an update of the row with its ID, or a new row (language and flag: the callers' form; the record is written alike).</summary>
        public static void SavePatient(Patient patient, string language, bool flag = true)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Patient stored = dc.Patient.FirstOrDefault(ro => ro.Pati_ID == patient.Pati_ID);
                if (stored == null)
                {
                    dc.Patient.Add(patient);
                }
                else
                {
                    dc.Entry(stored).CurrentValues.SetValues(patient);
                }
                dc.SaveChanges();
            }
        }

        public static List<City> GetAllCities()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.City.OrderBy(ro => ro.City_Name).ToList();
            }
        }

        /// <summary>Every practitioner's record as stored, the deleted ones too.</summary>
        public static List<Practitioner> GetPractitionersRaw()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Practitioner.ToList();
            }
        }

        /// <summary>The parameter of the name stored under the profile (a profile, a practitioner, a machine name …); null where there is none.</summary>
        public static Parameter GetParameterByProfil(string profilID, string name)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Parameter.FirstOrDefault(ro => ro.Param_ProfilID == profilID && ro.Param_Name == name);
            }
        }

        /// <summary>Sets the value of the parameter stored under the same profile and name, or adds the parameter.</summary>
        public static void InsertOrUpdateParameter(Parameter parameter, string userID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Parameter stored = dc.Parameter.FirstOrDefault(ro => ro.Param_ProfilID == parameter.Param_ProfilID && ro.Param_Name == parameter.Param_Name);
                if (stored == null)
                {
                    parameter.Param_ID = parameter.Param_ID ?? Guid.NewGuid().ToString();
                    parameter.Param_CreatedBy = parameter.Param_CreatedBy ?? userID;
                    parameter.Param_CreatedDate = parameter.Param_CreatedDate ?? DateTime.Now;
                    dc.Parameter.Add(parameter);
                }
                else
                {
                    stored.Param_Value = parameter.Param_Value;
                    stored.Param_UpdatedBy = userID;
                    stored.Param_UpdatedDate = DateTime.Now;
                }
                dc.SaveChanges();
            }
        }
    }
}
