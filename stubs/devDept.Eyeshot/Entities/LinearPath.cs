// Stand-in for devDept.Eyeshot.Entities.LinearPath: a polyline.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class LinearPath : Entity, ICurve
    {
        public LinearPath(IEnumerable<Point3D> points) { Vertices = points.Select(p => (Point3D)p.Clone()).ToArray(); }
        public LinearPath(params Point3D[] points) : this((IEnumerable<Point3D>)points) { }
        public LinearPath(Plane plane, IEnumerable<Point2D> points) : this(points.Select(p => plane.PointAt(p))) { }

        public Point3D StartPoint => Vertices[0];
        public Point3D EndPoint => Vertices[Vertices.Length - 1];

        public double Length()
        {
            double l = 0;
            for (int i = 1; i < Vertices.Length; i++) l += Point3D.Distance(Vertices[i - 1], Vertices[i]);
            return l;
        }

        /// <summary>The band that the path sweeps when moved by the vector.</summary>
        public Mesh ExtrudeAsMesh(Vector3D amount, double tol, Mesh.natureType nature) => Surface.Extrude(Vertices, amount, 0).ConvertToMesh(nature: nature);

        public override object Clone()
        {
            LinearPath l = new LinearPath(Vertices);
            CopyTo(l);
            return l;
        }
    }
}
