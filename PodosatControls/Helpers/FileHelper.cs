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

        /// <summary>The STL of a correction piece of monoblock milled insoles (root\3DFiles\Corrections\MonoblockMilled\[gender\]fileName).</summary>
        public static string DownloadMonoblockMilledSTLIfNotExists(string root, string fileName, string gender) => DownloadPieceSTL(root, "MonoblockMilled", fileName, gender);

        /// <summary>The STL of a correction piece of classic milled insoles (root\3DFiles\Corrections\ClassicMilled\[gender\]fileName).</summary>
        public static string DownloadClassicMilledSTLIfNotExists(string root, string fileName, string gender) => DownloadPieceSTL(root, "ClassicMilled", fileName, gender);

        /// <summary>The path of the piece's STL of the kind (and gender, when given), even when the file can't be had.</summary>
        private static string DownloadPieceSTL(string root, string kind, string fileName, string gender)
        {
            string sub = string.IsNullOrEmpty(gender) ? "" : gender + @"\";
            string localPath = root + @"3DFiles\Corrections\" + kind + @"\" + sub + fileName;
            DownloadIfNotExists(localPath, Tools.GetServiceAdress() + "ConfigurationFolders/Pieces/" + kind + "/STL/" + sub.Replace(@"\", "/") + fileName);
            return localPath;
        }

        /// <summary>The picture of a milling block (3DFiles\MillingBlock\ID.png); empty when it can't be had.</summary>
        public static string DownloadBlockIfNotExists(int blockID) =>
            DownloadIfNotExists(Tools.TreeDRoot + @"3DFiles\MillingBlock\" + blockID + ".png", Tools.GetServiceAdress() + "ConfigurationFolders/MillingBlocks/" + blockID + ".png") ?? "";

        /// <summary>The texture of a material (3DFiles\Material\ID.png); empty when there is none.</summary>
        public static string DownloadMaterialIfNotExists(int? materialID)
        {
            if (materialID == null || materialID <= 0) return "";
            return DownloadIfNotExists(Tools.TreeDRoot + @"3DFiles\Material\" + materialID + ".png", Tools.GetServiceAdress() + "ConfigurationFolders/Materials/" + materialID + ".png") ?? "";
        }
    }
}
