using System.IO;
using System.Linq;
using System.Windows;

namespace SelsaTo.Core
{
    /// <summary>Tells what a file dragged onto the editor is: a document that it opens, an image that it inserts, or neither.</summary>
    public class FileDragDropHandler
    {
        public enum DraggedFileType
        {
            None,
            Document,
            Image
        }

        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        public bool CanDrop { get; private set; }

        public DraggedFileType FileType { get; private set; }

        /// <summary>The file dragged; one file at a time is taken.</summary>
        public string DraggedFile { get; private set; }

        public void Reset()
        {
            CanDrop = false;
            FileType = DraggedFileType.None;
            DraggedFile = null;
        }

        public void CheckDraggedFiles(string[] files)
        {
            Reset();
            if (files == null || files.Length != 1) return;
            DraggedFile = files[0];
            if (FileHandler.StreamTypeOf(DraggedFile) != null)
                FileType = DraggedFileType.Document;
            else if (ImageExtensions.Contains(Path.GetExtension(DraggedFile).ToLowerInvariant()))
                FileType = DraggedFileType.Image;
            CanDrop = FileType != DraggedFileType.None;
        }

        /// <summary>A dropped file is copied into the document: Copy where the source allows it.</summary>
        public DragDropEffects GetDragDropEffect(DragDropEffects allowedEffects)
        {
            return (allowedEffects & DragDropEffects.Copy) != 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }
    }
}
