using System;
using System.IO;
using System.Net;
using PodosatLogManager;

namespace PodosatControls.Helpers
{
    /// <summary>The workshop's files that the web service's site serves, kept in the 3D root once downloaded.</summary>
    public static class FileHelper
    {
        /// <summary>The local copy of a file of the site (downloaded when missing); null when it can't be had.</summary>
        private static string DownloadIfNotExists(string localPath, string url)
        {
            try
            {
                if (!File.Exists(localPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                    using (WebClient client = new WebClient())
                        client.DownloadFile(url, localPath);
                }
                return localPath;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "Download " + url, false);
                if (File.Exists(localPath) && new FileInfo(localPath).Length == 0) File.Delete(localPath);
                return null;
            }
        }

        /// <summary>The STL of a correction piece (root\3DFiles\Corrections\fileName); the path, even when the file can't be had.</summary>
        public static string DownloadSTLIfNotExists(string root, string fileName, string gender)
        {
            string localPath = root + @"3DFiles\Corrections\" + fileName;
            DownloadIfNotExists(localPath, Tools.GetServiceAdress() + "ConfigurationFolders/Pieces/STL/" + fileName);
            return localPath;
        }

        /// <summary>The texture of a material (3DFiles\Material\ID.png); empty when there is none.</summary>
        public static string DownloadMaterialIfNotExists(int? materialID)
        {
            if (materialID == null || materialID <= 0) return "";
            return DownloadIfNotExists(Tools.TreeDRoot + @"3DFiles\Material\" + materialID + ".png", Tools.GetServiceAdress() + "ConfigurationFolders/Materials/" + materialID + ".png") ?? "";
        }
    }
}
