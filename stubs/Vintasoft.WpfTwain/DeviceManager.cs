// Stand-in for Vintasoft.WpfTwain's DeviceManager: the TWAIN device manager. No TWAIN manager nor
// driver runs here, so none is installed and no device is listed unless the host registers them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Vintasoft.WpfTwain
{
    public class DeviceManager : IDisposable
    {
        /// <summary>Whether a TWAIN 1 manager (twain_32) is installed on the machine: none here.</summary>
        public static bool Twain1ManagerInstalled { get; set; }

        /// <summary>Whether a TWAIN 2 manager (TWAINDSM) is installed on the machine: none here.</summary>
        public static bool Twain2ManagerInstalled { get; set; }

        /// <summary>The devices whose drivers are installed, as the manager lists them.</summary>
        public static List<Device> InstalledDevices { get; } = new List<Device>();

        public bool IsTwain2Compatible { get; set; }

        public bool IsTwainAvailable => IsTwain2Compatible ? Twain2ManagerInstalled : Twain1ManagerInstalled;

        /// <summary>Null until the manager is opened.</summary>
        public ReadOnlyCollection<Device> Devices { get; private set; }

        public void Open()
        {
            if (!IsTwainAvailable)
            {
                throw new InvalidOperationException("TWAIN device manager is not found.");
            }
            Devices = new ReadOnlyCollection<Device>(new List<Device>(InstalledDevices));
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
