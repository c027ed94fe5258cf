using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using P7DataCenter;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB
{
    /// <summary>
    /// The scanner connection of ucIntegration (ucIntegration.ScannerConnection.cs talks to the
    /// scanner service on port 1001): its socket, receive thread and buffer, the status colours,
    /// and the two steps after a scan: naming the folder the scanner writes into (TCP03 + path)
    /// and reading what it wrote there.
    /// </summary>
    public partial class ucIntegration
    {
        private Socket clientSocket;
        private Thread receiveThread;
        /// <summary>The receive buffer, shared by the handshake and the receive thread.</summary>
        private static byte[] result = new byte[1024];
        /// <summary>In double mode the first scan success is only counted; the second saves.</summary>
        private byte successCount = 0;
        private SolidColorBrush redBrush = new SolidColorBrush(Colors.Red);
        private SolidColorBrush activeColor = new SolidColorBrush(Color.FromArgb(255, 111, 93, 245));

        /// <summary>
        /// Tells the scanner the folder to write the scan into: tempFolder\Left or \Right for a
        /// single foot, tempFolder\Double for both. The folder is made first.
        /// </summary>
        private void SaveToTempFolder()
        {
            try
            {
                string path = tempFolder + (scanMode == "single" ? (SelectedScene == "left" ? "Left" : "Right") : "Double");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                clientSocket.Send(Encoding.Unicode.GetBytes("TCP03" + path));
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SaveToTempFolder", true);
            }
        }

        /// <summary>
        /// The scanner has written the scan (OBJ) into the folder SaveToTempFolder named: reads
        /// each foot into its scene, then its measures and landmarks (ReadScanValues).
        /// </summary>
        private void ShowScannedFileObjFormat()
        {
            try
            {
                if (scanMode == "single")
                {
                    ReadScannedFoot(tempFolder + (SelectedScene == "left" ? "Left\\Left_L.obj" : "Right\\Right_R.obj"));
                }
                else
                {
                    SelectedScene = "left";
                    ReadScannedFoot(tempFolder + "Double\\Double_L.obj");
                    SelectedScene = "right";
                    ReadScannedFoot(tempFolder + "Double\\Double_R.obj");
                }
                // The scanner's success answer comes before its files are read: Save is offered once both feet are in.
                if (CurrentScan.LeftFoot != null && CurrentScan.RightFoot != null) btnSave.IsEnabled = true;
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "ShowScannedFileObjFormat", true);
            }
            finally
            {
                rbiWait.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>Scans the foot of the button: the scanner is set to that foot (TCP07L/R), then the scan starts (TCP02).</summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectedScene = sender == btnLeftScan ? "left" : "right";
                scanMode = "single";
                rbiWait.Visibility = Visibility.Visible;
                clientSocket.Send(Encoding.Unicode.GetBytes(SelectedScene == "left" ? "TCP07L" : "TCP07R"));
                Thread.Sleep(1000);
                clientSocket.Send(Encoding.Unicode.GetBytes("TCP02"));
            }
            catch (Exception ex)
            {
                rbiWait.Visibility = Visibility.Collapsed;
                UserMethods.ParseError(ex, "Scan", true);
            }
        }

        /// <summary>
        /// Saves the scan (ScanObject.cprn in its folder; a new scan also its feet as left.obj and right.obj,
        /// which OpenProjectFromScan reads, and its acquisition record), closes the scanner and tells the caller.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Directory.CreateDirectory(CurrentScan.RootPath);
            if (CurrentMode == Mode.Standalone)
                foreach (FootScan foot in new[] { CurrentScan.LeftFoot, CurrentScan.RightFoot }.Where(ro => ro != null && File.Exists(ro.StlPath)))
                {
                    string target = Path.Combine(CurrentScan.RootPath, foot == CurrentScan.LeftFoot ? "left.obj" : "right.obj");
                    File.Copy(foot.StlPath, target, true);
                    foot.StlPath = target;
                }
            SaveCurrentScan();
            if (CurrentMode == Mode.Standalone)
                PodosatDataProvider.InsertWorkshopAcquisition(new WorkshopAcquisitions { Acq_ID = Guid.NewGuid().ToString(), Acq_Date = DateTime.Now, Acq_ScanType = "3D", Acq_Source = "TORRAVEX3D", Acq_PatientID = PodosatControls.Tools.CurrentPatient.Pati_ID, Acq_AppointmentID = PodosatControls.Tools.CurrentAppointment.Appo_ID, Acq_ObjectPath = CurrentScan.RootPath });
            // SaveCurrentScan empties the feet's corrections: a project's pieces are read again.
            if (CurrentProject != null) LoadPieces();
            CloseUsolScanner(false);
            ScanSaved?.Invoke(this);
        }

        /// <summary>After confirmation, leaves the scan unsaved, closes the scanner and tells the caller.</summary>
        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            if (UserMethods.TorravexMessageBox("Voulez-vous abandonner le scan ?", PodosatControls.Tools.ProductName, true) != System.Windows.Forms.DialogResult.Yes) return;
            CloseUsolScanner(false);
            Cancelled?.Invoke(this);
        }

        private void ReadScannedFoot(string fileName)
        {
            FootScan foot = new FootScan { StlPath = fileName };
            if (SelectedScene == "left")
                CurrentScan.LeftFoot = foot;
            else
                CurrentScan.RightFoot = foot;
            if (ReadScannedFile(fileName, false))
                ReadScanValues();
        }
    }
}
