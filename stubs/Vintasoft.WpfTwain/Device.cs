// Stand-in for Vintasoft.WpfTwain's Device: a TWAIN scanner. No scanner is driven here: the
// device reports, step by step, the outcomes that its driver is given in DriverOutcomes, and an
// acquired image is a blank page.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Vintasoft.WpfTwain
{
    public class Device
    {
        public Device(string productName)
        {
            Info = new DeviceInfo { ProductName = productName };
        }

        public DeviceInfo Info { get; }

        public bool ShowUI { get; set; }
        public bool ShowIndicators { get; set; }
        public float Brightness { get; set; }
        public float Contrast { get; set; }

        public bool IsOpen { get; private set; }

        public ReadOnlyCollection<string> Capabilities => new ReadOnlyCollection<string>(new[] { "Brightness", "Contrast", "ShowUI", "Indicators" });

        /// <summary>What the driver reports at each step of the next acquisitions; None when it has no more.</summary>
        public Queue<AcquireModalState> DriverOutcomes { get; } = new Queue<AcquireModalState>();

        /// <summary>The driver's text of its last error.</summary>
        public string ErrorString { get; set; } = "";

        /// <summary>The image of the last step that acquired one.</summary>
        public AcquiredImage AcquiredImage { get; private set; }

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public AcquireModalState AcquireModal()
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Device is not open.");
            }
            AcquireModalState state = DriverOutcomes.Count > 0 ? DriverOutcomes.Dequeue() : AcquireModalState.None;
            if (state == AcquireModalState.ImageAcquired)
            {
                AcquiredImage = new AcquiredImage();
            }
            return state;
        }
    }
}
