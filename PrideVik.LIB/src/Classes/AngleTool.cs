/*
 * Holds one angle measurement as a serializable record: a code, the angle value, a pivot point and
 * two further points.
 */
using devDept.Geometry;
using System;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public  class AngleTool
    {
        public string Code { get; set; }

        public double Angle { get; set; }

        public Point3D PivotCentroid { get; set; }

        public Point3D FirstCentroid { get; set; }
        public Point3D SecondCentroid { get; set; }




        public AngleTool() { }
    }
}
