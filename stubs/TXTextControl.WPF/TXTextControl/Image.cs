// Stand-in for TX Text Control's TXTextControl.Image: an image of a document, its data and scaling (percent).
using System.IO;

namespace TXTextControl
{
    public class Image
    {
        public Image(string fileName)
        {
            FileName = fileName;
            Data = File.ReadAllBytes(fileName);
        }

        internal Image(byte[] data)
        {
            Data = data;
        }

        public string FileName { get; private set; }
        public byte[] Data { get; private set; }
        public ImageSaveMode SaveMode { get; set; }
        public int HorizontalScaling { get; set; } = 100;
        public int VerticalScaling { get; set; } = 100;
    }
}
