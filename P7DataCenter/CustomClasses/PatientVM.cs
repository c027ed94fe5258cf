using System;

namespace P7DataCenter.CustomClasses
{
    /// <summary>The patient at work as the screens show it (Tools.CurrentPatient).</summary>
    public class PatientVM
    {
        public PatientVM()
        {
        }

        public PatientVM(string gender, int shoeSize)
        {
            Gender = gender;
            ShoeSize = shoeSize;
        }

        public string Gender { get; set; }
        public int ShoeSize { get; set; }
        public string Pati_ID { get; set; }
        public string Pati_FirstName { get; set; }
        public string Pati_LastName { get; set; }
        public DateTime? Pati_BirthDate { get; set; }
        public string FullName => Pati_FirstName + " " + Pati_LastName;
        /// <summary>The text of a search list: the name and the birth date.</summary>
        public string Display => FullName + " " + BirthDateString;
        public string BirthDateString => Pati_BirthDate?.ToString("dd/MM/yyyy") ?? "";
    }
}
