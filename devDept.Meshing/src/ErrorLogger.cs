/// <summary>
/// Receives a routine name and error code from failed argument checks.
/// </summary>
internal sealed class ErrorLogger {

    public ErrorLogger() { }

    public void Report(string procName, int info) {
        procName = procName.Substring(0, 6);
    }

}
