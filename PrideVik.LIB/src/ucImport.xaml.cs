/*
 * Loads a left and a right foot scan (STL or OBJ) into two Eyeshot viewports, estimates a shoe
 * size from the left scan, and saves snapshots of both views. Each browse handler clears its
 * scene, reads the chosen file, styles and frames the first entity, and records the path. The save
 * button appears once both paths are set. Saving creates a time-stamped folder under RootPath,
 * writes left.jpg and right.jpg from the viewports, then raises Validated. The Loaded handler
 * configures both viewports and swaps in orientation icons read from STL files.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Color = System.Drawing.Color;

namespace PrideVik.LIB
{
    /// <summary>
    /// Logique d'interaction pour ucImport.xaml
    /// </summary>
    public partial class ucImport : UserControl
    {
        public delegate void ValidatedEventHandler(object sender);
        public event ValidatedEventHandler Validated;

        public string LeftFootPath { get; set; }
        public string RightFootPath { get; set; }
        /// <summary>
        /// Reads the spinner's current value. The left scan fills it in automatically, and the
        /// spinner's buttons can still change it afterwards.
        /// </summary>
        public int ShoeSize { get { return nuShoeSize.Value.Value; } }
        /// <summary>
        /// Set from the constructor argument. btnSave_Click replaces it with the time-stamped
        /// folder it saves into.
        /// </summary>
        public string RootPath { get; set; }
        /// <summary>
        /// Orientation icon meshes loaded in UserControl_Loaded; they stay null when the STL file
        /// is absent or unreadable.
        /// </summary>
        private Entity orientationIconL;
        private Entity orientationIconR;
        public ucImport(string patientPath)
        {
            InitializeComponent();
            RootPath = patientPath;
        }
        private void btnBrowseLeft_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Fichiers 3D|*.stl;*.obj;";
            dlg.Multiselect = false;
            dlg.ShowDialog();

            // FileName stays empty when the dialog is cancelled, so a cancel leaves the current
            // scene and path untouched.
            if (!string.IsNullOrEmpty(dlg.FileName))
            {
                sceneLeft.Entities.Clear();
                LeftFootPath = dlg.FileName;
                ReadFileAsync reader;
                // The extension test ignores case, and any extension other than .stl goes to the
                // OBJ reader.
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".stl")
                    reader = new ReadSTL(dlg.FileName);
                else
                    reader = new ReadOBJ(dlg.FileName);
                if (reader != null)
                {
                    try
                    {
                    //  EXECUTE THE READING PROCESS.
                    reader.DoWork();
                    //  SAVE THE READ MODEL TO THE SCENE.
                    reader.AddToScene(sceneLeft);
                    sceneLeft.SetView(viewType.Front);
                    // Entities[0] is taken to be the scanned foot, so the styling and the
                    // measurement below both assume the reader added the model as the first
                    // entity.
                    sceneLeft.Entities[0].Color = Color.LightSlateGray;
                    sceneLeft.Entities[0].ColorMethod = colorMethodType.byEntity;
                    sceneLeft.Invalidate();
                    sceneLeft.InvalidateVisual();
                    // Regen rebuilds the entities' graphics after the colour change, and ZoomFit
                    // then frames the model in the front view.
                    sceneLeft.Entities.Regen();
                    sceneLeft.ZoomFit();

                    // The scan's extent along Y serves as its length: BoxMin.Y 10 and BoxMax.Y 270
                    // give 260, which ReturnShoeNumber turns into the value put in the spinner.
                    double scanY = sceneLeft.Entities[0].BoxMax.Y - sceneLeft.Entities[0].BoxMin.Y;
                    nuShoeSize.Value = Convert.ToInt16(ScanResult.ReturnShoeNumber(scanY));
                    }
                    catch (Exception)
                    {
                        // On any read or display failure the scene and path are reset, so the save
                        // button cannot appear for a file that did not load.
                        sceneLeft.Entities.Clear();
                        sceneLeft.Invalidate();
                        LeftFootPath = null;
                        MessageBox.Show("Impossible de lire le fichier 3D.");
                    }
                }
            }

            // Checked after every browse, successful or not, so the save button appears as soon as
            // both sides hold a path; this handler never hides it again.
            if (!string.IsNullOrEmpty(LeftFootPath) && !string.IsNullOrEmpty(RightFootPath))
            {
                btnSave.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Follows the same flow as the left side but skips the shoe-size estimate, so ShoeSize
        /// comes from the left scan or from the user.
        /// </summary>
        private void btnBrowseRight_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Fichiers 3D|*.stl;*.obj;";
            dlg.Multiselect = false;
            dlg.ShowDialog();

            if (!string.IsNullOrEmpty(dlg.FileName))
            {
                sceneRight.Entities.Clear();
                RightFootPath = dlg.FileName;
                ReadFileAsync reader;
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".stl")
                    reader = new ReadSTL(dlg.FileName);
                else
                    reader = new ReadOBJ(dlg.FileName);
                if (reader != null)
                {
                    try
                    {
                    //  EXECUTE THE READING PROCESS.
                    reader.DoWork();
                    //  SAVE THE READ MODEL TO THE SCENE.
                    reader.AddToScene(sceneRight);
                    sceneRight.SetView(viewType.Front);
                    sceneRight.Entities[0].Color = Color.LightSlateGray;
                    sceneRight.Entities[0].ColorMethod = colorMethodType.byEntity;
                    sceneRight.Invalidate();
                    sceneRight.InvalidateVisual();
                    sceneRight.Entities.Regen();
                    sceneRight.ZoomFit();
                    }
                    catch (Exception)
                    {
                        sceneRight.Entities.Clear();
                        sceneRight.Invalidate();
                        RightFootPath = null;
                        MessageBox.Show("Impossible de lire le fichier 3D.");
                    }
                }
            }

            if (!string.IsNullOrEmpty(LeftFootPath) && !string.IsNullOrEmpty(RightFootPath))
            {
                btnSave.Visibility = Visibility.Visible;
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The subfolder name follows the pattern day_month_year_hour_minute, built from the
            // local clock at the moment of the click.
            RootPath = RootPath + "\\" + string.Format("{0:dd_MM_yyyy_HH_mm}", DateTime.Now);

            if (!Directory.Exists(RootPath))
                Directory.CreateDirectory(RootPath);

            // Renders at the viewport's current on-screen size truncated to int; each bitmap is
            // disposed by its using block right after it is written.
            using (Bitmap image = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)sceneLeft.ActualWidth, (int)sceneLeft.ActualHeight), true, true))
            {
                image.Save(RootPath + "\\left.jpg");
            }

            using (Bitmap image = sceneRight.RenderToBitmap(new System.Drawing.Size((int)sceneRight.ActualWidth, (int)sceneRight.ActualHeight), true, true))
            {
                image.Save(RootPath + "\\right.jpg");
            }

            // Raised only after both images are written; listeners receive this control and can
            // read the paths, ShoeSize and the new RootPath.
            Validated?.Invoke(this);
        }
        /// <summary>
        /// Assumes the control sits in a Border inside a Grid. The Grid is collapsed before Child
        /// is cleared, because clearing Child first would leave Parent null and break the chain
        /// used to reach the Grid.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ((Parent as Border).Parent as Grid).Visibility = Visibility.Collapsed;
            (Parent as Border).Child = null;
        }

        /// <summary>
        /// Runs once the control is loaded: both scenes are unlocked, their grid and origin symbol
        /// are hidden, and picking is limited to visible entities.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            #region Viewport options... 
            sceneLeft.Unlock(Tools.EyeShotKey);
            sceneLeft.ActiveViewport.Grids[0].Visible = false;

            sceneRight.Unlock(Tools.EyeShotKey);
            sceneRight.ActiveViewport.Grids[0].Visible = false;

            sceneLeft.ActionMode = actionType.SelectVisibleByPick;
            sceneRight.ActionMode = actionType.SelectVisibleByPick;

            sceneLeft.ActiveViewport.OriginSymbol.Visible = false;
            sceneRight.ActiveViewport.OriginSymbol.Visible = false;
            #endregion

            // The default coordinate-system icon is replaced only when the STL file exists and
            // reads successfully; otherwise the viewport keeps its own icon.
            if (File.Exists(Tools.SystemObjectsRoot + "Orientation_L.stl"))
            {
                orientationIconL = GetCoordinateSystemIcon(Tools.SystemObjectsRoot + "Orientation_L.stl");
                if (orientationIconL != null)
                {
                    orientationIconL.ColorMethod = colorMethodType.byEntity;
                    orientationIconL.Color = System.Drawing.Color.White;

                    sceneLeft.ActiveViewport.CoordinateSystemIcon.Entities.Clear();
                    sceneLeft.ActiveViewport.CoordinateSystemIcon.Entities.Add((Mesh)orientationIconL);
                }
            }

            if (File.Exists(Tools.SystemObjectsRoot + "Orientation_R.stl"))
            {
                orientationIconR = GetCoordinateSystemIcon(Tools.SystemObjectsRoot + "Orientation_R.stl");
                if (orientationIconR != null)
                {
                    orientationIconR.ColorMethod = colorMethodType.byEntity;
                    orientationIconR.Color = System.Drawing.Color.White;

                    sceneRight.ActiveViewport.CoordinateSystemIcon.Entities.Clear();
                    sceneRight.ActiveViewport.CoordinateSystemIcon.Entities.Add((Mesh)orientationIconR);
                    // Only the right viewport moves its icon to the top right; the left keeps the
                    // default position.
                    sceneRight.ActiveViewport.CoordinateSystemIcon.Position = coordinateSystemPositionType.TopRight;
                }
            }
        }
        /// <summary>
        /// Returns the first entity read from the STL file, or null when reading throws. The
        /// callers cast the result to Mesh before adding it to the icon.
        /// </summary>
        internal static Entity GetCoordinateSystemIcon(string fileName)
        {
            try
            {
                ReadSTL reader = new ReadSTL(fileName);
                if (reader != null)
                {
                    reader.DoWork();
                    return reader.Entities[0];
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }

}
