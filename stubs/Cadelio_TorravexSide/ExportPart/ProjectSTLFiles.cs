// Part of the Cadelio_TorravexSide stand-in: the STL export's own work, clear of WPF; the panel STLExporter calls it.
using System.Collections.Generic;
using System.IO;
using IxMilia.Stl;
using P7DataCenter;
using PodosatControls;

namespace Cadelio_TorravexSide.ExportPart
{
    /// <summary>The project's pieces to produce (Left_ToProduce.stl, Right_ToProduce.stl of its folder) as STL files for a machine.</summary>
    public static class ProjectSTLFiles
    {
        /// <summary>Writes each piece of the project into the folder as binary STL, &lt;project&gt;_Left.stl and _Right.stl; returns the files written.</summary>
        public static List<string> Export(string projectID, string folder)
        {
            List<string> written = new List<string>();
            WorkshopProject project = PodosatDataProvider.GetWorkshopProjectByID(projectID);
            if (project == null) return written;
            string root = Path.Combine(Tools.PatientsRoot, project.Proj_PatientID, "Appointments", project.Proj_AppointmentID, "InsoleProjects", project.Proj_ID);
            foreach (string side in new[] { "Left", "Right" })
            {
                string source = Path.Combine(root, side + "_ToProduce.stl");
                if (!File.Exists(source)) continue;
                StlFile piece;
                using (FileStream stream = File.OpenRead(source)) piece = StlFile.Load(stream);
                piece.SolidName = project.Proj_ID + "_" + side;
                string target = Path.Combine(folder, piece.SolidName + ".stl");
                using (FileStream stream = File.Create(target)) piece.Save(stream, false);
                written.Add(target);
            }
            return written;
        }
    }
}
