using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter.CustomClasses;
using P7DataCenter.Filters;
using P7DataCenter.Models;

namespace P7DataCenter
{
    /// <summary>The patient's file: patient, appointments, events, pathologies, medical team, reminders, rights and locks.</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>Fills the view columns of a patient read for a language: the captions of its codes and its city's name.</summary>
        private static VPatient FillPatientView(VPatient view, string language)
        {
            string Caption(string family, string code) => string.IsNullOrEmpty(code) ? "" : GetCaptionByFamilyAndCode(language, family, code);
            view.Gender = Caption("Pati_Gender", view.Pati_Gender);
            view.Title = Caption("Pati_Title", view.Pati_Title);
            view.Country = Caption("Country", view.Pati_CountryCode);
            view.PatientReason = Caption("Pati_Reason", view.Pati_Reason);
            view.PatientStatus = Caption("Pati_Status", view.Pati_Status);
            view.Profession = Caption("Pati_Profession", view.Pati_Profession);
            view.Sport1 = Caption("Pati_Sport", view.Pati_Sport1);
            view.Sport2 = Caption("Pati_Sport", view.Pati_Sport2);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                view.City_Name = dc.City.Where(ro => ro.City_ID == view.Pati_CityID).Select(ro => ro.City_Name).FirstOrDefault();
            }
            return view;
        }

        /// <summary>Marks the patient deleted (the record stays, as the lists leave deleted patients out).</summary>
        public static void DeletePatient(string patientID, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Patient patient = dc.Patient.First(ro => ro.Pati_ID == patientID);
                patient.Pati_Deleted = DateTime.Now;
                patient.Pati_UpdatedBy = practitionerID;
                patient.Pati_UpdatedDate = DateTime.Now;
                dc.SaveChanges();
            }
        }

        /// <summary>Records that the practitioner validated the patient's record now.</summary>
        public static void UpdatePatientValidationDate(string patientID, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Patient patient = dc.Patient.First(ro => ro.Pati_ID == patientID);
                patient.Pati_ValidatedBy = practitionerID;
                patient.Pati_ValidatedDate = DateTime.Now;
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// The message naming the practitioner who holds the record (type "consultation", "patient" …) when
        /// another than this practitioner holds it; empty when the record is free or held by this practitioner.
        /// </summary>
        public static string LockedBy(string practitionerID, string type, string objectID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                LockRecord record = dc.LockRecord.FirstOrDefault(ro => ro.Lock_Type == type && ro.Lock_ObjectID == objectID && ro.Lock_PractitionerID != practitionerID);
                if (record == null) return "";
                Practitioner holder = dc.Practitioner.FirstOrDefault(ro => ro.Prac_ID == record.Lock_PractitionerID);
                return GetCaptionByFamilyAndCode(language, "messages", "locked-by") + " " + (holder == null ? record.Lock_PractitionerID : holder.Prac_FullName);
            }
        }

        /// <summary>The rights of the profile on the fields and sections of the patient's file.</summary>
        public static List<ProfilFieldConfiguration> GetProfilRights(string profilID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.ProfilFieldConfiguration.Where(ro => ro.Conf_ProfilID == profilID).ToList();
            }
        }

        #region Appointments

        /// <summary>The appointments of the filter's patient, the latest first, with their reason and practitioner.</summary>
        public static List<AppointmentVM> GetAppointments(AppointmentFilter filter)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return (from a in dc.Appointment
                        where a.Appo_PatientID == filter.PatientId && a.Appo_Deleted == null
                        orderby a.Appo_StartDate descending
                        select new AppointmentVM
                        {
                            Appo_ID = a.Appo_ID,
                            Appo_StartDate = a.Appo_StartDate,
                            Appo_Subject = a.Appo_Subject,
                            Appo_Motif = dc.AppointmentType.Where(ro => ro.Apty_ID == a.Appo_TypeID).Select(ro => ro.Apty_Label).FirstOrDefault(),
                            Practitioner = dc.Practitioner.Where(ro => ro.Prac_ID == a.Appo_PracticionnerID).Select(ro => ro.Prac_FullName).FirstOrDefault()
                        }).ToList();
            }
        }

        /// <summary>Writes the appointment (a new row, or the row of its ID): "success", else the error's message.</summary>
        public static string SaveAppointment(Appointment appointment, string language)
        {
            try
            {
                using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
                {
                    Appointment stored = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointment.Appo_ID);
                    if (stored == null)
                        dc.Appointment.Add(appointment);
                    else
                        dc.Entry(stored).CurrentValues.SetValues(appointment);
                    dc.SaveChanges();
                }
                return "success";
            }
            catch (Exception ex)
            {
                return GetCaptionByFamilyAndCode(language, "messages", "save-error") + " " + (ex.InnerException ?? ex).Message;
            }
        }

        /// <summary>Marks the appointment deleted; nothing where none is given.</summary>
        public static void DeleteAppointment(Appointment appointment, string language)
        {
            if (appointment == null) return;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Appointment stored = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointment.Appo_ID);
                if (stored == null) return;
                stored.Appo_Deleted = DateTime.Now;
                dc.SaveChanges();
            }
        }

        #endregion

        #region Patient's file

        public static List<Pathology> GetPathologiesOfPatient(string patientID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return (from pp in dc.PatientPathology
                        join p in dc.Pathology on pp.Papa_PathologyID equals p.Path_ID
                        where pp.Papa_PatientID == patientID
                        select p).ToList();
            }
        }

        /// <summary>Makes the pathologies the patient's whole list (each once).</summary>
        public static void AssociatePathologies(string patientID, List<string> pathologyIDs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.PatientPathology.RemoveRange(dc.PatientPathology.Where(ro => ro.Papa_PatientID == patientID));
                foreach (string id in pathologyIDs.Distinct())
                {
                    dc.PatientPathology.Add(new PatientPathology { Papa_ID = Guid.NewGuid().ToString(), Papa_PatientID = patientID, Papa_PathologyID = id });
                }
                dc.SaveChanges();
            }
        }

        /// <summary>The patient's medical team: each prescriber with his role (caption of family "Prescriber_Type") and whether he is the referring doctor.</summary>
        public static List<MedicalTeamVM> GetMedicalTeamOfPatient(string patientID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<MedicalTeamVM> team = (from pp in dc.PatientPrescriber
                                            join p in dc.Prescriber on pp.Papr_PrescriberID equals p.Pres_ID
                                            where pp.Papr_PatientID == patientID
                                            orderby p.Pres_FullName
                                            select new MedicalTeamVM { PrescriptorID = p.Pres_ID, FullName = p.Pres_FullName, TypeCode = pp.Papr_TypeCode, MainDoctor = pp.Papr_MainDoctor == true }).ToList();
                foreach (MedicalTeamVM member in team.Where(ro => !string.IsNullOrEmpty(ro.TypeCode)))
                {
                    member.Type = GetCaptionByFamilyAndCode(language, "Prescriber_Type", member.TypeCode);
                }
                return team;
            }
        }

        /// <summary>Makes the prescribers the patient's whole medical team; the one of ID mainDoctor is the referring doctor. Rows without a prescriber are left out.</summary>
        public static void AssociatePrescribers(string patientID, List<VPrescriber> team, string mainDoctor)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.PatientPrescriber.RemoveRange(dc.PatientPrescriber.Where(ro => ro.Papr_PatientID == patientID));
                foreach (VPrescriber member in team.Where(ro => ro != null && !string.IsNullOrEmpty(ro.Pres_ID)))
                {
                    dc.PatientPrescriber.Add(new PatientPrescriber { Papr_ID = Guid.NewGuid().ToString(), Papr_PatientID = patientID, Papr_PrescriberID = member.Pres_ID, Papr_TypeCode = member.TypeCode, Papr_MainDoctor = member.Pres_ID == mainDoctor });
                }
                dc.SaveChanges();
            }
        }

        public static List<PatientTemplate> GetAssociatedTemplates(string patientID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.PatientTemplate.Where(ro => ro.Pate_PatientID == patientID).ToList();
            }
        }

        /// <summary>The patient's reminders, the earliest first.</summary>
        public static List<Reminder> GetRemindersOfPatient(string patientID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Reminder.Where(ro => ro.Remi_PatientID == patientID).OrderBy(ro => ro.Remi_Date).ToList();
            }
        }

        /// <summary>Stores a new reminder of the patient, made by the practitioner.</summary>
        public static void AddReminderToPatient(Reminder reminder, string patientID, string practitionerID)
        {
            reminder.Remi_ID = reminder.Remi_ID ?? Guid.NewGuid().ToString();
            reminder.Remi_PatientID = patientID;
            reminder.Remi_PractitionerID = reminder.Remi_PractitionerID ?? practitionerID;
            reminder.Remi_CreatedBy = practitionerID;
            reminder.Remi_CreatedDate = DateTime.Now;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Reminder.Add(reminder);
                dc.SaveChanges();
            }
        }

        /// <summary>Stores a new event; it gets its ID here where it has none.</summary>
        public static void InsertEvent(PatientEvents patientEvent)
        {
            patientEvent.Event_ID = patientEvent.Event_ID ?? Guid.NewGuid().ToString();
            patientEvent.Event_CreatedDate = patientEvent.Event_CreatedDate ?? DateTime.Now;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.PatientEvents.Add(patientEvent);
                dc.SaveChanges();
            }
        }

        public static void UpdateEvent(PatientEvents patientEvent)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                PatientEvents stored = dc.PatientEvents.First(ro => ro.Event_ID == patientEvent.Event_ID);
                dc.Entry(stored).CurrentValues.SetValues(patientEvent);
                dc.SaveChanges();
            }
        }

        public static PatientEvents GetEventByID(string eventID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.PatientEvents.FirstOrDefault(ro => ro.Event_ID == eventID);
            }
        }

        #endregion

        #region Lists

        /// <summary>The cities whose post code starts with the text: name, ID and post code (Tag).</summary>
        public static List<CustomItem> GetCitiesByPostcode(string postCode)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.City.Where(ro => ro.City_PostCode.StartsWith(postCode)).OrderBy(ro => ro.City_Name)
                    .Select(ro => new CustomItem { Display = ro.City_Name, Value = ro.City_ID, Tag = ro.City_PostCode }).ToList();
            }
        }

        /// <summary>The cities whose name starts with the text, in any case: name, ID and post code (Tag).</summary>
        public static List<CustomItem> GetCitiesByName(string name)
        {
            string start = name.ToLower();
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.City.Where(ro => ro.City_Name.ToLower().StartsWith(start)).OrderBy(ro => ro.City_Name)
                    .Select(ro => new CustomItem { Display = ro.City_Name, Value = ro.City_ID, Tag = ro.City_PostCode }).ToList();
            }
        }

        /// <summary>The interrogatory's questions in their order, less those that the settings hid for the profile (a parameter of the profile named by the header's ID, "false").</summary>
        public static List<InterrogatoryHeader> GetInterrogatoryHeaders(string profilID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> hidden = dc.Parameter.Where(ro => ro.Param_ProfilID == profilID && ro.Param_Value.ToLower() == "false").Select(ro => ro.Param_Name).ToList();
                return GetAllInterrogatoryHeadersForPersonnalisation().Where(ro => !hidden.Contains(ro.Inhe_ID)).ToList();
            }
        }


        public static List<Pathology> GetAllPathologies()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Pathology.OrderBy(ro => ro.Path_Name).ToList();
            }
        }

        public static List<Prescriber> GetAllPrescribers()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Prescriber.OrderBy(ro => ro.Pres_FullName).ToList();
            }
        }

        public static void InsertCity(City city)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.City.Add(city);
                dc.SaveChanges();
            }
        }

        /// <summary>The patient's household: the other patients, not deleted, of the same address and post code; none where the address is empty.</summary>
        public static List<Patient> GetHouseholdOfPatient(string patientID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Patient patient = dc.Patient.FirstOrDefault(ro => ro.Pati_ID == patientID);
                if (patient == null || string.IsNullOrWhiteSpace(patient.Pati_Address)) return new List<Patient>();
                return dc.Patient.Where(ro => ro.Pati_ID != patientID && ro.Pati_Deleted == null && ro.Pati_Address == patient.Pati_Address && ro.Pati_PostCode == patient.Pati_PostCode)
                    .OrderBy(ro => ro.Pati_FullName).ToList();
            }
        }

        /// <summary>The answer given at the appointment under the interview's heading; null where none is.</summary>
        public static Interrogatory GetInterrogatoryAnswer(string appointmentID, string headerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Interrogatory.FirstOrDefault(ro => ro.Inter_AppointmentID == appointmentID && ro.Inter_HeaderID == headerID);
            }
        }

        /// <summary>Stores the answer given at the appointment under the heading (a new row, or the text of the one there).</summary>
        public static void SaveInterrogatoryAnswer(string appointmentID, string headerID, string comment, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Interrogatory answer = dc.Interrogatory.FirstOrDefault(ro => ro.Inter_AppointmentID == appointmentID && ro.Inter_HeaderID == headerID);
                if (answer == null)
                    dc.Interrogatory.Add(new Interrogatory { Inter_ID = Guid.NewGuid().ToString(), Inter_AppointmentID = appointmentID, Inter_HeaderID = headerID, Inter_Comment = comment, Inter_CreatedBy = practitionerID, Inter_CreatedDate = DateTime.Now });
                else
                    answer.Inter_Comment = comment;
                dc.SaveChanges();
            }
        }
        #endregion
    }
}
