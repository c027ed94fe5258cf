/*
 * Repositions entities in an Eyeshot foot scene after one is moved, and talks to a scanner service
 * over a local TCP socket. SetSpherePosition is the entry for a moved entity. It drops most
 * entities onto the floor mesh (scene.Entities[0]) and picks what to redraw from the EntityData
 * name. For landmarks it relabels through TranslateLabelName, which also writes the point into
 * CurrentScan's left or right foot, and it may call MoveRelatedPoints to drag dependent landmarks.
 * ConnectToScanner must run first: it sends a handshake, reads the reply, then starts
 * ReceiveMessage on its own thread, and both read into the static result buffer. ReceiveMessage
 * queues UI changes through the Dispatcher, and ReadScanValues takes a camera snapshot before
 * filling foot values and adding landmarks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using PrideVik.LIB.Classes;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using Vector3D = devDept.Geometry.Vector3D;
using System.Windows.Controls;
using FontStyle = System.Drawing.FontStyle;
using PrideVik.LIB.Models;

namespace PrideVik.LIB.Controls
{
    public partial class wndUsolScanner : Window
    {
        /// <summary>
        /// Called after an entity in a foot scene has been moved; delta is used only by the
        /// tool-surface branch. The entity's EntityData string selects the work: landmarks are
        /// snapped and relabelled, surface points rebuild their zone, and tools redraw their
        /// measurement. Every branch calls EntityData.ToString(), so EntityData must be non-null.
        /// </summary>
        private void SetSpherePosition(Entity entity, devDept.Eyeshot.Model scene, Vector3D delta = null)
        {
            // The first entity in the scene is used as the floor mesh searched below; the landmark
            // branch also passes it to MoveRelatedPoints as the scanned surface.
            var floor = scene.Entities[0];
            // midX and midY are the X and Y midpoints of the bounding box; totalZ is the lowest Z
            // of the entity.
            double midX = (entity.Vertices.Max(ro => ro.X) + entity.Vertices.Min(ro => ro.X)) / 2;
            double midY = (entity.Vertices.Max(ro => ro.Y) + entity.Vertices.Min(ro => ro.Y)) / 2;
            double totalZ = entity.Vertices.Min(ro => ro.Z);

            // Surface points skip the floor snap, so they keep the height they were moved to;
            // every other entity, tools included, is dropped onto the floor.
            if (!entity.EntityData.ToString().Contains("-surface-point-"))
            {
                // Looks for a floor vertex in a 1-unit square whose lower corner is the XY
                // midpoint, e.g. midX 12.3 and midY 40.0 accept X in 12.3..13.3 and Y in
                // 40.0..41.0. The first such vertex in list order wins, and if none exists the
                // entity keeps its height.
                var foundPoint = floor.Vertices.Where(ro =>
                    ro.X >= midX && ro.X <= midX + 1 && ro.Y >= midY && ro.Y <= midY + 1).FirstOrDefault();

                if (foundPoint != null)
                {
                    // Shifts the entity so its lowest vertex sits 2 units below the floor vertex
                    // found; e.g. totalZ 30 and floor Z 10 give delta2 20, so the lowest Z becomes
                    // 8. totalZ is then recomputed, so the label placed below uses the shifted
                    // height.
                    var delta2 = totalZ - foundPoint.Z;
                    foreach (var entityVertices in entity.Vertices)
                    {
                        entityVertices.Z = entityVertices.Z - delta2 - 2;
                    }
                    totalZ = entity.Vertices.Min(ro => ro.Z);
                }
            }


            // Tool surface region: the last 8 characters of the name are the key shared with its
            // points, e.g. a name ending "A1B2C3D4" gives guid "A1B2C3D4". Every entity whose name
            // ends with "point-" plus that key is translated by delta, so the points follow the
            // region.
            if (entity.EntityData.ToString().StartsWith("tool-surface-"))
            {
                var name = entity.EntityData.ToString();
                var guid = name.Substring(name.Length - 8);
                var regions = ActiveScene.Entities
                    .Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("point-" + guid)).ToList();
                var points = new List<Point2D>();
                foreach (var region in regions)
                {
                    region.Translate(delta);
                }

                Point3D center;
                // GetArea returns the region's area and gives its centroid through the out
                // parameter. The label sits at that centroid and shows area / 100 with two
                // decimals in the current culture, e.g. 2534.5 becomes "25.35 cm.²" in an English
                // culture.
                double area = ((Region)entity).GetArea(out center);
                points.Add(new Point2D(center.X, center.Y));
                DrawSurfaceLabel(center, String.Format("{0:N2}", area / 100) + " cm.²", guid);
            }
            else if (entity.EntityData.ToString().Contains("-surface-point-"))
            {
                var name = entity.EntityData.ToString();
                var guid = name.Substring(name.Length - 8);
                // FirstOrDefault makes the removal a no-op when the region is already gone, and
                // the zone is still rebuilt.
                var regions = ActiveScene.Entities.Where(ro =>
                    ro.EntityData != null && ro.EntityData.ToString() == "tool-surface-" + guid).FirstOrDefault();
                if (regions != null)
                {
                    ActiveScene.Entities.Remove(regions);
                }
                var meshes = ActiveScene.Entities
                    .Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("point-" + guid)).ToList();
                var points = new List<Point2D>();
                // GetArea is called only for its out parameter, the centre of each point mesh. The
                // cast requires every entity whose name ends with "point-" plus the key to be a
                // Mesh.
                foreach (var mesh in meshes)
                {
                    Point3D center;
                    ((Mesh)mesh).GetArea(out center);
                    points.Add(new Point2D(center.X, center.Y));
                }

                // Only X and Y are copied, so the zone is rebuilt from a flat outline and Z is not
                // set here.
                var listOfPoint = new List<CustomPoint3D>();
                foreach (var point in points)
                {
                    listOfPoint.Add(new CustomPoint3D { X = point.X, Y = point.Y });
                }

                AddZoneSurface(listOfPoint, guid);
            }
            else if (!entity.EntityData.ToString().StartsWith("tool-"))
            {
                var labelToErase = scene.ActiveViewport.Labels.Where(ro =>
                    ro.LabelData != null && ro.LabelData.ToString() == entity.EntityData.ToString()).FirstOrDefault();
                if (labelToErase != null)
                {
                    scene.ActiveViewport.Labels.Remove(labelToErase);
                }

                Point3D centerP = new Point3D(midX, midY, totalZ);
                // TranslateLabelName supplies the text and, as a side effect, stores the new
                // position on the current foot with Modified status, so relabelling is also what
                // records the landmark.
                LeaderAndText sphereLabel = new LeaderAndText(centerP,
                    TranslateLabelName(entity.EntityData.ToString(),
                        CustomPoint3D.PointToCustomPoint(centerP, CustomPoint3D.StatusEnum.Modified)),
                    new System.Drawing.Font("Calibri", 9f, System.Drawing.FontStyle.Bold),
                    System.Drawing.Color.Black, new Vector2D(0, 20))
                {
                    LabelData = entity.EntityData.ToString(),
                    Color = new SolidColorBrush(Colors.Red)
                };
                scene.ActiveViewport.Labels.Add(sphereLabel);
                // Moving one of these anchors drags dependent landmarks to the edge of the floor
                // mesh at the same Y. FirstMet moves MedForeFoot to the largest X, FifthMet moves
                // LatForeFoot to the smallest X, and HeelCenter moves LatHeel to the smallest X
                // and MedHeel to the largest.
                if (entity.EntityData.ToString() == "FirstMet")
                {
                    MoveRelatedPoints(floor, scene, false, midY, "MedForeFoot");
                }

                if (entity.EntityData.ToString() == "FifthMet")
                {
                    MoveRelatedPoints(floor, scene, true, midY, "LatForeFoot");
                }

                if (entity.EntityData.ToString() == "HeelCenter")
                {
                    MoveRelatedPoints(floor, scene, true, midY, "LatHeel");
                    MoveRelatedPoints(floor, scene, false, midY, "MedHeel");
                }

                // Names containing "-surface-" that reach here neither start with "tool-" nor
                // contain "-surface-point-", because both are handled above. The same rebuild
                // runs, but the entity removed is the first whose name ends with "surface-" plus
                // the key.
                if (entity.EntityData.ToString().Contains("-surface-"))
                {
                    var name = entity.EntityData.ToString();
                    var guid = name.Substring(name.Length - 8);
                    var regionToRemove = ActiveScene.Entities.Where(ro =>
                        ro.EntityData != null && ro.EntityData.ToString().EndsWith("surface-" + guid)).FirstOrDefault();
                    if (regionToRemove != null)
                    {
                        ActiveScene.Entities.Remove(regionToRemove);
                    }

                    var meshes = ActiveScene.Entities.Where(ro =>
                        ro.EntityData != null && ro.EntityData.ToString().EndsWith("point-" + guid)).ToList();
                    var points = new List<Point2D>();
                    foreach (var mesh in meshes)
                    {
                        Point3D center;
                        ((Mesh)mesh).GetArea(out center);
                        points.Add(new Point2D(center.X, center.Y));
                    }

                    var listOfPoint = new List<CustomPoint3D>();
                    foreach (var point in points)
                    {
                        listOfPoint.Add(new CustomPoint3D { X = point.X, Y = point.Y });
                    }

                    AddZoneSurface(listOfPoint, guid);
                }
            }
            else
            {
                // Tools are redrawn by name prefix. A "tool-" name that matches none of these
                // prefixes gets only the floor snap.
                if (entity.EntityData.ToString().StartsWith("tool-distance-"))
                {
                    DrawDistanceLine(entity.EntityData.ToString());
                }
                else if (entity.EntityData.ToString().StartsWith("tool-height-"))
                {
                    DrawHeightLabel(entity.EntityData.ToString());
                }
                else if (entity.EntityData.ToString().StartsWith("tool-custom-label-"))
                {
                    // The label text comes from the foot chosen by the scene's Tag, where "left"
                    // means the left foot and any other value the right, by matching each
                    // LandmarkTools Code against the entity name. The entity then becomes
                    // selectedLabel.
                    LabelTool labelData;
                    if (scene.Tag.ToString() == "left")
                        labelData = CurrentScan.LeftFoot.LandmarkTools.Where(ro => ro.Code == entity.EntityData.ToString())
                            .FirstOrDefault();
                    else
                        labelData = CurrentScan.RightFoot.LandmarkTools.Where(ro => ro.Code == entity.EntityData.ToString())
                            .FirstOrDefault();
                    DrawCustomLabel(entity.EntityData.ToString(), labelData.LabelText);
                    selectedLabel = entity;
                }
                else if (entity.EntityData.ToString().StartsWith("tool-angle-"))
                {
                    DrawAngleLines(entity.EntityData.ToString());
                }
            }
        }

        /// <summary>
        /// Moves the landmark named pointName onto the side of the scanned mesh at height y and
        /// relabels it. When left is true it picks the vertex with the smallest X in the band, and
        /// when false the largest. Nothing happens if no entity has that name.
        /// </summary>
        private void MoveRelatedPoints(devDept.Eyeshot.Entities.Entity scannedEntity, devDept.Eyeshot.Model scene,
            bool left,
            double y, string pointName)
        {
            var entity =
                scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName)
                    .FirstOrDefault();
            if (entity != null)
            {
                // The band holds scan vertices strictly within 1.5 units of y. It must not be
                // empty, because Min and Max throw on an empty sequence. foundPoint is the first
                // vertex whose X equals the extreme exactly, so it exists whenever the band has
                // vertices.
                var listOfPoints =
                    scannedEntity.Vertices.Where(ro => ro.Y > y - 1.5 && ro.Y < y + 1.5).ToList();
                var extremX = left
                    ? listOfPoints.Min(ro => ro.X)
                    : listOfPoints.Max(ro => ro.X);
                var foundPoint = listOfPoints.Where(ro => ro.X == extremX).First();
                // Each delta puts the entity's minimum corner 2 units below its target. For
                // example, extremX 50 and a current min X of 10 give deltaX 38, so min X becomes
                // 48. Y is aligned to y and Z to the chosen vertex's height in the same way.
                var deltaX = extremX - entity.Vertices.Min(ro => ro.X) - 2;
                var deltaY = y - entity.Vertices.Min(ro => ro.Y) - 2;
                var deltaZ = foundPoint.Z - entity.Vertices.Min(ro => ro.Z) - 2;
                entity.Translate(deltaX, deltaY, deltaZ);
                // The first label whose LabelData matches pointName is removed, so the label added
                // below does not duplicate it.
                devDept.Eyeshot.Labels.Label labelDelete = null;
                foreach (devDept.Eyeshot.Labels.Label label in scene.ActiveViewport.Labels)
                {
                    if (label.LabelData.ToString() == pointName)
                    {
                        labelDelete = label;
                        break;
                    }
                }

                scene.ActiveViewport.Labels.Remove(labelDelete);
                // Adds back the 2-unit offset, so the label sits at extremX, y and the chosen
                // vertex's Z, e.g. min X 48 gives 50.
                Point3D centerPoint = new Point3D(entity.Vertices.Min(ro => ro.X) + 2, y, entity.Vertices.Min(ro => ro.Z) + 2);
                LeaderAndText sphereLabel = new LeaderAndText(centerPoint,
                    TranslateLabelName(pointName,
                        CustomPoint3D.PointToCustomPoint(centerPoint, CustomPoint3D.StatusEnum.Modified)),
                    new System.Drawing.Font("Calibri", 9f, System.Drawing.FontStyle.Bold), System.Drawing.Color.Black,
                    new Vector2D(0, 20))
                {
                    LabelData = pointName,
                    Color = new SolidColorBrush(Colors.Red)
                };
                scene.ActiveViewport.Labels.Add(sphereLabel);
            }
        }

        //Translate point code to its display name and store the point on the current foot
        private string TranslateLabelName(string name, CustomPoint3D point)
        {
            // color stays empty, so each display name ends with one trailing space, e.g. "M1 ".
            var newName = "";
            var color = "";

            // Each known code maps to a short display name and writes point to the matching
            // property of LeftFoot or RightFoot. The foot is chosen by the activeScene field, not
            // by a scene argument. An unknown code returns "?" and stores nothing.
            switch (name)
            {
                case "FirstMet":
                    newName = "M1 " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.FirstMet = point;
                    else
                        CurrentScan.RightFoot.FirstMet = point;
                    break;
                case "FifthMet":
                    newName = "M5 " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.FifthMet = point;
                    else
                        CurrentScan.RightFoot.FifthMet = point;
                    break;
                case "HeelCenter":
                    newName = "Centre t. " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.HeelCenter = point;
                    else
                        CurrentScan.RightFoot.HeelCenter = point;
                    break;
                case "ToeTip":
                    newName = "Ph. D1 " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.ToeTip = point;
                    else
                        CurrentScan.RightFoot.ToeTip = point;
                    break;
                case "HeelTip":
                    newName = "Arrière t. " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.HeelTip = point;
                    else
                        CurrentScan.RightFoot.HeelTip = point;
                    break;
                case "MedForeFoot":
                    newName = "med a. p. " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.MedForeFoot = point;
                    else
                        CurrentScan.RightFoot.MedForeFoot = point;
                    break;
                case "LatForeFoot":
                    newName = "lat a. p. " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.LatForeFoot = point;
                    else
                        CurrentScan.RightFoot.LatForeFoot = point;
                    break;
                case "MedHeel":
                    newName = "méd. talon " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.MedHeel = point;
                    else
                        CurrentScan.RightFoot.MedHeel = point;
                    break;
                case "LatHeel":
                    newName = "lat. talon " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.LatHeel = point;
                    else
                        CurrentScan.RightFoot.LatHeel = point;
                    break;
                case "Arch":
                    newName = "Voûte " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.Arch = point;
                    else
                        CurrentScan.RightFoot.Arch = point;
                    break;
                case "UserPoint1":
                    newName = "P1. " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.UserPoint1 = point;
                    else
                        CurrentScan.RightFoot.UserPoint1 = point;
                    break;
                case "UserPoint2":
                    newName = "P2. " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.UserPoint2 = point;
                    else
                        CurrentScan.RightFoot.UserPoint2 = point;
                    break;
                case "LatArch":
                    newName = "Lat. vôute " + color;
                    if (activeScene == "left")
                        CurrentScan.LeftFoot.LatArch = point;
                    else
                        CurrentScan.RightFoot.LatArch = point;
                    break;
                case "MedToe":
                    newName = "méd pousse " + color;

                    if (activeScene == "left")
                        CurrentScan.LeftFoot.MedToe = point;
                    else
                        CurrentScan.RightFoot.MedToe = point;
                    break;
                default:
                    return "?";
            }

            return newName;
        }

        //Connexion to scanner
        private bool ConnectToScanner()
        {
            // result stays false unless the scanner answers with status 0. Any exception also
            // yields false, including a failed connect or a reply whose sixth character is not a
            // digit.
            var result = false;
            try
            {
                IPAddress ipAdd = System.Net.IPAddress.Parse("127.0.0.1");
                // The socket is kept in the clientSocket field and is also handed to the receive
                // thread, which reads from it for the life of the connection.
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                clientSocket.Connect(new IPEndPoint(ipAdd, 1001));

                // Text is sent as UTF-16 little-endian through Encoding.Unicode, and replies are
                // decoded the same way. The first five characters are the command, as
                // ReceiveMessage also assumes.
                var TextBoxAllMsg = "TCP01";
                TextBoxAllMsg += "000000000000";
                clientSocket.Send(System.Text.Encoding.Unicode.GetBytes(TextBoxAllMsg));
                // Receive fills the shared static buffer, and the character at index 5 of the
                // decoded reply is the status, e.g. a sixth character of "3" yields 3 and the
                // PIN-lock message.
                var reponse = clientSocket.Receive(wndUsolScanner.result);
                int byIndication =
                    Int32.Parse(System.Text.Encoding.Unicode.GetString(wndUsolScanner.result, 0, reponse).Substring(5,
                        1));
                // The receive thread starts only after the handshake reply has been read, so it
                // does not share the socket or the static buffer with the Receive call above.
                receiveThread = new Thread(ReceiveMessage);
                // The thread starts whatever status came back, so messages are read even after an
                // error status.
                receiveThread.Start(clientSocket);
                // Statuses 1 to 3 set a red border with a specific message. Any other value leaves
                // the status controls as they were and returns false.
                if (byIndication == 0x00)
                {
                    brdConnectionStatus.Background = new SolidColorBrush(Colors.Green);
                    lblConnectionStatus.Content = "Connexion initialisée.";
                    result = true;
                }

                if (byIndication == 0x01)
                {
                    brdConnectionStatus.Background = new SolidColorBrush(Colors.Red);
                    lblConnectionStatus.Content = "Erreur connexion! Scanner introuvable.";
                }

                if (byIndication == 0x02)
                {
                    brdConnectionStatus.Background = new SolidColorBrush(Colors.Red);
                    lblConnectionStatus.Content = "Erreur activation scanner.";
                }

                if (byIndication == 0x03)
                {
                    brdConnectionStatus.Background = new SolidColorBrush(Colors.Red);
                    lblConnectionStatus.Content = "Vérouillage PIN activé. Désactiver le vérouillage PIN.";
                }
            }
            catch (Exception ex)
            {
                // ParseError is given the method name, and the UI then shows a generic connection
                // error.
                ex.ParseError("ConnectToScanner", true);
                brdConnectionStatus.Background = new SolidColorBrush(Colors.Red);
                lblConnectionStatus.Content = "Error connexion au scanner";
            }

            return result;
        }

        //Receive message from scanner and dispatch in thread according to message indication
        private void ReceiveMessage(object clientSocket)
        {
            // Runs on the thread started by ConnectToScanner. Any exception ends the loop and the
            // thread without a message, such as the socket being closed or a malformed message.
            try
            {
                var socketClient = (Socket)clientSocket;
                while (true)
                {
                    int iReceiveLen;
                    // While the socket reports Connected, Receive blocks until data arrives. Once
                    // it does not, the length is 0 and the loop keeps going without dispatching
                    // anything.
                    if (socketClient.Connected)
                        iReceiveLen =
                            socketClient.Receive(wndUsolScanner.result);
                    else
                        iReceiveLen = 0;

                    if (iReceiveLen >= 1)
                    {
                        // The message is decoded into a local string before the next Receive
                        // overwrites the shared buffer, so each queued delegate works on its own
                        // message text.
                        string strMessage = System.Text.Encoding.Unicode.GetString(wndUsolScanner.result, 0, iReceiveLen);
                        // A message shorter than five characters makes Substring throw, which ends
                        // the thread through the catch below.
                        string strCmd = strMessage.Substring(0, 5);

                        //Scan result notification
                        if (string.Equals(strCmd, "TCP02"))
                        {
                            // The sixth character is the scan outcome: "0" means failure and any
                            // other digit means success.
                            if (Int32.Parse(strMessage.Substring(5, 1)) == 0)
                            {
                                // The controls belong to the UI thread, so every change is queued
                                // with Dispatcher.BeginInvoke and runs later on that thread.
                                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                    new System.Threading.ThreadStart(delegate
                                    {
                                        brdConnectionStatus.Background = redBrush;
                                        lblConnectionStatus.Content = "Scan échoué";
                                    }));
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                    new System.Threading.ThreadStart(delegate
                                    {
                                        btnSave.IsEnabled = true;
                                        btnLeft.IsEnabled = true;
                                        btnRight.IsEnabled = true;
                                        brdConnectionStatus.Background = greenBrush;
                                        if (scanMode == "single")
                                            lblConnectionStatus.Content = "Scan pied " +
                                                                          (activeScene == "left"
                                                                              ? "gauche"
                                                                              : "droit") + " réussi";
                                        else
                                            lblConnectionStatus.Content = "Scan réussi.";
                                        rbiWait.Visibility = Visibility.Visible;
                                        // In single mode, one successful scan is saved at once.
                                        // Otherwise the first success is only counted and the
                                        // second calls SaveToTempFolder: successCount 0 becomes 1
                                        // with no save, and the next success saves. The return
                                        // leaves only this delegate.
                                        if (scanMode == "single")
                                        {
                                            SaveToTempFolder();
                                            return;
                                        }


                                        if (successCount == 0)
                                        {
                                            successCount++;
                                        }
                                        else
                                        {
                                            SaveToTempFolder();
                                        }
                                    }));
                            }
                        }

                        //Scan file notification
                        if (string.Equals(strCmd, "TCP03"))
                        {
                            // Each scan file notification queues one ShowScannedFile call on the
                            // UI thread.
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new System.Threading.ThreadStart(delegate { ShowScannedFile(); }));
                        }

                        //Disable save notification
                        if (string.Equals(strCmd, "TCP04"))
                        {
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new System.Threading.ThreadStart(delegate { btnSave.IsEnabled = false; }));
                        }

                        //Error
                        if (string.Equals(strCmd, "TCP06"))
                        {
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new System.Threading.ThreadStart(delegate
                                {
                                    brdConnectionStatus.Background = redBrush;
                                    // Everything after the five-character command is shown as-is
                                    // in the status label.
                                    lblConnectionStatus.Content = strMessage.Substring(5, strMessage.Length - 5);
                                }));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //read scan values from webcam
        private void ReadScanValues()
        {
            // Each branch takes one snapshot, so the camera is captured once per call before any
            // foot values are read.
            if (scanMode == "single")
            {
                if (activeScene == "left")
                    cmCamera.TakeSnapshot();
                else
                    cmCamera.TakeSnapshot();
            }
            else
            {
                cmCamera.TakeSnapshot();
            }

            // ReadValues fills the foot data first, and AddLandmarkPoints runs after that fill.
            ReadValues();
            AddLandmarkPoints();
        }

        //fill foot values according to scan mode
        private void ReadValues()
        {
            try
            {
                // Single mode fills only the foot of the active scene. Otherwise both feet are
                // filled, left first, and an exception from FillLeftFoot skips FillRightFoot and
                // goes to ParseError.
                if (scanMode == "single")
                {
                    if (activeScene == "left")
                        FillLeftFoot();
                    else
                        FillRightFoot();
                    return;
                }

                FillLeftFoot();
                FillRightFoot();
            }
            catch (Exception ex)
            {
                ex.ParseError("ReadValues", true);
            }
        }
    }
}
