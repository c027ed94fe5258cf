// Stand-in for Telerik's IDocumentFormatProvider: reads and writes a RadDocument in a file format.
using System.IO;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders
{
    public interface IDocumentFormatProvider
    {
        RadDocument Import(Stream input);
        void Export(RadDocument document, Stream output);
    }
}
