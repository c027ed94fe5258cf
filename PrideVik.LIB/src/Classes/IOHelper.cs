/*
 * Writes every entity of the model, or only the selected ones, to one STL file and returns true,
 * or false when any exception is thrown along the way.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using System;
using System.Windows.Media.Media3D;

namespace PrideVik.LIB.Classes
{
    public static class IOHelper
    {
        public static bool SaveScene(CustomModel model, string fileName, string rootPath, bool onlySelected = false)
        {
            try
            {
                // Any model name containing "left", in any case, gives _Left; every other name
                // gives _Right.
                string piecePosfix = model.Name.ToLower().Contains("left") ? "_Left.stl" : "_Right.stl";
                string file = rootPath + fileName + piecePosfix;

                WriteParams p = new WriteParams(model);
                p.SelectedOnly = onlySelected;
                WriteSTL stlFile = new WriteSTL(p, file, false);
                stlFile.DoWork();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
