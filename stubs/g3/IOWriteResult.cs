// Stand-in for g3.IOWriteResult: a write's code and message.
namespace g3
{
    public struct IOWriteResult
    {
        public IOCode code;
        public string message;

        public IOWriteResult(IOCode code, string message) { this.code = code; this.message = message; }
    }
}
