// Stand-in for devDept.Eyeshot.Entities.Line: a segment from StartPoint to EndPoint.
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Line : Entity, ICurve
    {
        public Line() : this(Point3D.Origin, Point3D.Origin) { }
        public Line(Point3D start, Point3D end) { Vertices = new[] { (Point3D)start.Clone(), (Point3D)end.Clone() }; }

        public Point3D StartPoint { get => Vertices[0]; set => Vertices[0] = value; }
        public Point3D EndPoint { get => Vertices[1]; set => Vertices[1] = value; }
        public Point3D MidPoint => Point3D.MidPoint(StartPoint, EndPoint);
        public double Length() => Point3D.Distance(StartPoint, EndPoint);
        public Vector3D Direction { get { Vector3D d = EndPoint - StartPoint; d.Normalize(); return d; } }

        /// <summary>The point at distance t from StartPoint along the line.</summary>
        public Point3D PointAt(double t) => StartPoint + Direction * t;

        public override object Clone()
        {
            Line l = new Line(StartPoint, EndPoint);
            CopyTo(l);
            return l;
        }
    }
}
