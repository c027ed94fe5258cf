using System.Drawing;
using System.IO;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The 3D designer's system files (textures, placeholder pictures), ending with the separator.</summary>
        public static string SystemFilesRoot => TreeDRoot + @"3DFiles\System\";

        /// <summary>The picture of the file, read into memory so that the file stays free (not locked while the picture lives).</summary>
        public static Image GetImageWithoutBlocking(string path)
        {
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
            using (Image img = Image.FromStream(ms))
                return new Bitmap(img);
        }
    }
}
