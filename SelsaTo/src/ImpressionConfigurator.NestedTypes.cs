using System.Windows.Controls;
using TXTextControl;

namespace SelsaTo
{
    /// <summary>
    /// Logique d'interaction pour ImpressionConfigurator.xaml
    /// </summary>
    public partial class ImpressionConfigurator : UserControl
    {
        #region members
        /// <summary>
        /// Immutable pairing of output format and target directory. The setters are private, so
        /// both values are fixed at construction.
        /// </summary>
        private sealed class MergeIntoSeparateFilesInfo
        {
            public string DirectoryName { get; private set; }

            public StreamType StreamType { get; private set; }

            public MergeIntoSeparateFilesInfo(StreamType streamType, string dirName)
            {
                StreamType = streamType;
                DirectoryName = dirName;
            }
        }

        /// <summary>
        /// Same shape as the separate-files variant, but it names a single output file rather than
        /// a directory.
        /// </summary>
        private sealed class MergeIntoSingleFileInfo
        {
            public string FileName { get; private set; }

            public StreamType StreamType { get; private set; }

            public MergeIntoSingleFileInfo(StreamType streamType, string fileName)
            {
                StreamType = streamType;
                FileName = fileName;
            }
        }

        /// <summary>
        /// Values start at 1, so an uninitialised TypeSaveFile (0) matches none of these members.
        /// </summary>
        public enum TypeSaveFile
        {
            Save = 1,
            SaveAs = 2,
            SaveBeforeSendingMail = 3,
            SaveAsModele = 4
        }
        #endregion

        /// <summary>
        /// Format d'image d'un document
        /// </summary>
        private enum ImageIndex
        {
            /// <summary>
            /// Une image bitmap
            /// </summary>
            Bmp = 1,
            /// <summary>
            /// Une image Tiff
            /// </summary>
            Tif = 2,
            /// <summary>
            /// Une image Metafile
            /// </summary>
            Wmf = 3,
            /// <summary>
            /// Une image Png
            /// </summary>
            Png = 4,
            /// <summary>
            /// Une image Jpg
            /// </summary>
            Jpg = 5,
            /// <summary>
            /// Une image Gif
            /// </summary>
            Gif = 6
        }
    }
}
