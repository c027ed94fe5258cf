/*
 * Covers the FreeStep link. First, IniFileHelper must edit a Setup.ini file in place: it replaces
 * keys, appends new keys to their section and appends missing sections at the end. Second,
 * FreeStepSynchroniser must insert a local patient, report it as present, update it, and read its
 * copy back mapped to the local city and practitioner IDs. MakePatient stores the patient through
 * the context before each sync step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Npgsql;
using P7DataCenter;
using P7DataCenter.ExternalSynchronisers;
using PodosatControls.Helpers;
using Xunit;

namespace Tests
{
    public class Podosat7ExternFreeStepTests
    {
        /// <summary>
        /// Stores and returns a new patient; the city and practitioner IDs stay null when not
        /// given.
        /// </summary>
        private static Patient MakePatient(string cityID = null, string pracID = null)
        {
            Patient p = new Patient { Pati_ID = Guid.NewGuid().ToString(), Pati_FirstName = "Anne", Pati_LastName = "Durand", Pati_CityID = cityID, Pati_PracticionerID = pracID, Pati_Height = 170, Pati_Gender = "F" };
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Patient.Add(p);
                dc.SaveChanges();
            }
            return p;
        }

        [Fact]
        public void SetupIniGetsThePodosatSectionWithPicturesAndCmd()
        {
            string ini = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-Setup.ini");
            // The file holds three sections, so the expected output shows each write landing in
            // the right one.
            File.WriteAllLines(ini, new[] { "[General]", "Lang=FR", "", "[Podosat1234]", "Cmd=3", "", "[Other]", "Key=1" });
            try
            {
                IniFileHelper helper = new IniFileHelper(ini);
                // Pictures is a new key in an existing section. It goes after that section's last
                // key, before the blank line.
                helper.IniWriteValue("Podosat1234", "Pictures", "/data/Appointments/A1/FreeStep");
                // Cmd already exists, so its value is replaced in place, from 3 to 17.
                helper.IniWriteValue("Podosat1234", "Cmd", "17");
                // A section that is not in the file is appended at the end with its key, with no
                // blank line before it.
                helper.IniWriteValue("Podosat99", "Cmd", "17");

                Assert.Equal(new[] { "[General]", "Lang=FR", "", "[Podosat1234]", "Cmd=17", "Pictures=/data/Appointments/A1/FreeStep", "", "[Other]", "Key=1", "[Podosat99]", "Cmd=17" }, File.ReadAllLines(ini));
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(ini);
            }
        }

        [Fact]
        public void PatientIsInsertedIntoFreeStepThenUpdatedThere()
        {
            string cityID = Guid.NewGuid().ToString(), pracID = Guid.NewGuid().ToString();
            List<City> cities = new List<City> { new City { City_ID = cityID, City_Name = "Lyon" } };
            List<Practitioner> pracs = new List<Practitioner> { new Practitioner { Prac_ID = pracID, Prac_FullName = "Paul Petit" } };
            Patient p = MakePatient(cityID, pracID);
            FreeStepSynchroniser fss = new FreeStepSynchroniser(new Practitioner { Prac_ID = pracID });

            // IsInFreeStep answers with the strings "yes" and "no", not a bool.
            Assert.Equal("no", fss.IsInFreeStep(p.Pati_ID));
            Assert.True(fss.InsertIntoFreeStep(new List<Patient> { PodosatDataProvider.GetPatientByID(p.Pati_ID) }, cities, pracs));
            Assert.Equal("yes", fss.IsInFreeStep(p.Pati_ID));
            // FreeStep's number is kept on the patient: the launch passes it as /ID.
            int? fsID = PodosatDataProvider.GetPatientByID(p.Pati_ID).Pati_FreeStepID;
            Assert.NotNull(fsID);

            Patient changed = PodosatDataProvider.GetPatientByID(p.Pati_ID);
            changed.Pati_LastName = "Durand-Roy";
            Assert.True(fss.UpdateFreeStepPatients(new List<Patient> { changed }, cities, pracs));

            // The read takes no lists as arguments, so the cities and practitioners are set on the
            // synchroniser before GetFreeStepPatient maps them back.
            fss.cities = cities;
            fss.practitioners = pracs;
            Patient inFreeStep = fss.GetFreeStepPatient(p.Pati_ID).Single();
            Assert.Equal(fsID, inFreeStep.Pati_FreeStepID);
            Assert.Equal("Durand-Roy", inFreeStep.Pati_LastName);
            // The external copy is mapped back to the local city and practitioner IDs.
            Assert.Equal(cityID, inFreeStep.Pati_CityID);
            Assert.Equal(pracID, inFreeStep.Pati_PracticionerID);
        }
    }
}
