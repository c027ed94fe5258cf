using P7DataCenter;

namespace CadelioUtilities
{
    /// <summary>The database account that the backup tool connects with: the program's database settings.</summary>
    public class Utility
    {
        public string DatabaseUserID => PodosatDataProvider.DatabaseUser;

        public string DatabasePassword => PodosatDataProvider.DatabasePassword;
    }
}
