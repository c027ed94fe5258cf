using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelsaTo.Core
{
    /// <summary>
    /// The values of a letter's merge fields (field code: the caption code of the field) for a patient, an appointment,
    /// the practitioner at work (Pract…) and the appointment's practitioner (PractOfRDV…): each code reads one column
    /// of its record; dates are written dd/MM/yyyy. Codes without a column here, or whose record lacks the column, are empty.
    /// </summary>
    public static class MergeFieldValues
    {
        private enum Source { Patient, Appointment, Practitioner, AppointmentPractitioner }

        private static readonly Dictionary<string, (Source source, string column)> Columns = new Dictionary<string, (Source, string)>
        {
            { "PatientFirstName", (Source.Patient, "Pati_FirstName") },
            { "PatientLastName", (Source.Patient, "Pati_LastName") },
            { "AssuredFirstName", (Source.Patient, "Pati_FirstNameIfDiff") },
            { "AssuredLastName", (Source.Patient, "Pati_LastNameIfDiff") },
            { "PatientGender", (Source.Patient, "Pati_Gender") },
            { "PatientAddress", (Source.Patient, "Pati_Address") },
            { "PatientPostCode", (Source.Patient, "Pati_PostCode") },
            { "PatientBirthDate", (Source.Patient, "Pati_BirthDate") },
            { "PatientReminder", (Source.Patient, "Pati_RemindNote") },
            { "PatientRDVDate", (Source.Appointment, "Appo_StartDate") },
            { "PatientEmail", (Source.Patient, "Pati_MailAddress") },
            { "PatientPhone", (Source.Patient, "Pati_PhoneNumber") },
            { "PatientMobile", (Source.Patient, "Pati_MobileNumber") },
            { "PatientSocialSecurityNumber", (Source.Patient, "Pati_SecurityNumber") },
            { "PatientWeight", (Source.Patient, "Pati_Weight") },
            { "PatientHeight", (Source.Patient, "Pati_Height") },
            { "PatientShoeSize", (Source.Patient, "Pati_FootSize") },
            { "PatientProfession", (Source.Patient, "Pati_Profession") },
            { "PatientRemarque", (Source.Patient, "Pati_Remark") },
            { "PatientSport", (Source.Patient, "Pati_Sport1") },
            { "PatientSport2", (Source.Patient, "Pati_Sport2") },
            { "PractFirstName", (Source.Practitioner, "Prac_FirstName") },
            { "PractLastName", (Source.Practitioner, "Prac_LastName") },
            { "PractOfRDVFirstName", (Source.AppointmentPractitioner, "Prac_FirstName") },
            { "PractOfRDVLastName", (Source.AppointmentPractitioner, "Prac_LastName") },
        };

        public static Dictionary<string, string> Build(object patient, object appointment, object practitioner, object appointmentPractitioner)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (var entry in Columns)
            {
                object record = entry.Value.source == Source.Patient ? patient
                    : entry.Value.source == Source.Appointment ? appointment
                    : entry.Value.source == Source.Practitioner ? practitioner : appointmentPractitioner;
                PropertyInfo column = record?.GetType().GetProperty(entry.Value.column);
                object value = column?.GetValue(record);
                values[entry.Key] = value is DateTime date ? string.Format("{0:dd/MM/yyyy}", date) : Convert.ToString(value);
            }
            return values;
        }
    }
}
