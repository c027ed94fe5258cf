using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace P7DataCenter
{
    /// <summary>
    /// The program's data calls. The server is named by the settings ServerAddress, DatabaseUser,
    /// DatabasePassword and DatabaseName of the program's .config (appSettings); each part adds its calls
    /// in PodosatDataProvider.&lt;Part&gt;.cs.
    /// </summary>
    public static partial class PodosatDataProvider
    {
        public static string ServerAddress = Setting("ServerAddress", "127.0.0.1");
        public static string DatabaseUser = Setting("DatabaseUser", "podosat");
        public static string DatabasePassword = Setting("DatabasePassword", "podosat");
        public static string DatabaseName = Setting("DatabaseName", "podosat7");

        public static string MyConnectionString => GetConnectionString();

        private static string Setting(string key, string fallback)
        {
            return ConfigurationManager.AppSettings[key] ?? fallback;
        }

        public static string GetConnectionString()
        {
            return "Host=" + ServerAddress + ";Database=" + DatabaseName + ";Username=" + DatabaseUser + ";Password=" + DatabasePassword;
        }

        /// <summary>The exam checklists (interrogatory headers by code, and their text) that the settings page fills.</summary>
        private static readonly string[] ExamChecklists = { "walking-exam", "Examen de la marche", "shoe-exam", "Examen du chaussage", "podoscopy-exam", "Examen podoscopique",
            "back-exam", "Examen de dos", "face-exam", "Examen de face", "plumbline-exam", "Examen au fil à plomb", "pedicury-exam", "Examen de pédicurie" };

        /// <summary>
        /// Makes the schema of every table where the database has none yet; a new database gets the captions
        /// whose codes the screens fix (SeedCaptions.csv: family;code;order;FR;EN), an agency, the practitioner "system"
        /// and the exam checklists' headers.
        /// </summary>
        public static void EnsureDatabase()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                if (dc.Database.EnsureCreated())
                {
                    using (StreamReader reader = new StreamReader(typeof(PodosatDataProvider).Assembly.GetManifestResourceStream("P7DataCenter.SeedCaptions.csv")))
                    {
                        foreach (string line in reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1))
                        {
                            string[] f = line.Split(';');
                            dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = f[0], Capt_Code = f[1], Capt_Order = short.Parse(f[2]), Capt_FR = f[3], Capt_EN = f[4] });
                        }
                    }
                    // The rows that the screens find by a fixed name: the practice's agency (the administrator's), the
                    // practitioner "system" whom the Podosat 6 import names as creator, the exam checklists' headers.
                    Agency agency = new Agency { Agen_ID = Guid.NewGuid().ToString(), Agen_Name = "Cabinet" };
                    dc.Agency.Add(agency);
                    dc.Practitioner.Add(new Practitioner { Prac_ID = "system", Prac_FullName = "system", Prac_Type = "system", Prac_CreatedDate = DateTime.Now });
                    for (int i = 0; i < ExamChecklists.Length; i += 2)
                    {
                        dc.InterrogatoryHeader.Add(new InterrogatoryHeader { Inhe_ID = Guid.NewGuid().ToString(), Inhe_Code = ExamChecklists[i], Inhe_Text = ExamChecklists[i + 1], Inhe_AgencyID = agency.Agen_ID, Inhe_Order = i / 2 + 1, Inhe_CreatedBy = "system", Inhe_CreatedDate = DateTime.Now });
                    }
                    dc.SaveChanges();
                }
            }
        }

        /// <summary>The caption's text in the language (FR, EN, DE …); the code itself where there is none.</summary>
        public static string GetCaptionByFamilyAndCode(string language, string family, string code)
        {
            return CaptionText(GetCaption(family, code), language) ?? code;
        }

        /// <summary>The same lookup with code and family in the other order, as the older screens call it.</summary>
        public static string GetCaptionByCodeAndFamily(string language, string code, string family)
        {
            return GetCaptionByFamilyAndCode(language, family, code);
        }

        public static List<CustomCaption> GetCaptionsByFamily(string family)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                // Family and code compare without case, as the product's database server compares them.
                string lowerFamily = family?.ToLower();
                return dc.CustomCaption.Where(ro => ro.Capt_Family.ToLower() == lowerFamily && ro.Capt_Deleted == null).OrderBy(ro => ro.Capt_Order).ToList();
            }
        }

        public static List<CustomCaption> GetAllCaptions(string language)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.CustomCaption.Where(ro => ro.Capt_Deleted == null).ToList();
            }
        }

        /// <summary>The text of a caption in a language, by its column Capt_&lt;language&gt;; null where it has none.</summary>
        public static string CaptionText(CustomCaption caption, string language)
        {
            if (caption == null || language == null) return null;
            var column = typeof(CustomCaption).GetProperty("Capt_" + language.ToUpperInvariant());
            return column?.GetValue(caption) as string;
        }

        public static Practitioner GetPractitionerByID(string id)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Practitioner.FirstOrDefault(ro => ro.Prac_ID == id);
            }
        }
    }
}
