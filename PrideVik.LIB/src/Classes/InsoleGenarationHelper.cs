/*
 * Builds the final insole in the model from a base tagged "warped-base" and an optional heel
 * tagged "ARC" or "BRC". With a heel, base vertices are dropped onto lower heel points. The base
 * alone is then written to welded.stl under root and passed to MeshLabHelper.LaplacianSmoothing
 * with result.stl as output. That file is read back as the only scene content and tagged "welded".
 * Without a heel, the scene is reduced to the base.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;

namespace PrideVik.LIB.Classes
{
    public static class InsoleGenarationHelper
    {
        /// <summary>
        /// Returns false when an exception is caught or the smoothed file cannot be read. A missing heel still returns true, and
        /// only the base is shown.
        /// </summary>
        public static bool CreateInsole(Model model, bool left, string root, Point3D externalLimit, Point3D internalLimit)
        {
            bool result = true;

            try
            {
                string fileName = "";

                //** Get the insole base created **************************************************************************
                var baseInsole = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();


                //** Get the heel
                var heel = model.Entities.Where(ro => ro.EntityData != null &&
                    (ro.EntityData.ToString() == "ARC" || ro.EntityData.ToString() == "BRC")).FirstOrDefault();

                // A null baseInsole with a heel present throws in the loop below, which the catch
                // turns into false.
                if (heel != null)
                {
                    //** Get heel bottom
                    foreach (var point in baseInsole.Vertices)
                    {
                        // For each base vertex, takes the first heel vertex in heel order, not the
                        // nearest, that is lower in Z and lies in a 5 by 5 square around it in X
                        // and Y; vertices with no match keep their Z.
                        var heelPoint = heel.Vertices.Where(ro => ro.Z < point.Z
                            && ro.X >= point.X - 2.5 && ro.X <= point.X + 2.5
                            && ro.Y >= point.Y - 2.5 && ro.Y <= point.Y + 2.5).FirstOrDefault();

                        if (heelPoint != null)
                            point.Z = heelPoint.Z;
                    }

                    // Clearing before the write makes the STL hold only the modified base, since
                    // SavePiece writes every entity in the model.
                    model.Entities.Clear();
                    model.Entities.Add(baseInsole);

                    var result2 = SavePiece(model, root, fileName);

                    model.Entities.Clear();
                    model.ActiveViewport.Labels.Clear();

                    // The smoothed file replaces the scene. A failed read returns false.
                    result = ReadScannedFile(model, result2);
                }
                else
                {
                    model.Entities.Clear();
                    model.ActiveViewport.Labels.Clear();

                    model.Entities.Add(baseInsole);
                }

                model.Entities.Regen();
                model.Invalidate();
            }
            catch (System.Exception ex)
            {
                UserMethods.ParseError(ex, "CreateInsole", true);
                result = false;
            }

            return result;
        }

        private static string SavePiece(Model model, string root, string type)
        {
            // root is concatenated as is, so it needs a trailing separator; the same two file
            // names are used on every call.
            string fileName = root + "welded.stl";

            //** Save the new piece ***********************************************
            WriteSTL stlFile = new WriteSTL(new WriteParams(model), fileName, false);
            stlFile.DoWork();

            //** Smooth the mesh *********************************************
            MeshLabHelper.LaplacianSmoothing(fileName, root + "result.stl");
            fileName = root + "result.stl";

            return fileName;
        }

        private static bool ReadScannedFile(Model model, string fileName)
        {
            try
            {
                var reader = new ReadSTL(fileName);

                if (reader != null)
                {
                    reader.DoWork();
                    reader.AddToScene(model);
                    model.SetView(viewType.Left);

                    // AddToScene appends the read entities, so the last one is taken as the
                    // smoothed insole; if the file adds none, index -1 throws and the method
                    // returns false.
                    model.Entities[model.Entities.Count - 1].EntityData = "welded";
                    model.Entities[model.Entities.Count - 1].Color = System.Drawing.Color.White;
                    model.Entities[model.Entities.Count - 1].ColorMethod = colorMethodType.byLayer;
                    return true;
                }
                else
                    return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
