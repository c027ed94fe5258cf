/*
 * Talks to a scanner service on the local machine over TCP and turns its results into foot
 * measurements and 3D markers for the control. ConnectToScanner opens the shared clientSocket and
 * reads the TCP01 handshake reply. It then hands the socket to ReceiveMessage on a background
 * thread, which decodes five-character operation codes and posts every UI change through the
 * Dispatcher. ReadScanValues reads the measurement CSV from the temp folder into CurrentScan for
 * the selected foot and draws landmark spheres. TranslateLabelName goes the other way, storing a
 * point into the foot and returning its label. CloseUsolScanner reuses the same socket and thread,
 * so ConnectToScanner has to run before it.
 */
using PrideVik.LIB.Classes;
using devDept.Geometry;
using devDept.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using Telerik.Windows.Controls;
using System.Media;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Media.Media3D;
using Point3D = devDept.Geometry.Point3D;

using Geo = System.Windows.Media.Media3D;
using System.Data;
using System.Xml.Linq;

namespace PrideVik.LIB
{
    /// <summary>
    /// Logique d'interaction pour ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// Maps a landmark key to a short French display label and also stores point in the
        /// matching field of CurrentScan.LeftFoot when SelectedScene is exactly "left", or of
        /// RightFoot for any other value. The keys are the same strings AddLandmarkPoints passes to
        /// AddSphere. Example: name "HeelTip" with SelectedScene "left" sets LeftFoot.HeelTip =
        /// point and returns "Arrière t. ". The foot object for the chosen side must already exist,
        /// because the setter dereferences it directly.
        /// </summary>
        private string TranslateLabelName(string name, CustomPoint3D point)
        {
            string result = "";
            // footSide is never reassigned, so every returned label is its prefix followed by one
            // trailing space, e.g. "M5 " for "FifthMet".
            string footSide = "";
            switch (name)
            {
                case "FirstMet":
                    result = "M1 " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.FirstMet = point;
                    else
                        CurrentScan.RightFoot.FirstMet = point;
                    break;

                case "FifthMet":
                    result = "M5 " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.FifthMet = point;
                    else
                        CurrentScan.RightFoot.FifthMet = point;
                    break;

                case "HeelCenter":
                    result = "Centre t. " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.HeelCenter = point;
                    else
                        CurrentScan.RightFoot.HeelCenter = point;
                    break;

                case "ToeTip":
                    result = "Ph. D1 " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.ToeTip = point;
                    else
                        CurrentScan.RightFoot.ToeTip = point;
                    break;

                case "HeelTip":
                    result = "Arrière t. " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.HeelTip = point;
                    else
                        CurrentScan.RightFoot.HeelTip = point;
                    break;

                case "MedForeFoot":
                    result = "med a. p. " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.MedForeFoot = point;
                    else
                        CurrentScan.RightFoot.MedForeFoot = point;
                    break;

                case "LatForeFoot":
                    result = "lat a. p. " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.LatForeFoot = point;
                    else
                        CurrentScan.RightFoot.LatForeFoot = point;
                    break;

                case "MedHeel":
                    result = "méd. talon " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.MedHeel = point;
                    else
                        CurrentScan.RightFoot.MedHeel = point;
                    break;

                case "LatHeel":
                    result = "lat. talon " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.LatHeel = point;
                    else
                        CurrentScan.RightFoot.LatHeel = point;
                    break;

                case "Arch":
                    result = "Voûte " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.Arch = point;
                    else
                        CurrentScan.RightFoot.Arch = point;
                    break;

                // UserPoint1, UserPoint2 and LatArch are stored here, but they are not among the
                // names AddLandmarkPoints draws.
                case "UserPoint1":
                    result = "P1. " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.UserPoint1 = point;
                    else
                        CurrentScan.RightFoot.UserPoint1 = point;
                    break;

                case "UserPoint2":
                    result = "P2. " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.UserPoint2 = point;
                    else
                        CurrentScan.RightFoot.UserPoint2 = point;
                    break;

                case "LatArch":
                    result = "Lat. vôute " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.LatArch = point;
                    else
                        CurrentScan.RightFoot.LatArch = point;
                    break;

                case "MedToe":
                    result = "méd pouce " + footSide;
                    if (SelectedScene == "left")
                        CurrentScan.LeftFoot.MedToe = point;
                    else
                        CurrentScan.RightFoot.MedToe = point;
                    break;
                // Lateral and medial Chopart share one label text, so the label alone does not
                // tell them apart; only the field that receives the point does.
                case "LateralChopart":
                    result = "Art. médio-tarsienne " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.LateralChopart = point;
                    }
                    else

                        CurrentScan.RightFoot.LateralChopart = point;
                    break;
                case "MedialChopart":
                    result = "Art. médio-tarsienne " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.MedialChopart = point;
                    }
                    else

                        CurrentScan.RightFoot.MedialChopart = point;
                    break;
                // As with Chopart, both Lisfranc keys return the same label and differ only in the
                // field they write.
                case "LateralLisFranc":
                    result = "Art. tarsométatarsienne " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.LateralLisFranc = point;
                    }
                    else

                        CurrentScan.RightFoot.LateralLisFranc = point;
                    break;
                case "MedialLisFranc":
                    result = "Art. tarsométatarsienne " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.MedialLisFranc = point;
                    }
                    else

                        CurrentScan.RightFoot.MedialLisFranc = point;
                    break;
                case "LisFrancCenter":
                    // This prefix ends with two spaces, so with footSide empty the label ends with
                    // three.
                    result = "Limite ARC  " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.LisFrancCenter = point;
                    }
                    else
                        CurrentScan.RightFoot.LisFrancCenter = point;
                    break;
                case "ArchWidthExtern":
                    result = "L. Voute ext. " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.ArchWidthExtern = point;
                    }
                    else

                        CurrentScan.RightFoot.ArchWidthExtern = point;
                    break;
                case "ArchWidthMiddle":
                    result = "L. Voute int. " + footSide;
                    if (SelectedScene == "left")
                    {
                        CurrentScan.LeftFoot.ArchWidthMiddle = point;
                    }
                    else

                        CurrentScan.RightFoot.ArchWidthMiddle = point;
                    break;
                // An unrecognised name, including null (a null string matches no case), returns
                // "?" and leaves both feet unchanged.
                default:
                    return "?";
            }
            return result;

            
        }

        /// <summary>
        /// Creates a TCP socket to port 1001 on the loopback address and stores it in the shared
        /// clientSocket field used by ConnectToScanner, ReceiveMessage and CloseUsolScanner.
        /// Connect blocks and throws a SocketException when nothing listens on that port. This
        /// method does not catch it, so the caller's handler receives it.
        /// </summary>
        private void InitialiseClientSocket()
        {
            IPAddress address = System.Net.IPAddress.Parse("127.0.0.1"); //adresse ip de la socket
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.Connect(new System.Net.IPEndPoint(address, 1001));
        }

        /// <summary>
        /// Sends TCP05 on a short-lived socket of its own instead of clientSocket, so it does not
        /// depend on ConnectToScanner having run. It does nothing when Acquisition2D is set or the
        /// mode is not Standalone. A receive thread reads replies on that socket while the method
        /// waits, and is aborted if still running before the socket is shut down. Every exception,
        /// such as a refused connection when the service is not running, goes to ParseError instead
        /// of propagating.
        /// </summary>
        private void CloseUsolScannerOnStart(bool wait = true)
        {
            try
            {
                if (!Acquisition2D)
                {
                    if (CurrentMode == Mode.Standalone)
                    {
                        IPAddress addr = System.Net.IPAddress.Parse("127.0.0.1");
                        Socket client_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        client_socket.Connect(new IPEndPoint(addr, 1001));
                        // This reassigns the shared receiveThread field, replacing whatever thread
                        // reference it held.
                        receiveThread = new Thread(ReceiveMessage);
                        receiveThread.Start(client_socket);
                        // Encoding.Unicode is UTF-16, so the five-character command goes out as
                        // ten bytes; ReceiveMessage decodes replies with the same encoding.
                        string outputMessage = "TCP05";
                        client_socket.Send(Encoding.Unicode.GetBytes(outputMessage));
                        // With wait true the calling thread sleeps four seconds, during which the
                        // receive thread can still handle replies. With wait false the abort check
                        // follows the send immediately.
                        if (wait)
                            Thread.Sleep(4000);
                        if (receiveThread.IsAlive)
                        {
                            receiveThread.Abort();
                        }
                        client_socket.Shutdown(SocketShutdown.Both);
                        client_socket.Close();
                    }
                }
            }
            catch (Exception err)
            {
                UserMethods.ParseError(err, "CloseUsolScannerOnStart", false);
            }
        }

        /// <summary>
        /// Closes the connection opened by ConnectToScanner by sending TCP05 on the shared
        /// clientSocket and then stopping the shared receiveThread. If either field is still null,
        /// the NullReferenceException is caught and reported through ParseError. It acts only with
        /// Acquisition2D off, in Standalone mode and with Tools.FollowedPC empty.
        /// </summary>
        private void CloseUsolScanner(bool wait = true)
        {
            if (!Acquisition2D)
            {
                try
                {
                    if (CurrentMode == Mode.Standalone)
                    {
                        // When Tools.FollowedPC names another PC, no TCP05 is sent and the socket
                        // stays open.
                        if (string.IsNullOrEmpty(Tools.FollowedPC))
                        {
                            if (string.IsNullOrEmpty(Tools.FollowedPC))
                            {
                                string outputMessage = "TCP05";
                                clientSocket.Send(Encoding.Unicode.GetBytes(outputMessage));
                                if (wait)
                                    Thread.Sleep(4000);
                                if (receiveThread.IsAlive)
                                {
                                    receiveThread.Abort();
                                }
                                // ReceiveMessage swallows the exception that a closed socket
                                // raises in Receive, so the reader thread ends quietly even if it
                                // survived the abort check.
                                clientSocket.Shutdown(SocketShutdown.Both);
                                clientSocket.Close();
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    UserMethods.ParseError(err, "CloseUsolScanner", true);
                }
            }
        }

        /// <summary>
        /// Performs the handshake and returns true only when the reply's sixth character, index 5,
        /// is the digit 0. Status codes 1 to 3 each write a red message. Any other digit leaves the
        /// label as it was and returns false. A non-digit makes int.Parse throw, and the catch
        /// below handles it. Label properties are set directly rather than through the Dispatcher,
        /// so this method has to run on the UI thread.
        /// </summary>
        private bool ConnectToScanner()
        {
            bool connected = false;
            try
            {
                UserMethods.LogMessage("ConnectToScanner", "Connecting...");

                // The socket must be connected before the TCP01 handshake below is sent. The
                // receive thread is started only once the handshake reply has been read.
                InitialiseClientSocket();

                //Connexion scanner
                string outputMessage = "TCP01";
                // With the twelve '0' characters the command is 17 characters long and is sent as
                // 34 UTF-16 bytes.
                outputMessage += "000000000000";
                clientSocket.Send(Encoding.Unicode.GetBytes(outputMessage));
                // This call blocks until the scanner service answers, and it runs on the calling
                // thread. It reads into the shared result buffer before the receive thread that
                // also reads into it is started.
                int bytesReceived = clientSocket.Receive(result);
                string strMessage = Encoding.Unicode.GetString(result, 0, bytesReceived);
                receiveThread = new Thread(ReceiveMessage);
                receiveThread.Start(clientSocket);
                // Substring throws if the reply is shorter than six characters, for example when
                // Receive returned 0 bytes because the service closed the connection. The catch
                // then shows the generic error, and the reader thread started just above keeps
                // running.
                string code = strMessage.Substring(5, 1);
                int error_code = int.Parse(code);
                if (error_code == 0)
                {
                    lblConnectionStatus.Foreground = activeColor;
                    lblConnectionStatus.Content = "Connexion établie avec le scanner.";
                    UserMethods.LogMessage("ConnectToScanner", "Connexion établie avec le scanner...");
                    connected = true;
                }
                if (error_code == 1)
                {
                    lblConnectionStatus.Foreground = redBrush;
                    lblConnectionStatus.Content = "Erreur connexion! Scanner introuvable.";
                    UserMethods.LogMessage("ConnectToScanner", "Scanner introuvable...");
                    
                    // When Tools.FollowedPC is set, the red "scanner not found" text just written
                    // is replaced by a dark-orange note naming that PC.
                    if (!string.IsNullOrEmpty(Tools.FollowedPC))
                    {
                        lblConnectionStatus.Foreground = new SolidColorBrush(Colors.DarkOrange);
                        lblConnectionStatus.Content = "Vous êtes sur le PC " + Tools.FollowedPC;
                    }
                }
                if (error_code == 2)
                {
                    lblConnectionStatus.Foreground = redBrush;
                    lblConnectionStatus.Content = "Erreur activation scanner.";
                    UserMethods.LogMessage("ConnectToScanner", "Erreur activation scanner...");
                }

                // Code 3 is the only handled failure that writes no log message.
                if (error_code == 3)
                {
                    lblConnectionStatus.Foreground = redBrush;
                    lblConnectionStatus.Content = "Vérouillage PIN activé. Désactiver le vérouillage PIN.";
                }
            }
            catch (Exception err)
            {
                // Any exception leaves connected false, because it is only set after a 0 status
                // has been parsed.
                UserMethods.ParseError(err, "ConnectToScanner", true);
                lblConnectionStatus.Foreground = redBrush;
                lblConnectionStatus.Content = "Error connexion au scanner.";
            }

            return connected;
        }

        /// <summary>
        /// Body of the background reader thread. Each Receive fills the shared result buffer, is
        /// decoded as UTF-16 and is dispatched on its first five characters. UI work is posted with
        /// BeginInvoke because WPF controls may only be touched on their own thread. The loop ends
        /// on a zero-byte read or when the socket reports not connected. Any exception, such as a
        /// message too short for Substring, a non-digit status or a socket closed by
        /// CloseUsolScanner, ends the thread through the empty catch.
        /// </summary>
        private void ReceiveMessage(object clientSocket)
        {
            try
            {
                // The parameter arrives as object because Thread.Start(object) passes the socket
                // this way; inside this method its name hides the clientSocket field.
                Socket client_socket = (Socket)clientSocket;

                while (true)
                {
                    int bytesReceived;
                    if (client_socket.Connected)
                        bytesReceived = client_socket.Receive(result);
                    else
                        bytesReceived = 0;
                    // A zero-byte read means the peer closed the connection.
                    if (bytesReceived < 1)
                    { // Connection Closed.
                        break;
                    }
                    string strMessage = Encoding.Unicode.GetString(result, 0, bytesReceived);
                    // Substring(0, 5) throws on a message shorter than five characters, which ends
                    // the loop through the catch.
                    string codeOperation = strMessage.Substring(0, 5);

                    // Réponse après le scan
                    if (string.Equals(codeOperation, "TCP02"))
                    {
                        // In a TCP02 reply a status digit of 0 means the scan failed; every other
                        // digit counts as success, e.g. "TCP021" enables the buttons and may save.
                        string code = strMessage.Substring(5, 1);
                        int error_code = int.Parse(code);
                        if (error_code == 0)
                        {
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
                            {
                                lblConnectionStatus.Foreground = redBrush;
                                lblConnectionStatus.Content = "Scan échoué";
                            }));
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
                            {
                                // btnSave is enabled only when both foot objects exist, while the
                                // two scan buttons are re-enabled in every success case.
                                if (CurrentScan != null && CurrentScan.LeftFoot != null && CurrentScan.RightFoot != null)
                                    btnSave.IsEnabled = true;
                                btnLeftScan.IsEnabled = true;
                                btnRightScan.IsEnabled = true;
                                lblConnectionStatus.Foreground = activeColor;
                                // The message names the foot from SelectedScene: "left" gives
                                // "gauche" and any other value "droit".
                                if (scanMode == "single")
                                    lblConnectionStatus.Content = "Scan pied " + (SelectedScene == "left" ? "gauche" : "droit") + " réussi";
                                else
                                    lblConnectionStatus.Content = "Scan réussi.";
                                rbiWait.Visibility = Visibility.Visible;

                       
                                // In single mode every successful scan is saved. In any other mode
                                // the first success only raises successCount from 0 to 1, and each
                                // later success calls SaveToTempFolder. For example, two
                                // successful TCP02 replies in double mode give one save.
                                // successCount is not reset here, so a third success saves again.
                                if (scanMode == "single")
                                    SaveToTempFolder();
                                else
                                {
                                    if (successCount == 0)
                                        successCount++;
                                    else
                                        SaveToTempFolder();
                                }

                            }));
                        }
                    }

                    // Activation USOL Viewer
                    if (string.Equals(codeOperation, "TCP03"))
                    {
                        // TCP03 runs ShowScannedFileObjFormat on the UI thread.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
                        {
                            ShowScannedFileObjFormat();
                        }));
                    }

                    // Reset button
                    if (string.Equals(codeOperation, "TCP04"))
                    {
                        // TCP04 disables btnSave.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
                        {
                            btnSave.IsEnabled = false;
                        }));
                    }

                    // TCP06 carries free text after the five-character code and shows it in red as
                    // received, e.g. "TCP06Busy" displays "Busy".
                    if (string.Equals(codeOperation, "TCP06"))
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
                        {
                            lblConnectionStatus.Foreground = redBrush;
                            // strMessage is declared inside the loop body, so each posted delegate
                            // keeps its own message even after the loop has moved on to the next
                            // one.
                            lblConnectionStatus.Content = strMessage.Substring(5, strMessage.Length - 5);
                        }));
                    }

                }
            }
            catch (Exception)
            {
            }
            finally
            {
            }
        }

        //===============================================SCAN & Create 3d model==============================

        private void ReadScanValues()
        {
            // Order matters here: AddLandmarkPoints reads the points that ReadValues has just set.
            // ReadValues catches its own errors, so the spheres are still added after a failed
            // read, using whatever points the foot already held. InitialisePoints is skipped in
            // CAD mode.
            ReadValues();
          
            AddLandmarkPoints();

            if (CurrentMode != Mode.CAD) InitialisePoints(CurrentScan);
        }

        private void TakeSnapshot()
        {
            // No snapshot is taken while the camera control reports an error.
            if (!cmCamera.HasError)
                cmCamera.TakeSnapshot();
        }

        private void ReadValues()
        {
            try
            {
                // Only the exact string "left" selects the left foot; any other value, including
                // null, fills the right foot. An exception while reading or parsing goes to
                // ParseError and is not rethrown, so the foot can be left partly filled up to the
                // failing value.
                if (SelectedScene == "left")
                {
                    FillLeftFoot();
                }
                else
                {
                    FillRightFoot();
                }





            }
            catch (Exception err) { UserMethods.ParseError(err, "ReadValues", true); };
        }
        /// <summary>
        /// Draws one sphere for each of 18 landmarks of the selected foot, with the same names in
        /// the same order on both sides; the names match the cases of TranslateLabelName.
        /// FillLeftFoot reads UserPoint1, UserPoint2 and LatArch, but they get no sphere here.
        /// Unlike ReadValues, this method catches nothing, so a null foot throws to the caller.
        /// </summary>
        private void AddLandmarkPoints()
        {
            if (SelectedScene == "left")
            {
                AddSphere(CurrentScan.LeftFoot.FirstMet, "FirstMet");
                AddSphere(CurrentScan.LeftFoot.FifthMet, "FifthMet");
                AddSphere(CurrentScan.LeftFoot.HeelCenter, "HeelCenter");
                AddSphere(CurrentScan.LeftFoot.ToeTip, "ToeTip");
                AddSphere(CurrentScan.LeftFoot.HeelTip, "HeelTip");
                AddSphere(CurrentScan.LeftFoot.MedForeFoot, "MedForeFoot");
                AddSphere(CurrentScan.LeftFoot.LatForeFoot, "LatForeFoot");
                AddSphere(CurrentScan.LeftFoot.MedHeel, "MedHeel");
                AddSphere(CurrentScan.LeftFoot.LatHeel, "LatHeel");
                AddSphere(CurrentScan.LeftFoot.Arch, "Arch");
                AddSphere(CurrentScan.LeftFoot.MedToe, "MedToe");
                AddSphere(CurrentScan.LeftFoot.LateralLisFranc, "LateralLisFranc");
                AddSphere(CurrentScan.LeftFoot.MedialLisFranc, "MedialLisFranc");
                AddSphere(CurrentScan.LeftFoot.LateralChopart, "LateralChopart");
                AddSphere(CurrentScan.LeftFoot.MedialChopart, "MedialChopart");
                AddSphere(CurrentScan.LeftFoot.LisFrancCenter, "LisFrancCenter");
                AddSphere(CurrentScan.LeftFoot.ArchWidthExtern, "ArchWidthExtern");
                AddSphere(CurrentScan.LeftFoot.ArchWidthMiddle, "ArchWidthMiddle");
            }
            else
            {
                AddSphere(CurrentScan.RightFoot.FirstMet, "FirstMet");
                AddSphere(CurrentScan.RightFoot.FifthMet, "FifthMet");
                AddSphere(CurrentScan.RightFoot.HeelCenter, "HeelCenter");
                AddSphere(CurrentScan.RightFoot.ToeTip, "ToeTip");
                AddSphere(CurrentScan.RightFoot.HeelTip, "HeelTip");
                AddSphere(CurrentScan.RightFoot.MedForeFoot, "MedForeFoot");
                AddSphere(CurrentScan.RightFoot.LatForeFoot, "LatForeFoot");
                AddSphere(CurrentScan.RightFoot.MedHeel, "MedHeel");
                AddSphere(CurrentScan.RightFoot.LatHeel, "LatHeel");
                AddSphere(CurrentScan.RightFoot.Arch, "Arch");
                AddSphere(CurrentScan.RightFoot.MedToe, "MedToe");
                AddSphere(CurrentScan.RightFoot.LateralLisFranc, "LateralLisFranc");
                AddSphere(CurrentScan.RightFoot.MedialLisFranc, "MedialLisFranc");
                AddSphere(CurrentScan.RightFoot.LateralChopart, "LateralChopart");
                AddSphere(CurrentScan.RightFoot.MedialChopart, "MedialChopart");
                AddSphere(CurrentScan.RightFoot.LisFrancCenter, "LisFrancCenter");
                AddSphere(CurrentScan.RightFoot.ArchWidthExtern, "ArchWidthExtern");
                AddSphere(CurrentScan.RightFoot.ArchWidthMiddle, "ArchWidthMiddle");
            }
        }
        private void FillLeftFoot()
        {
            string path = "";
            // In single mode the left folder is appended with no leading backslash, so tempFolder
            // has to end with one. Example: "T\" gives "T\left\Left_Mesurement.csv". In every
            // other mode the shared file under Double is read, and its values still go into
            // LeftFoot.
            if (scanMode == "single")
                path = tempFolder + @"left\Left_Mesurement.csv";
            else
                path = tempFolder + @"\Double\Double_Mesurement.csv";
            // File.ReadAllLines throws when the file or folder is absent; nothing in this method
            // catches that.
            string[] messurementFileLines = File.ReadAllLines(path);

            // StringSplitOptions.None keeps empty fields, so every tab counts: "a\t\tb" splits
            // into "a", "" and "b", and field 1 is then empty.
            var split = new string[] { "\t" };
            CurrentScan.LeftFoot.FootLength = MakeDouble(messurementFileLines[55].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ArchLength = MakeDouble(messurementFileLines[56].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.OneMetToHeelTip = MakeDouble(messurementFileLines[57].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FiveMetToHeelTip = MakeDouble(messurementFileLines[58].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HcToHeelTip = MakeDouble(messurementFileLines[59].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatArchToHeelTip = MakeDouble(messurementFileLines[60].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedArchToHeelTip = MakeDouble(messurementFileLines[61].Split(split, StringSplitOptions.None)[1]);
            // The line indices are not contiguous: 62, 63, 68 and 69 among others are skipped, and
            // ToeAngle at index 73 is read after index 81. Each property is tied to its own line,
            // so the statement order only matters where a value depends on another.
            CurrentScan.LeftFoot.ForeFootWidth = MakeDouble(messurementFileLines[64].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HeelWidth = MakeDouble(messurementFileLines[65].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MidFootWidth = MakeDouble(messurementFileLines[66].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.OneFiveMet = MakeDouble(messurementFileLines[67].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ArchHeight = MakeDouble(messurementFileLines[70].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedialHeight = MakeDouble(messurementFileLines[79].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.AreaHeight = MakeDouble(messurementFileLines[80].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LateralHeight = MakeDouble(messurementFileLines[81].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ToeAngle = MakeDouble(messurementFileLines[73].Split(split, StringSplitOptions.None)[1]);
            // Shoe size is derived from the foot length that was just read, so it has to come
            // after the FootLength line above.
            CurrentScan.LeftFoot.ShoeSize = ScanResult.ReturnShoeNumber(CurrentScan.LeftFoot.FootLength);
            CurrentScan.LeftFoot.ArchIndex = MakeDouble(messurementFileLines[84].Split(split, StringSplitOptions.None)[1]);
            // ArchType and HalluxType are kept as the raw field text, without parsing.
            CurrentScan.LeftFoot.ArchType = messurementFileLines[85].Split(split, StringSplitOptions.None)[1];
            CurrentScan.LeftFoot.HalluxAngle = MakeDouble(messurementFileLines[88].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HalluxType = messurementFileLines[89].Split(split, StringSplitOptions.None)[1];
            // Each point gets a new CustomPoint3D before its coordinates are set, and the same
            // line is split three times, once for each coordinate.
            CurrentScan.LeftFoot.FirstMet = new CustomPoint3D();
            CurrentScan.LeftFoot.FirstMet.X = MakeDouble(messurementFileLines[95].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FirstMet.Y = MakeDouble(messurementFileLines[95].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.FirstMet.Z = MakeDouble(messurementFileLines[95].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.FifthMet = new CustomPoint3D();
            CurrentScan.LeftFoot.FifthMet.X = MakeDouble(messurementFileLines[96].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FifthMet.Y = MakeDouble(messurementFileLines[96].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.FifthMet.Z = MakeDouble(messurementFileLines[96].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.HeelCenter = new CustomPoint3D();
            CurrentScan.LeftFoot.HeelCenter.X = MakeDouble(messurementFileLines[97].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HeelCenter.Y = MakeDouble(messurementFileLines[97].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.HeelCenter.Z = MakeDouble(messurementFileLines[97].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.ToeTip = new CustomPoint3D();
            CurrentScan.LeftFoot.ToeTip.X = MakeDouble(messurementFileLines[98].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ToeTip.Y = MakeDouble(messurementFileLines[98].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.ToeTip.Z = MakeDouble(messurementFileLines[98].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.HeelTip = new CustomPoint3D();
            CurrentScan.LeftFoot.HeelTip.X = MakeDouble(messurementFileLines[99].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HeelTip.Y = MakeDouble(messurementFileLines[99].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.HeelTip.Z = MakeDouble(messurementFileLines[99].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.MedForeFoot = new CustomPoint3D();
            CurrentScan.LeftFoot.MedForeFoot.X = MakeDouble(messurementFileLines[100].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedForeFoot.Y = MakeDouble(messurementFileLines[100].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.MedForeFoot.Z = MakeDouble(messurementFileLines[100].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.LatForeFoot = new CustomPoint3D();
            CurrentScan.LeftFoot.LatForeFoot.X = MakeDouble(messurementFileLines[101].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatForeFoot.Y = MakeDouble(messurementFileLines[101].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.LatForeFoot.Z = MakeDouble(messurementFileLines[101].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.MedHeel = new CustomPoint3D();
            CurrentScan.LeftFoot.MedHeel.X = MakeDouble(messurementFileLines[102].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedHeel.Y = MakeDouble(messurementFileLines[102].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.MedHeel.Z = MakeDouble(messurementFileLines[102].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.LatHeel = new CustomPoint3D();
            CurrentScan.LeftFoot.LatHeel.X = MakeDouble(messurementFileLines[103].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatHeel.Y = MakeDouble(messurementFileLines[103].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.LatHeel.Z = MakeDouble(messurementFileLines[103].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.Arch = new CustomPoint3D();
            CurrentScan.LeftFoot.Arch.X = MakeDouble(messurementFileLines[104].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.Arch.Y = MakeDouble(messurementFileLines[104].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.Arch.Z = MakeDouble(messurementFileLines[104].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.UserPoint1 = new CustomPoint3D();
            CurrentScan.LeftFoot.UserPoint1.X = MakeDouble(messurementFileLines[105].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.UserPoint1.Y = MakeDouble(messurementFileLines[105].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.UserPoint1.Z = MakeDouble(messurementFileLines[105].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.UserPoint2 = new CustomPoint3D();
            CurrentScan.LeftFoot.UserPoint2.X = MakeDouble(messurementFileLines[106].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.UserPoint2.Y = MakeDouble(messurementFileLines[106].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.UserPoint2.Z = MakeDouble(messurementFileLines[106].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.LatArch = new CustomPoint3D();
            CurrentScan.LeftFoot.LatArch.X = MakeDouble(messurementFileLines[107].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatArch.Y = MakeDouble(messurementFileLines[107].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.LatArch.Z = MakeDouble(messurementFileLines[107].Split(split, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.MedToe = new CustomPoint3D();
            CurrentScan.LeftFoot.MedToe.X = MakeDouble(messurementFileLines[108].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedToe.Y = MakeDouble(messurementFileLines[108].Split(split, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.MedToe.Z = MakeDouble(messurementFileLines[108].Split(split, StringSplitOptions.None)[3]);


            // Area and volume values resume at index 112, after the point block that ends at index
            // 108.
            CurrentScan.LeftFoot.MedArchArea = MakeDouble(messurementFileLines[112].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedArchVoume = MakeDouble(messurementFileLines[113].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FootProjectionAreaWithoutToes = MakeDouble(messurementFileLines[114].Split(split, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ArchAreaRelativeHeight = MakeDouble(messurementFileLines[115].Split(split, StringSplitOptions.None)[1]);

            // These two calls run only after every file value of LeftFoot is set, and they pass
            // the side as the literal "left" instead of reading SelectedScene.
            AddLissChopartPoints("left");
            AddArchWidthPoints("left");
        }
    }
}
