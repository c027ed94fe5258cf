/*
 * Runs a scan exchange with a mobile application over TCP: it sends the current patient ID to the
 * device's IP address, then listens on the same port for one reply carrying a patient number and a
 * PLY mesh. The received mesh is written to a temporary folder, converted and
 * surface-reconstructed through MeshLabHelper, and loaded into the Eyeshot model through a
 * FrameHelper. FrameHelper then drives the crop, orientation and save steps, and its flags decide
 * which step buttons are visible. Network work runs on a background thread, and every UI change
 * from it is marshalled with Dispatcher.BeginInvoke. The fields fh, worker and server hold the
 * state shared between the UI handlers and that thread.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using P7DataCenter;
using SelsaLia.Helpers;
using SelsaLia.Model;
using Podosat3DCore.Core;
using PodosatControls;
using PodosatLogManager;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelsaLia
{
    // PrideVik's Tools would be met beside the program's.
    using Tools = PodosatControls.Tools;

    /// <summary>
    /// Logique d'interaction pour IOSScanner.xaml
    /// </summary>
    public partial class IOSScanner : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Current scan processor, created anew for each received scan in ReadTransofmedFile; the
        /// step buttons call into it and throw if it is still null.
        /// </summary>
        FrameHelper fh;
        /// <summary>
        /// Background thread running WorkerProcess; at most one runs at a time, as StartToListen
        /// checks IsAlive.
        /// </summary>
        Thread worker;
        private string ipAddress = "";
        public FrameHelper.ScanType CurrentScanType { get; set; }
        /// <summary>
        /// Used both for the outgoing connection to the device and for the local listener that
        /// waits for its reply.
        /// </summary>
        private int port = 16633;
        /// <summary>
        /// Listener created by WorkerProcess and stopped on unload, after a scan is loaded, or
        /// before a new one is created.
        /// </summary>
        TcpListener server;
        public delegate void LoadCompletedEventHandler(object sender);                // déclaration d'un délégué pour l'event LoadCompleted
        /// <summary>
        /// Raised at the end of UserControl_Loaded, once both IP address boxes are filled.
        /// </summary>
        public event LoadCompletedEventHandler LoadCompleted;

        public IOSScanner()
        {
            this.InitializeComponent();
            // All three viewports must be unlocked with the same key before they can render.
            model.Unlock(Tools.EyeshotKey);
            sceneLeft.Unlock(Tools.EyeshotKey);
            sceneRight.Unlock(Tools.EyeshotKey);
            MultiLanguageHelper.InitialiseUserInterface((System.Windows.Controls.Panel)Layoutroot, "ClassicPieceConceptor");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the stored device address for the current practitioner's profile.
            Parameter p = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, "IOSApplicationIPAddress");
            if (p == null)
            {
                // With no stored value, a parameter is created from the text box's current
                // content; its return value is not assigned to p, so the branch further down is
                // skipped and the text box keeps its text.
                this.UpdateParam();
            }

            // Shows the last IPv4 address of this machine; WorkerProcess makes the same choice, so
            // the listener binds to the address shown here.
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    tbIPAddress.Text = ip.ToString();
                }
            }
            if (p != null)
            {
                txtIPAddressIOS.Text = p.Param_Value;
            }
            if (this.LoadCompleted != null)                     // on vérifie que quelqu'un écoute notre event LoadCompleted
            {
                this.LoadCompleted(this);
            }
        }

        /// <summary>
        /// Stores the text box address under the name "IOSApplicationIPAddress" for the current
        /// profile, with a new GUID as ID, through InsertOrUpdateParameter.
        /// </summary>
        private Parameter UpdateParam()
        {
            Parameter p = new Parameter
            {
                Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID,
                Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                Param_CreatedDate = DateTime.Now,
                Param_ID = System.Guid.NewGuid().ToString(),
                Param_Name = "IOSApplicationIPAddress",
                Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID,
                Param_Value = txtIPAddressIOS.Text,
            };

            PodosatDataProvider.InsertOrUpdateParameter(p, Tools.CurrentPrat.Prac_ID);
            return p;
        }

        private void SendPatientID()
        {
            IPAddress ip;
            // An empty or malformed address fails TryParse, so the caller gets the
            // IncorrectIPAddress message and nothing is sent.
            if (!System.Net.IPAddress.TryParse(txtIPAddressIOS.Text, out ip))
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "IncorrectIPAddress"), Tools.ProductName, false);
                return;
            }
            if (!string.IsNullOrEmpty(txtIPAddressIOS.Text))
            {
                // The address is saved before sending, so the next load shows it even if the send
                // fails.
                this.UpdateParam();
                SendID();
                brdWaiting.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "empty-ip-address"), Tools.ProductName, false);
            }
        }

        /// <summary>
        /// Connects to the device and writes the patient ID as raw ASCII, with no delimiter or
        /// length prefix; the device is expected to answer on a new connection to this machine.
        /// </summary>
        private void SendID()
        {
            try
            {
                string ipaddress = txtIPAddressIOS.Text;
                DateTime dt = DateTime.Now;
                dt.ToString();
                TcpClient client = new TcpClient(ipaddress, port);
                var socketStream = client.GetStream();
                byte[] data = System.Text.Encoding.ASCII.GetBytes(Tools.CurrentPatient.Pati_ID);
                socketStream.Write(data, 0, data.Length);
                // The listener starts only after the write succeeds; a connect or write failure
                // jumps to the catch and no thread is started.
                StartToListen();
            }
            catch (Exception)
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "IDSendingError"), Tools.ProductName, false);
                return;
            }
        }
        /// <summary>
        /// If an earlier worker is still waiting for a connection, it is reused instead of starting
        /// a second listener on the same port.
        /// </summary>
        private void StartToListen()
        {
            if (worker == null || !worker.IsAlive)
            {
                worker = new Thread(new ThreadStart(WorkerProcess));
                worker.Start();
            }
        }
        /// <summary>
        /// Runs on the background thread: it accepts a single connection, reads it to the end,
        /// parses it and hands the mesh to SaveAndProcessFile.
        /// </summary>
        private void WorkerProcess()
        {
            try
            {
                // Releases any earlier listener so the port can be bound again.
                if (server != null)
                {
                    server.Stop();
                }
                string ip = "";
                foreach (var address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip = address.ToString();
                    }
                }
                // With no IPv4 address, ip stays empty and Parse throws; the outer catch then
                // shows the error message.
                IPAddress ipAddress = System.Net.IPAddress.Parse(ip);
                server = new TcpListener(ipAddress, port);

                server.Start();
                try
                {
                    // Blocks until the device connects; stopping the listener from
                    // UserControl_Unloaded makes this throw, which leads to the inner catch.
                    TcpClient tcpClient = server.AcceptTcpClient();
                    // 300000 ms, so a stall longer than five minutes between reads fails the
                    // transfer through the inner catch.
                    tcpClient.ReceiveTimeout = 300000;
                    var stream = tcpClient.GetStream();
                    PatientScan patientScan = new PatientScan() { PatientNo = "", PlyFile = "" };

                    // Runs asynchronously on the UI thread, so this text and the progress updates
                    // below may appear after later reads have finished.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tbWaitingForApplication.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "receiving-data");
                        tbWaitingForApplication.InvalidateArrange();
                        tbWaitingForApplication.InvalidateVisual();
                        prgTransfer.Value = 0;
                    }));

                    Byte[] buffer = new Byte[2048];
                    string dataString = "";
                    using (var ms = new MemoryStream())
                    {
                        int numBytesRead;
                        // Reads until the device closes its side, when Read returns 0; the whole
                        // message is collected in memory first.
                        while ((numBytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, numBytesRead);
                            long receivedLength = ms.Length;
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                prgTransfer.Maximum = receivedLength;
                                // Maximum follows the bytes received and Value grows one buffer
                                // (2048) at a time, only while it stays below Maximum; after reads
                                // of 2048, 4096 and 6144 bytes, Value goes 0, 2048, 4096, one
                                // buffer behind.
                                if (prgTransfer.Maximum > prgTransfer.Value + buffer.Length)
                                {
                                    prgTransfer.Value += buffer.Length;
                                }
                                
                                prgTransfer.InvalidateArrange();
                                prgTransfer.InvalidateVisual();
                            }));
                        }
                        dataString = Encoding.ASCII.GetString(ms.ToArray(), 0, (int)ms.Length);
                    }
                    // Parses the JSON-like text by splitting on the plyFile marker rather than
                    // with a JSON parser.
                    string[] data = dataString.Split(new string[] { "plyFile\": \"" }, StringSplitOptions.None);

                    // For {"patientNo": "42", "plyFile": "..." the first part becomes 42 once the
                    // prefix and the separator are removed. The second part is everything after
                    // the marker, kept as is, including any closing characters. Without the
                    // marker, data[1] throws and the inner catch handles it.
                    patientScan.PatientNo = data[0].Replace("{\"patientNo\": \"", "").Replace("\", \"", "");
                    patientScan.PlyFile = data[1];

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        brdProcessing.Visibility = System.Windows.Visibility.Visible;
                    }));
                    // Conversion runs here on the background thread; only loading the result is
                    // sent to the UI thread.
                    SaveAndProcessFile(patientScan);
                    tcpClient.Close();
                    tcpClient.Dispose();
                }
                catch (Exception)
                {
                    // A failed accept, read, parse or processing step shows the generic error and
                    // hides the waiting overlay.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName, false);
                        brdWaiting.Visibility = System.Windows.Visibility.Hidden;
                    }));
                }
            }
            catch (Exception)
            {
                LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.UnExpectedErrorMessage, false);
            }
            // Resets the progress bar whatever the outcome.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                prgTransfer.Value = 0;
            }));
        }
        /// <summary>
        /// Writes the PLY text to a new temp folder whose name is the first 8 characters of a GUID,
        /// converts it to OBJ, then reconstructs a surface into a second OBJ. Each file name comes
        /// from a fresh GUID prefix.
        /// </summary>
        private void SaveAndProcessFile(PatientScan patientScan)
        {
            try
            {
                string folder = Path.GetTempPath() + "\\" + Guid.NewGuid().ToString().Substring(0, 8);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                string plyFile = folder + "\\" + Guid.NewGuid().ToString().Substring(0, 8) + ".ply";

                // ASCII encoding mirrors how the message was decoded, so the bytes on disk match
                // the bytes received.
                byte[] bytes = Encoding.ASCII.GetBytes(patientScan.PlyFile);
                using (FileStream stream = new FileStream(plyFile, FileMode.Create))
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                string objFile = folder + "\\" + Guid.NewGuid().ToString().Substring(0, 8) + "_reconstructed.obj";
                string objRecustructedFile = folder + "\\" + Guid.NewGuid().ToString().Substring(0, 8) + ".obj";
                MeshLabHelper.PlyToObj(plyFile, objFile);
                MeshLabHelper.SurfaceReconstruction(objFile, objRecustructedFile);

                // Loading and hiding the panels touch UI controls, so they run on the UI thread;
                // if conversion throws, this is skipped and the error is only logged.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ReadTransofmedFile(objRecustructedFile);
                    brdTransaction.Visibility = System.Windows.Visibility.Hidden;
                    brdProcessing.Visibility = System.Windows.Visibility.Hidden;
                }));
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveAndProcessFile", true);
            }
        }
        /// <summary>
        /// Loads a reconstructed OBJ into the main model through a new FrameHelper. Its output
        /// folder is the appointment's Scans folder, named by day, month, year, hour and minute, so
        /// two scans in the same minute share a folder.
        /// </summary>
        private void ReadTransofmedFile(string output)
        {
            try
            {
                string path_dest = System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "Scans", String.Format("{0:dd_MM_yyyy_HH_mm}", DateTime.Now));
                if (!System.IO.Directory.Exists(path_dest))
                {
                    System.IO.Directory.CreateDirectory(path_dest);
                }
                if (fh != null)
                {
                    // Lets the previous FrameHelper clear its state before it is replaced.
                    fh.ResetAll();
                }
                fh = new FrameHelper(model, output, path_dest, CurrentScanType);
                // FrameHelper reports its step changes through this handler, which keeps the step
                // buttons in sync.
                fh.PropertyChanged += Fh_PropertyChanged;
                fh.Init(true, false);

                ShowHideButtons(fh);

                // A scan has been received, so the listener is no longer needed.
                if (server != null)
                {
                    server.Stop();
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "ReadStlFile_FromMobileapplication", false);
            }
        }

        private void Fh_PropertyChanged(FrameHelper sender)
        {
            this.ShowHideButtons(sender);
        }

        /// <summary>
        /// Maps FrameHelper flags to the step buttons: CanCrop to step 1, CanOrientate to step 2,
        /// CanSave to step 3, and both feet saved to the step 4 panel.
        /// </summary>
        private void ShowHideButtons(FrameHelper sender)
        {
            if (sender.CanCrop)
            {
                btnValidate1Step.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnValidate1Step.Visibility = System.Windows.Visibility.Hidden;
            }
            if (sender.CanOrientate)
            {
                btnValidate2Step.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnValidate2Step.Visibility = System.Windows.Visibility.Hidden;
            }
            if (sender.CanSave)
            {
                btnValidate3Step.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnValidate3Step.Visibility = System.Windows.Visibility.Hidden;
            }
            if (sender.LeftFootSaved && sender.RightFootSaved)
            {
                spStep4.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                spStep4.Visibility = System.Windows.Visibility.Hidden;
            }

            btnResetCrop.Visibility = System.Windows.Visibility.Visible;
            btnRescan.Visibility = System.Windows.Visibility.Visible;
            // When the box tool is no longer active, the square icon is reset to off so it matches
            // the mode.
            if (sender.CurrentMode != FrameHelper.Mode.Box)
            {
                imgSquare.Tag = "off";
                imgSquare.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/SquareOff.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Only hides the overlay; a listener thread already waiting keeps waiting until a
        /// connection or UserControl_Unloaded.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            brdWaiting.Visibility = Visibility.Hidden;
        }

        private void txtIPAddressIOS_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Mirrors the text into ipAddress; SendID and UpdateParam read the text box directly
            // instead.
            ipAddress = txtIPAddressIOS.Text;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the listener also unblocks a worker still waiting in AcceptTcpClient.
            if (server != null)
            {
                server.Stop();
            }
        }



        private void btnValidate1Step_Click(object sender, RoutedEventArgs e)
        {
            this.fh.CropSelectedZone();
        }

        private void btnValidate2Step_Click(object sender, RoutedEventArgs e)
        {
            this.fh.AxeValidation();
        }

        /// <summary>
        /// SaveAndReset returns the saved OBJ path; a name ending in left.obj, in any case, goes to
        /// the left preview and anything else to the right one.
        /// </summary>
        private void btnValidate3Step_Click(object sender, RoutedEventArgs e)
        {
            string result = this.fh.SaveAndReset();
            if (result.ToLower().EndsWith("left.obj"))
            {
                sceneLeft.Entities.Clear();
                this.ReadObjFile(result, this.sceneLeft);
            }
            else
            {
                sceneRight.Entities.Clear();
                this.ReadObjFile(result, this.sceneRight);
            }
            // Step 4 is offered only when each preview holds exactly one entity, that is, one
            // saved file per foot.
            if (sceneLeft.Entities.Count == 1 && sceneRight.Entities.Count == 1)
            {
                spStep4.Visibility = Visibility.Visible;
            }
            else
            {
                spStep4.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Reads an OBJ with the Eyeshot reader and adds it to the given viewport. The last entity
        /// added is tagged "ios-scan", and the view is set to isometric and zoomed to fit.
        /// </summary>
        private void ReadObjFile(string result, CustomModel model)
        {
            ReadFileAsync f = new ReadOBJ(result, true);

            if (f != null)
            {
                f.DoWork();
                f.AddToScene(model);
                model.SetView(devDept.Eyeshot.viewType.Isometric);
                model.Entities[model.Entities.Count - 1].EntityData = "ios-scan";
                model.Entities.Regen();
                model.ZoomFit();
                model.Invalidate();
            }
        }


        /// <summary>
        /// On success the message is shown and FrameHelper is reinitialised for a new acquisition;
        /// otherwise the generic error is shown.
        /// </summary>
        private void btnValidate4Step_Click(object sender, RoutedEventArgs e)
        {
            if (this.fh.SaveAcquisition(txtName.Text))
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "workhsopwacquisitionsaved"), Tools.ProductName, false);
                this.fh.Init(true, false);
            }
            else
            {
                LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName, false);
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            this.fh.Init(true, false);
        }

        /// <summary>
        /// Shrinks the simulation panel to a fixed 300 by 162 and swaps the icons so the
        /// full-screen one is offered.
        /// </summary>
        private void imgDown_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.brdSimulation.Width = 300;
            this.brdSimulation.Height = 162;
            imgDown.Visibility = System.Windows.Visibility.Hidden;
            imgFullScreen.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Enlarges the simulation panel to the current size of grdModel; the size is taken once
        /// and does not follow later resizes.
        /// </summary>
        private void imgFullScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.brdSimulation.Width = grdModel.ActualWidth;
            this.brdSimulation.Height = grdModel.ActualHeight;
            imgFullScreen.Visibility = System.Windows.Visibility.Hidden;
            imgDown.Visibility = System.Windows.Visibility.Visible;
        }

        private void imgArrow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.model.ActionMode = devDept.Eyeshot.actionType.None;
        }

        /// <summary>
        /// Rotation mode turns off both the FrameHelper box mode and the square icon, so only one
        /// tool looks active.
        /// </summary>
        private void imgRotate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.model.ActionMode = devDept.Eyeshot.actionType.RotateView;
            if (this.fh != null)
            {
                this.fh.CurrentMode = FrameHelper.Mode.None;
            }
            this.imgSquare.Tag = "off";
            this.imgSquare.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/SquareOff.png", UriKind.Relative));
            if (this.fh != null)
            {
                this.fh.CurrentMode = FrameHelper.Mode.None;
            }
        }

        /// <summary>
        /// The square and orientation tools exclude each other, and each icon's Tag string "on" or
        /// "off" holds its state. Turning the box on clears the orientation icon and sets the
        /// viewport's action mode to None so mouse input goes to FrameHelper.
        /// </summary>
        private void imgSquare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.fh != null)
            {
                this.imgOrientation.Tag = "off";
                this.imgOrientation.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Orientation.png", UriKind.Relative));
                if (this.imgSquare.Tag.ToString() == "off")
                {
                    this.imgSquare.Tag = "on";
                    this.imgSquare.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/SquareOn.png", UriKind.Relative));
                    fh.CurrentMode = FrameHelper.Mode.Box;
                    this.model.ActionMode = devDept.Eyeshot.actionType.None;
                }
                else
                {
                    this.imgSquare.Tag = "off";
                    this.imgSquare.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/SquareOff.png", UriKind.Relative));
                    this.fh.CurrentMode = FrameHelper.Mode.None;
                }
            }

        }

        /// <summary>
        /// Same toggle as the square tool, for orientation mode; box mode is always cleared first.
        /// </summary>
        private void imgOrientation_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.fh != null)
            {
                this.imgSquare.Tag = "off";
                this.imgSquare.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/SquareOff.png", UriKind.Relative));
                this.fh.CurrentMode = FrameHelper.Mode.None;
                if (this.imgOrientation.Tag.ToString() == "off")
                {
                    this.imgOrientation.Tag = "on";
                    this.imgOrientation.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/OrientationOn.png", UriKind.Relative));
                    this.fh.CurrentMode = FrameHelper.Mode.Orientation;
                    this.model.ActionMode = devDept.Eyeshot.actionType.None;
                }
                else
                {
                    this.imgOrientation.Tag = "off";
                    this.imgOrientation.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Orientation.png", UriKind.Relative));
                    this.fh.CurrentMode = FrameHelper.Mode.None;
                }
            }
        }

        /// <summary>
        /// Rotates the first entity 180 degrees about the Z axis through the centroid returned by
        /// GetArea; the first entity is assumed to be a Mesh.
        /// </summary>
        private void imgRotate180_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (model.Entities.Count > 0)
            {
                Point3D centroid;
                (model.Entities[0] as Mesh).GetArea(out centroid);
                model.Entities[0].Rotate(Utility.DegToRad(180), Plane.XY.AxisZ, centroid);
                this.model.Entities.Regen();
                this.model.Invalidate();
            }
        }

        /// <summary>
        /// The button's Tag selects the scan type ("1" Foambox, "2" Feetprint, "3" Foot); any other
        /// Tag, or none, keeps the current type.
        /// </summary>
        private void btnResendPatientID_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button).Tag != null)
            {
                var myTag = (sender as System.Windows.Controls.Button).Tag.ToString();
                if (myTag == "1")
                { this.CurrentScanType = FrameHelper.ScanType.Foambox; }
                else if (myTag == "2")
                { this.CurrentScanType = FrameHelper.ScanType.Feetprint; }
                else if (myTag == "3")
                { this.CurrentScanType = FrameHelper.ScanType.Foot; }
            }
            // The waiting text is set right after SendPatientID; it is replaced by the
            // receiving-data caption once the device connects.
            SendPatientID();
            brdWaiting.Visibility = Visibility.Visible;
            tbWaitingForApplication.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "tbWaitingForApplication");
            tbWaitingForApplication.InvalidateArrange();
            tbWaitingForApplication.InvalidateVisual();
        }

        /// <summary>
        /// Reinitialises FrameHelper with a second argument of true and shows the transaction panel
        /// again, the same panel SaveAndProcessFile hides after a scan loads.
        /// </summary>
        private void btnRescan_Click(object sender, RoutedEventArgs e)
        {
            this.fh.Init(true, true);
            brdTransaction.Visibility = System.Windows.Visibility.Visible;
            brdWaiting.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
