using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter.CustomClasses;
using P7DataCenter.Models;

namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>The consultations (appointments not deleted) from the date on, latest first, with their patient.</summary>
        public static List<ImpressionConsultationVM> GetConsultationsFrom(DateTime date)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                var rows = (from a in dc.Appointment
                            join p in dc.Patient on a.Appo_PatientID equals p.Pati_ID
                            join t in dc.AppointmentType on a.Appo_TypeID equals t.Apty_ID into types
                            from t in types.DefaultIfEmpty()
                            where a.Appo_Deleted == null && p.Pati_Deleted == null && a.Appo_StartDate >= date
                            orderby a.Appo_StartDate descending
                            select new { a.Appo_ID, a.Appo_PatientID, a.Appo_StartDate, p.Pati_FullName, Motif = t.Apty_Label }).ToList();
                return rows.Select(ro =>
                {
                    string consultation = ro.Motif + " - " + string.Format("{0:dd/MM/yyyy HH:mm}", ro.Appo_StartDate);
                    return new ImpressionConsultationVM
                    {
                        AppointmentID = ro.Appo_ID,
                        PatientID = ro.Appo_PatientID,
                        StartDate = ro.Appo_StartDate,
                        Consultation = consultation,
                        Patient = ro.Pati_FullName,
                        SearchColumn = ro.Pati_FullName + " " + consultation
                    };
                }).ToList();
            }
        }

        /// <summary>The appointment with its patient's name and its reason (the label of its type); null where there is none.</summary>
        public static VAppointment GetVAppointmentByID(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Appointment appointment = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointmentID);
                if (appointment == null) return null;
                VAppointment view = CopyColumns(appointment, new VAppointment());
                view.Pati_FullName = dc.Patient.Where(ro => ro.Pati_ID == appointment.Appo_PatientID).Select(ro => ro.Pati_FullName).FirstOrDefault();
                view.Appo_Motif = dc.AppointmentType.Where(ro => ro.Apty_ID == appointment.Appo_TypeID).Select(ro => ro.Apty_Label).FirstOrDefault();
                return view;
            }
        }

        /// <summary>The patient's record as the screens show it; null where there is none.</summary>
        public static VPatient GetVPatientByID(string patientID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Patient patient = dc.Patient.FirstOrDefault(ro => ro.Pati_ID == patientID);
                return patient == null ? null : FillPatientView(CopyColumns(patient, new VPatient()), language);
            }
        }

        /// <summary>The captions of a family in their order, each with its text in the language.</summary>
        public static List<CaptionVM> GetCaptionsByFamily(string language, string family)
        {
            return GetCaptionsByFamily(family).Select(ro => new CaptionVM { Family = ro.Capt_Family, Code = ro.Capt_Code, Display = CaptionText(ro, language) ?? ro.Capt_Code }).ToList();
        }

        /// <summary>The interrogatory's questions of the agency, in their order.</summary>
        public static List<InterrogatoryHeader> GetInterrogatoryFields(string agencyID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.InterrogatoryHeader.Where(ro => ro.Inhe_AgencyID == agencyID && ro.Inhe_Deleted == null).OrderBy(ro => ro.Inhe_Order).ToList();
            }
        }

        /// <summary>
        /// The merge fields of a letter that read more than a column of the patient or of a practitioner: the city and
        /// the gender caption of the practitioner at work (PractCity, GenderPract) and of the appointment's (…OfRDV…), the
        /// date of the patient's next reminder, his first three prescribers (Dr1… to Dr3…, the referring doctor first),
        /// the appointment's interrogatory answers (INTER_&lt;header ID&gt;) and the remarks of its latest exam of each
        /// kind (EX_&lt;kind&gt;_Remarques). Dates are written dd/MM/yyyy; what has no data is empty.
        /// </summary>
        public static Dictionary<string, string> GetMergeFieldValues(string appointmentID, string patientID, string practitionerID, string appointmentPractitionerID, string language)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string Caption(string family, string code) => string.IsNullOrEmpty(code) ? "" : GetCaptionByFamilyAndCode(language, family, code);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                string CityName(string cityID) => cityID == null ? "" : dc.City.Where(ro => ro.City_ID == cityID).Select(ro => ro.City_Name).FirstOrDefault() ?? "";
                foreach (var (name, id) in new[] { ("Pract", practitionerID), ("PractOfRDV", appointmentPractitionerID) })
                {
                    Practitioner practitioner = dc.Practitioner.FirstOrDefault(ro => ro.Prac_ID == id);
                    values[name + "City"] = CityName(practitioner?.Prac_CityID);
                    values["Gender" + name] = Caption("Pati_Gender", practitioner?.Prac_Gender);
                }
                DateTime today = DateTime.Today;
                values["PatientRemindDate"] = string.Format("{0:dd/MM/yyyy}", dc.Reminder.Where(ro => ro.Remi_PatientID == patientID && ro.Remi_Date >= today).OrderBy(ro => ro.Remi_Date).Select(ro => ro.Remi_Date).FirstOrDefault());
                var team = (from pp in dc.PatientPrescriber
                            join p in dc.Prescriber on pp.Papr_PrescriberID equals p.Pres_ID
                            where pp.Papr_PatientID == patientID
                            select new { p, pp.Papr_MainDoctor }).ToList();
                List<Prescriber> prescribers = team.OrderByDescending(ro => ro.Papr_MainDoctor == true).ThenBy(ro => ro.p.Pres_FullName).Select(ro => ro.p).ToList();
                for (int i = 0; i < 3; i++)
                {
                    Prescriber prescriber = i < prescribers.Count ? prescribers[i] : null;
                    string dr = "Dr" + (i + 1);
                    values[dr + "FullName"] = prescriber?.Pres_FullName ?? "";
                    values[dr + "Address1"] = prescriber?.Pres_Address1 ?? "";
                    values[dr + "PostCode"] = prescriber?.Pres_PostCode ?? "";
                    values[dr + "City"] = CityName(prescriber?.Pres_CityID);
                    values[dr + "Gender"] = Caption("Prac_Title", prescriber?.Pres_Title);
                    values[dr + "Agreemenet"] = prescriber?.Pres_IDNumber ?? "";
                }
                foreach (Interrogatory answer in dc.Interrogatory.Where(ro => ro.Inter_AppointmentID == appointmentID).ToList())
                    values["INTER_" + answer.Inter_HeaderID] = answer.Inter_Comment ?? "";
            }
            EX_Body body = GetBodyExamByID(GetLastBodyExam(appointmentID));
            values["EX_MARCHE_Remarques"] = GetMarcheExamByID(GetLastWalkingExam(appointmentID))?.Remarques ?? "";
            values["EX_CHAUSSURE_Remarques"] = GetShoeExamByID(GetLastShoeExam(appointmentID))?.Exsh_Notes ?? "";
            values["EX_FACE_Remarques"] = body?.Exbo_Remarques_Front ?? "";
            values["EX_DOS_Remarques"] = body?.Exbo_Remarques_Back ?? "";
            values["EX_FILAPLOMB_Remarques"] = GetPlumbLineExamByID(GetLastPlumbLineExam(appointmentID))?.Expl_Remarques ?? "";
            values["EX_PODOSCOPIQUE_Remarques"] = GetPodoscopyExamByID(GetLastPodoscopyExam(appointmentID))?.Expo_Remarques ?? "";
            values["EX_PEDICURIE_Remarques"] = GetPedicurieExamByID(GetLastPedicurieExam(appointmentID))?.Exsp_Notes ?? "";
            return values;
        }

        /// <summary>Copies each column of the record into the property of the same name and type of the view.</summary>
        private static T CopyColumns<T>(object record, T view)
        {
            foreach (var column in record.GetType().GetProperties())
            {
                var target = typeof(T).GetProperty(column.Name);
                if (target != null && target.CanWrite && target.PropertyType == column.PropertyType)
                    target.SetValue(view, column.GetValue(record));
            }
            return view;
        }
    }
}
