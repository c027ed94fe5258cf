/*
 * Moves scene entities to and from STL and OBJ files, keyed by the text in EntityData and by
 * whether the model is named sceneLeft. One path exports the warped-base entity to a temp STL and
 * reads it back into a second, cleared model for display. Another saves a tagged piece into the
 * Positifs LeftBeforePositif or RightBeforePositif folder, and ReloadBeforePositif rebuilds a
 * model from those saved files plus the foot scan OBJ. Selection decides what gets written, so
 * each export first clears every selection and selects only its target.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    public static class DoubleDisplayHelper
    {
        /// <summary>
        /// Does nothing when the scene has no warped-base entity. The file name depends only on the
        /// scene name: sceneLeft writes root\Temp\little_Left.stl and any other name writes
        /// little_Right.stl. That file is then loaded into littleScene, replacing its content.
        /// </summary>
        public static void SaveAndShowWrappedBase(Model scene, Model littleScene, string root)
        {
            try
            {
                var warpScan = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
                if (warpScan != null)
                {
                    scene.Entities.ForEach(ro => ro.Selected = false);
                    warpScan.Selected = true;
                    var tempPath = root + "\\Temp\\";
                    if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
                    if (scene.Name == "sceneLeft")
                    {
                        string path = tempPath + "little_Left.stl";
                        var wp = new WriteParams(scene, false);
                        // SelectedOnly limits the export to the single entity selected just above.
                        wp.SelectedOnly = true;
                        var w = new WriteSTL(wp, path, false);
                        w.DoWork();
                        ReadTempFile(littleScene, path);
                    }
                    else
                    {
                        string path = tempPath + "little_Right.stl";
                        var wp = new WriteParams(scene, false);
                        wp.SelectedOnly = true;
                        var w = new WriteSTL(wp, path, false);
                        w.DoWork();
                        ReadTempFile(littleScene, path);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are handed to ParseError instead of propagating to the caller.
                UserMethods.ParseError(ex, "SaveWarpedBase", true);
            }
        }
        /// <summary>
        /// Selection is cleared even when no entity carries entityData, and in that case nothing is
        /// written.
        /// </summary>
        public static void SaveSelectedPiece(Model scene, string root, string entityData)
        {
            try
            {
                scene.Entities.ForEach(ro => ro.Selected = false);
                var warpScan = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
                if (warpScan != null)
                {
                    scene.Entities.ForEach(ro => ro.Selected = false);
                    warpScan.Selected = true;
                    var tempPath = root + "\\Positifs\\";
                    if (scene.Name == "sceneLeft")
                        tempPath += "LeftBeforePositif\\";
                    else
                        tempPath += "RightBeforePositif\\";
                    // When the folder already exists and the warped base is being saved, every
                    // file in it is deleted first. The base must therefore be saved before the ARC
                    // or BRC pieces, or they are removed.
                    if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
                    else if (entityData == "warped-base")
                    {
                        foreach (var item in Directory.GetFiles(tempPath))
                        {
                            File.Delete(item);
                        }
                    }
                    if (scene.Name == "sceneLeft")
                    {
                        // For example, entityData ARC on sceneLeft gives
                        // root\Positifs\LeftBeforePositif\ARC_Left.stl, which is the name
                        // ReloadBeforePositif looks for.
                        string path = tempPath + entityData + "_Left.stl";
                        var wp = new WriteParams(scene, false);
                        wp.SelectedOnly = true;
                        var w = new WriteSTL(wp, path, false);
                        w.DoWork();
                    }
                    else
                    {
                        string path = tempPath + entityData + "_Right.stl";
                        var wp = new WriteParams(scene, false);
                        wp.SelectedOnly = true;
                        var w = new WriteSTL(wp, path, false);
                        w.DoWork();
                    }
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SaveWarpedBase", true);
            }
        }
        /// <summary>
        /// The scene is cleared before reading, so Entities[0] is the first entity taken from the
        /// STL and gets tagged warped-base. This relies on the STL adding at least one entity.
        /// </summary>
        public static void ReadTempFile(Model scene, string path)
        {
            scene.InitializeViewports();
            scene.Entities.Clear();
            scene.Refresh();
            var translator = new ReadSTL(path);
            if (translator != null)
            {
                translator.DoWork();
                translator.AddToScene(scene);
                scene.Entities[0].EntityData = "warped-base";
                scene.Entities[0].Color = Color.GhostWhite;
                scene.Entities[0].ColorMethod = colorMethodType.byEntity;
            }
        }
        /// <summary>
        /// Unlike ReadTempFile, this does not clear the scene, so the colour goes to Entities[0],
        /// which is the newly read entity only when the scene was empty.
        /// </summary>
        public static void AddDummyEntity(Model scene, string path)
        {
            var translator = new ReadOBJ(path);
            if (translator != null)
            {
                translator.DoWork();
                translator.AddToScene(scene);
                scene.Entities[0].Color = Color.GhostWhite;
                scene.Entities[0].ColorMethod = colorMethodType.byEntity;
                scene.Entities.Regen();
                scene.Invalidate();
            }
        }
        /// <summary>
        /// Loads the hidden foot scan OBJ first, then warped-base, then at most one of ARC or BRC,
        /// with ARC taking precedence when both files exist. Each STL read selects its own entity,
        /// so the last one loaded ends up selected.
        /// </summary>
        internal static void ReloadBeforePositif(CustomModel scene, string root)
        {
            try
            {
                scene.Entities.Clear();
                string sf = "";
                var tempPath = root + "\\Positifs\\";
                if (scene.Name == "sceneLeft")
                {
                    tempPath += "LeftBeforePositif\\";
                    sf = "_Left.stl";
                }
                else
                {
                    tempPath += "RightBeforePositif\\";
                    sf = "_Right.stl";
                }
                ReadObj(scene, root + (scene.Name == "sceneLeft" ? "\\left.obj" : "\\right.obj"), "FootScan");
                ReadStl(scene, tempPath + "warped-base" + sf, "warped-base");
                if (File.Exists(tempPath + "ARC" + sf))
                    ReadStl(scene, tempPath + "ARC" + sf, "ARC");
                else if (File.Exists(tempPath + "BRC" + sf))
                    ReadStl(scene, tempPath + "BRC" + sf, "BRC");
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "ReloadBeforePositif", true);
            }
        }

        /// <summary>
        /// Only the last entity in the list is tagged and hidden, so an OBJ that adds several
        /// entities leaves the earlier ones visible and untagged.
        /// </summary>
        private static void ReadObj(CustomModel scene, string root, string entityData)
        {
            var translator = new ReadOBJ(root);
            if (translator != null)
            {
                translator.DoWork();
                translator.AddToScene(scene);
                scene.Entities[scene.Entities.Count - 1].EntityData = entityData;
                scene.Entities[scene.Entities.Count - 1].Visible = false;
            }
        }
        /// <summary>
        /// Deselects everything, then colours, tags and selects the last entity in the list, which
        /// is the one just added when the STL yields a single entity.
        /// </summary>
        public static void ReadStl(Model scene, string path, string entityData)
        {
            var translator = new ReadSTL(path);
            scene.Entities.ForEach(ro => ro.Selected = false);
            if (translator != null)
            {
                translator.DoWork();
                translator.AddToScene(scene);
                scene.Entities[scene.Entities.Count - 1].Color = Color.LightGray;
                scene.Entities[scene.Entities.Count - 1].ColorMethod = colorMethodType.byEntity;
                scene.Entities[scene.Entities.Count - 1].EntityData = entityData;
                scene.Entities[scene.Entities.Count - 1].Selected = true;
                scene.Invalidate();
                scene.InvalidateVisual();
                scene.Entities.Regen();
            }
        }
    }
}
