using System;
using P7DataCenter;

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
}
