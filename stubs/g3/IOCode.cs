// Stand-in for g3.IOCode: the outcome of a mesh read or write.
namespace g3
{
    public enum IOCode { Ok, FileAccessError, UnknownFormatError, FormatNotSupportedError, GenericReaderError }
}
