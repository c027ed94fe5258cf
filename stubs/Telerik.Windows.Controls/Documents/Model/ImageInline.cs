// Stand-in for Telerik's document model: a picture in a paragraph, from a file (UriSource) or from bytes.
using System;

namespace Telerik.Windows.Documents.Model
{
    public class ImageInline : Inline
    {
        public ImageInline()
        {
        }

        public ImageInline(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
        /// <summary>The picture's bytes where it was inserted from a stream.</summary>
        public byte[] RawData { get; set; }
        /// <summary>The file extension of RawData, e.g. ".png".</summary>
        public string Extension { get; set; }
        public string Alt { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
