using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB
{
    /// <summary>
    /// The members of MainScene that its pieces call and that none of them holds: the click mode,
    /// the move arrows, the tool borders and thumbnails, the sliding image panel and the reading
    /// of the scans and models into the active scene.
    /// </summary>
    public partial class MainScene
    {
        /// <summary>What a click on a picture of the sliding panel does.</summary>
        public enum ClickMode { AddObject }

        /// <summary>
        /// Builds the four move arrows (+X, +Y, -X, -Y) shown around the selected object, as
        /// wndUsolScanner does; they are shared by both scenes.
        /// </summary>
        private void CreateArrowsDirections(Model model)
        {
            if (tempArrows != null)
                foreach (Mesh arrow in tempArrows)
                    model.TempEntities.Remove(arrow);
            tempArrows = new Mesh[4];
            var curve = new LinearPath(xyzPlane, new Point2D[]
            {
                new Point2D(0, -.25), new Point2D(3, -.25), new Point2D(3, -.8), new Point2D(6, 0),
                new Point2D(3, .8), new Point2D(3, .25), new Point2D(0, .25), new Point2D(0, -.25),
            });
            tempArrows[0] = ((PlanarEntity)new devDept.Eyeshot.Entities.Region(curve, xyzPlane)).ExtrudeAsMesh(2, 0.1, Mesh.natureType.Smooth);
            tempArrows[0].Regen(0.1);
            tempArrows[0].Color = System.Drawing.Color.DodgerBlue;
            for (int i = 1; i < 4; i++)
            {
                tempArrows[i] = (Mesh)tempArrows[0].Clone();
                tempArrows[i].Rotate(i * Math.PI / 2, xyzPlane.AxisZ);
                tempArrows[i].Regen(0.1);
            }
            // Each arrow is pushed out by half its length, so the four radiate from one centre.
            var vector = new Vector3D(tempArrows[0].BoxMin, tempArrows[0].BoxMax);
            var side = Math.Max(Vector3D.Dot(vector, xyzPlane.AxisX), Vector3D.Dot(vector, xyzPlane.AxisY));
            tempArrows[0].Translate(xyzPlane.AxisX * side / 2);
            tempArrows[1].Translate(xyzPlane.AxisY * side / 2);
            tempArrows[2].Translate(-1 * xyzPlane.AxisX * side / 2);
            tempArrows[3].Translate(-1 * xyzPlane.AxisY * side / 2);
            centerOfArrows = Point3D.Origin;
        }

        /// <summary>
        /// Shows the move arrows around the one selected object of the active scene, or takes them
        /// away when not exactly one object is selected.
        /// </summary>
        private void ShowMoveControls()
        {
            Entity selected = GetSelectedEntity(out int count);
            foreach (Model scene in new[] { Scene1, Scene2 })
                foreach (Mesh arrow in tempArrows)
                    scene.TempEntities.Remove(arrow);
            if (count == 1)
            {
                Point3D center = (selected.BoxMax + selected.BoxMin) / 2;
                // The arrows move from where they last stood, so centerOfArrows follows them.
                var translation = new Vector3D(centerOfArrows, center);
                foreach (Mesh arrow in tempArrows)
                {
                    arrow.Translate(translation);
                    ActiveScene.TempEntities.Add(arrow);
                }
                centerOfArrows = center;
                ActiveScene.TempEntities.UpdateBoundingBox();
            }
            ActiveScene.Invalidate();
        }

        /// <summary>The first selected object of the active scene; count tells how many are selected.</summary>
        private Entity GetSelectedEntity(out int count)
        {
            var selected = ActiveScene.Entities.Where(ro => ro.Selected).ToList();
            count = selected.Count;
            return selected.FirstOrDefault();
        }

        /// <summary>Puts every tool of the top bar back to its plain frame.</summary>
        private void InitBorders() => ResetLittleBorders(spItems);

        /// <summary>Puts every thumbnail of a foot (or tool of the top bar) back to its plain frame before one is highlighted.</summary>
        private void ResetLittleBorders(Panel panel)
        {
            foreach (Border item in panel.Children.OfType<Border>())
            {
                item.BorderThickness = new Thickness(1);
                item.BorderBrush = Tools.colorLineNormal;
            }
        }

        /// <summary>
        /// Once the panel has opened: one picture per model of the folder that grdAnimation.Tag
        /// names (the picture is the .jpg beside the .stl); a click adds the model to the active
        /// scene.
        /// </summary>
        private void FillImages()
        {
            wpImages.Children.Clear();
            string folder = grdAnimation.Tag as string;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.stl"))
            {
                string picture = Path.ChangeExtension(file, ".jpg");
                Image image = new Image { Width = 80, Height = 80, Margin = new Thickness(4), Tag = file, ToolTip = Path.GetFileNameWithoutExtension(file) };
                if (File.Exists(picture))
                    image.Source = new BitmapImage(new Uri(picture, UriKind.Absolute));
                image.MouseLeftButtonUp += (s, e) =>
                {
                    if (currentMode == ClickMode.AddObject)
                        Read3DObject((string)((Image)s).Tag);
                };
                wpImages.Children.Add(image);
            }
        }

        /// <summary>The open dialog's add-on has no preview to fill; the file is read once chosen.</summary>
        private void OpenFileAddOn_EventFileNameChanged(System.Windows.Forms.IWin32Window sender, string filePath)
        {
        }

        /// <summary>Reads an STL model into the active scene.</summary>
        private void Read3DObject(string fileName)
        {
            try
            {
                ReadSTL reader = new ReadSTL(fileName);
                reader.DoWork();
                foreach (Entity entity in reader.Entities)
                    ActiveScene.Entities.Add(entity, System.Drawing.Color.LightGray);
                ActiveScene.ZoomFit();
                RefreshScene(ActiveScene);
            }
            catch (Exception ex)
            {
                Classes.UserMethods.ParseError(ex, "Read3DObject", true);
            }
        }

        /// <summary>
        /// Reads a foot scan into the active scene as its background object, tagged "Bg" (the tag
        /// GetFootScan looks for), in place of the previous one.
        /// </summary>
        private void Read3DObjectForBg(string fileName)
        {
            try
            {
                RemoveBgObj(ActiveScene);
                ReadSTL reader = new ReadSTL(fileName);
                reader.DoWork();
                if (reader.Entities.Length == 0)
                    return;
                Entity scan = reader.Entities[0];
                scan.EntityData = "Bg";
                ActiveScene.Entities.Add(scan, System.Drawing.Color.LightGray);
                ActiveScene.SetView(viewType.Trimetric);
                ActiveScene.ZoomFit();
                RefreshScene(ActiveScene);
            }
            catch (Exception ex)
            {
                Classes.UserMethods.ParseError(ex, "Read3DObjectForBg", true);
            }
            finally
            {
                rbiWait.Visibility = Visibility.Collapsed;
            }
        }
    }
}
