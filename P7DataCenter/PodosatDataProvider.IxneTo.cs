/*
 * Builds chart and list data for practice statistics from the patient, appointment and billing
 * tables. Each public method opens its own context, runs one filtered query, loads the rows into
 * memory, and then groups, counts and labels them there. StatAppointments holds the shared
 * appointment filters for dates, practitioners and types, and returns a query that is not yet run.
 * StatByPatients counts distinct patients per category, and StatChart formats a count as a "text :
 * count" item. ReturnRecetteStat reuses ReturnRecetteList and sums its amounts per act label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using P7DataCenter.CustomClasses;
using P7DataCenter.Models;

namespace P7DataCenter
{
    /// <summary>The statistics: patients by age, gender, reason, pathology, city and sender; consultations; takings.</summary>
    public static partial class PodosatDataProvider
    {
        /// <summary>The practitioners of an agency by name, after an empty first item.</summary>
        public static List<CustomItem> GetPractitioners(string agencyID, string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The check Prac_Deleted != true keeps practitioners whose flag is null or false
                // and drops only those flagged true.
                List<CustomItem> items = dc.Practitioner.Where(ro => ro.Prac_AgencyID == agencyID && ro.Prac_Deleted != true).OrderBy(ro => ro.Prac_FullName)
                    .Select(ro => new CustomItem { Display = ro.Prac_FullName, Value = ro.Prac_ID }).ToList();
                // A blank item with empty Display and Value always sits at index 0, ahead of the
                // sorted names, even when the agency has no practitioners.
                items.Insert(0, new CustomItem { Display = "", Value = "" });
                return items;
            }
        }

        /// <summary>The appointment types (reasons) by label, after an empty first item.</summary>
        public static List<CustomItem> GetAppoinmentTypes(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Tag holds the type's duration as text. The blank item added next has no Tag.
                List<CustomItem> items = dc.AppointmentType.OrderBy(ro => ro.Apty_Label).Select(ro => new CustomItem { Display = ro.Apty_Label, Value = ro.Apty_ID, Tag = ro.Apty_Duration.ToString() }).ToList();
                items.Insert(0, new CustomItem { Display = "", Value = "" });
                return items;
            }
        }

        /// <summary>The patients by ten-year age group (0-9, 10-19 …), youngest first.</summary>
        public static List<ChartObject> ReturnAgeStat()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                DateTime today = DateTime.Today;
                // Only the birth dates of non-deleted patients are loaded, so the age arithmetic
                // below runs in memory rather than in the query.
                List<DateTime> births = dc.Patient.Where(ro => ro.Pati_Deleted == null && ro.Pati_BirthDate != null).Select(ro => ro.Pati_BirthDate.Value).ToList();
                // today.AddYears(birthYear - thisYear) is today's day and month moved into the
                // birth year. If the birth date falls after it, the birthday has not come yet this
                // year and one is taken off. A birth 14 calendar years back but later in the year
                // therefore gives 13. Negative ages from future birth dates are dropped. Integer
                // division in age / 10 * 10 puts 13 in group 10, labelled "10-19".
                return births.Select(ro => today.Year - ro.Year - (ro.Date > today.AddYears(ro.Year - today.Year) ? 1 : 0))
                    .Where(age => age >= 0).GroupBy(age => age / 10 * 10).OrderBy(ro => ro.Key)
                    .Select(ro => StatChart(ro.Key + "-" + (ro.Key + 9), ro.Count())).ToList();
            }
        }

        /// <summary>The share in percent of each gender among the patients whose gender is known, named by caption family Pati_Gender.</summary>
        public static List<ChartObject> ReturnGendersAsPercent(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Only non-deleted patients with a non-empty gender are counted, so the
                // percentages cover known genders only.
                List<string> genders = dc.Patient.Where(ro => ro.Pati_Deleted == null && ro.Pati_Gender != null && ro.Pati_Gender != "").Select(ro => ro.Pati_Gender).ToList();
                List<CustomCaption> captions = dc.CustomCaption.Where(ro => ro.Capt_Family == "Pati_Gender" && ro.Capt_Deleted == null).ToList();
                return genders.GroupBy(ro => ro).OrderBy(ro => ro.Key).Select(ro =>
                {
                    // genders.Count cannot be zero here, because a group exists only when the list
                    // has items. The result is rounded to one decimal: 2 of 3 patients gives 66.7.
                    double percent = Math.Round(ro.Count() * 100.0 / genders.Count, 1);
                    // When CaptionText yields null, the raw gender code becomes the label.
                    string text = CaptionText(captions.FirstOrDefault(c => c.Capt_Code == ro.Key), language) ?? ro.Key;
                    // The invariant culture writes the percentage with a dot, as in "F : 66.7 %",
                    // whatever the machine's culture.
                    return new ChartObject { Text = text, Value = percent, LabelText = text + " : " + percent.ToString(CultureInfo.InvariantCulture) + " %" };
                }).ToList();
            }
        }

        /// <summary>The number of patients that came for each appointment type (reason).</summary>
        public static List<ChartObject> ReturnByMotif(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The inner joins drop appointments whose type or patient row is missing. A
                // patient seen several times for one type yields several pairs, which
                // StatByPatients counts once.
                var pairs = (from appo in dc.Appointment
                             join type in dc.AppointmentType on appo.Appo_TypeID equals type.Apty_ID
                             join pati in dc.Patient on appo.Appo_PatientID equals pati.Pati_ID
                             where appo.Appo_Deleted == null && pati.Pati_Deleted == null
                             select new { type.Apty_Label, pati.Pati_ID }).ToList();
                // Item1 is the category label and Item2 the patient ID that StatByPatients counts
                // distinctly.
                return StatByPatients(pairs.Select(ro => Tuple.Create(ro.Apty_Label, ro.Pati_ID)));
            }
        }

        /// <summary>The number of patients marked with each pathology.</summary>
        public static List<ChartObject> ReturnByPathlogy(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Only links whose pathology and patient rows exist are kept, and deleted patients
                // are left out.
                var pairs = (from link in dc.PatientPathology
                             join path in dc.Pathology on link.Papa_PathologyID equals path.Path_ID
                             join pati in dc.Patient on link.Papa_PatientID equals pati.Pati_ID
                             where pati.Pati_Deleted == null
                             select new { path.Path_Name, pati.Pati_ID }).ToList();
                return StatByPatients(pairs.Select(ro => Tuple.Create(ro.Path_Name, ro.Pati_ID)));
            }
        }

        /// <summary>The number of patients living in each city.</summary>
        public static List<ChartObject> ReturnByRegion(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Patients without a matching city row fall out of the join, so the city totals
                // can add up to fewer than all patients.
                var pairs = (from pati in dc.Patient
                             join city in dc.City on pati.Pati_CityID equals city.City_ID
                             where pati.Pati_Deleted == null
                             select new { city.City_Name, pati.Pati_ID }).ToList();
                return StatByPatients(pairs.Select(ro => Tuple.Create(ro.City_Name, ro.Pati_ID)));
            }
        }

        /// <summary>The number of patients that each prescriber of their medical team sent.</summary>
        public static List<ChartObject> ReturnBySender(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // A patient linked to the same prescriber more than once still counts once for
                // that prescriber.
                var pairs = (from link in dc.PatientPrescriber
                             join pres in dc.Prescriber on link.Papr_PrescriberID equals pres.Pres_ID
                             join pati in dc.Patient on link.Papr_PatientID equals pati.Pati_ID
                             where pati.Pati_Deleted == null
                             select new { pres.Pres_FullName, pati.Pati_ID }).ToList();
                return StatByPatients(pairs.Select(ro => Tuple.Create(ro.Pres_FullName, ro.Pati_ID)));
            }
        }

        /// <summary>
        /// The consultations by month (MM/yyyy), oldest first, between the dates (each bound where given, both days included),
        /// of the practitioners and appointment types chosen (all where a list is empty).
        /// </summary>
        public static List<ChartObject> ReturnConsultations(string language, DateTime? start, DateTime? end, List<string> practitioners, List<string> motifs)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Appointments with no start date are dropped before grouping. The motifs list
                // filters on Appo_TypeID inside StatAppointments.
                List<DateTime> dates = StatAppointments(dc, start, end, practitioners, motifs).Where(ro => ro.Appo_StartDate != null).Select(ro => ro.Appo_StartDate.Value).ToList();
                // Each date is keyed to the first day of its month, so the 3rd and the 28th of one
                // month share a group. Sorting on this key keeps time order, whereas sorting the
                // MM/yyyy text would put month 01 of a later year before month 12 of an earlier
                // one.
                return dates.GroupBy(ro => new DateTime(ro.Year, ro.Month, 1)).OrderBy(ro => ro.Key)
                    .Select(ro => new ChartObject { Text = ro.Key.ToString("MM/yyyy"), Value = ro.Count(), LabelText = ro.Count().ToString() }).ToList();
            }
        }

        /// <summary>The takings (price × quantity) of each act, under the same filters as ReturnRecetteList.</summary>
        public static List<ChartObject> ReturnRecetteStat(string language, DateTime? start, DateTime? end, List<string> practitioners, List<string> actes)
        {
            // Lines with no description are grouped under an empty label. Groups are sorted by
            // label, not by amount.
            return ReturnRecetteList(language, start, end, practitioners, actes).GroupBy(ro => ro.Label ?? "").OrderBy(ro => ro.Key).Select(ro =>
            {
                decimal sum = ro.Sum(line => line.Amount);
                // The label shows two decimals with a dot: a sum of 45.5 reads "Label : 45.50".
                return new ChartObject { Text = ro.Key, Value = (double)sum, LabelText = ro.Key + " : " + sum.ToString("0.00", CultureInfo.InvariantCulture) };
            }).ToList();
        }

        /// <summary>
        /// The acts of the appointments between the dates (each bound where given, both days included), by date, of the
        /// practitioners chosen and of the acts chosen (all where a list is empty).
        /// </summary>
        public static List<ActeListVM> ReturnRecetteList(string language, DateTime? start, DateTime? end, List<string> practitioners, List<string> actes)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // The act filter is added to the query before the join, so it runs in the
                // database.
                IQueryable<ActeDetail> details = dc.ActeDetail;
                if (actes != null && actes.Count > 0) details = details.Where(ro => actes.Contains(ro.Acde_ActeID));
                // The join keeps only lines of appointments that pass StatAppointments: not
                // deleted, inside the dates and by the chosen practitioners. Null is passed for
                // types, so no appointment-type filter applies here.
                var lines = (from line in details
                             join appo in StatAppointments(dc, start, end, practitioners, null) on line.Acde_AppointmentID equals appo.Appo_ID
                             select new { line, appo }).ToList();
                // Patient names are fetched in one query for the distinct IDs found, then looked
                // up per line from the dictionary.
                List<string> patientIDs = lines.Select(ro => ro.appo.Appo_PatientID).Distinct().ToList();
                Dictionary<string, string> patients = dc.Patient.Where(ro => patientIDs.Contains(ro.Pati_ID)).ToDictionary(ro => ro.Pati_ID, ro => ro.Pati_FullName);
                // Every practitioner is loaded, deleted ones included, so a line keeps its
                // practitioner's name even after that practitioner is deleted.
                Dictionary<string, string> pracs = dc.Practitioner.ToDictionary(ro => ro.Prac_ID, ro => ro.Prac_FullName);
                // Sorting in memory on a nullable start date puts lines without a date first.
                return lines.OrderBy(ro => ro.appo.Appo_StartDate).Select(ro => new ActeListVM
                {
                    Date = ro.appo.Appo_StartDate,
                    Patient = ro.appo.Appo_PatientID != null && patients.TryGetValue(ro.appo.Appo_PatientID, out string patient) ? patient : null,
                    Practitioner = ro.appo.Appo_PracticionnerID != null && pracs.TryGetValue(ro.appo.Appo_PracticionnerID, out string prac) ? prac : null,
                    Label = ro.line.Acde_LineDescription,
                    Amount = (ro.line.Acde_TTC ?? 0) * (ro.line.Acde_Quantity ?? 0)
                }).ToList();
            }
        }

        /// <summary>
        /// Returns a composed query that has not been executed, so each caller can add joins or
        /// projections before it runs against the same context.
        /// </summary>
        private static IQueryable<Appointment> StatAppointments(Podosat7Entities dc, DateTime? start, DateTime? end, List<string> practitioners, List<string> motifs)
        {
            IQueryable<Appointment> appointments = dc.Appointment.Where(ro => ro.Appo_Deleted == null);
            if (start != null)
            {
                // Taking .Date drops the time of day, so the whole start day is included.
                DateTime from = start.Value.Date;
                appointments = appointments.Where(ro => ro.Appo_StartDate >= from);
            }
            if (end != null)
            {
                // The end bound becomes midnight of the following day and is exclusive: an end on
                // day D at 14:00 admits everything before D+1 at 00:00, which covers all of day D.
                DateTime to = end.Value.Date.AddDays(1);
                appointments = appointments.Where(ro => ro.Appo_StartDate < to);
            }
            // An empty or null list means no filter. Otherwise the IDs are matched with Contains.
            if (practitioners != null && practitioners.Count > 0) appointments = appointments.Where(ro => practitioners.Contains(ro.Appo_PracticionnerID));
            if (motifs != null && motifs.Count > 0) appointments = appointments.Where(ro => motifs.Contains(ro.Appo_TypeID));
            return appointments;
        }

        /// <summary>The number of distinct patients of each category, most patients first.</summary>
        private static List<ChartObject> StatByPatients(IEnumerable<Tuple<string, string>> categoryAndPatient)
        {
            // Null categories are grouped as "". Pairs ("A","p1"), ("A","p1"), ("A","p2"),
            // ("B","p3") give A with 2 and B with 1. Ties on the count are ordered by text.
            return categoryAndPatient.GroupBy(ro => ro.Item1 ?? "").Select(ro => StatChart(ro.Key, ro.Select(p => p.Item2).Distinct().Count()))
                .OrderByDescending(ro => ro.Value).ThenBy(ro => ro.Text).ToList();
        }

        private static ChartObject StatChart(string text, int count)
        {
            // The Value and the label carry the same count, e.g. "10-19 : 4".
            return new ChartObject { Text = text, Value = count, LabelText = text + " : " + count };
        }
    }
}
