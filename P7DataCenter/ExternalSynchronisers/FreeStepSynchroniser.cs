/*
 * Initialise must finish before SyncroniseAsync runs: it loads cities, practitioners and the
 * agency's patients. SyncroniseAsync then checks each patient with IsInFreeStep and sends it
 * through UpdateFreeStepPatients or InsertIntoFreeStep, which share Send and store FreeStep's
 * returned fs_id back on the practice's record. Read works the other way: it turns the stored city
 * and practitioner names back into IDs through the lists that Initialise fills.
 * GetFreeStepPatients gives unlinked FreeStep rows new IDs, and UpateFreeStepPatientPodosat7ID
 * links a row afterwards. Every method opens its own connection through Open, which creates the
 * table on its first use in the process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Npgsql;

namespace P7DataCenter.ExternalSynchronisers
{
    /// <summary>
    /// Keeps the patients of the external FreeStep program in step with the practice's: writes them into
    /// FreeStep's patient table, reads back what FreeStep measured, and brings FreeStep's own patients in.
    /// FreeStep's store is named by the setting FreeStepConnectionString (PostgreSQL stands in for it
    /// here; without the setting it is the program's database); its table freestep_patient is made where
    /// it is missing.
    /// </summary>
    public class FreeStepSynchroniser
    {
        /// <summary>
        /// This is read when the class is first used. A null setting makes Open use
        /// PodosatDataProvider.MyConnectionString, and because the field is public and static, a
        /// new value applies to every later Open.
        /// </summary>
        public static string FreeStepConnectionString = ConfigurationManager.AppSettings["FreeStepConnectionString"];

        /// <summary>
        /// The flag is static, so once one Open has created the table, later Opens in the process
        /// skip the statement, whichever instance calls them.
        /// </summary>
        private static bool tableMade;

        public Practitioner CurrentPrac { get; set; }
        /// <summary>
        /// cities and practitioners are filled by Initialise, and Read uses them to turn names back
        /// into IDs. While they are null, those IDs come out null.
        /// </summary>
        public List<City> cities;
        public List<Practitioner> practitioners;

        /// <summary>Number of patients that SyncroniseAsync sends, known after Initialise.</summary>
        public int SynchMaxCount { get; private set; }

        /// <summary>Raised after each patient sent by SyncroniseAsync, and once when all are sent (off the caller's thread).</summary>
        public event Action OnTick;
        public event Action OnReady;

        /// <summary>
        /// The list starts empty, so calling SyncroniseAsync before Initialise sends nothing and
        /// raises only OnReady.
        /// </summary>
        private List<Patient> toSynchronise = new List<Patient>();

        public FreeStepSynchroniser(Practitioner currentPrac)
        {
            CurrentPrac = currentPrac;
        }

        /// <summary>
        /// The caller owns the open connection returned here and disposes of it through a using
        /// block.
        /// </summary>
        private static NpgsqlConnection Open()
        {
            NpgsqlConnection cn = new NpgsqlConnection(FreeStepConnectionString ?? PodosatDataProvider.MyConnectionString);
            cn.Open();
            if (!tableMade)
            {
                // fs_id is serial, so PostgreSQL numbers each inserted row. podosat7_id stays null
                // on rows that FreeStep entered itself, which is what GetFreeStepPatients selects.
                using (NpgsqlCommand cmd = new NpgsqlCommand("CREATE TABLE IF NOT EXISTS freestep_patient (fs_id serial PRIMARY KEY, podosat7_id text, first_name text, last_name text, birth_date timestamp, gender text, address text, post_code text, city text, phone text, mail text, practitioner text, height numeric, weight numeric, foot_size numeric)", cn))
                {
                    cmd.ExecuteNonQuery();
                }
                // The flag is set only after the statement succeeds, so a failed creation is tried
                // again on the next Open.
                tableMade = true;
            }
            return cn;
        }

        private static NpgsqlCommand Command(NpgsqlConnection cn, string sql, params (string, object)[] values)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, cn);
            foreach (var (name, value) in values)
            {
                // A null value becomes DBNull.Value, so for example a patient with no mail writes
                // NULL into the mail column.
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>"yes" where FreeStep holds the patient, else "no".</summary>
        public string IsInFreeStep(string patientID)
        {
            using (NpgsqlConnection cn = Open())
            using (NpgsqlCommand cmd = Command(cn, "SELECT count(*) FROM freestep_patient WHERE podosat7_id = @id", ("id", patientID)))
            {
                // count(*) returns a bigint, which is why the code uses Convert.ToInt64 rather
                // than a cast to int.
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0 ? "yes" : "no";
            }
        }

        /// <summary>Writes the patients over their FreeStep records and keeps FreeStep's number in Pati_FreeStepID; false on a failure.</summary>
        public bool UpdateFreeStepPatients(List<Patient> patients, List<City> cities, List<Practitioner> practitioners)
        {
            // The SET list is built from Columns, for example "first_name = @first_name".
            // podosat7_id is only matched, never set. When no row matches, ExecuteScalar returns
            // null and Send leaves Pati_FreeStepID unchanged.
            return Send(patients, cities, practitioners, "UPDATE freestep_patient SET " + string.Join(", ", Columns.Select(ro => ro + " = @" + ro)) + " WHERE podosat7_id = @podosat7_id RETURNING fs_id");
        }

        /// <summary>Adds the patients to FreeStep and keeps the number FreeStep gives each in Pati_FreeStepID; false on a failure.</summary>
        public bool InsertIntoFreeStep(List<Patient> patients, List<City> cities, List<Practitioner> practitioners)
        {
            // Columns supplies both the column list and the parameter names, so the two always
            // line up. fs_id comes from the serial column.
            return Send(patients, cities, practitioners, "INSERT INTO freestep_patient (podosat7_id, " + string.Join(", ", Columns) + ") VALUES (@podosat7_id, @" + string.Join(", @", Columns) + ") RETURNING fs_id");
        }

        /// <summary>
        /// A name added here must also get a value in Send and a field in Read, because both SQL
        /// texts and the SELECT take their columns from this array.
        /// </summary>
        private static readonly string[] Columns = { "first_name", "last_name", "birth_date", "gender", "address", "post_code", "city", "phone", "mail", "practitioner", "height", "weight", "foot_size" };

        /// <summary>
        /// One connection serves the whole list. Any exception ends the loop and returns false, and
        /// the patients already written stay written.
        /// </summary>
        private bool Send(List<Patient> patients, List<City> cities, List<Practitioner> practitioners, string sql)
        {
            try
            {
                using (NpgsqlConnection cn = Open())
                {
                    foreach (Patient p in patients)
                    {
                        // The practitioner is found by ID in the given list. With no list or no
                        // match, the practitioner column is written as NULL.
                        Practitioner prac = practitioners?.FirstOrDefault(ro => ro.Prac_ID == p.Pati_PracticionerID);
                        // The city is written as City_Name, not as its ID. The practitioner is
                        // written as Prac_FullName, or as first and last name joined by a space
                        // when that is null, and Read matches either form back.
                        using (NpgsqlCommand cmd = Command(cn, sql, ("podosat7_id", p.Pati_ID), ("first_name", p.Pati_FirstName), ("last_name", p.Pati_LastName),
                            ("birth_date", p.Pati_BirthDate), ("gender", p.Pati_Gender), ("address", p.Pati_Address), ("post_code", p.Pati_PostCode),
                            ("city", cities?.FirstOrDefault(ro => ro.City_ID == p.Pati_CityID)?.City_Name), ("phone", p.Pati_PhoneNumber), ("mail", p.Pati_MailAddress),
                            ("practitioner", prac == null ? null : prac.Prac_FullName ?? (prac.Prac_FirstName + " " + prac.Prac_LastName)),
                            ("height", p.Pati_Height), ("weight", p.Pati_Weight), ("foot_size", p.Pati_FootSize)))
                        {
                            object fsID = cmd.ExecuteScalar();
                            // With fs_id 12, the record is saved only when Pati_FreeStepID is not
                            // already 12 (for example, when it is null). A null fsID means no row
                            // was returned, and nothing is stored.
                            if (fsID != null && p.Pati_FreeStepID != Convert.ToInt32(fsID))
                            {
                                p.Pati_FreeStepID = Convert.ToInt32(fsID);
                                // Only Pati_FreeStepID is copied onto a freshly read record before
                                // it is saved; the passed-in object itself is not saved.
                                Patient stored = PodosatDataProvider.GetPatientByID(p.Pati_ID);
                                if (stored != null)
                                {
                                    stored.Pati_FreeStepID = p.Pati_FreeStepID;
                                    PodosatDataProvider.SavePatient(stored, null, false);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure of the connection, a statement or the save is reported only as
                // false, and the exception is dropped.
                return false;
            }
        }

        /// <summary>FreeStep's records of the patient, with what FreeStep measured (height, weight, foot size).</summary>
        public List<Patient> GetFreeStepPatient(string patientID)
        {
            // The list is empty when no row carries the ID, and holds every row that does, in
            // fs_id order.
            return Read("WHERE podosat7_id = @id", ("id", patientID));
        }

        /// <summary>The patients entered in FreeStep that the practice doesn't hold yet, as new patients of the practitioner's agency.</summary>
        public List<Patient> GetFreeStepPatients()
        {
            // podosat7_id IS NULL picks rows not yet linked to a practice patient. Read gives each
            // of them a null Pati_ID, which the loop replaces.
            List<Patient> patients = Read("WHERE podosat7_id IS NULL");
            foreach (Patient p in patients)
            {
                // Each call makes a new GUID, so two calls give the same FreeStep row different
                // IDs. The row stays unlinked until UpateFreeStepPatientPodosat7ID writes the
                // chosen ID back.
                p.Pati_ID = Guid.NewGuid().ToString();
                p.Pati_AgencyID = CurrentPrac?.Prac_AgencyID;
                p.Pati_CreatedBy = CurrentPrac?.Prac_ID;
                p.Pati_CreatedDate = DateTime.Now;
            }
            return patients;
        }

        /// <summary>
        /// where is joined into the SQL as text, so it takes only this class's fixed clauses, and
        /// values travel as parameters.
        /// </summary>
        private List<Patient> Read(string where, params (string, object)[] values)
        {
            List<Patient> patients = new List<Patient>();
            using (NpgsqlConnection cn = Open())
            using (NpgsqlCommand cmd = Command(cn, "SELECT fs_id, podosat7_id, " + string.Join(", ", Columns) + " FROM freestep_patient " + where + " ORDER BY fs_id", values))
            using (NpgsqlDataReader rd = cmd.ExecuteReader())
            {
                while (rd.Read())
                {
                    // A DBNull column gives default(T): null for string or decimal?, and 0 for
                    // int. Otherwise the value is cast directly, so T must match what Npgsql
                    // returns, such as decimal for numeric or DateTime for timestamp.
                    T Get<T>(string column) => rd[column] is DBNull ? default(T) : (T)rd[column];
                    string city = Get<string>("city");
                    string prac = Get<string>("practitioner");
                    // Pati_FullName is trimmed, so a missing first name leaves just the last name.
                    // City and practitioner take the first entry whose name matches exactly.
                    patients.Add(new Patient
                    {
                        Pati_FreeStepID = Get<int>("fs_id"),
                        Pati_ID = Get<string>("podosat7_id"),
                        Pati_FirstName = Get<string>("first_name"),
                        Pati_LastName = Get<string>("last_name"),
                        Pati_FullName = (Get<string>("first_name") + " " + Get<string>("last_name")).Trim(),
                        Pati_BirthDate = Get<DateTime?>("birth_date"),
                        Pati_Gender = Get<string>("gender"),
                        Pati_Address = Get<string>("address"),
                        Pati_PostCode = Get<string>("post_code"),
                        Pati_CityID = cities?.FirstOrDefault(ro => ro.City_Name == city)?.City_ID,
                        Pati_PhoneNumber = Get<string>("phone"),
                        Pati_MailAddress = Get<string>("mail"),
                        Pati_PracticionerID = practitioners?.FirstOrDefault(ro => ro.Prac_FullName == prac || ro.Prac_FirstName + " " + ro.Prac_LastName == prac)?.Prac_ID,
                        Pati_Height = Get<decimal?>("height"),
                        Pati_Weight = Get<decimal?>("weight"),
                        Pati_FootSize = Get<decimal?>("foot_size")
                    });
                }
            }
            // The list is empty when no row matches.
            return patients;
        }

        /// <summary>Links a FreeStep record to the practice's patient.</summary>
        public void UpateFreeStepPatientPodosat7ID(int? freeStepID, string patientID)
        {
            // A null freeStepID sends NULL, and fs_id = NULL matches no row, so nothing changes.
            using (NpgsqlConnection cn = Open())
            using (NpgsqlCommand cmd = Command(cn, "UPDATE freestep_patient SET podosat7_id = @pid WHERE fs_id = @fid", ("pid", patientID), ("fid", freeStepID)))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Reads the cities, practitioners and the patients of the practitioner's agency that SyncroniseAsync sends.</summary>
        public Task Initialise()
        {
            // This runs on the thread pool and sets the fields that SyncroniseAsync and Read rely
            // on, so it must be awaited first.
            return Task.Run(() =>
            {
                cities = PodosatDataProvider.GetAllCities();
                practitioners = PodosatDataProvider.GetPractitionersRaw();
                using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString))
                {
                    string agencyID = CurrentPrac?.Prac_AgencyID;
                    // The query takes only this agency's patients whose Pati_Deleted is null.
                    toSynchronise = dc.Patient.Where(ro => ro.Pati_Deleted == null && ro.Pati_AgencyID == agencyID).ToList();
                }
                // The count lets a caller size a progress display before SyncroniseAsync, which
                // raises OnTick once for each patient it sends.
                SynchMaxCount = toSynchronise.Count;
            });
        }

        /// <summary>Sends each patient read by Initialise to FreeStep (update where FreeStep holds it, else insert).</summary>
        public Task SyncroniseAsync()
        {
            return Task.Run(() =>
            {
                foreach (Patient p in toSynchronise)
                {
                    // Each patient is sent alone, so it gets its own connection, and a false from
                    // Send does not stop the loop.
                    List<Patient> one = new List<Patient> { p };
                    // An exception here is not caught. It ends the loop and faults the task, and
                    // OnReady is not raised.
                    if (IsInFreeStep(p.Pati_ID) == "yes")
                        UpdateFreeStepPatients(one, cities, practitioners);
                    else
                        InsertIntoFreeStep(one, cities, practitioners);
                    OnTick?.Invoke();
                }
                // This is raised once after the loop, on the pool thread.
                OnReady?.Invoke();
            });
        }
    }
}
