using PribeDex.Helpers;
using Vintasoft.WpfTwain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scan through the TWAIN stand-in (no manager nor driver on this machine unless the test
    /// registers them). UserMethods.Scan hands the acquired image on as a BitmapSource, so it only
    /// compiles where PresentationCore loads: these tests run on Windows and are skipped under Mono.
    /// A failed scan is not tested: its error is logged with a message box.
    /// </summary>
    public class PribeDexTests
    {
        private const string Plustek = "Plustek OpticSlim 2610";

        public PribeDexTests()
        {
            DeviceManager.Twain1ManagerInstalled = false;
            DeviceManager.Twain2ManagerInstalled = false;
            DeviceManager.InstalledDevices.Clear();
        }

        private static Device InstallScanner(params AcquireModalState[] outcomes)
        {
            DeviceManager.Twain1ManagerInstalled = true;
            Device device = new Device(Plustek);
            foreach (AcquireModalState state in outcomes) device.DriverOutcomes.Enqueue(state);
            DeviceManager.InstalledDevices.Add(new Device("Other scanner"));
            DeviceManager.InstalledDevices.Add(device);
            return device;
        }

        [WpfFact]
        public void ScanWithoutTwainManagerTellsSo()
        {
            ScanResult result = UserMethods.Scan(Plustek, false);

            Assert.Equal("TWAIN gestionnaire d'appareil est introuvable.", result.ErrorMessage);
            Assert.Null(result.BitmapImage);
        }

        [WpfFact]
        public void ScanRetriesInTwain2ModeThenFindsNoScanner()
        {
            DeviceManager.Twain2ManagerInstalled = true;

            ScanResult result = UserMethods.Scan(Plustek, false);

            Assert.Equal("Scanner Plustek introuvable.", result.ErrorMessage);
            Assert.Null(result.BitmapImage);
        }

        [WpfFact]
        public void ScanCanceledOnTheNamedDeviceGivesNoImage()
        {
            Device device = InstallScanner(AcquireModalState.ScanCanceled);

            ScanResult result = UserMethods.Scan(Plustek, true);

            Assert.Equal("Scan annulé", result.ErrorMessage);
            Assert.Null(result.BitmapImage);
            // The device named was the one set up: the interface as asked, brightness from the settings.
            Assert.True(device.ShowUI);
            Assert.False(device.ShowIndicators);
            Assert.Equal(0f, device.Brightness);
        }

        [WpfFact]
        public void ScanEndingWithoutImageGivesNoErrorAndClosesTheDevice()
        {
            Device device = InstallScanner();

            ScanResult result = UserMethods.Scan(Plustek, false);

            Assert.Equal(string.Empty, result.ErrorMessage);
            Assert.Null(result.BitmapImage);
            Assert.False(device.IsOpen);
        }
    }

    /// <summary>A test of code that needs WPF (PresentationCore): skipped under Mono, which has none.</summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (System.Type.GetType("Mono.Runtime") != null) Skip = "PresentationCore does not load under Mono";
        }
    }
}
