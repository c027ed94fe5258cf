// Stand-in for Vintasoft.WpfTwain's DeviceManager: the TWAIN device manager. No TWAIN manager
// (twain_32 or TWAINDSM) nor driver is installed here, so the manager is never available and
// lists no device.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Vintasoft.WpfTwain
{
    public class DeviceManager : IDisposable
    {
        public bool IsTwain2Compatible { get; set; }

        /// <summary>Whether the TWAIN manager of the mode asked (TWAIN 1 or 2) is installed: none is here.</summary>
        public bool IsTwainAvailable => false;

        /// <summary>Null until the manager is opened.</summary>
        public ReadOnlyCollection<Device> Devices { get; private set; }

        public void Open()
        {
            if (!IsTwainAvailable)
            {
                throw new InvalidOperationException("TWAIN device manager is not found.");
            }
            Devices = new ReadOnlyCollection<Device>(new List<Device>());
        }

        public void Close()
        {
            Devices = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
