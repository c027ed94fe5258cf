/*
 * Serializable record pairing a code and a point with a height value; nothing here derives the
 * height from the point.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using PrideVik.LIB.Classes;
using System.Xml.Serialization;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class HeightTool
    {
        public string Code { get; set; }
        public Point3D Centroid { get; set; }
        public double Height { get; set; }

        public HeightTool() { }

    }
}
