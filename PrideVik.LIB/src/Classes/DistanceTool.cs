/*
 * Serializable record of a distance measurement holding a code, two points and a distance value,
 * which is stored as given.
 */
using devDept.Geometry;
using System;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class DistanceTool
    {
        public string Code { get; set; }
        public Point3D FirstCentroid { get; set; }
        public Point3D SecondCentroid { get; set; }
        public double Distance { get; set; }

        public DistanceTool() { }
    }
}
