// Stand-in for Vintasoft.WpfTwain's Device: a TWAIN scanner. No scanner is driven here: the
// manager lists none, and a device's acquisition reports at once that it has no image.
using System.Collections.ObjectModel;

namespace Vintasoft.WpfTwain
{
    public class Device
    {
        public DeviceInfo Info { get; } = new DeviceInfo();

        public bool ShowUI { get; set; }
        public bool ShowIndicators { get; set; }
        public float Brightness { get; set; }
        public float Contrast { get; set; }

        public ReadOnlyCollection<string> Capabilities => new ReadOnlyCollection<string>(new[] { "Brightness", "Contrast", "ShowUI", "Indicators" });

        /// <summary>The driver's text of its last error.</summary>
        public string ErrorString { get; set; } = "";

        /// <summary>The image of the last step that acquired one.</summary>
        public AcquiredImage AcquiredImage { get; private set; }

        public void Open()
        {
        }

        public void Close()
        {
        }

        /// <summary>One step of a modal acquisition: with no driver, None (no more images).</summary>
        public AcquireModalState AcquireModal()
        {
            return AcquireModalState.None;
        }
    }
}
