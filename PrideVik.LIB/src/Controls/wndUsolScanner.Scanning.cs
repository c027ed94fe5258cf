/*
 * Event handlers and helpers for a foot-scanner dialog. They send short text commands over
 * clientSocket, clear and redraw the two Eyeshot scenes sceneLeft and sceneRight, and store
 * results in CurrentScan.LeftFoot and CurrentScan.RightFoot. The string field activeScene ("left"
 * or any other value, treated as right) picks which scene, foot and image control most methods act
 * on. scanMode ("single" or another mode) decides whether one or both sides are reset or written.
 * Saving sets scanCount to the number of feet expected. Each non-printing WorkCompleted event
 * counts it down, and the dialog closes with true when it reaches zero.
 */
using PrideVik.LIB.Classes;
using System.Drawing;
using System.IO;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Shapes;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Net.Http;
using System.Printing;
#pragma warning disable CS1587 // Le commentaire XML n'est pas placé sur un élément valide
/// <summary>
/// Logique d'interaction pour wndUsolScanner.xaml
/// </summary>
/// 

using devDept.Geometry;
using devDept.Eyeshot.Labels;
using System.Windows.Documents.DocumentStructures;
using System.Windows.Threading;
using System.Diagnostics.PerformanceData;
using System.Runtime.InteropServices.ComTypes;

using Thread = System.Threading.Thread;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace PrideVik.LIB.Controls
{
    public partial class wndUsolScanner : Window
    {
        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            // The scene is set to "right" before ReinitialiserScanner runs, so its non-null check
            // always passes here and the reset command is always sent first.
            activeScene = "right";
            rbiWait.Visibility = Visibility.Visible;
            ReinitialiserScanner();
            //plusieurs messages jetés à la suite dans le port comm car principalement : 
            //une fois l'événement bouton activé pour le scan, et une fois pour la réinitialisation 
            string sendMessage = "TCP07R";
            // Commands go out as UTF-16 bytes (Encoding.Unicode), as in every send in this class.
            clientSocket.Send(Encoding.Unicode.GetBytes(sendMessage));
            // Blocks the calling thread for one second between the two commands.
            Thread.Sleep(1000);
            // The right foot gets a fresh FootScan after the reset and before the scan command, so
            // results for the new scan land in an empty object.
            CurrentScan.RightFoot = new FootScan();
            sendMessage = "TCP02";
            clientSocket.Send(Encoding.Unicode.GetBytes(sendMessage));
        }

        private void btnDoubleScan_Click(object sender, RoutedEventArgs e)
        {
            // The double scan starts with activeScene set to "left", so single-scene code paths
            // that run during it act on the left scene.
            activeScene = "left";
            // successCount is zeroed here so a new double scan starts its count from scratch.
            successCount = 0;
            rbiWait.Visibility = Visibility.Visible;
            // ReinitialiserScanner clears both scenes only when scanMode is not "single". It also
            // blocks for one second, so with the next line this handler blocks for two seconds in
            // total.
            ReinitialiserScanner();
            Thread.Sleep(1000);
            // Both feet are replaced before the scan command is sent, and unlike btnRight_Click no
            // side-specific command precedes it.
            CurrentScan.LeftFoot = new FootScan();
            CurrentScan.RightFoot = new FootScan();
            string sendMessage = "TCP02";
            clientSocket.Send(Encoding.Unicode.GetBytes(sendMessage));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Runs on every close, including closes caused by setting DialogResult in the
                // other handlers.
                string sendMessage = "TCP05";
                clientSocket.Send(Encoding.Unicode.GetBytes(sendMessage));
                // Blocks for four seconds after the close command, before the receive thread is
                // stopped and the socket is shut down.
                Thread.Sleep(4000);
                if (receiveThread.IsAlive)
                {
                    receiveThread.Abort();
                }
                clientSocket.Shutdown(SocketShutdown.Both);
                clientSocket.Close();
            }
            catch (Exception ex)
            {
                // Any failure in the shutdown sequence is only logged under "CloseSocket", and the
                // window still closes.
                UserMethods.ParseError(ex, "CloseSocket", true);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string message = "";
            // LeftFoot is checked first, so when both feet are null the "right foot only" message
            // is shown.
            if (CurrentScan.LeftFoot == null)
            {
                message = "Vouz n'avez scanné que le pied droit. Voulez-vous valider ?";
            }
            else if (CurrentScan.RightFoot == null)
            {
                message = "Vouz n'avez scanné que le pied gauche. Voulez-vous valider ?";
            }
            if (!string.IsNullOrEmpty(message))
            {
                // Only one foot is expected to finish scene work, so a single WorkCompleted event
                // is enough to bring scanCount to zero.
                scanCount = 1;
                // Yes/No/Cancel: only Yes proceeds. No and Cancel leave the window open with
                // scanCount already set to 1.
                if (System.Windows.Forms.MessageBox.Show(message, "PrideVik", System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                    System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    // MoveTempFolders runs before DeleteTempFolders in both branches.
                    MoveTempFolders();
                    DeleteTempFolders();
                    // When the foam box option is checked, DialogResult is not set here. The
                    // window stays open until the WorkCompleted handlers bring scanCount to zero.
                    if (btnFoamBox.IsChecked != true)
                    {
                        DialogResult = true;
                    }
                }
            }
            else
            {
                // Both feet are present, so two WorkCompleted events are needed before the
                // handlers close the dialog.
                scanCount = 2;
                MoveTempFolders();
                DeleteTempFolders();
                if (btnFoamBox.IsChecked != true)
                {
                    DialogResult = true;
                }
            }
        }

        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show("Voulez-vous abandonner le scan ? ", "PrideVik", System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                // Setting DialogResult to false closes the window, which triggers Window_Closing
                // and its socket shutdown.
                DeleteTempFolders();
                DialogResult = false;
            }
        }

        private void btnCamera_Click(object sender, RoutedEventArgs e)
        {
            brdValues.Visibility = Visibility.Collapsed;
            // The selected tab gets the blue-green background and white text, and the other tab
            // gets the grey background and black text. btnValues_Click mirrors this.
            brdCameraTab.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 153, 188));
            brdValueTab.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 203, 203, 222));
            tbCamera.Foreground = new SolidColorBrush(Colors.White);
            tbValue.Foreground = new SolidColorBrush(Colors.Black);
        }

        private void btnValues_Click(object sender, RoutedEventArgs e)
        {
            brdValues.Visibility = Visibility.Visible;
            brdValueTab.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 158, 188));
            brdCameraTab.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 203, 203, 222));
            tbCamera.Foreground = new SolidColorBrush(Colors.Black);
            tbValue.Foreground = new SolidColorBrush(Colors.White);
        }

        private void btnMeasure_Checked(object sender, RoutedEventArgs e)
        {
            // The null check covers a Checked event raised while the XAML is still loading, before
            // both grids are assigned.
            if (grdMeasures != null && grdAnalysis != null)
            {
                grdMeasures.Visibility = Visibility.Visible;
                grdAnalysis.Visibility = Visibility.Collapsed;
            }
        }

        private void btnAnalysis_Checked(object sender, RoutedEventArgs e)
        {
            grdAnalysis.Visibility = Visibility.Visible;
            grdMeasures.Visibility = Visibility.Collapsed;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            grdCustomLabel.Visibility = Visibility.Collapsed;
            // Clearing selectedLabel makes a later btnSaveLabelName_Click do nothing until a new
            // label sphere is selected.
            selectedLabel = null;
        }

        private void btnSaveLabelName_Click(object sender, RoutedEventArgs e)
        {
            if (selectedLabel != null)
            {
                // The entity's EntityData holds the landmark code, and the same code is used in
                // the label's LabelData with a "-label" suffix and in LabelTool.Code.
                string labelName = selectedLabel.EntityData.ToString();
                devDept.Eyeshot.Labels.Label label;
                LabelTool labelTool;
                if (activeScene == "left")
                {
                    label = sceneLeft.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == labelName + "-label").FirstOrDefault();
                    labelTool = CurrentScan.LeftFoot.LandmarkTools.Where(ro => ro.Code == labelName).FirstOrDefault();
                }
                else
                {
                    labelTool = CurrentScan.RightFoot.LandmarkTools.Where(ro => ro.Code == labelName).FirstOrDefault();
                    label = sceneRight.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == labelName + "-label").FirstOrDefault();
                }
                // The label is renamed only if its "-label" entry is found. Otherwise the panel
                // still closes, and neither the label nor the LabelTool text changes.
                if (label != null)
                {
                    if (activeScene == "left")
                    {
                        sceneLeft.ActiveViewport.Labels.Remove(label);
                    }
                    else
                    {
                        sceneRight.ActiveViewport.Labels.Remove(label);
                    }
                    // The old label is removed first so that DrawCustomLabel adds a replacement
                    // rather than a second label for the same code.
                    DrawCustomLabel(labelName, txtLabelName.Text);
                    labelTool.LabelText = txtLabelName.Text;
                }
                grdCustomLabel.Visibility = Visibility.Collapsed;
                selectedLabel = null;
                // The scene is redrawn so that the replaced label appears.
                if (activeScene == "left")
                {
                    sceneLeft.Invalidate();
                }
                else
                {
                    sceneRight.Invalidate();
                }
            }
        }

        private void txtLabelName_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Key.Cancel hides the panel but leaves selectedLabel set, unlike btnCancel_Click.
                case System.Windows.Input.Key.Cancel:
                    grdCustomLabel.Visibility = Visibility.Collapsed;
                    break;
                case System.Windows.Input.Key.Enter:
                    // Enter reuses the save button's handler with null event arguments, which the
                    // handler does not read.
                    btnSaveLabelName_Click(btnSaveLabelName, null);
                    break;
            }
        }

        private void rrbScanType_Click(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag string is stored unchanged as the scan type.
            CurrentScan.ScanType = (sender as RadRadioButton).Tag.ToString();
        }

        private void rrbCorrection_Click(object sender, RoutedEventArgs e)
        {
            // A Tag of "0" turns correction off, and any other Tag turns it on.
            if ((sender as RadRadioButton).Tag.ToString() == "0")
            {
                CurrentScan.Correction = false;
            }
            else
            {
                CurrentScan.Correction = true;
            }
        }

        private void imgSpeech_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Tools.SpeechActivated is the single flag for both the toggle check and the current
            // state.
            if (Tools.SpeechActivated)
            {
                DisableSpeech();
            }
            else
            {
                EnableSpeech();
            }
        }
        private void EnableSpeech()
        {
        }

        private void DisableSpeech()
        {
            // The icon is dimmed and the flag cleared before deactivation is attempted, so both
            // stay changed even if Desactivate throws.
            imgSpeech.Opacity = 0.5;
            Tools.SpeechActivated = false;
            try
            {
                voiceManager.Desactivate();
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "InactivateVoice", true);
            }
        }

        internal void ExecuteCommand(string command)
        {
            // Spoken command text is matched exactly. Any other string is ignored.
            switch (command)
            {
                case "Scan gauche":
                    // The button is passed as sender with null event arguments, the same as a
                    // click.
                    btnLeft_Click(btnLeft, null);
                    break;
                case "Scan droit":
                    btnRight_Click(btnRight, null);
                    break;
            }
        }
        private void sceneLeft_WorkCompleted(object sender, WorkCompletedEventArgs e)
        {
            try
            {
                // While printing is set, a completion is not treated as a scan result. The finally
                // block clears printing instead, so the flag covers exactly one completion.
                if (!printing)
                {
                    // scanCount drops before the file copy, so a failed copy still counts toward
                    // closing the dialog.
                    scanCount--;
                    // The destination folder comes from the scene's Tag, not from the tempFolder
                    // field used for snapshots.
                    string tempFolder = sceneLeft.Tag.ToString();
                    // File.Copy without overwrite throws if left.stl already exists in that
                    // folder. The exception is logged, and StlPath then keeps its old value.
                    File.Copy(CurrentScan.LeftFoot.StlPath, tempFolder + "\\left.stl");
                    CurrentScan.LeftFoot.StlPath = tempFolder + "\\left.stl";
                    WriteParams writeParams = new WriteParams(sceneLeft, false);
                    // The scene is rendered at its current on-screen size, for example 800 by 600
                    // pixels, and saved as left.jpg.
                    using (Bitmap bitmap = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)sceneLeft.ActualWidth, (int)sceneLeft.ActualHeight), true, true))
                    {
                        bitmap.Save(tempFolder + "\\left.jpg");
                        CurrentScan.LeftFoot.MeasuredImagePath = tempFolder + "\\left.jpg";
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "CopyLeftFile", true);
            }
            finally
            {
                if (!printing)
                {
                    // The dialog closes only when the last expected foot finishes. With scanCount
                    // at 2, the first completion leaves 1 and the second reaches 0.
                    if (scanCount == 0)
                    {
                        DialogResult = true;
                    }
                }
                else
                {
                    printing = false;
                }
            }
        }

        private void sceneRight_WorkCompleted(object sender, WorkCompletedEventArgs e)
        {
            try
            {
                if (!printing)
                {
                    // Mirrors sceneLeft_WorkCompleted: the count is decremented before the copy,
                    // so a failed copy still counts.
                    scanCount--;
                    string tempFolder = sceneRight.Tag.ToString();
                    // The copy does not overwrite, so an existing right.stl makes this throw and
                    // leaves StlPath unchanged.
                    File.Copy(CurrentScan.RightFoot.StlPath, tempFolder + "\\right.stl");
                    CurrentScan.RightFoot.StlPath = tempFolder + "\\right.stl";
                    WriteParams writeParams = new WriteParams(sceneRight, false);
                    using (Bitmap bitmap = sceneRight.RenderToBitmap(new System.Drawing.Size((int)sceneRight.ActualWidth, (int)sceneRight.ActualHeight), true, true))
                    {
                        bitmap.Save(tempFolder + "\\right.jpg");
                        CurrentScan.RightFoot.MeasuredImagePath = tempFolder + "\\right.jpg";
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "CopyRightFile", true);
            }
            finally
            {
                if (!printing)
                {
                    // Both scene handlers share scanCount, so in a two-foot save whichever
                    // finishes second closes the dialog.
                    if (scanCount == 0)
                    {
                        DialogResult = true;
                    }
                }
                else
                {
                    printing = false;
                }
            }
        }

        private void cmCamera_SnapshotTaken(object sender, Telerik.Windows.Controls.SnapshotTakenEventArgs e)
        {
            // The tempFolder field is joined directly with "left\\" or "right\\", so it must
            // already end with a path separator.
            if (scanMode == "single")
            {
                if (activeScene == "left")
                {
                    // The file name is the first four hex characters of a new GUID, for example
                    // "3f9a.jpg". SaveBitmapSourceToFile also updates the left image control.
                    CurrentScan.LeftFoot.HeelImagePath = tempFolder + "left\\" + Guid.NewGuid().ToString().Substring(0, 4) + ".jpg";
                    SaveBitmapSourceToFile(CurrentScan.LeftFoot.HeelImagePath, e.Snapshot);
                }
                else
                {
                    CurrentScan.RightFoot.HeelImagePath = tempFolder + "right\\" + Guid.NewGuid().ToString().Substring(0, 4) + ".jpg";
                    SaveBitmapSourceToFile(CurrentScan.RightFoot.HeelImagePath, e.Snapshot);
                }
            }
            else
            {
                // In double mode the whole snapshot is saved first, because the halves are cut
                // from the saved file.
                string doubleImagePath = tempFolder + "Double\\" + Guid.NewGuid().ToString().Substring(0, 4) + "_Double.jpg";
                SaveBitmapSourceToFile(doubleImagePath, e.Snapshot);
                // The reloaded bitmap keeps the double image file locked until it is disposed.
                var doubleImage = new System.Drawing.Bitmap(doubleImagePath);
                // The image is split at half its width. For a width of 1280, the left half covers
                // x 0 to 639 and the right half starts at x 640, each 640 wide. With an odd width
                // such as 1281, both halves are 640 wide and the last column is dropped.
                System.Drawing.Rectangle cropArea = new System.Drawing.Rectangle(
                    0, 0, doubleImage.Width / 2, doubleImage.Height);
                var leftImage = cropImage(doubleImage, cropArea);
                CurrentScan.LeftFoot.HeelImagePath = tempFolder + "Double\\left_" + Guid.NewGuid().ToString().Substring(0, 4) + ".jpg";
                leftImage.Save(CurrentScan.LeftFoot.HeelImagePath);
                cropArea = new System.Drawing.Rectangle(doubleImage.Width / 2, 0, doubleImage.Width / 2, doubleImage.Height);
                var rightImage = cropImage(doubleImage, cropArea);
                CurrentScan.RightFoot.HeelImagePath = tempFolder + "Double\\right_" + Guid.NewGuid().ToString().Substring(0, 4) + ".jpg";
                rightImage.Save(CurrentScan.RightFoot.HeelImagePath);
                // The crops and the source bitmap are disposed before the image controls load the
                // saved files, which releases the lock on the double image.
                leftImage.Dispose();
                rightImage.Dispose();
                doubleImage.Dispose();
                // The image controls are updated here because SaveBitmapSourceToFile refreshes
                // them only in single mode.
                ucImageLeft.SetImage(CurrentScan.LeftFoot.HeelImagePath, CurrentScan);
                ucImageRight.SetImage(CurrentScan.RightFoot.HeelImagePath, CurrentScan);
            }
        }

        static System.Drawing.Image cropImage(System.Drawing.Bitmap img, System.Drawing.Rectangle cropArea)
        {
            // Bitmap.Clone copies only the given rectangle, which must lie inside the source
            // image.
            return img.Clone(cropArea, System.Drawing.Imaging.PixelFormat.DontCare);
        }

        private void EmptyTempFolder()
        {
            try
            {
                // Only subdirectories are deleted, recursively. Files directly inside tempFolder
                // remain.
                foreach (var path in System.IO.Directory.GetDirectories(tempFolder))
                {
                    try
                    {
                        // A failure on one directory is ignored, and deletion continues with the
                        // next one.
                        System.IO.Directory.Delete(path, true);
                    }
                    catch (Exception) { }

                }
            }
            catch (Exception) { }
        }

        public void SaveBitmapSourceToFile(string filePath, BitmapSource source)
        {
            // The WPF BitmapSource is encoded as PNG into memory so that it can be reloaded as a
            // System.Drawing.Bitmap for rotation and saving.
            using (var memoryStream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(memoryStream);
                using (var bitmap = new Bitmap(memoryStream))
                {
                    // Rotates 90 degrees clockwise, which swaps the dimensions: a 640 by 480
                    // snapshot is saved as 480 by 640. In double mode the caller splits this
                    // rotated image.
                    bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    bitmap.Save(filePath);
                }
            }
            try
            {
                // The image control is refreshed only in single mode. In double mode
                // cmCamera_SnapshotTaken sets both controls after cropping.
                if (scanMode == "single")
                {
                    if (activeScene == "left")
                    {
                        ucImageLeft.SetImage(filePath, CurrentScan);
                    }
                    else
                    {
                        ucImageRight.SetImage(filePath, CurrentScan);
                    }
                }
            }
            catch (Exception ex)
            {

                UserMethods.ParseError(ex, "SaveBitmapSourceToFile", true);
            }
        }

        private void ReinitialiserScanner()
        {
            // Nothing is reset, sent or paused while activeScene is still null, for example before
            // either scan button has been used.
            if (activeScene != null)
            {
                //message envoyé pour réactiver le listener pour reset le compteur et supprimer le dernier collectionscan
                string sendMessage = "TCP04";
                clientSocket.Send(Encoding.Unicode.GetBytes(sendMessage));
                // In single mode only the active side is cleared. Any other mode clears both
                // scenes and their labels.
                if (scanMode == "single")
                {
                    if (activeScene == "left")
                    {
                        sceneLeft.Entities.Clear();
                        sceneLeft.ActiveViewport.Labels.Clear();
                        // Invalidate redraws the Eyeshot viewport, and InvalidateVisual asks WPF
                        // to re-render the control.
                        sceneLeft.Invalidate();
                        sceneLeft.InvalidateVisual();
                    }
                    else
                    {
                        sceneRight.Entities.Clear();
                        sceneRight.ActiveViewport.Labels.Clear();
                        sceneRight.Invalidate();
                        sceneRight.InvalidateVisual();
                    }
                }
                else
                {
                    sceneLeft.Entities.Clear();
                    sceneLeft.ActiveViewport.Labels.Clear();
                    sceneLeft.Invalidate();
                    sceneLeft.InvalidateVisual();
                    sceneRight.Entities.Clear();
                    sceneRight.ActiveViewport.Labels.Clear();
                    sceneRight.Invalidate();
                    sceneRight.InvalidateVisual();
                }
                rbiWait.Visibility = Visibility.Collapsed;
                // Blocks the calling thread for one second after the reset.
                Thread.Sleep(1000);
            }
        }

        private void AddSphere(CustomPoint3D point, string propertyName)
        {
            // The marker is a sphere of radius 2 built with 40 slices and 40 stacks, centred on
            // the point by the translation.
            var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere.Translate(point.X, point.Y, point.Z);
            Entity entity = sphere;
            // EntityData and LabelData both hold propertyName, which links the sphere to its
            // label.
            entity.EntityData = propertyName;
            devDept.Eyeshot.Labels.Label label;
            if (activeScene == "left")
            {
                sceneLeft.Entities.Add(entity, System.Drawing.Color.DodgerBlue);
                // The leader text is offset by (0, 20) from the point, and its text comes from
                // TranslateLabelName.
                label = new LeaderAndText(CustomPoint3D.CustomPointToPoint(point), TranslateLabelName(propertyName, point), new System.Drawing.Font("Calibri", 9f, System.Drawing.FontStyle.Bold),
                    System.Drawing.Color.Black, new Vector2D(0, 20));
                label.LabelData = propertyName;
                label.Color = new SolidColorBrush(Colors.Red);
                sceneLeft.ActiveViewport.Labels.Add(label);
            }
            else
            {
                sceneRight.Entities.Add(entity, System.Drawing.Color.DodgerBlue);
                label = new LeaderAndText(CustomPoint3D.CustomPointToPoint(point), TranslateLabelName(propertyName, point), new System.Drawing.Font("Calibri", 9f, System.Drawing.FontStyle.Bold),
                    System.Drawing.Color.Black, new Vector2D(0, 20));
                label.LabelData = propertyName;
                label.Color = new SolidColorBrush(Colors.Red);
                sceneRight.ActiveViewport.Labels.Add(label);
            }

        }


        private void AddDistanceSpheres(Point3D point, string propertyName)
        {
            var sphere1 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            var sphere2 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere1.Translate(point.X, point.Y, point.Z);
            // The second sphere sits 5 units lower on Y. A point at (10, 50, 3) gives spheres at
            // (10, 50, 3) and (10, 45, 3).
            sphere2.Translate(point.X, point.Y - 5, point.Z);
            Entity entity1 = sphere1;
            Entity entity2 = sphere2;
            entity1.EntityData = propertyName;
            entity2.EntityData = propertyName;
            if (activeScene == "left")
            {
                sceneLeft.Entities.Add(entity1, System.Drawing.Color.Violet);
                sceneLeft.Entities.Add(entity2, System.Drawing.Color.Violet);
            }
            else
            {
                sceneRight.Entities.Add(entity1, System.Drawing.Color.Violet);
                sceneRight.Entities.Add(entity2, System.Drawing.Color.Violet);
            }
        }


        private void AddAngleSpheres(Point3D point, string propertyName)
        {
            var sphere1 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            var sphere2 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            var sphere3 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere1.Translate(point.X, point.Y, point.Z);
            // The vertex sphere sits on the point, the second 30 units up on Y, and the third 30
            // units over on X and Y. For (0, 0, 0) they land at (0, 30, 0) and (30, 30, 0).
            sphere2.Translate(point.X, point.Y + 30, point.Z);
            sphere3.Translate(point.X + 30, point.Y + 30, point.Z);
            Entity entity1 = sphere1;
            Entity entity2 = sphere2;
            Entity entity3 = sphere3;
            entity1.EntityData = propertyName;
            entity2.EntityData = propertyName;
            entity3.EntityData = propertyName;
            entity1.Color = System.Drawing.Color.DarkOliveGreen;
            entity2.Color = System.Drawing.Color.Olive;
            entity2.Color = System.Drawing.Color.Olive;
            // The two arm spheres are passed to SetSpherePosition before they are added to the
            // scene.
            SetSpherePosition(entity2, activeScene == "left" ? sceneLeft : sceneRight, null);
            SetSpherePosition(entity3, activeScene == "left" ? sceneLeft : sceneRight, null);
            if (activeScene == "left")
            {
                sceneLeft.Entities.Add(entity1, System.Drawing.Color.DarkOliveGreen);
                sceneLeft.Entities.Add(entity2, System.Drawing.Color.DarkGreen);
                sceneLeft.Entities.Add(entity3, System.Drawing.Color.DarkGreen);
            }
            else
            {
                sceneRight.Entities.Add(entity1, System.Drawing.Color.DarkOliveGreen);
                sceneRight.Entities.Add(entity2, System.Drawing.Color.Olive);
                sceneRight.Entities.Add(entity3, System.Drawing.Color.Olive);
            }
            // DrawAngleLines runs after all three spheres are added and locates them by the shared
            // propertyName.
            DrawAngleLines(propertyName);
        }

        private void AddHeightSphere(Point3D point, string propertyName)
        {
            var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere.Translate(point.X, point.Y, point.Z);
            Entity entity1 = sphere;
            entity1.EntityData = propertyName;
            if (activeScene == "left")
            {
                sceneLeft.Entities.Add(entity1, System.Drawing.Color.Yellow);
                // The label is drawn after the sphere is added, through the same call for either
                // side.
                DrawHeightLabel(propertyName);
            }
            else
            {
                sceneRight.Entities.Add(entity1, System.Drawing.Color.Yellow);
                DrawHeightLabel(propertyName);
            }
        }

        /// <summary>
        /// AddLabelSphere 
        /// </summary>
        /// <param name="point"> Custom surface point corresponding to its index</param>
        private void AddLabelSphere(Point3D point, string propertyName)
        {
            var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere.Translate(point.X, point.Y, point.Z);
            Entity entity = sphere;
            entity.EntityData = propertyName;
            Point3D centroid;
            (entity as Mesh).GetArea(out centroid); ;
            if (activeScene == "left")
            {
                sceneLeft.Entities.Add(entity, System.Drawing.Color.DarkOrange);
                DrawCustomLabel(propertyName, "info");
                // The foot's LandmarkTools gets an entry whose Code equals the sphere's
                // EntityData, which is how btnSaveLabelName_Click finds it again.
                CurrentScan.LeftFoot.LandmarkTools.Add(new LabelTool() { Code = propertyName, Centroid = centroid, LabelText = "info" });
            }
            else
            {
                sceneRight.Entities.Add(entity, System.Drawing.Color.DarkOrange);
                DrawCustomLabel(propertyName, "info");
                CurrentScan.RightFoot.LandmarkTools.Add(new LabelTool() { Code = propertyName, Centroid = centroid, LabelText = "info" });
            }
            // Selecting the new sphere and showing the rename panel lets the user replace the
            // default text right away. Saving goes through btnSaveLabelName_Click.
            selectedLabel = entity;
            grdCustomLabel.Visibility = Visibility.Visible;
            txtLabelName.Text = "Info";
        }


        private void AddCustomShape(Point3D point, string propertyName, int index)
        {
            // The first entity of the active scene is used as the reference bounding box, so the
            // scene must hold at least one entity.
            Entity entity = ActiveScene.Entities[0];
            // Z is forced to 0.2 below the box top, so the test checks only whether X and Y lie
            // within the box's footprint. For a box from (0, 0, 0) to (100, 250, 80), a point at
            // (50, 300) is rejected.
            if (new Point3D(point.X, point.Y, entity.BoxMax.Z - 0.2).IsInside(entity.BoxMin, entity.BoxMax))
            {
                var sphere = Mesh.CreateSphere(0.5, 40, 40, Mesh.natureType.RichSmooth);
                // The small surface point is placed at Z = 0, whatever the clicked height.
                sphere.Translate(point.X, point.Y, 0);
                Entity sphereEntity = sphere;
                // EntityData combines the index, "-surface-point-" and the guid field, for example
                // "3-surface-point-" followed by that guid.
                sphereEntity.EntityData = index.ToString() + "-surface-point-" + guid;
                sphereEntity.Color = System.Drawing.Color.DodgerBlue;
                ActiveScene.Entities.Add(sphereEntity, System.Drawing.Color.DarkOliveGreen);
            }
        }


    }

}
