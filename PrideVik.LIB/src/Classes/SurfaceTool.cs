/*
 * Serializable record of a surface measurement: a code, the surface value, a centroid and a list
 * of points, null until assigned.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class SurfaceTool
    {
        public string Code { get; set; }
        public double Surface { get; set; }
        public Point3D Centroid { get; set; }
        public List<CustomPoint3D> Points { get; set; }

        public SurfaceTool() { }
    }
}
