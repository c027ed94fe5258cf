/*
 * Runs a WPF window that drives a foot scanner over a TCP socket and shows the resulting STL
 * meshes in two Eyeshot scenes, sceneLeft and sceneRight. On load it unlocks both scenes, builds a
 * per-session temp folder, reads the scan mode from app settings and, if the connection succeeds,
 * sends two start-up commands. A scan begins from a button click. SaveToTempFolder sends the
 * scanner a target folder, and ShowScannedFile passes the STL files found there through
 * MeshLabHelper.LaplacianSmoothing and loads them with ReadScannedFile. MoveTempFolders copies the
 * meshes into a dated folder under DefaultPath, renders a JPEG of each scene and writes
 * CurrentScan as JSON. The activeScene and scanMode strings are shared state that route every one
 * of these steps.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace PrideVik.LIB.Controls
{
    public partial class wndUsolScanner : Window
    {
        private byte successCount = 0;
        private bool printing = false;
        private Entity selectedLabel = null;
        private SelectedTool selectedTool = SelectedTool.None;
        /// <summary>
        /// Every command in this file is sent through this socket as UTF-16 text, with no framing
        /// or reply check in the shown code.
        /// </summary>
        private Socket clientSocket;
        private System.Threading.Thread receiveThread;
        private Point3D moveFrom;
        private Mesh[] tempArrows;
        private Entity activeEntity;
        private int pointIndex;

        /// <summary>
        /// Backed by a dependency property, so bindings see a replaced ScanResult; Window_Loaded
        /// sets DataContext to this window for that purpose.
        /// </summary>
        public ScanResult CurrentScan
        {
            get { return (ScanResult)this.GetValue(CurrentScanProperty); }
            set { this.SetValue(CurrentScanProperty, value); }
        }

        /// <summary>
        /// Any activeScene value other than "left", including the initial empty string, yields
        /// sceneRight.
        /// </summary>
        public Model ActiveScene
        {
            get
            {
                if (activeScene == "left")
                    return sceneLeft;
                else
                    return sceneRight;
            }
        }

        public string DefaultPath { get; set; }

        /// <summary>
        /// Defaults to "single"; the app setting is lower-cased, so "Double" in config becomes
        /// "double". ShowScannedFile and SaveToTempFolder treat every value except "single" as
        /// double mode.
        /// </summary>
        private string scanMode = "single";
        int scanCount = 0;
        /// <summary>
        /// Starts empty, so until a scan button sets it, both ActiveScene and the left/right
        /// branches below resolve to the right scene.
        /// </summary>
        string activeScene = "";
        SolidColorBrush greenBrush = new SolidColorBrush(Colors.Green);
        SolidColorBrush redBrush = new SolidColorBrush(Colors.Red);
        /// <summary>
        /// Starts as the system temp path; Window_Loaded extends it to a fixed subfolder and then
        /// to a per-session subfolder, each ending with a backslash.
        /// </summary>
        string tempFolder = Path.GetTempPath();
        VoiceManager voiceManager = null;
        bool move = true;
        int entityIndex = -1;
        Plane xyzPlane = Plane.XY;
        Point3D centerOfArrows = Point3D.Origin;
        string guid = "";
        /// <summary>
        /// defaultPath is the root under which MoveTempFolders creates its Scans folder.
        /// </summary>
        public wndUsolScanner(string defaultPath)
        {
            InitializeComponent();
            DefaultPath = defaultPath;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // A failure at any step skips the rest of the setup and is reported through
            // ParseError; the finally block still hides the wait indicator.
            try
            {
                sceneLeft.Unlock(Tools.EyeShotKey);
                sceneLeft.ActiveViewport.Grids[0].Visible = false;
                sceneRight.Unlock(Tools.EyeShotKey);
                sceneRight.ActiveViewport.Grids[0].Visible = false;

                CurrentScan = new ScanResult();
                this.DataContext = this;

                // Adds the separator only when GetTempPath lacks one, so the result never holds a
                // doubled backslash.
                if (tempFolder.EndsWith("\\"))
                {
                    tempFolder += "Torravex3DScans\\";
                }
                else
                {
                    tempFolder += "\\Torravex3DScans\\";
                }
                // Runs on the shared base folder, before the session subfolder is appended and
                // before the code ensures that base folder exists.
                EmptyTempFolder();
                //Configuration du scanner: Mode de scan, double ou simple
                string mode = ConfigurationManager.AppSettings["ScanMode"];

                if (!string.IsNullOrEmpty(mode))
                {
                    scanMode = mode.ToLower();
                }

                // In double mode the separate left and right buttons are hidden and the
                // double-scan panel is shown instead.
                if (scanMode == "double")
                {
                    btnLeft.Visibility = btnRight.Visibility = System.Windows.Visibility.Collapsed;
                    brdDoubleScan.Visibility = System.Windows.Visibility.Visible;
                }

                if (!Directory.Exists(tempFolder))
                    Directory.CreateDirectory(tempFolder);

                // Takes the first 8 characters of a new GUID, for example "1a2b3c4d", giving a
                // fresh subfolder for each window instance.
                tempFolder += Guid.NewGuid().ToString().Substring(0, 8) + "\\";
                Directory.CreateDirectory(tempFolder);

                if (ConnectToScanner())
                {
                    string command = "TCP091";
                    // Encoding.Unicode is UTF-16, so this 6-character command goes out as 12
                    // bytes.
                    clientSocket.Send(Encoding.Unicode.GetBytes(command));
                    // Blocks the UI thread for 200 ms between the two start-up commands.
                    System.Threading.Thread.Sleep(200);
                    command = "TCP081";
                    clientSocket.Send(Encoding.Unicode.GetBytes(command));
                }

                if (Tools.SpeechActivated)
                {
                    EnableSpeech();
                }
                sceneLeft.ActiveViewport.OriginSymbol.Visible = false;
                sceneRight.ActiveViewport.OriginSymbol.Visible = false;

                // The same named line type is registered in both scenes, so an entity can use
                // "DashDot" in either one.
                sceneLeft.LineTypes.Add("DashDot", new float[4] { 3, -3, 3, -3 });
                sceneRight.LineTypes.Add("DashDot", new float[4] { 3, -3, 3, -3 });

                CreateArrowsDirections(sceneLeft);
                CreateArrowsDirections(sceneRight);

                this.selectedTool = SelectedTool.None;
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "LoadScanner", true);
            }
            finally
            {
                rbiWait.Visibility = Visibility.Collapsed;
            }
        }

        private void MoveScannedFileToPatientFolder()
        {

        }

        /// <summary>
        /// Each STL is renamed to a _ToSmooth copy, smoothed back to its original name, and the
        /// copy is deleted, so StlPath ends up naming the smoothed file. File.Move throws if a
        /// _ToSmooth file is already present, and nothing here catches that.
        /// </summary>
        private void ShowScannedFile()
        {
            if (scanMode == "single")
            {
                if (activeScene == "left")
                {
                    File.Move(tempFolder + "Left\\Left_L.stl", tempFolder + "Left\\Left_L_ToSmooth.stl");
                    MeshLabHelper.LaplacianSmoothing(tempFolder + "Left\\Left_L_ToSmooth.stl", tempFolder + "Left\\Left_L.stl");
                    File.Delete(tempFolder + "Left\\Left_L_ToSmooth.stl");
                    CurrentScan.LeftFoot.StlPath = tempFolder + "Left\\Left_L.stl";
                }
                else
                {
                    File.Move(tempFolder + "Right\\Right_R.stl", tempFolder + "Right\\Right_R_ToSmooth.stl");
                    MeshLabHelper.LaplacianSmoothing(tempFolder + "Right\\Right_R_ToSmooth.stl", tempFolder + "Right\\Right_R.stl");
                    File.Delete(tempFolder + "Right\\Right_R_ToSmooth.stl");
                    CurrentScan.RightFoot.StlPath = tempFolder + "Right\\Right_R.stl";
                }

                // Reads the same path that the branch above just stored in StlPath.
                ReadScannedFile(tempFolder + (activeScene == "left" ? "Left\\Left_L.stl" : "Right\\Right_R.stl"));
                
            }
            else
            {
                // Double mode expects both Double_L.stl and Double_R.stl in the Double folder; the
                // 100 ms sleeps separate the smoothing of each file.
                File.Move(tempFolder + "Double\\Double_L.stl", tempFolder + "Double\\Double_L_ToSmooth.stl");
                MeshLabHelper.LaplacianSmoothing(tempFolder + "Double\\Double_L_ToSmooth.stl", tempFolder + "Double\\Double_L.stl");
                File.Delete(tempFolder + "Double\\Double_L_ToSmooth.stl");
                System.Threading.Thread.Sleep(100);
                File.Move(tempFolder + "Double\\Double_R.stl", tempFolder + "Double\\Double_R_ToSmooth.stl");
                MeshLabHelper.LaplacianSmoothing(tempFolder + "Double\\Double_R_ToSmooth.stl", tempFolder + "Double\\Double_R.stl");
                File.Delete(tempFolder + "Double\\Double_R_ToSmooth.stl");
                System.Threading.Thread.Sleep(100);
                CurrentScan.LeftFoot.StlPath = tempFolder + "Double\\Double_L.stl";
                CurrentScan.RightFoot.StlPath = tempFolder + "Double\\Double_R.stl";
                // This first read goes to whichever scene activeScene selects at that moment.
                ReadScannedFile(tempFolder + "Double\\Double_L.stl");
                // Switching to "right" routes the second file to sceneRight and leaves activeScene
                // as "right" afterwards.
                activeScene = "right";
                ReadScannedFile(tempFolder + "Double\\Double_R.stl");
            }
        }

        /// <summary>
        /// Builds the command from "TCP03" followed by the folder path, with no trailing backslash.
        /// In single mode that folder is tempFolder plus "Left" or "Right", so it matches the paths
        /// ShowScannedFile reads.
        /// </summary>
        private void SaveToTempFolder()
        {
            try
            {

            
            string command = "TCP03";

            string path = "";

            if (scanMode == "single")
            {
                path = tempFolder + (activeScene == "left" ? "Left" : "Right");
            }
            else
            {
                path = tempFolder + "Double";
            }

            // The folder is created before the command is sent, so it already exists when the path
            // goes out.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            command += path;
            clientSocket.Send(Encoding.Unicode.GetBytes(command));
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SaveToTempfolder", true);
            }
        }

        /// <summary>
        /// Returns true once the mesh is shown. On an exception it reports the error, turns the
        /// status border red, sets a status message and returns false.
        /// </summary>
        private bool ReadScannedFile(string fileName)
        {
            try
            {
                //ici j'enlebe les objets 3D de la scene pour eviter les melange si il etait present
                if (activeScene == "left")
                {
                    // Only RemoveFoamBoxBorders depends on the foam-box check; the label and
                    // entity clearing below always runs, whatever the indentation suggests.
                    if (btnFoamBox.IsChecked == true)
                        RemoveFoamBoxBorders("Left_L", fileName);
                        sceneLeft.ActiveViewport.Labels.Clear();
                        sceneLeft.Entities.Clear();
                    this.sceneLeft.Invalidate();
                    sceneLeft.InvalidateVisual();
                    sceneLeft.Entities.Regen();
                }
                else
                {
                    if (btnFoamBox.IsChecked == true)
                        RemoveFoamBoxBorders("Right_R", fileName);
                    sceneRight.ActiveViewport.Labels.Clear();
                    sceneRight.Entities.Clear();
                    sceneRight.Invalidate();
                    sceneRight.InvalidateVisual();
                    sceneRight.Entities.Regen();
                }

                //On lit le fichier STL et on l'ajoute à la scène
                ReadFileAsync readSTL = new ReadSTL(fileName);
                if (readSTL != null)
                {
                    // DoWork reads the file synchronously on the calling UI thread before
                    // AddToScene places the entities.
                    readSTL.DoWork();
                    if (activeScene == "left")
                    {
                        readSTL.AddToScene(sceneLeft);
                        sceneLeft.SetView(viewType.Left);
                        //ici on corrige si le foamBox est coché
                        if (btnFoamBox.IsChecked == true)
                        { 
                            // In foam-box mode CreatePositive runs after the mesh is added and
                            // before ZoomFit, so the fit covers its result.
                            STLEditor.CreatePositive(sceneLeft);
                        }
                        sceneLeft.ZoomFit();
                        this.sceneLeft.Invalidate();
                        sceneRight.InvalidateVisual();
                        this.sceneRight.Entities.Regen();
                        // Called in both branches after the mesh is in place, whichever foot was
                        // loaded.
                        ReadScanValues();
                        imgToolsLeft.Visibility = System.Windows.Visibility.Visible;
                        imgPrintLeft.Visibility = System.Windows.Visibility.Visible;
                        grdComments.Visibility = Visibility.Visible;
                        txtCommentLeft.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        readSTL.AddToScene(sceneRight);
                        sceneRight.SetView(viewType.Left);
                        if (btnFoamBox.IsChecked == true)
                        {
                            STLEditor.CreatePositive(sceneRight);
                        }
                        sceneRight.Invalidate();
                        sceneRight.InvalidateVisual();
                        sceneRight.Entities.Regen();
                        sceneRight.Invalidate();
                        sceneRight.InvalidateVisual();
                        sceneRight.Entities.Regen();
                        sceneRight.ZoomFit();
                        ReadScanValues();
                        imgToolsRight.Visibility = System.Windows.Visibility.Visible;
                        imgPrintRight.Visibility = System.Windows.Visibility.Visible;
                        grdComments.Visibility = Visibility.Visible;
                        txtCommentRight.Visibility = Visibility.Visible;
                    }
                    rbiWait.Visibility = Visibility.Collapsed;
                    // Save is enabled only after at least one mesh has loaded successfully.
                    btnSave.IsEnabled = true;
                    return true;
                }
                else
                {
                    rbiWait.Visibility = Visibility.Collapsed;
                    return false;
                }
            }
            catch(Exception ex)
            {
                UserMethods.ParseError(ex, "ReadSTL", true);
                brdConnectionStatus.Background = new SolidColorBrush(Colors.Red);
                lblConnectionStatus.Content = "Scan réussi mais, une erreur inattendue est survenue.";
                return false;
            }
            finally
            {
                // Hides the wait indicator on every exit path, including the exception path.
                rbiWait.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// ReadScannedFile calls this before ReadSTL opens the same fileName; foot is "Left_L" or
        /// "Right_R" depending on activeScene.
        /// </summary>
        private void RemoveFoamBoxBorders(string foot, string fileName)
        {
            STLEditor editor = new STLEditor(fileName, foot);
            editor.CropStl();
        }

        /// <summary>
        /// Any exception from the delete is swallowed, so callers get no signal when the folder
        /// remains.
        /// </summary>
        private void DeleteTempFolders()
        {
            try
            {
                Directory.Delete(tempFolder);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each foot is copied only when its FootScan is not null, so a single-foot session writes
        /// only that foot's files plus the JSON.
        /// </summary>
        private void MoveTempFolders()
        {
            try
            {
                // The folder name has minute resolution, so two saves within the same minute share
                // one folder and overwrite its files.
                string destFolder = DefaultPath + "\\Scans\\" + String.Format("{0:dd_MM_yyyy_HH_mm}", DateTime.Now);

                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }

                if (CurrentScan.LeftFoot != null)
                {
                    // File.Copy without overwrite throws when the target exists, which is why any
                    // earlier left.stl is removed first.
                    if (File.Exists(destFolder + "\\left.stl"))
                    {
                        File.Delete(destFolder + "\\left.stl");
                    }

                    // In foam-box mode the scene's Tag carries destFolder into SavePositive, and
                    // StlPath is not repointed here; otherwise the temp STL is copied and StlPath
                    // moves to the copy.
                    if (btnFoamBox.IsChecked == true)
                    {
                        sceneLeft.Tag = destFolder;
                        STLEditor.SavePositive(sceneLeft, CurrentScan.LeftFoot.StlPath);
                    }
                    else
                    {
                        File.Copy(CurrentScan.LeftFoot.StlPath, destFolder + "\\left.stl");
                        CurrentScan.LeftFoot.StlPath = destFolder + "\\left.stl";
                    }

                    sceneLeft.ZoomFit();
                    sceneLeft.SetView(viewType.Left);
                    sceneLeft.ActiveViewport.Grids[0].Visible = false;
                    sceneLeft.Invalidate();

                    WriteParams imagewp = new WriteParams(sceneLeft, false);

                    // Renders at the scene's current on-screen size, with ActualWidth and
                    // ActualHeight truncated to whole pixels, after ZoomFit and the Left view have
                    // been applied.
                    using (System.Drawing.Bitmap bmp = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)sceneLeft.ActualWidth, (int)sceneLeft.ActualHeight), true, true))
                    {
                        bmp.Save(destFolder + "\\left.jpg");
                        CurrentScan.LeftFoot.MeasuredImagePath = destFolder + "\\left.jpg";
                    }
                }

                if (CurrentScan.RightFoot != null)
                {
                    if (File.Exists(destFolder + "\\right.stl"))
                    {
                        File.Delete(destFolder + "\\right.stl");
                    }

                    // Mirrors the left-foot branch for right.stl and right.jpg, with the same
                    // foam-box handling.
                    if (btnFoamBox.IsChecked == true)
                    {
                        sceneRight.Tag = destFolder;
                        STLEditor.SavePositive(sceneRight, CurrentScan.RightFoot.StlPath);
                    }
                    else
                    {
                        File.Copy(CurrentScan.RightFoot.StlPath, destFolder + "\\right.stl");
                        CurrentScan.RightFoot.StlPath = destFolder + "\\right.stl";
                    }

                    sceneRight.ZoomFit();
                    sceneRight.ActiveViewport.Grids[0].Visible = false;
                    sceneRight.SetView(viewType.Left);
                    sceneRight.Invalidate();

                    WriteParams imagewp = new WriteParams(sceneRight, false);

                    using (System.Drawing.Bitmap bmp = sceneRight.RenderToBitmap(new System.Drawing.Size((int)sceneRight.ActualWidth, (int)sceneRight.ActualHeight), true, true))
                    {
                        bmp.Save(destFolder + "\\right.jpg");
                        CurrentScan.RightFoot.MeasuredImagePath = destFolder + "\\right.jpg";
                    }
                }

                //Sauvegarde du fichier json
                CurrentScan.Date = DateTime.Now;
                // Date is set just before serialization, so the JSON holds the save time together
                // with the updated StlPath and image paths.
                string json = JsonConvert.SerializeObject(CurrentScan);
                using (var fs = new FileStream(destFolder + "\\ScanObject.json", FileMode.Create))
                {
                    // GetBytes does not emit the byte-order mark, so the file holds the JSON bytes
                    // only, and FileMode.Create replaces any earlier ScanObject.json.
                    Byte[] info = new UTF8Encoding(true).GetBytes(json);
                    fs.Write(info, 0, info.Length);
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "MoveTempFolders", true);
            }
        }

        /// <summary>
        /// Does nothing when the image file is missing; otherwise adds the material to the scene
        /// chosen by activeScene.
        /// </summary>
        private void AddMaterial(string path, string name)
        {
            if (File.Exists(path))
            {
                Material mat = new Material(name, new System.Drawing.Bitmap(path));
                if (activeScene == "left")
                {
                    this.sceneLeft.Materials.Add(mat);
                }
                else
                {
                    this.sceneRight.Materials.Add(mat);
                }
            }
        }

        /// <summary>
        /// Selects the left foot, shows the wait indicator, resets the scanner, then sends two
        /// commands one second apart.
        /// </summary>
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            activeScene = "left";
            rbiWait.Visibility = Visibility.Visible;
            ReinitialiserScanner();
            string command = "TCP07L";
            clientSocket.Send(Encoding.Unicode.GetBytes(command));
            // This one-second sleep runs on the UI thread, so the window is unresponsive until the
            // second command is sent.
            System.Threading.Thread.Sleep(1000);
            // Replaces any previous left-foot data before the second command goes out, so later
            // steps fill a fresh FootScan.
            CurrentScan.LeftFoot = new FootScan();
            command = "TCP02";
            clientSocket.Send(Encoding.Unicode.GetBytes(command));
        }
    }
}
