namespace P7DataCenter
{
    public static partial class PodosatDataProvider
    {
        /// <summary>Adds the patient as a new row; its Pati_ID is given one where it has none.</summary>
        public static void InsertSinglePatient(Patient patient)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                patient.Pati_ID = patient.Pati_ID ?? System.Guid.NewGuid().ToString();
                dc.Patient.Add(patient);
                dc.SaveChanges();
            }
        }
    }
}
