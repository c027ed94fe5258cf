// Stand-in for devDept.Eyeshot.Entities.Entity: an object of a scene, with its vertices, colour,
// selection and visibility; transformations move its vertices for real.
using System;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public abstract class Entity : ICloneable
    {
        public object EntityData { get; set; }
        public Color Color { get; set; } = Color.Black;
        public colorMethodType ColorMethod { get; set; } = colorMethodType.byLayer;
        public bool Selected { get; set; }
        public bool Visible { get; set; } = true;
        public float LineWeight { get; set; } = 1;
        public colorMethodType LineWeightMethod { get; set; } = colorMethodType.byLayer;
        public string LayerName { get; set; }
        public string MaterialName { get; set; }
        public int GroupIndex { get; set; } = -1;
        public bool Selectable { get; set; } = true;
        public regenType RegenMode { get; set; } = regenType.RegenAndCompile;
        public string LineTypeName { get; set; }
        public colorMethodType LineTypeMethod { get; set; } = colorMethodType.byLayer;

        /// <summary>The entity's points; transformations move them in place.</summary>
        public virtual Point3D[] Vertices { get; set; } = new Point3D[0];

        public Point3D BoxMin
        {
            get
            {
                Point3D[] v = Vertices;
                return v == null || v.Length == 0 ? null : new Point3D(v.Min(p => p.X), v.Min(p => p.Y), v.Min(p => p.Z));
            }
        }

        public Point3D BoxMax
        {
            get
            {
                Point3D[] v = Vertices;
                return v == null || v.Length == 0 ? null : new Point3D(v.Max(p => p.X), v.Max(p => p.Y), v.Max(p => p.Z));
            }
        }

        /// <summary>The extent of the bounding box along each axis.</summary>
        public Vector3D BoxSize => BoxMin == null ? new Vector3D() : new Vector3D(BoxMin, BoxMax);

        /// <summary>Brings the derived data up to date; the box is computed on demand here.</summary>
        public virtual void Regen(double chordalErr) { }

        public virtual void TransformBy(Transformation t)
        {
            foreach (Point3D p in Vertices) p.TransformBy(t);
        }

        public void Translate(double dx, double dy, double dz = 0) => TransformBy(new Translation(dx, dy, dz));
        public void Translate(Vector3D v) => TransformBy(new Translation(v));

        /// <summary>Rotates by angle radians about the axis through the origin.</summary>
        public void Rotate(double angle, Vector3D axis) => TransformBy(new Rotation(angle, axis));
        public void Rotate(double angle, Vector3D axis, Point3D center) => TransformBy(new Rotation(angle, axis, center));

        /// <summary>Rotates by angle radians about the axis through first and second.</summary>
        public void Rotate(double angle, Point3D first, Point3D second) => TransformBy(new Rotation(angle, new Vector3D(first, second), first));

        public void Scale(double factor) => TransformBy(new Scaling(factor));
        public void Scale(double sx, double sy, double sz) => TransformBy(new Scaling(sx, sy, sz));
        public void Scale(Point3D center, double factor) => TransformBy(new Scaling(center, factor));
        public void Scale(Point3D center, double sx, double sy, double sz) => TransformBy(new Scaling(center, sx, sy, sz));

        protected void CopyTo(Entity e)
        {
            e.EntityData = EntityData; e.Color = Color; e.ColorMethod = ColorMethod; e.Visible = Visible;
            e.Selectable = Selectable; e.LineTypeName = LineTypeName; e.LineTypeMethod = LineTypeMethod;
            e.LineWeight = LineWeight; e.LineWeightMethod = LineWeightMethod; e.LayerName = LayerName; e.MaterialName = MaterialName;
        }

        protected static Point3D[] Copy(Point3D[] points) => points.Select(p => (Point3D)p.Clone()).ToArray();

        public abstract object Clone();
    }
}
