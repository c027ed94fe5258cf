using System.Linq;
using Npgsql;
using P7DataCenter;
using Xunit;

namespace Tests
{
    public class SeedCaptionsTests
    {
        [Fact]
        public void NewDatabaseGetsTheConsultationItemsInOrder()
        {
            Database.Open().Dispose();
            string testDatabase = PodosatDataProvider.DatabaseName;
            NpgsqlConnectionStringBuilder server = new NpgsqlConnectionStringBuilder(PodosatDataProvider.MyConnectionString) { Database = "postgres" };
            using (NpgsqlConnection cn = new NpgsqlConnection(server.ConnectionString))
            {
                cn.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS podosat7_seed", cn).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE podosat7_seed", cn).ExecuteNonQuery();
            }
            try
            {
                PodosatDataProvider.DatabaseName = "podosat7_seed";
                PodosatDataProvider.EnsureDatabase();
                // Once the schema stands, a second start adds nothing.
                PodosatDataProvider.EnsureDatabase();

                Assert.Equal(new[] { "anamnesis", "anamnesis-interrogatory", "ProtocoledExam", "exam", "pedicure", "acquisition", "atelier", "prescription", "Recette", "Reports" },
                    PodosatDataProvider.GetCaptionsByFamily("consultation-items").Select(ro => ro.Capt_Code));
                Assert.Equal("Orthèses plantaires", PodosatDataProvider.GetCaptionByFamilyAndCode("FR", "consultation-items", "atelier"));
                Assert.Equal("Walking examination", PodosatDataProvider.GetCaptionByFamilyAndCode("EN", "disponible-examinations", "walking"));
            }
            finally
            {
                PodosatDataProvider.DatabaseName = testDatabase;
            }
        }
    }
}
