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
