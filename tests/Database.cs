using System;
using P7DataCenter;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Tests.DatabaseFramework", "Tests")]

namespace Tests
{
    /// <summary>The test database: the PostgreSQL that .ci/run starts, its schema made once.</summary>
    public static class Database
    {
        private static bool created;

        public static Podosat7Entities Open()
        {
            if (!created)
            {
                // PODOSAT_TEST_DB names another test database (one a developer, so that runs don't meet).
                PodosatDataProvider.DatabaseName = Environment.GetEnvironmentVariable("PODOSAT_TEST_DB") ?? PodosatDataProvider.DatabaseName;
                PodosatDataProvider.EnsureDatabase();
                created = true;
            }
            return new Podosat7Entities(PodosatDataProvider.MyConnectionString);
        }
    }

    /// <summary>Makes the test database's schema before any test runs, whichever test comes first.</summary>
    public class DatabaseFramework : XunitTestFramework
    {
        public DatabaseFramework(IMessageSink messageSink) : base(messageSink)
        {
            Database.Open().Dispose();
        }
    }
}
