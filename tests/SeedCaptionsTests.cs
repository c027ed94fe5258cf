/*
 * Builds a new PostgreSQL database beside the test database, points the provider at it and runs
 * EnsureDatabase twice. It then checks the seeded rows that screens look up by code: caption
 * families, the agency, the system practitioner, interrogatory headers, template names and report
 * field trees. DatabaseName is static state shared with the other tests, so it is switched back in
 * a finally block whatever the asserts do.
 */
using System.Linq;
using Npgsql;
using P7DataCenter;
using Xunit;

namespace Tests
{
    public class SeedCaptionsTests
    {
        [Fact]
        public void NewDatabaseGetsTheRowsAndCaptionsThatTheScreensNameByCode()
        {
            Database.Open().Dispose();
            // The new database is named after the test database with "_new" added.
            string testDatabase = PodosatDataProvider.DatabaseName, newDatabase = testDatabase + "_new";
            // Creating and dropping a database is done while connected to the server's "postgres"
            // database, because PostgreSQL won't drop the database a session is connected to.
            NpgsqlConnectionStringBuilder server = new NpgsqlConnectionStringBuilder(PodosatDataProvider.MyConnectionString) { Database = "postgres" };
            using (NpgsqlConnection cn = new NpgsqlConnection(server.ConnectionString))
            {
                cn.Open();
                // Dropping first stops a copy left by an earlier run from making CREATE DATABASE
                // fail.
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + newDatabase, cn).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE " + newDatabase, cn).ExecuteNonQuery();
            }
            try
            {
                // After this, the provider's calls, and the connection string read further down,
                // are expected to reach the new database.
                PodosatDataProvider.DatabaseName = newDatabase;
                PodosatDataProvider.EnsureDatabase();
                // Once the schema stands, a second start adds nothing.
                PodosatDataProvider.EnsureDatabase();

                // The consultation items are checked in order, ten codes.
                Assert.Equal(new[] { "anamnesis", "anamnesis-interrogatory", "ProtocoledExam", "exam", "pedicure", "acquisition", "atelier", "prescription", "Recette", "Reports" },
                    PodosatDataProvider.GetCaptionsByFamily("consultation-items").Select(ro => ro.Capt_Code));
                Assert.Equal("Orthèses plantaires", PodosatDataProvider.GetCaptionByFamilyAndCode("FR", "consultation-items", "atelier"));
                Assert.Equal("Walking examination", PodosatDataProvider.GetCaptionByFamilyAndCode("EN", "disponible-examinations", "walking"));
                // The Podosat 6 import's agency and creator, the checklists that Personnalisation fills by code.
                using (Podosat7Entities dc = new Podosat7Entities(PodosatDataProvider.MyConnectionString)) Assert.Single(dc.Agency);
                Assert.NotNull(PodosatDataProvider.GetPractitionerByID("system"));
                foreach (string exam in new[] { "walking-exam", "shoe-exam", "podoscopy-exam", "back-exam", "face-exam", "plumbline-exam", "pedicury-exam" })
                    Assert.NotNull(PodosatDataProvider.GetInterrogatoryHeaderByCode(exam));
                // The compare prints' codes and the report page's items link templates to modules.
                string[] modules = PodosatDataProvider.GetCaptionsByFamily("Template_Name").Select(ro => ro.Capt_Code).ToArray();
                // The compare prints look up their template as the module code followed by
                // "-compare".
                foreach (string code in new[] { "walking-exam", "shoe-exam", "podoscopic-exam", "plumb-line-exam", "frontal-exam", "back-exam", "pedi-pedi" })
                    Assert.Contains(code + "-compare", modules);
                foreach (string tag in new[] { "general-informations", "anamnesis", "pedicure", "podograph", "scanner-capron-3D", "visio", "orthesis", "prescription", "receipt" })
                    Assert.Contains(tag, modules);
                Assert.Equal(5, PodosatDataProvider.GetCaptionsByFamily("impression-combo").Count);
                Assert.Equal(new[] { "Exam1", "Exam2", "Exam3", "Exam4", "Exam5", "Exam6", "Exam7" }, PodosatDataProvider.GetReportFieldTreeForProtocoledExam("FR").Select(ro => ro.Code));
                // Seven exam fields in all, split between the "-exam" and "-pedi" filters.
                Assert.Equal(7, PodosatDataProvider.GetReportFieldTree("-exam", "FR").Count + PodosatDataProvider.GetReportFieldTree("-pedi", "FR").Count);
                Assert.Contains(PodosatDataProvider.GetReportFieldTreeForSatelliters("FR"), ro => ro.Code == "Podograph\\Left.jpg");
                Assert.Contains(PodosatDataProvider.GetReportFieldTreeForExamSchemas("FR", true), ro => ro.Code == "Marche_FirstPhoto.png");
                Assert.Contains(PodosatDataProvider.GetReportFieldTreeForExamSchemas("FR", false), ro => ro.Code == "FilaPlombPartie1.jpg");
                Assert.Contains(PodosatDataProvider.GetReportFieldTreeForExamSchemas("FR", false), ro => ro.Code == "Pedicurie.jpg");
            }
            finally
            {
                // Other tests in the same process go back to the test database.
                PodosatDataProvider.DatabaseName = testDatabase;
            }
        }
    }
}
