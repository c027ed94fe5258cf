/*
 * Looks up a project by its ID through the SQLite helper and returns a boolean result flag.
 */
using PrideVik.LIB.Models;

namespace PrideVik.LIB.Classes
{
    public static class ProjectHelper
    {
        public static bool SendProject(string id)
        {
            bool retVal = true;

            ProjectsVM vm = SqliteHelper.GetProjectByID(id);




            return retVal;
        }
    }
}
