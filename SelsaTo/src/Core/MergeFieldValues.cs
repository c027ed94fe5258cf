using System;
using System.Collections.Generic;
using System.Reflection;
using P7DataCenter;

namespace SelsaTo.Core
{
    /// <summary>
    /// The values of a letter's merge fields (field code: the caption code of the field) for a patient, an appointment,
    /// the practitioner at work (Pract…) and the appointment's practitioner (PractOfRDV…): each code reads one column
    /// of its record (the patient's codes, such as gender, profession and sports, read their captions); dates are written
    /// dd/MM/yyyy. The data layer gives the rest (GetMergeFieldValues: cities of the practitioners, reminder date,
    /// prescribers, interrogatory answers INTER_&lt;header ID&gt;, exam remarks); "Date" is today. Codes without a
    /// value here, or whose record lacks the column, are empty.
    /// </summary>
    public static class MergeFieldValues
    {
        /// <summary>
        /// Picks which of Build's four arguments a code reads its column from.
        /// </summary>
        private enum Source { Patient, Appointment, Practitioner, AppointmentPractitioner }

        /// <summary>
        /// Key: the merge-field code. Column: a property name read by reflection. Renaming a
        /// property on a record class empties its field without any error. The plain Pract codes
        /// and the PractOfRDV codes read the same Prac_ columns from different records.
        /// </summary>
        private static readonly Dictionary<string, (Source source, string column)> Columns = new Dictionary<string, (Source, string)>
        {
            { "PatientFirstName", (Source.Patient, "Pati_FirstName") },
            { "PatientLastName", (Source.Patient, "Pati_LastName") },
            { "AssuredFirstName", (Source.Patient, "Pati_FirstNameIfDiff") },
            { "AssuredLastName", (Source.Patient, "Pati_LastNameIfDiff") },
            { "PatientGender", (Source.Patient, "Gender") },
            { "PatientAddress", (Source.Patient, "Pati_Address") },
            { "PatientPostCode", (Source.Patient, "Pati_PostCode") },
            { "PatientCity", (Source.Patient, "City_Name") },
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
            { "PatientProfession", (Source.Patient, "Profession") },
            { "PatientRemarque", (Source.Patient, "Pati_Remark") },
            { "PatientSport", (Source.Patient, "Sport1") },
            { "PatientSport2", (Source.Patient, "Sport2") },
            { "PractFirstName", (Source.Practitioner, "Prac_FirstName") },
            { "PractLastName", (Source.Practitioner, "Prac_LastName") },
            { "PractAddress1", (Source.Practitioner, "Prac_Address1") },
            { "PractAddress2", (Source.Practitioner, "Prac_Address2") },
            { "PractPostCode", (Source.Practitioner, "Prac_PostCode") },
            { "PractPhone", (Source.Practitioner, "Prac_PhoneNumber") },
            { "PractMobile", (Source.Practitioner, "Prac_MobileNumber") },
            { "PractFax", (Source.Practitioner, "Prac_Fax") },
            { "AgreementPract", (Source.Practitioner, "Prac_IDNumber") },
            { "PractOfRDVFirstName", (Source.AppointmentPractitioner, "Prac_FirstName") },
            { "PractOfRDVLastName", (Source.AppointmentPractitioner, "Prac_LastName") },
            { "PractOfRDVAddress1", (Source.AppointmentPractitioner, "Prac_Address1") },
            { "PractOfRDVAddress2", (Source.AppointmentPractitioner, "Prac_Address2") },
            { "PractOfRDVPostCode", (Source.AppointmentPractitioner, "Prac_PostCode") },
            { "PractOfRDVPhone", (Source.AppointmentPractitioner, "Prac_PhoneNumber") },
            { "PractOfRDVMobile", (Source.AppointmentPractitioner, "Prac_MobileNumber") },
            { "PractOfRDVFax", (Source.AppointmentPractitioner, "Prac_Fax") },
            { "AgreementPractOfRDV", (Source.AppointmentPractitioner, "Prac_IDNumber") },
        };

        /// <summary>
        /// Any record may be null, and its codes then map to empty strings. Data-layer values
        /// overwrite reflected ones with the same code. "Date" is written last, so nothing else can
        /// override today's date.
        /// </summary>
        public static Dictionary<string, string> Build(object patient, object appointment, object practitioner, object appointmentPractitioner, string language)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (var entry in Columns)
            {
                object record = entry.Value.source == Source.Patient ? patient
                    : entry.Value.source == Source.Appointment ? appointment
                    : entry.Value.source == Source.Practitioner ? practitioner : appointmentPractitioner;
                // Public instance property, exact name. A record without it gives null, which
                // Convert.ToString turns into an empty string.
                PropertyInfo column = record?.GetType().GetProperty(entry.Value.column);
                object value = column?.GetValue(record);
                // A nullable date that has a value boxes to DateTime, so it is formatted too. The
                // "/" in the pattern is the current culture's date separator. Numbers such as
                // weight use that culture's decimal mark.
                values[entry.Key] = value is DateTime date ? string.Format("{0:dd/MM/yyyy}", date) : Convert.ToString(value);
            }
            // The as-casts pass a null ID for a record of another type, though that record's
            // columns were still read above.
            foreach (var entry in PodosatDataProvider.GetMergeFieldValues((appointment as VAppointment)?.Appo_ID, (patient as Patient)?.Pati_ID,
                (practitioner as Practitioner)?.Prac_ID, (appointmentPractitioner as Practitioner)?.Prac_ID, language))
                values[entry.Key] = entry.Value;
            // DateTime.Today is the local calendar date with no time part.
            values["Date"] = string.Format("{0:dd/MM/yyyy}", DateTime.Today);
            return values;
        }
    }
}
