/*
 * Builds folder info from a path: Name is the last path segment with "Project_" removed, and
 * CreatedDate is parsed from that segment. If parsing fails, Error is set and CreatedDate falls
 * back to the current time.
 */
using System;
using System.IO;

namespace PrideVik.LIB.Classes
{
    public class CustomFolderInfo
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Error { get; set; }

        public CustomFolderInfo(string rootPath)
        {
            try
            {
                Path = rootPath;
                Name = Path.Substring(Path.LastIndexOf("\\") + 1).Replace("Project_", "");

                string dateTimeString = rootPath.Substring(rootPath.LastIndexOf("\\") + 1);
                // Expects day_month_year then hour_minute after the prefix, e.g.
                // Project_25_12_2023_14_30 gives 25 December 2023 at 14:30.
                string datePart = dateTimeString.Replace("Project_", "").Substring(0, 10).Replace("_", "-");
                string timePart = dateTimeString.Replace("Project_", "").Substring(11).Replace("_", ":");

                CreatedDate = new DateTime(Convert.ToInt32(datePart.Split('-')[2]), Convert.ToInt32(datePart.Split('-')[1]), Convert.ToInt32(datePart.Split('-')[0]), Convert.ToInt32(timePart.Split(':')[0]), Convert.ToInt32(timePart.Split(':')[1]), 0);
            }
            catch(Exception)
            {
                Error = "Wrong date format";
                CreatedDate = DateTime.Now;
            }
        }

    
    }
}
