// Stand-in for Vintasoft.WpfTwain's DeviceInfo: what a TWAIN driver tells of its device.
namespace Vintasoft.WpfTwain
{
    public class DeviceInfo
    {
        public string ProductName { get; set; }
    }
}
