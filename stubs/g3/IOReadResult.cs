// Stand-in for g3.IOReadResult: a read's code and message.
namespace g3
{
    public struct IOReadResult
    {
        public IOCode code;
        public string message;

        public IOReadResult(IOCode code, string message) { this.code = code; this.message = message; }
    }
}
