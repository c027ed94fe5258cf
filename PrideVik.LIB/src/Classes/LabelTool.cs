/*
 * Serializable record holding a code, a point and the label text for it, all left null until
 * assigned.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using PrideVik.LIB.Classes;
using System.Xml.Serialization;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class LabelTool
    {
        public string Code { get; set; }
        public Point3D Centroid { get; set; }
        public string LabelText { get; set; }

        public LabelTool(){ }
        
    }
}
