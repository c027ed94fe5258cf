/*
 * Feeds the statistics queries of PodosatDataProvider with rows added through a Podosat7Entities
 * context, then checks the ChartObject or ActeListVM lists they return. Each test names its rows
 * with fresh ids or labels, or uses dates no other data uses (1950, ages over 140), and where
 * other rows could share a group it compares values read before and after. NewPatient only stages
 * a patient on the context; nothing reaches the database until the test's SaveChanges, so queries
 * must come after it. Most tests also add deleted patients or appointments to show that they are
 * left out of the counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter;
using P7DataCenter.Models;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The statistics screens (IxneTo) through the data calls they chart, on data each test makes.</summary>
    public class IxneToTests
    {
        /// <summary>
        /// A missing group counts as 0, so a group absent before the test and present after
        /// compares as a plain count.
        /// </summary>
        private static double ValueOf(List<ChartObject> chart, string text) => chart.FirstOrDefault(ro => ro.Text == text)?.Value ?? 0;

        /// <summary>
        /// The optional action sets fields before the patient is staged; the caller's SaveChanges
        /// stores it.
        /// </summary>
        private static Patient NewPatient(Podosat7Entities dc, Action<Patient> set = null)
        {
            Patient patient = new Patient { Pati_ID = NewID(), Pati_LastName = "Stat" };
            set?.Invoke(patient);
            dc.Patient.Add(patient);
            return patient;
        }

        [Fact]
        public void PatientsAreCountedByTenYearAgeGroup()
        {
            // Ages far beyond anyone else's data, so the groups change only by this test's patients.
            using (Podosat7Entities dc = Database.Open())
            {
                List<ChartObject> before = PodosatDataProvider.ReturnAgeStat();
                // Born exactly 150 years ago today, the second patient is 150 and joins the
                // 155-year-old in "150-159".
                NewPatient(dc, ro => ro.Pati_BirthDate = DateTime.Today.AddYears(-155));
                NewPatient(dc, ro => ro.Pati_BirthDate = DateTime.Today.AddYears(-150));
                // One day short of 150: still 149.
                NewPatient(dc, ro => ro.Pati_BirthDate = DateTime.Today.AddYears(-150).AddDays(1));
                // Deleted, this 151-year-old patient adds nothing to "150-159".
                NewPatient(dc, ro => { ro.Pati_BirthDate = DateTime.Today.AddYears(-151); ro.Pati_Deleted = DateTime.Now; });
                dc.SaveChanges();

                List<ChartObject> after = PodosatDataProvider.ReturnAgeStat();
                Assert.Equal(ValueOf(before, "150-159") + 2, ValueOf(after, "150-159"));
                Assert.Equal(ValueOf(before, "140-149") + 1, ValueOf(after, "140-149"));
                // Groups are ordered by the number before the dash, so "90-99" comes before
                // "100-109", which string order would reverse.
                Assert.Equal(after.OrderBy(ro => int.Parse(ro.Text.Split('-')[0])).Select(ro => ro.Text), after.Select(ro => ro.Text));
            }
        }

        [Fact]
        public void GendersAreSharesInPercentNamedByTheirCaption()
        {
            // "g" and eight hex digits make gender codes no other data uses.
            string often = "g" + NewID().Substring(0, 8), seldom = "g" + NewID().Substring(0, 8);
            using (Podosat7Entities dc = Database.Open())
            {
                // Only the frequent code gets a caption, in family "Pati_Gender", so the EN text
                // names it.
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = NewID(), Capt_Family = "Pati_Gender", Capt_Code = often, Capt_FR = "Femme " + often, Capt_EN = "Woman " + often });
                for (int i = 0; i < 3; i++) NewPatient(dc, ro => ro.Pati_Gender = often);
                NewPatient(dc, ro => ro.Pati_Gender = seldom);
                dc.SaveChanges();
            }

            List<ChartObject> chart = PodosatDataProvider.ReturnGendersAsPercent("EN");
            ChartObject women = chart.Single(ro => ro.Text == "Woman " + often);
            // A gender without caption is named by its code.
            ChartObject other = chart.Single(ro => ro.Text == seldom);
            // Three patients against one make the share three times larger; the margin allows each
            // share to be rounded to one decimal, up to 0.05 on women plus three times 0.05 on the
            // other.
            Assert.InRange(women.Value, other.Value * 3 - 0.21, other.Value * 3 + 0.21);
            // The shares add up to 100 within the same rounding of 0.05 per group.
            Assert.InRange(chart.Sum(ro => ro.Value), 100 - 0.05 * chart.Count, 100 + 0.05 * chart.Count);
            Assert.EndsWith(" %", women.LabelText);
        }

        [Fact]
        public void PatientsAreCountedOncePerMotif()
        {
            // A fresh label keeps this motif's group apart from any other data.
            string label = "motif " + NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                AppointmentType type = new AppointmentType { Apty_ID = NewID(), Apty_Label = label };
                dc.AppointmentType.Add(type);
                Patient twice = NewPatient(dc), once = NewPatient(dc), gone = NewPatient(dc, ro => ro.Pati_Deleted = DateTime.Now);
                // "twice" has two appointments but counts once, and the deleted patient "gone" not
                // at all.
                foreach (Patient patient in new[] { twice, twice, once, gone })
                    dc.Appointment.Add(new Appointment { Appo_ID = NewID(), Appo_PatientID = patient.Pati_ID, Appo_TypeID = type.Apty_ID, Appo_StartDate = DateTime.Now });
                // A deleted appointment of "once" neither adds a patient nor a second count.
                dc.Appointment.Add(new Appointment { Appo_ID = NewID(), Appo_PatientID = once.Pati_ID, Appo_TypeID = type.Apty_ID, Appo_Deleted = DateTime.Now });
                dc.SaveChanges();
            }

            ChartObject motif = PodosatDataProvider.ReturnByMotif("FR").Single(ro => ro.Text == label);
            Assert.Equal(2, motif.Value);
            // The label is the motif, " : ", then the count.
            Assert.Equal(label + " : 2", motif.LabelText);
        }

        [Fact]
        public void PatientsAreCountedOncePerPathology()
        {
            string name = "pathology " + NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                Pathology pathology = new Pathology { Path_ID = NewID(), Path_Name = name };
                dc.Pathology.Add(pathology);
                Patient patient = NewPatient(dc), gone = NewPatient(dc, ro => ro.Pati_Deleted = DateTime.Now);
                // The same patient linked twice counts once and the deleted patient not, so the
                // value is 1.
                foreach (Patient p in new[] { patient, patient, gone })
                    dc.PatientPathology.Add(new PatientPathology { Papa_ID = NewID(), Papa_PatientID = p.Pati_ID, Papa_PathologyID = pathology.Path_ID });
                dc.SaveChanges();
            }

            Assert.Equal(1, PodosatDataProvider.ReturnByPathlogy("FR").Single(ro => ro.Text == name).Value);
        }

        [Fact]
        public void PatientsAreCountedByCity()
        {
            string name = "city " + NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                City city = new City { City_ID = NewID(), City_Name = name, City_PostCode = "75000" };
                dc.City.Add(city);
                NewPatient(dc, ro => ro.Pati_CityID = city.City_ID);
                NewPatient(dc, ro => ro.Pati_CityID = city.City_ID);
                // The deleted patient is left out, leaving 2 for this city.
                NewPatient(dc, ro => { ro.Pati_CityID = city.City_ID; ro.Pati_Deleted = DateTime.Now; });
                dc.SaveChanges();
            }

            List<ChartObject> chart = PodosatDataProvider.ReturnByRegion("FR");
            Assert.Equal(2, chart.Single(ro => ro.Text == name).Value);
            // Most patients first.
            Assert.Equal(chart.OrderByDescending(ro => ro.Value).Select(ro => ro.Value), chart.Select(ro => ro.Value));
        }

        [Fact]
        public void PatientsAreCountedBySender()
        {
            string name = "Dr " + NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                Prescriber prescriber = new Prescriber { Pres_ID = NewID(), Pres_FullName = name };
                dc.Prescriber.Add(prescriber);
                // Three patients linked to one prescriber give 3 under the prescriber's full name.
                foreach (Patient p in new[] { NewPatient(dc), NewPatient(dc), NewPatient(dc) })
                    dc.PatientPrescriber.Add(new PatientPrescriber { Papr_ID = NewID(), Papr_PatientID = p.Pati_ID, Papr_PrescriberID = prescriber.Pres_ID });
                dc.SaveChanges();
            }

            Assert.Equal(3, PodosatDataProvider.ReturnBySender("FR").Single(ro => ro.Text == name).Value);
        }

        [Fact]
        public void ConsultationsAreCountedByMonthWithinTheDatesAndFilters()
        {
            string prac = NewID(), other = NewID(), type = NewID(), otherType = NewID();
            // 1950 lies far from other tests' data, so the months change only by these rows.
            DateTime from = new DateTime(1950, 1, 1), to = new DateTime(1950, 3, 31);
            List<ChartObject> before;
            using (Podosat7Entities dc = Database.Open())
            {
                before = PodosatDataProvider.ReturnConsultations("FR", from, to, new List<string>(), new List<string>());
                // This local Add hides TestData.Add from the static using within the method.
                void Add(string practitioner, string motif, DateTime start, bool deleted = false) =>
                    dc.Appointment.Add(new Appointment { Appo_ID = NewID(), Appo_PracticionnerID = practitioner, Appo_TypeID = motif, Appo_StartDate = start, Appo_Deleted = deleted ? DateTime.Now : (DateTime?)null });
                Add(prac, type, new DateTime(1950, 1, 10, 9, 0, 0));
                Add(prac, type, new DateTime(1950, 1, 20, 9, 0, 0));
                // The last day at 17:00 still counts, so the upper bound covers all of 31 March.
                Add(prac, otherType, new DateTime(1950, 3, 31, 17, 0, 0));
                Add(other, type, new DateTime(1950, 3, 2, 9, 0, 0));
                Add(prac, type, new DateTime(1950, 4, 1, 8, 0, 0));
                // Deleted, this 1 February consultation leaves February at 0.
                Add(prac, type, new DateTime(1950, 2, 1, 8, 0, 0), true);
                dc.SaveChanges();
            }

            // Only this test makes consultations in 1950: the last day counts whole, deleted ones and those after don't.
            List<ChartObject> all = PodosatDataProvider.ReturnConsultations("FR", from, to, new List<string>(), new List<string>());
            // Months are named "MM/yyyy"; January gains 2, February nothing, March 2 (the last-day
            // one and the other practitioner's).
            Assert.Equal(new double[] { 2, 0, 2 }, new[] { "01/1950", "02/1950", "03/1950" }.Select(ro => ValueOf(all, ro) - ValueOf(before, ro)));
            Assert.DoesNotContain(all, ro => ro.Text == "04/1950");
            // For prac alone: January 2 and March 1; February, with no consultation left, gives no
            // item.
            Assert.Equal(new double[] { 2, 1 }, PodosatDataProvider.ReturnConsultations("FR", from, to, new List<string> { prac }, new List<string>()).Select(ro => ro.Value));
            // Filtering on the type drops the March 31 one of the other type, but the other
            // practitioner's 2 March keeps March.
            Assert.Equal(new[] { "01/1950", "03/1950" }, PodosatDataProvider.ReturnConsultations("FR", from, to, new List<string> { prac, other }, new List<string> { type }).Select(ro => ro.Text));
            // Without dates every month of the practitioner counts; one bound alone is kept.
            Assert.Equal(new[] { "01/1950", "03/1950", "04/1950" }, PodosatDataProvider.ReturnConsultations("FR", null, null, new List<string> { prac }, new List<string>()).Select(ro => ro.Text));
            // From 1 February on, with no upper bound and a null type list: March and April
            // remain.
            Assert.Equal(new[] { "03/1950", "04/1950" }, PodosatDataProvider.ReturnConsultations("FR", new DateTime(1950, 2, 1), null, new List<string> { prac }, null).Select(ro => ro.Text));
        }

        [Fact]
        public void TakingsAreListedAndSummedByAct()
        {
            string prac = NewID(), other = NewID(), acte = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Practitioner.Add(new Practitioner { Prac_ID = prac, Prac_FullName = "Anne Podo" });
                Patient patient = NewPatient(dc, ro => ro.Pati_FullName = "Jean Pied");
                void Add(string practitioner, DateTime start, string acteID, string label, decimal price, int quantity)
                {
                    // Each act line hangs on its own appointment, whose date and practitioner
                    // filter the takings.
                    Appointment appo = new Appointment { Appo_ID = NewID(), Appo_PracticionnerID = practitioner, Appo_PatientID = patient.Pati_ID, Appo_StartDate = start };
                    dc.Appointment.Add(appo);
                    dc.ActeDetail.Add(new ActeDetail { Acde_ID = NewID(), Acde_AppointmentID = appo.Appo_ID, Acde_ActeID = acteID, Acde_LineDescription = label, Acde_TTC = price, Acde_Quantity = quantity });
                }
                Add(prac, new DateTime(2020, 5, 2), acte, "Semelles", 120.50m, 2);
                Add(prac, new DateTime(2020, 5, 1), NewID(), "Bilan", 45m, 1);
                Add(prac, new DateTime(2020, 6, 1), acte, "Semelles", 100m, 1);
                Add(other, new DateTime(2020, 5, 3), acte, "Semelles", 999m, 1);
                dc.SaveChanges();
            }

            // In May for prac: Bilan 45 × 1 and Semelles 120.50 × 2 = 241, together 286; the June
            // line and the other practitioner's are out.
            List<ActeListVM> list = PodosatDataProvider.ReturnRecetteList("FR", new DateTime(2020, 5, 1), new DateTime(2020, 5, 31), new List<string> { prac }, new List<string>());
            Assert.Equal(new[] { "Bilan", "Semelles" }, list.Select(ro => ro.Label));
            Assert.Equal(286m, list.Sum(ro => ro.Amount));
            Assert.Equal("Jean Pied", list[0].Patient);
            Assert.Equal("Anne Podo", list[0].Practitioner);
            // The row's date is the appointment's start date.
            Assert.Equal(new DateTime(2020, 5, 1), list[0].Date);

            List<ChartObject> byActe = PodosatDataProvider.ReturnRecetteStat("FR", null, null, new List<string> { prac }, new List<string>());
            Assert.Equal(new[] { "Bilan", "Semelles" }, byActe.Select(ro => ro.Text));
            // Without dates Semelles sums 241 + 100 = 341, shown with two decimals in the label.
            Assert.Equal(341, byActe[1].Value);
            Assert.Equal("Semelles : 341.00", byActe[1].LabelText);
            // Both practitioners with the act filter: 241 + 100 + 999 = 1340 in one item, the
            // Bilan's other act left out.
            Assert.Equal(new[] { 1340.0 }, PodosatDataProvider.ReturnRecetteStat("FR", null, null, new List<string> { prac, other }, new List<string> { acte }).Select(ro => ro.Value));
        }

        [Fact]
        public void FilterListsStartWithTheEmptyItem()
        {
            string agency = NewID(), label = "type " + NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Practitioner.Add(new Practitioner { Prac_ID = NewID(), Prac_FullName = "Zoé", Prac_AgencyID = agency });
                dc.Practitioner.Add(new Practitioner { Prac_ID = NewID(), Prac_FullName = "Alain", Prac_AgencyID = agency });
                dc.Practitioner.Add(new Practitioner { Prac_ID = NewID(), Prac_FullName = "Parti", Prac_AgencyID = agency, Prac_Deleted = true });
                dc.Practitioner.Add(new Practitioner { Prac_ID = NewID(), Prac_FullName = "Ailleurs", Prac_AgencyID = NewID() });
                dc.AppointmentType.Add(new AppointmentType { Apty_ID = NewID(), Apty_Label = label });
                dc.SaveChanges();
            }

            // An empty item comes first, then the agency's practitioners by name; the deleted one
            // and the one of another agency are left out.
            Assert.Equal(new[] { "", "Alain", "Zoé" }, PodosatDataProvider.GetPractitioners(agency, "FR").Select(ro => ro.Display));
            List<P7DataCenter.CustomClasses.CustomItem> types = PodosatDataProvider.GetAppoinmentTypes("FR");
            // The types list also starts with an item whose value is the empty string.
            Assert.Equal("", types[0].Value);
            Assert.Contains(types, ro => ro.Display == label);
        }
    }
}
