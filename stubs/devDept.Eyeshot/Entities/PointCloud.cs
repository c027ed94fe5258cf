// Stand-in for devDept.Eyeshot.Entities.PointCloud: a set of points.
using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class PointCloud : Entity
    {
        public PointCloud(IEnumerable<Point3D> points) { Vertices = Copy(new List<Point3D>(points).ToArray()); }

        /// <summary>The cloud in the form kept for display; the stand-in keeps one form, so a copy.</summary>
        public PointCloud ConvertToFastPointCloud() => (PointCloud)Clone();

        public override object Clone()
        {
            PointCloud c = new PointCloud(Vertices);
            CopyTo(c);
            return c;
        }
    }
}
