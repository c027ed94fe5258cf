using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using P7DataCenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls;
using PrideVik.LIB.Classes;
using PrideVik.LIB.Controls;
using PodosatLogManager;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System.Data.SqlClient;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using MoreLinq;
using System.Windows.Shell;
using PrideVik.LIB.Controls.Drawings;
using Podosat3DCore;
using IxMilia.Stl;
using System.Runtime.InteropServices;
using Color = System.Drawing.Color;
using Point3D = devDept.Geometry.Point3D;

namespace PrideVik.LIB
{
    public partial class ucIntegration : UserControl, INotifyPropertyChanged
    {
        void OpenProjectFromScan(string projectPath)
        {
           
            btnSave.Visibility = btnAnnuler.Visibility = Visibility.Visible;
            move = true;
            ucImageLeft.ReleaseImage();
            ucImageRight.ReleaseImage();
            RefreshScene(sceneLeft, true);
            RefreshScene(sceneRight, true);

            rrbCharged.IsChecked = false;
            rrbSemiCharge.IsChecked = false;
            rrbDecarge.IsChecked = false;
            lblInfo.Content = "";
            txtCommentLeft.Text = "";
            txtCommentRight.Text = "";
            txtTitle.Text = "";
            txtGlobalComment.Text = "";
            rrbCorrection.IsChecked = false;
            rrbNoCorrection.IsChecked = false;

            var scale = 1;
            ucImageLeft.RenderTransform = new ScaleTransform(scale, scale, 0, 0);
            ucImageRight.RenderTransform = new ScaleTransform(scale, scale, 0, 0);

            try
            {
                if (File.Exists(projectPath + "\\ScanObject.cprn"))
                {
                    using (FileStream fs = File.OpenRead(projectPath + "\\ScanObject.cprn"))
                    {
                        BinaryFormatter bf = new BinaryFormatter { Binder = new ScanResultBinder() };
                        CurrentScan = null;
                        CurrentScan = (ScanResult)bf.Deserialize(fs);

                        fs.Close();


                        if (CurrentScan != null)
                        {
                            txtTitle.Text = CurrentScan.Title;

                            if (CurrentScan.LeftFoot == null) CurrentScan.LeftFoot = new FootScan();
                            if (CurrentScan.RightFoot == null) CurrentScan.RightFoot = new FootScan();
                            CurrentScan.LeftFoot.ProcessStatus = "";
                            CurrentScan.RightFoot.ProcessStatus = "";

                            // On supprime les corrections faites anterieurement faites à partir du scan.
                            CurrentScan.LeftFoot.Corrections = null;
                            CurrentScan.RightFoot.Corrections = null;

                            txtCommentLeft.Text = CurrentScan.LeftFoot.Comment;
                            txtCommentRight.Text = CurrentScan.RightFoot.Comment;
                            txtGlobalComment.Text = CurrentScan.GlobalComment;

                            if (CurrentMode == Mode.CAD && CurrentProject.Proj_ShoeNumber.HasValue)
                            {
                                nuShoeSize.ValueChanged -= nuShoeSize_ValueChanged;
                                nuShoeSize.Value = Convert.ToInt16(CurrentProject.Proj_ShoeNumber);
                                nuShoeSize.ValueChanged += nuShoeSize_ValueChanged;
                            }

                            if (CurrentScan.ScanType == "Charged")
                                rrbCharged.IsChecked = true;
                            else if (CurrentScan.ScanType == "SemiCharged")
                                rrbSemiCharge.IsChecked = true;
                            else if (CurrentScan.ScanType == "Decharged")
                                rrbDecarge.IsChecked = true;

                            if (CurrentScan.Correction == true)
                                rrbCorrection.IsChecked = true;
                            else if (CurrentScan.Correction == false)
                                rrbNoCorrection.IsChecked = true;

                            if(CurrentMode == Mode.CAD && CurrentScan.IsPositifForm)
                            {

                                if(CurrentInsoleType == InsoleType.Thermo)
                                {
                                    if (File.Exists(projectPath + "\\Positifs\\Positif_Left.stl"))
                                    {
                                        SelectedScene = "left";
                                        ReadPositif(projectPath + "\\Positifs\\Positif_Left.stl");
                                        sceneLeft.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;
                                        
                                    }
                                    if (File.Exists(projectPath + "\\Positifs\\Positif_Right.stl"))
                                    {
                                        SelectedScene = "right";
                                        ReadPositif(projectPath + "\\Positifs\\Positif_Right.stl");
                                        sceneRight.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;
                                    }
                                }
                                else
                                {
                                    if (File.Exists(projectPath + "\\Positifs\\Insole_Left.stl"))
                                    {
                                        SelectedScene = "left";
                                        ReadPositif(projectPath + "\\Positifs\\Insole_Left.stl");
                                        sceneLeft.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;
                                    }
                                    if (File.Exists(projectPath + "\\Positifs\\Insole_Right.stl"))
                                    {
                                        SelectedScene = "right";
                                        ReadPositif(projectPath + "\\Positifs\\Insole_Right.stl");
                                        sceneRight.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;
                                    }
                                }
                             

                            }
                            else
                            {
                               
                                if (CurrentScan.Acquisition2D)
                                {
                                    spIconContainer.Visibility = Visibility.Collapsed;
                                    grdSendProject.Visibility = Visibility.Collapsed;
                                    sceneLeft.Entities.Clear();
                                    brdHeelLeft.Visibility = Visibility.Collapsed;
                                    brdHeelRight.Visibility = Visibility.Collapsed;

                                    var tempFilenameLeftFile = Guid.NewGuid().ToString().Substring(0, 8) + ".png";
                                    var tempFilenameRightFile = Guid.NewGuid().ToString().Substring(0, 8) + ".png";
                                    var tempPath = Path.GetTempPath() + "\\";
                                    var tempLeftFile = tempPath + "\\" + tempFilenameLeftFile;
                                    var tempRightFile = tempPath + "\\" + tempFilenameRightFile;

                                    var leftSrcDir = Path.Combine(AppointmentsRoot, "Scans", Path.GetFileName(Path.GetDirectoryName(CurrentScan.LeftFoot.StlPath)));

                                    var foldername = Path.GetFileName(leftSrcDir);
                                    var leftfilename = Path.GetFileName(CurrentScan.LeftFoot.StlPath);
                                    var rightfilename = Path.GetFileName(CurrentScan.RightFoot.StlPath);

                                    File.Copy(Path.Combine(leftSrcDir, leftfilename), tempLeftFile);
                                    File.Copy(Path.Combine(leftSrcDir, rightfilename), tempRightFile);


                                    var leftImg = System.Drawing.Image.FromFile(tempLeftFile);
                                    var leftPixture = new devDept.Eyeshot.Entities.Picture(xyzPlane, leftImg.Width, leftImg.Height, leftImg, false);
                                    leftPixture.EntityData = "FootScan";
                                    sceneLeft.Entities.Add(leftPixture);

                                    leftPixture.Selectable = false;

                                    leftPixture.DrawEdge = false;
                                    leftPixture.Translate(-(leftPixture.BoxMax.X - leftPixture.BoxMin.X) / 2, 0, 0);
                                    leftPixture.Scale(0.179, 0.169, 1);
                                    leftPixture.Translate(0, 20, 0);

                                    sceneLeft.Entities.Regen();
                                    sceneLeft.Invalidate();
                                    sceneLeft.SetView(devDept.Eyeshot.viewType.Front);
                                    sceneLeft.ZoomFit(100);
                                    sceneRight.Entities.Clear();
                                    var rightImg = System.Drawing.Image.FromFile(tempRightFile);
                                    var rightPixture = new devDept.Eyeshot.Entities.Picture(xyzPlane, rightImg.Width, rightImg.Height, rightImg, false);
                                    rightPixture.Selectable = false;
                                    rightPixture.EntityData = "FootScan";
                                    sceneRight.Entities.Add(rightPixture);


                                    rightPixture.DrawEdge = false;
                                    rightPixture.Translate(-(rightPixture.BoxMax.X - rightPixture.BoxMin.X) / 2, 0, 0);
                                    rightPixture.Scale(0.179, 0.169, 1);
                                    rightPixture.Translate(0, 20, 0);

                                    sceneRight.Entities.Regen();
                                    sceneRight.Invalidate();
                                    sceneRight.SetView(devDept.Eyeshot.viewType.Front);
                                    sceneRight.ZoomFit(100);
                                    btnSave.IsEnabled = true;
                                }
                                else
                                {
                                    if (CurrentMode != Mode.CAD)
                                    {
                                        brdHeelLeft.Visibility = Visibility.Visible;
                                        brdHeelRight.Visibility = Visibility.Visible;
                                    }

                                    if (Path.GetExtension(CurrentScan.LeftFoot.StlPath).ToLower().Equals(".obj"))
                                    {
                                        CurrentScan.Template = "";
                                        sceneLeft.ActionMode = devDept.Eyeshot.actionType.None;
                                        sceneRight.ActionMode = devDept.Eyeshot.actionType.None;


                                        if (File.Exists(projectPath + "\\left.obj"))
                                        {
                                            SelectedScene = "left";
                                            ReadScannedFile(projectPath + "\\left.obj", false);
                                        }
                                        if (File.Exists(projectPath + "\\right.obj"))
                                        {
                                            SelectedScene = "right";
                                            ReadScannedFile(projectPath + "\\right.obj", false);
                                        }
                                    }
                                    else if(Path.GetExtension(CurrentScan.LeftFoot.StlPath).ToLower().Equals(".stl"))
                                    {
                                            CurrentScan.Template = "";
                                            sceneLeft.ActionMode = devDept.Eyeshot.actionType.None;
                                            sceneRight.ActionMode = devDept.Eyeshot.actionType.None;


                                            if (File.Exists(projectPath + "\\left.stl"))
                                            {
                                                SelectedScene = "left";
                                                ReadScannedFile(projectPath + "\\left.stl", false);
                                            }
                                            if (File.Exists(projectPath + "\\right.stl"))
                                            {
                                                SelectedScene = "right";
                                                ReadScannedFile(projectPath + "\\right.stl", false);
                                            }
                                    }
                                }
                            }

                            if(CurrentMode == Mode.CAD && CurrentScan.IsPositifForm)
                            {

                            }
                            else if (CurrentScan.Acquisition2D == false)
                                ReadScannedObject();

                            if (CurrentScan.LeftFoot != null)
                            {
                                if (!string.IsNullOrEmpty(CurrentScan.LeftFoot.HeelImagePath))
                                {
                                    if (File.Exists(CurrentScan.LeftFoot.HeelImagePath))
                                        ucImageLeft.SetImage(projectPath + "\\" + Path.GetFileName(CurrentScan.LeftFoot.HeelImagePath), CurrentScan);
                                }
                            }

                            if (CurrentScan.RightFoot != null)
                            {
                                if (!string.IsNullOrEmpty(CurrentScan.RightFoot.HeelImagePath))
                                {
                                    if (File.Exists(CurrentScan.RightFoot.HeelImagePath))
                                        ucImageRight.SetImage(projectPath + "\\" + Path.GetFileName(CurrentScan.RightFoot.HeelImagePath), CurrentScan);
                                }
                            }

                            if(CurrentMode == Mode.CAD && CurrentScan.IsPositifForm)
                            {

                            }
                            else
                            InitialisePoints(CurrentScan);

                            if(CurrentMode == Mode.CAD )
                            {
                                ShowForm();
                            }
                        }
                    }
                }
                else
                    UserMethods.TorravexMessageBox("Le fichier ScanObject.cprn n'est pas trouvable.", "Torravex Podologie", false);
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "OpenProject");
            }
            finally
            {
               
                CADDisplay();

                if(CurrentMode == Mode.CAD || CurrentMode == Mode.Integrated)
                {
                    imgHideMeasures_MouseLeftButtonUp(imgHideMeasures, null);
                    imgHidePInpoints_MouseLeftButtonUp(imgHidePInpoints, null);
                }
             
                brdModelContainer.Margin = new Thickness(0, 0, 585, 0);
                brdRight.Visibility = Visibility.Collapsed;
           
            }
        }

        void OpenExistingProject(string projectPath)
        {
            btnSave.Visibility = btnAnnuler.Visibility = Visibility.Visible;

            move = true;
            ucImageLeft.ReleaseImage();
            ucImageRight.ReleaseImage();
            RefreshScene(sceneLeft, true);
            RefreshScene(sceneRight, true);

            rrbCharged.IsChecked = false;
            rrbSemiCharge.IsChecked = false;
            rrbDecarge.IsChecked = false;
            txt_ProjectName.Text = CurrentProject.Proj_Name;
            lblInfo.Content = "";
            txtCommentLeft.Text = "";
            txtCommentRight.Text = "";
            txtTitle.Text = "";
            txtGlobalComment.Text = "";
            rrbCorrection.IsChecked = false;
            rrbNoCorrection.IsChecked = false;
            var scale = 1;
            ucImageLeft.RenderTransform = new ScaleTransform(scale, scale, 0, 0);
            ucImageRight.RenderTransform = new ScaleTransform(scale, scale, 0, 0);

            try
            {
                if (File.Exists(projectPath + "\\ScanObject.cprn"))
                {
                    using (FileStream fs = File.OpenRead(projectPath + "\\ScanObject.cprn"))
                    {
                        BinaryFormatter bf = new BinaryFormatter { Binder = new ScanResultBinder() };
                        CurrentScan = null;
                        CurrentScan = (ScanResult)bf.Deserialize(fs);

                        fs.Close();

                    }
                }
                else if (CurrentAcquisition?.Acq_ScanType != "3D")
                {
                    // A project from a 2D acquisition, or from none, keeps no scan file: it gets the scan result that
                    // LoadScans makes, each foot's picture in the reopened scenes as its first correction.
                    CurrentScan = new ScanResult { LeftFoot = new FootScan { Corrections = new List<Correction>() }, RightFoot = new FootScan { Corrections = new List<Correction>() } };
                    if (Podosat3DCore.Core.TDHelper.GetEntityByData(sceneLeft, "FootScan") is Picture left) CurrentScan.LeftFoot.Corrections.Add(new Correction(left));
                    if (Podosat3DCore.Core.TDHelper.GetEntityByData(sceneRight, "FootScan") is Picture right) CurrentScan.RightFoot.Corrections.Add(new Correction(right));
                }
                else
                    UserMethods.TorravexMessageBox("Le fichier ScanObject.cprn n'est pas trouvable.", "Torravex Podologie", false);
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "OpenExistingProject");
            }
            finally
            {
                if (CurrentMode == Mode.CAD || CurrentMode == Mode.Integrated)
                {
                    imgHideMeasures_MouseLeftButtonUp(imgHideMeasures, null);
                    imgHidePInpoints_MouseLeftButtonUp(imgHidePInpoints, null);
                }
                CADDisplay();
                brdModelContainer.Margin = new Thickness(0, 0, 585, 0);
                brdRight.Visibility = Visibility.Collapsed;
            }
        }

        private void LoadPieces()
        {
            if (CurrentScan.LeftFoot.Corrections == null) CurrentScan.LeftFoot.Corrections = new List<Correction>();
            if (CurrentScan.RightFoot.Corrections == null) CurrentScan.RightFoot.Corrections = new List<Correction>();

           
            foreach (var itemPiece in CurrentProject.WorkshopProject_Piece)
            {
                if (itemPiece.Prpi_Deleted != null) continue;

                if (itemPiece.Prpi_Foot == "left")
                {
                    var entityData = string.Format("MillingCorrection_{0}", itemPiece.Prpi_PieceDisplay);
                    var entity = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
                    if (entity != null)
                        CurrentScan.LeftFoot.Corrections.Add(new Correction(entity as Mesh) { PieceID = itemPiece.Prpi_ID, WorkshopProjectID = CurrentProject.Proj_ID, Hardness = itemPiece.Prpi_Hardness });
                }
                else
                {

                    var entityData = string.Format("MillingCorrection_{0}", itemPiece.Prpi_PieceDisplay);
                    var entity = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
                    if (entity != null)
                        CurrentScan.RightFoot.Corrections.Add(new Correction(entity as Mesh) { PieceID = itemPiece.Prpi_ID, WorkshopProjectID = CurrentProject.Proj_ID, Hardness = itemPiece.Prpi_Hardness });
                }

            }
        }
        
        public void ZoomScenes()
        {
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
        }



        void InitialisePoints(ScanResult cs)
        {
            spPointContainer.Children.Clear();

            foreach (var measureType in measureTypes)
            {
                CustomPoint3D leftPoint = null;
                CustomPoint3D rightPoint = null;


                if (cs.LeftFoot != null)
                {
                    PropertyInfo prop = cs.LeftFoot.GetType().GetProperty(measureType);

                    leftPoint = prop.GetValue(cs.LeftFoot, null) as CustomPoint3D;
                }



                if (cs.RightFoot != null)
                {
                    PropertyInfo prop = cs.RightFoot.GetType().GetProperty(measureType);

                    rightPoint = prop.GetValue(cs.RightFoot, null) as CustomPoint3D;
                }



                var ucpoint = new ucPointValidator(ref leftPoint, ref rightPoint, CustomPoint3D.TranslateLabelName(measureType), measureType, this)
                {
                    Margin = new Thickness(0, 2, 0, 0)
                };



                spPointContainer.Children.Add(ucpoint);


            }
        }


        public void ChangePointColor(bool left, string pointName)
        {
            isDirty = true;
            if (left)
            {
                foreach (var item in sceneLeft.Entities)
                {
                    if (item.EntityData != null && item.EntityData.ToString() == pointName)
                    {
                        item.Color = Color.Green;
                        PropertyInfo prop = CurrentScan.LeftFoot.GetType().GetProperty(pointName);
                        var pointObj = prop.GetValue(CurrentScan.LeftFoot, null) as CustomPoint3D;
                        pointObj.Status = CustomPoint3D.StatusEnum.Validated;


                        sceneLeft.Invalidate();
                        break;
                    }

                }

            }
            else
            {
                foreach (var item in sceneRight.Entities)
                {
                    if (item.EntityData != null && item.EntityData.ToString() == pointName)
                    {
                        item.Color = Color.Green;
                        PropertyInfo prop = CurrentScan.RightFoot.GetType().GetProperty(pointName);
                        var pointObj = prop.GetValue(CurrentScan.RightFoot, null) as CustomPoint3D;
                        pointObj.Status = CustomPoint3D.StatusEnum.Validated;
                        sceneRight.Invalidate();
                        break;
                    }
                }
            }
        }
        void ReadScannedObject()
        {
                
            if(CurrentScan.LeftFoot!=null)
            {
                SelectedScene = "left";
               
                AddLandmarkPoints();
                InitializeAngleSpheres(CurrentScan.LeftFoot.AngleTools, sceneLeft);
                InitializeHeightSpheres(CurrentScan.LeftFoot.HeightTools, sceneLeft);
                InitializeDistanceSpheres(CurrentScan.LeftFoot.DistanceTools, sceneLeft);
                InitializeLabelSphere(CurrentScan.LeftFoot.LandmarkTools, sceneLeft);
                InitializeZoneSurface(CurrentScan.LeftFoot.SurfaceTools, sceneLeft);
            }

            if(CurrentScan.RightFoot!=null)
            {
                SelectedScene = "right";
                
                AddLandmarkPoints();

                InitializeAngleSpheres(CurrentScan.RightFoot.AngleTools, sceneRight);
                InitializeHeightSpheres(CurrentScan.RightFoot.HeightTools, sceneRight);
                InitializeDistanceSpheres(CurrentScan.RightFoot.DistanceTools, sceneRight);
                InitializeLabelSphere(CurrentScan.RightFoot.LandmarkTools, sceneRight);
                InitializeZoneSurface(CurrentScan.RightFoot.SurfaceTools, sceneRight);
            }
        }

        string SaveScene(string fileName, devDept.Eyeshot.Model model)
        {
            devDept.Eyeshot.Translators.WriteParams writeParams = new devDept.Eyeshot.Translators.WriteParams(model, false) ;
            devDept.Eyeshot.Translators.WriteSTL exporter = new devDept.Eyeshot.Translators.WriteSTL(writeParams, fileName, false);
            exporter.DoWork();
            return fileName;

        }

        string SaveSceneSelectedOnly(string fileName, devDept.Eyeshot.Model model)
        {
            devDept.Eyeshot.Translators.WriteParams writeParams = new devDept.Eyeshot.Translators.WriteParams(model, false);
            writeParams.SelectedOnly = true;
            devDept.Eyeshot.Translators.WriteSTL exporter = new devDept.Eyeshot.Translators.WriteSTL(writeParams, fileName, false);
      
            exporter.DoWork();
            return fileName;

        }

        string SaveSceneObj(string fileName, devDept.Eyeshot.Model model)
        {

         
            devDept.Eyeshot.Translators.WriteParamsWithMaterials writeParams = new devDept.Eyeshot.Translators.WriteParamsWithMaterials(model, false);
            devDept.Eyeshot.Translators.WriteOBJ exporter = new devDept.Eyeshot.Translators.WriteOBJ(writeParams, fileName);
            exporter.DoWork();
            return fileName;

        }
        void InitializeAngleSpheres(List<AngleTool> tools, devDept.Eyeshot.Model model)
        {
            try
            {
                if (model.Entities.Count > 0)
                {
                    foreach (var item in tools)
                    {
                        AddAngleSpheres(item, model);
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "AddLabelPoint");
            }

        }


        void AddAngleSpheres(AngleTool tool, devDept.Eyeshot.Model model)
        {
            var createSphere1 = devDept.Eyeshot.Entities.Mesh.CreateSphere(2, 40, 40, Mesh.natureType.Plain);
            var createSphere2 = devDept.Eyeshot.Entities.Mesh.CreateSphere(2, 40, 40, Mesh.natureType.Plain);
            var createSphere3 = devDept.Eyeshot.Entities.Mesh.CreateSphere(2, 40, 40, Mesh.natureType.Plain);

            createSphere1.Translate(tool.PivotCentroid.X, tool.PivotCentroid.Y, 0);
            createSphere2.Translate(tool.FirstCentroid.X, tool.FirstCentroid.Y, 0);
            createSphere3.Translate(tool.SecondCentroid.X, tool.SecondCentroid.Y, 0);
            var entSP1 = createSphere1 as devDept.Eyeshot.Entities.Entity;
            var entSP2 = createSphere2 as devDept.Eyeshot.Entities.Entity;
            var entSP3 = createSphere3 as devDept.Eyeshot.Entities.Entity;


            entSP1.EntityData = tool.Code;
            entSP2.EntityData = tool.Code;
            entSP3.EntityData = tool.Code;

            var sp1 = createSphere1 as Mesh;

            var sp2 = createSphere2 as Mesh;

            var sp3 = createSphere3 as Mesh;

            sp1.Color = Color.DarkOliveGreen;
           
            sp2.Color = Color.Olive;

            sp2.Color = Color.Olive;

            SetSpherePosition(sp2, model, null);
            SetSpherePosition(sp3, model, null);

            Point3D center; var area = sp1.GetArea(out center);
            Point3D center1; var area1 = sp2.GetArea(out center1);
            Point3D center2; var area2 = sp3.GetArea(out center2);

            model.Entities.Add(sp1, Color.DarkOliveGreen);
            model.Entities.Add(sp2, Color.DarkGreen);
            model.Entities.Add(sp3, Color.DarkGreen);

            DrawAngleLines(tool.Code);
        }



        void InitializeHeightSpheres(List<HeightTool> tools, devDept.Eyeshot.Model model)
        {

            foreach (var item in tools)
            {
                var createSphere = devDept.Eyeshot.Entities.Mesh.CreateSphere(2, 40, 40, Mesh.natureType.Plain);
                createSphere.Translate(item.Centroid.X, item.Centroid.Y, item.Centroid.Z);
                var entSP = createSphere as devDept.Eyeshot.Entities.Entity;
                entSP.EntityData = item.Code;


                var sp1 = createSphere as Mesh;

                Point3D center; double area = sp1.GetArea(out center);


                model.Entities.Add(sp1, Color.Yellow);


                DrawHeightLabel(item.Code);
            }
        }
    }

}
