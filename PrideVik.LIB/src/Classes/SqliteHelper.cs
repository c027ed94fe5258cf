/*
 * Reads and writes rows of the SQLite Projects table through the ProjectsVM model, opening a fresh
 * connection in each call from a connection string fixed once from Tools.DbPath. Projects are
 * never physically removed. DeleteProject sets the Deleted column, GetProjects lists only rows
 * where it is NULL, and GetProjectByID ignores the column. ChangeProjectStatus writes the status
 * text 'Envoyé', which GetProjects tests to choose between two visibility flags. Apart from
 * GetProjects, each method catches its exceptions, passes them to UserMethods.ParseError and
 * returns a fallback value.
 */
using PrideVik.LIB.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace PrideVik.LIB.Classes
{
    public static class SqliteHelper
    {
        /// <summary>
        /// Built during static initialization, so a later assignment to Tools.DbPath does not reach
        /// this string.
        /// </summary>
        static string sqliteConnectionStr = @"data source=" + Tools.DbPath;

        /// <summary>
        /// Renvoi la liste des projets dans la base de données
        /// </summary>
        /// <returns></returns>
        public static List<ProjectsVM> GetProjects()
        {
            // Unlike the other methods here there is no try/catch, so database and conversion
            // errors propagate to the caller.
            List<ProjectsVM> res = new List<ProjectsVM>();
            using (SQLiteConnection cnx = new SQLiteConnection(sqliteConnectionStr))
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Projects WHERE Deleted IS NULL ORDER BY ProjectDate DESC", cnx))
                {
                    // A newly created connection starts closed, so this opens it, and the using
                    // blocks close it when the method leaves them.
                    if (cmd.Connection.State == ConnectionState.Closed)
                        cmd.Connection.Open();
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        ProjectsVM proj = new ProjectsVM();
                        proj.ID = reader["ID"].ToString();
                        // Convert.ToDateTime throws on a NULL ProjectDate. SentDate is guarded and
                        // stays at its default when NULL.
                        proj.ProjectDate = Convert.ToDateTime(reader["ProjectDate"]);
                        proj.Patient = reader["Patient"].ToString();
                        proj.ProjectStatus = reader["ProjectStatus"].ToString();
                        if (reader["SentDate"] != DBNull.Value && reader["SentDate"] != null)
                            proj.SentDate = Convert.ToDateTime(reader["SentDate"]);
                        proj.ProjectNo = reader["ProjectNo"].ToString();
                        // 'Envoyé' is the literal that ChangeProjectStatus writes. Sent rows show
                        // the CheckVisibility element and hide the other one, and every other row
                        // does the reverse.
                        if (proj.ProjectStatus == "Envoyé")
                        {
                            proj.Visibility = System.Windows.Visibility.Collapsed;
                            proj.CheckVisibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            proj.Visibility = System.Windows.Visibility.Visible;
                            proj.CheckVisibility = System.Windows.Visibility.Collapsed;
                        }
                        res.Add(proj);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Renvoi le projet chargé va l'id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static ProjectsVM GetProjectByID(string id)
        {
            ProjectsVM project = null;
            try
            {
                using (SQLiteConnection cnx = new SQLiteConnection(sqliteConnectionStr))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM Projects WHERE ID = @ID ", cnx))
                    {
                        if (cmd.Connection.State == ConnectionState.Closed)
                            cmd.Connection.Open();
                        cmd.Parameters.AddWithValue("@ID", id);
                        SQLiteDataReader reader = cmd.ExecuteReader();
                        // If no row matches, project stays null. If several rows match, the last
                        // one read wins.
                        while (reader.Read())
                        {
                            project = new ProjectsVM();
                            project.ClientID = reader["ClientID"].ToString();
                            project.ID = reader["ID"].ToString();
                            // NULL object columns leave LeftObject and RightObject unset, whereas
                            // NULL thumbnail, template or description columns become empty strings
                            // through DBNull.ToString().
                            if (reader["LeftObject"] != null && reader["LeftObject"] != DBNull.Value)
                                project.LeftObject = reader["LeftObject"].ToString();
                            if (reader["RightObject"] != null && reader["RightObject"] != DBNull.Value)
                                project.RightObject = reader["RightObject"].ToString();
                            project.ProjectDataPath = reader["ProjectDataPath"].ToString();
                            project.Patient = reader["Patient"].ToString();
                            project.ProjectNo = reader["ProjectNo"].ToString();
                            project.ProjectDate = Convert.ToDateTime(reader["ProjectDate"]);
                            project.LeftThumbnailPath = reader["LeftThumbnail"].ToString();
                            project.RightThumbnailPath = reader["RightThumbnail"].ToString();
                            project.Template = reader["Template"].ToString();
                            project.Description = reader["Description"].ToString();
                            // Convert.ToInt16 throws on NULL or on values outside -32768..32767,
                            // and the catch below reports it.
                            project.ShoeSize = Convert.ToInt16(reader["ShoeSize"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error the method still returns whatever project holds at that point.
                UserMethods.ParseError(ex, "GetProjectByID", true);
            }
            return project;
        }

        /// <summary>
        /// intert ou met à jour le projet
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static bool InsertProject(ProjectsVM project)
        {
            bool success = true;
            try
            {
                using (SQLiteConnection cnx = new SQLiteConnection(sqliteConnectionStr))
                {
                    // The statement only inserts, and a duplicate ID is accepted or rejected
                    // according to the table's constraints, with a rejection ending in a false
                    // return. Deleted and SentDate are not written, so unless the schema gives
                    // them defaults a new row has both NULL and shows up in GetProjects.
                    using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Projects (ID, ProjectDate, ClientID, ProjectDetails, ProjectStatus, LeftObject, RightObject, Patient, PatientID, ProjectNo, ProjectDataPath, LeftThumbnail, RightThumbnail, Template, Description, ShoeSize)  VALUES( @ID, @ProjectDate, @ClientID, @ProjectDetails, @ProjectStatus, @LeftObject, @RightObject, @Patient, @PatientID, @ProjectNo, @ProjectDataPath, @LeftThumbnail, @RightThumbnail, @Template, @Description, @ShoeSize) ", cnx))
                    {
                        if (cmd.Connection.State == ConnectionState.Closed)
                            cmd.Connection.Open();
                        cmd.Parameters.AddWithValue("@ID", project.ID);
                        cmd.Parameters.AddWithValue("@ProjectDate", project.ProjectDate);
                        cmd.Parameters.AddWithValue("@ClientID", project.ClientID);
                        // The ProjectDetails column is filled from the ProjectData property.
                        cmd.Parameters.AddWithValue("@ProjectDetails", project.ProjectData);
                        cmd.Parameters.AddWithValue("@ProjectStatus", project.ProjectStatus);
                        cmd.Parameters.AddWithValue("@LeftObject", project.LeftObject);
                        cmd.Parameters.AddWithValue("@RightObject", project.RightObject);
                        cmd.Parameters.AddWithValue("@Patient", project.Patient);
                        cmd.Parameters.AddWithValue("@PatientID", project.PatientID);
                        cmd.Parameters.AddWithValue("@ProjectNo", project.ProjectNo);
                        cmd.Parameters.AddWithValue("@ProjectDataPath", project.ProjectDataPath);
                        cmd.Parameters.AddWithValue("@LeftThumbnail", project.LeftThumbnailPath);
                        cmd.Parameters.AddWithValue("@RightThumbnail", project.RightThumbnailPath);
                        cmd.Parameters.AddWithValue("@Template", project.Template);
                        cmd.Parameters.AddWithValue("@Description", project.Description);
                        cmd.Parameters.AddWithValue("@ShoeSize", project.ShoeSize);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "InsertProject", true);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Génère le numéro de dossier du projet
        /// </summary>
        /// <returns></returns>
        private static string GenerateProjectNo()
        {
            try
            {
                using (SQLiteConnection cnx = new SQLiteConnection(sqliteConnectionStr))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(ID) FROM Projects", cnx))
                    {
                        if (cmd.Connection.State == ConnectionState.Closed)
                            cmd.Connection.Open();
                        // Counts every row, soft-deleted ones included, and adds one. For example,
                        // 41 rows give 42, padded to "000042". With 999999 rows the result is
                        // 1000000, which has seven digits and is returned unpadded.
                        int result = Convert.ToInt32(cmd.ExecuteScalar());
                        result++;
                        string str = result.ToString();
                        while (str.Length < 6)
                        {
                            str = "0" + str;
                        }
                        return str;
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "GenerateProjectNo", true);
                return "error";
            }
        }

        /// <summary>
        /// Supprime un projet
        /// </summary>
        /// <param name="id">id du projet</param>
        public static void DeleteProject(string id)
        {
            try
            {
                using (SQLiteConnection cnx = new SQLiteConnection(sqliteConnectionStr))
                {
                    // Soft delete: the row stays in the table and GetProjectByID still loads it,
                    // but GetProjects skips it because Deleted is no longer NULL.
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE Projects SET Deleted = @Deleted WHERE ID = @ID", cnx))
                    {
                        if (cmd.Connection.State == ConnectionState.Closed)
                            cmd.Connection.Open();
                        cmd.Parameters.AddWithValue("@ID", id);
                        cmd.Parameters.AddWithValue("@Deleted", true);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "DeleteProject", true);
            }
        }

        /// <summary>
        /// Marks a project as sent and stamps SentDate with the local time from DateTime.Now. An
        /// unknown id updates no row and raises no error.
        /// </summary>
        public static void ChangeProjectStatus(string id)
        {
            try
            {
                using (SQLiteConnection cnx = new SQLiteConnection(sqliteConnectionStr))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE Projects SET ProjectStatus = 'Envoyé', SentDate = @Date WHERE ID = @ID", cnx))
                    {
                        if (cmd.Connection.State == ConnectionState.Closed)
                            cmd.Connection.Open();
                        cmd.Parameters.AddWithValue("@ID", id);
                        cmd.Parameters.AddWithValue("@Date", DateTime.Now);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "ChangeProjectStatus", true);
            }
        }
    }
}
