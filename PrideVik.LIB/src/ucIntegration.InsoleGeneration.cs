/*
 * Turns the paired left and right foot scenes into finished insole views, once a base entity
 * tagged in EntityData exists in each scene. Each method finds the bases, saves the scenes, builds
 * a negative per foot through PositifHelper and sets both feet's ProcessStatus to "positif". It
 * then optionally splits the insole by milling-block material and adds an extruded
 * recover-material layer when the project has both a recover material ID and a thickness. The
 * classic-milled path looks for "thermo-base" entities and reads recover surfaces under
 * tempFolder. The other path prefers "warped-base" over "temp-base" and reads them under the
 * project's appointment folder. Both redraw and save the project on success, show a message when a
 * base is missing, and send any exception to ParseError.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace PrideVik.LIB
{
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Builds the classic-milled insole: it clears manipulation entities, backs up both scenes,
        /// then processes the left foot completely before the right, then adds materials, the
        /// recover layer and the final redraw.
        /// </summary>
        private void GenerateInsoleViewForClassicMilled()
        {
            try
            {
                Classes.ModelCleaner.ClearManipulationEntities(sceneLeft);
                Classes.ModelCleaner.ClearManipulationEntities(sceneRight);

                HideDeleteImages("left");
                HideDeleteImages("right");

                // Both recover fields must be set. The flag is computed before the scenes change
                // and only gates the recover-layer block further down.
                bool hasRecover = CurrentProject.Proj_RecoverMaterialID != null && CurrentProject.Proj_RecoverMaterialThickness != null;

                // FirstOrDefault returns null when no "thermo-base" exists, which the check below
                // turns into a user message. If several are tagged, only the first is used.
                var baseLeft = sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base").FirstOrDefault();
                var baseRight = sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base").FirstOrDefault();

                var solePath = tempFolder;

                // Desactive selection for every entity in the scene
                sceneLeft.Entities.ForEach(ro => ro.Selected = false);
                // After these lines, only the base entity is selected in each scene while the
                // backups and negatives are produced.
                sceneRight.Entities.ForEach(ro => ro.Selected = false);
                if (baseLeft != null) baseLeft.Selected = true;
                if (baseRight != null) baseRight.Selected = true;

                // SaveScene writes into this folder, so it has to exist first.
                if (!Directory.Exists(solePath)) Directory.CreateDirectory(solePath);
                Classes.IOHelper.SaveScene(sceneLeft, "PremierBackup", solePath);
                Classes.IOHelper.SaveScene(sceneRight, "PremierBackup", solePath);

                // Both bases are required. The "PremierBackup" saves above have already run even
                // when this check fails.
                if (baseLeft != null && baseRight != null)
                {
                    //Step1 : Create Negatif
                    SaveSceneBeforeGenerationInsole(tempFolder, true);
                    SaveSceneBeforeGenerationInsole(tempFolder, false);
                    // Only the left scene gets RefreshScene between its negative and the premier
                    // step; the right scene goes straight from negative to premier.
                    var leftOK = Classes.PositifHelper.CreateNegatifClassicMilled(sceneLeft, solePath, projectPath);

                    RefreshScene(sceneLeft, false);
                    // nuBaseThickness.Value.Value throws when the control holds no value, and the
                    // catch below reports it. The same base thickness is used for both feet.
                    var resultString = Classes.PositifHelper.ApplyPremierToWeldedPremier(sceneLeft, solePath, nuBaseThickness.Value.Value);
                    CurrentScan.LeftFoot.ProcessStatus = "positif";

                    var rightOK = Classes.PositifHelper.CreateNegatifClassicMilled(sceneRight, solePath, projectPath);
                    var resultStringRight = Classes.PositifHelper.ApplyPremierToWeldedPremier(sceneRight, solePath, nuBaseThickness.Value.Value);
                    CurrentScan.RightFoot.ProcessStatus = "positif";

                    // Only ClassicMilled gets the milling-block material split, and
                    // ClassiquePrinted only recolours the insoles. Any other insole type gets
                    // neither.
                    if (CurrentInsoleType == InsoleType.ClassicMilled)
                    {

                        // Only the left scene's materials are checked. When the block material
                        // already exists, the split below is skipped for both feet, so running
                        // this again does not split the insoles a second time.
                        if (!sceneLeft.Materials.Any(ro => ro.Name == CurrentProject.Proj_MillingBlockID.ToString()))
                        {
                            // The path is MillingBlockPath followed by the ID and ".png", for
                            // example ID 12 gives MillingBlockPath + "12.png". The Bitmap
                            // constructor throws if that file is absent.
                            var millingMatPath = Classes.Tools.MillingBlockPath + CurrentProject.Proj_MillingBlockID.ToString() + ".png";
                            sceneLeft.Materials.Add(CurrentProject.Proj_MillingBlockID.Value.ToString(), new System.Drawing.Bitmap(millingMatPath));
                            sceneRight.Materials.Add(CurrentProject.Proj_MillingBlockID.Value.ToString(), new System.Drawing.Bitmap(millingMatPath));

                            // First throws when no "insole" entity exists, and the as cast yields
                            // null when that entity is not a Mesh.
                            var leftInsole = sceneLeft.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "insole") as Mesh;
                            var rightInsole = sceneRight.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "insole") as Mesh;

                            // One thickness set is fetched per block and shared by both feet.
                            var millingThicknesses = sc.GetMillingBlockThicknesses(CurrentProject.Proj_MillingBlockID.Value);
                            Classes.SolePremierHelper.ApplyMaterialSolidSplitMethod(sceneLeft, leftInsole, millingThicknesses);
                            Classes.SolePremierHelper.ApplyMaterialSolidSplitMethod(sceneRight, rightInsole, millingThicknesses);
                        }

                    }
                    else if (CurrentInsoleType == InsoleType.ClassiquePrinted)
                    {
                        var leftInsole = sceneLeft.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "insole") as Mesh;
                        var rightInsole = sceneRight.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "insole") as Mesh;

                        leftInsole.Color = System.Drawing.Color.Azure;
                        rightInsole.Color = System.Drawing.Color.Azure;
                    }

                    // Runs after the negatives and materials are in place, whether or not a
                    // recover layer follows.
                    CheckPositifButtons();

                    if (hasRecover)
                    {

                        // The subfolder text is appended with no separator, so tempFolder must
                        // already end with a backslash for these paths to resolve.
                        var recoverSurfaceLeftPath = tempFolder + "Positifs\\LeftBeforePositif\\RecoverSurface_Left.stl";
                        var recoverSurfaceRightPath = tempFolder + "Positifs\\RightBeforePositif\\RecoverSurface_Right.stl";

                        // The code treats the last entity as the piece just added: it overwrites
                        // the "warped-base" tag with "recover-simulation" and makes it
                        // unselectable.
                        AddPieceToTheScene(recoverSurfaceLeftPath, "warped-base", sceneLeft, false);
                        sceneLeft.Entities[sceneLeft.Entities.Count - 1].EntityData = "recover-simulation";
                        sceneLeft.Entities[sceneLeft.Entities.Count - 1].Selectable = false;

                        AddPieceToTheScene(recoverSurfaceRightPath, "warped-base", sceneRight, false);
                        sceneRight.Entities[sceneRight.Entities.Count - 1].EntityData = "recover-simulation";
                        sceneRight.Entities[sceneRight.Entities.Count - 1].Selectable = false;

                        // The lookup finds the first "recover-simulation" entity, which is meant
                        // to be the piece retagged just above.
                        var warpedLeft = sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "recover-simulation").FirstOrDefault() as Mesh;
                        // Raises the surface by the base thickness, so a 3 in the control adds 3
                        // to every Z.
                        warpedLeft.Translate(0, 0, nuBaseThickness.Value.Value);
                        var warpedRight = sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "recover-simulation").FirstOrDefault() as Mesh;
                        warpedRight.Translate(0, 0, nuBaseThickness.Value.Value);

                        // Extrudes the surface along Z by the project's recover thickness,
                        // converted to double for ExtrudePlanar.
                        warpedLeft.ExtrudePlanar(0, 0, Convert.ToDouble(CurrentProject.Proj_RecoverMaterialThickness.Value));
                        warpedRight.ExtrudePlanar(0, 0, Convert.ToDouble(CurrentProject.Proj_RecoverMaterialThickness.Value));

                        var materialPath = Classes.Tools.MaterialRoot + CurrentProject.Proj_RecoverMaterialID.ToString() + ".png";

                        // The material name is the ID plus "_RecoverMat", for example ID 7 gives
                        // "7_RecoverMat". Each scene is checked separately, so a material that
                        // already exists is not added twice.
                        if (!sceneLeft.Materials.Any(ro => ro.Name == CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat"))
                        {
                            sceneLeft.Materials.Add(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", new System.Drawing.Bitmap(materialPath));
                        }
                        if (!sceneRight.Materials.Any(ro => ro.Name == CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat"))
                        {
                            sceneRight.Materials.Add(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", new System.Drawing.Bitmap(materialPath));
                        }

                        warpedLeft.ApplyMaterial(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", textureMappingType.Cubic, 0.5, 1);
                        warpedRight.ApplyMaterial(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", textureMappingType.Cubic, 0.5, 1);


                        // A new toggle is added to grdRecoverVisualisation each time this block
                        // runs, and its click goes to OnOffRecover_Clicked.
                        var disableRecuoverViewBtn = new Controls.AnatoolToggleButton(true);
                        disableRecuoverViewBtn.Margin = new Thickness(0, 5, 0, 0);
                        disableRecuoverViewBtn.HorizontalAlignment = HorizontalAlignment.Left;
                        disableRecuoverViewBtn.Clicked += OnOffRecover_Clicked;
                        grdRecoverVisualisation.Children.Add(disableRecuoverViewBtn);
                    }

                    //Refresh scene with insole scene
                    sceneLeft.ActionMode = actionType.SelectAll;
                    sceneRight.ActionMode = actionType.SelectAll;

                    sceneLeft.Rendered.ShowEdges = false;
                    // Regen rebuilds the changed geometry so that Invalidate redraws the new
                    // shapes.
                    sceneLeft.Entities.Regen();
                    sceneLeft.Invalidate();

                    sceneRight.Rendered.ShowEdges = false;
                    sceneRight.Entities.Regen();
                    sceneRight.Invalidate();

                    // Saves only on the success path, after both scenes are redrawn.
                    SaveProjectToDisk(true);
                }
                else
                {
                    // Shown when either base is missing, asking the user to generate both bases
                    // first.
                    Classes.UserMethods.TorravexMessageBox("Veuillez-générer les deux bases avant de valider la semelle");
                }
            }
            catch (Exception ex)
            {
                Classes.UserMethods.ParseError(ex, "GenerateInsoleViewForClassicMilled");
            }
        }


        /// <summary>
        /// Builds the insole for the non-classic path. The recover layer is offset by the height of
        /// any hollowing correction, and the premier step goes through ApplyPremier for each foot.
        /// </summary>
        private void GenerateInsoleView()
        {
            try
            {
                var hasRecover = CurrentProject.Proj_RecoverMaterialID != null && CurrentProject.Proj_RecoverMaterialThickness != null;

                double recoverThicknessLeft = 0;
                double recoverThicknessRight = 0;
                // A hollowing-correction entity, smoothed or not, gives the recover offset: its
                // bounding-box height becomes the thickness used to place the recover surface, and
                // 0 is used when none exists.
                var recoverLeft = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && (ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing" || ro.EntityData.ToString() == "MillingCorrection_Hollowing"));
                var recoverRight = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && (ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing" || ro.EntityData.ToString() == "MillingCorrection_Hollowing"));
                if (recoverLeft != null) recoverThicknessLeft = recoverLeft.BoxSize.Z;
                if (recoverRight != null) recoverThicknessRight = recoverRight.BoxSize.Z;

                // The scene backups go to AppointmentsRoot\InsoleProjects\<project ID>. The
                // recover surfaces are read from the same folder further down.
                var apptRoot = System.IO.Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);

                Entity baseLeft;
                Entity baseRight;

                // Each foot chooses independently, so the left can use a warped base while the
                // right falls back to a temp base.
                if (sceneLeft.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base"))
                {
                    baseLeft = sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                }
                else
                {
                    baseLeft = sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "temp-base").FirstOrDefault();
                }

                if (sceneRight.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base"))
                {
                    baseRight = sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                }
                else
                {
                    baseRight = sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "temp-base").FirstOrDefault();
                }

                if (baseLeft != null && baseRight != null)
                {
                    // The negatives use tempFolder, even though the scene backups above go to the
                    // appointment folder.
                    var solePath = tempFolder;

                    //Step1 : Create Negatif
                    SaveSceneBeforeGenerationInsole(apptRoot, true);
                    SaveSceneBeforeGenerationInsole(apptRoot, false);
                    // The boolean selects the foot, true for left. The left negative and premier
                    // finish before the right foot starts.
                    var leftOK = Classes.PositifHelper.CreateNegatif(sceneLeft, true, solePath, projectPath);

                    ApplyPremier(true);
                    CurrentScan.LeftFoot.ProcessStatus = "positif";
                    var rightOK = Classes.PositifHelper.CreateNegatif(sceneRight, false, solePath, projectPath);
                    ApplyPremier(false);
                    CurrentScan.RightFoot.ProcessStatus = "positif";


                    // Unlike the classic path, the milling split here depends only on a block ID
                    // being set, not on the insole type.
                    if (CurrentProject.Proj_MillingBlockID.HasValue)
                    {
                        if (!sceneLeft.Materials.Any(ro => ro.Name == CurrentProject.Proj_MillingBlockID.ToString()))
                        {
                            var millingMatPath = Classes.Tools.MillingBlockPath + CurrentProject.Proj_MillingBlockID.ToString() + ".png";
                            sceneLeft.Materials.Add(CurrentProject.Proj_MillingBlockID.Value.ToString(), new System.Drawing.Bitmap(millingMatPath));
                            sceneRight.Materials.Add(CurrentProject.Proj_MillingBlockID.Value.ToString(), new System.Drawing.Bitmap(millingMatPath));

                            var leftInsole = sceneLeft.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "insole") as Mesh;
                            var rightInsole = sceneRight.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "insole") as Mesh;

                            var millingThicknesses = sc.GetMillingBlockThicknesses(CurrentProject.Proj_MillingBlockID.Value);
                            Classes.SolePremierHelper.ApplyMaterialSolidSplitMethod(sceneLeft, leftInsole, millingThicknesses);
                            Classes.SolePremierHelper.ApplyMaterialSolidSplitMethod(sceneRight, rightInsole, millingThicknesses);
                        }
                    }

                    CheckPositifButtons();

                    if (hasRecover)
                    {
                        var defaultDir = System.IO.Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
                        var recoverSurfaceLeftPath = defaultDir + "\\Positifs\\LeftBeforePositif\\RecoverSurface_Left.stl";
                        var recoverSurfaceRightPath = defaultDir + "\\Positifs\\RightBeforePositif\\RecoverSurface_Right.stl";

                        // Remeshing and smoothing run only for a foot that has a hollowing entity.
                        // Each call uses the same path as input and output, so the file on disk is
                        // overwritten.
                        if (recoverLeft != null)
                        {
                            Classes.MeshLabHelper.RemeshSixStep(recoverSurfaceLeftPath, recoverSurfaceLeftPath);
                            Classes.MeshLabHelper.LaplacianSmoothing(recoverSurfaceLeftPath, recoverSurfaceLeftPath);
                        }
                        if (recoverRight != null)
                        {
                            Classes.MeshLabHelper.RemeshSixStep(recoverSurfaceRightPath, recoverSurfaceRightPath);
                            Classes.MeshLabHelper.LaplacianSmoothing(recoverSurfaceRightPath, recoverSurfaceRightPath);
                        }

                        // These retagged pieces stay selectable, unlike in the classic-milled
                        // path.
                        AddPieceToTheScene(recoverSurfaceLeftPath, "warped-base", sceneLeft, false);
                        sceneLeft.Entities[sceneLeft.Entities.Count - 1].EntityData = "recover-simulation";
                        AddPieceToTheScene(recoverSurfaceRightPath, "warped-base", sceneRight, false);
                        sceneRight.Entities[sceneRight.Entities.Count - 1].EntityData = "recover-simulation";

                        var warpedLeft = sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "recover-simulation").FirstOrDefault() as Mesh;
                        // A 180-degree turn about the Y axis flips the surface upside down,
                        // negating its Z and X coordinates.
                        warpedLeft.Rotate(devDept.Geometry.Utility.DegToRad(180.0), devDept.Geometry.Plane.XY.AxisY);
                        // The shift is the negated BoxMin.Z minus the hollowing height. For
                        // example, BoxMin.Z -8 and height 2 give +6, moving the lowest point to
                        // -2, and the next line's base thickness of 3 then brings it to 1.
                        warpedLeft.Translate(0, 0, -warpedLeft.BoxMin.Z - recoverThicknessLeft);
                        warpedLeft.Translate(0, 0, nuBaseThickness.Value.Value);

                        var warpedRight = sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "recover-simulation").FirstOrDefault() as Mesh;
                        warpedRight.Rotate(devDept.Geometry.Utility.DegToRad(180.0), devDept.Geometry.Plane.XY.AxisY);
                        warpedRight.Translate(0, 0, -warpedRight.BoxMin.Z - recoverThicknessRight);
                        warpedRight.Translate(0, 0, nuBaseThickness.Value.Value);


                        // The extrusion uses the same project recover thickness for both feet,
                        // whatever the hollowing offset.
                        warpedLeft.ExtrudePlanar(0, 0, Convert.ToDouble(CurrentProject.Proj_RecoverMaterialThickness.Value));
                        warpedRight.ExtrudePlanar(0, 0, Convert.ToDouble(CurrentProject.Proj_RecoverMaterialThickness.Value));

                        var materialPath = Classes.Tools.MaterialRoot + CurrentProject.Proj_RecoverMaterialID.ToString() + ".png";

                        if (!sceneLeft.Materials.Any(ro => ro.Name == CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat"))
                        {
                            sceneLeft.Materials.Add(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", new System.Drawing.Bitmap(materialPath));
                        }
                        if (!sceneRight.Materials.Any(ro => ro.Name == CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat"))
                        {
                            sceneRight.Materials.Add(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", new System.Drawing.Bitmap(materialPath));
                        }

                        warpedLeft.ApplyMaterial(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", textureMappingType.Cubic, 0.5, 1);
                        warpedRight.ApplyMaterial(CurrentProject.Proj_RecoverMaterialID.Value.ToString() + "_RecoverMat", textureMappingType.Cubic, 0.5, 1);

                        // Here the toggle keeps its default horizontal alignment, and a new one is
                        // added on every run that has a recover layer.
                        var disableRecuoverViewBtn = new Controls.AnatoolToggleButton(true);
                        disableRecuoverViewBtn.Margin = new Thickness(0, 5, 0, 0);
                        disableRecuoverViewBtn.Clicked += OnOffRecover_Clicked;
                        grdRecoverVisualisation.Children.Add(disableRecuoverViewBtn);
                    }

                    //Refresh scene with insole scene

                    sceneLeft.Entities.Regen();
                    sceneLeft.Invalidate();

                    sceneRight.Entities.Regen();
                    sceneRight.Invalidate();

                    SaveProjectToDisk(true);
                }
                else
                {
                    Classes.UserMethods.TorravexMessageBox("Veuillez-générer les deux bases avant de valider la semelle");
                }
            }
            catch (Exception ex)
            {
                // The error is reported under the label "GenerateInsoles".
                Classes.UserMethods.ParseError(ex, "GenerateInsoles");
            }
        }
    }
}
