using System;

namespace Torravex2DVisiolib
{
    /// <summary>A Visio scan: the folder RootPath of its images, its title and comments (kept in the folder's Info.txt).</summary>
    public class VisioVM
    {
        public VisioVM(string id)
        {
            ID = id;
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string LeftComment { get; set; }
        public string RightComment { get; set; }
        public string GlobalComment { get; set; }
        public DateTime Date { get; set; }
        public string RootPath { get; set; }
        public string PatientID { get; set; }
    }
}
