// Stand-in for Vintasoft.WpfTwain's AcquireModalState: what one step of a modal acquisition reports.
namespace Vintasoft.WpfTwain
{
    public enum AcquireModalState
    {
        None,
        ImageAcquired,
        ScanCanceled,
        ScanFailed
    }
}
