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
                PodosatDataProvider.EnsureDatabase();
                created = true;
            }
            return new Podosat7Entities(PodosatDataProvider.MyConnectionString);
        }
    }
}
