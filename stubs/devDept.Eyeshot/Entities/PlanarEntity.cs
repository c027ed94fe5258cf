// Stand-in for devDept.Eyeshot.Entities.PlanarEntity: an entity lying on a plane (a Region), that
// extrudes into a closed mesh.
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public abstract class PlanarEntity : Entity
    {
        public Plane Plane { get; protected set; }

        /// <summary>The flat area filled with triangles.</summary>
        public abstract Mesh ConvertToMesh(double tol = 0, Mesh.natureType nature = Mesh.natureType.Plain);

        /// <summary>The area extruded by amount along its plane's normal, as a closed mesh.</summary>
        public Mesh ExtrudeAsMesh(double amount, double tol, Mesh.natureType nature) => ExtrudeAsMesh(Plane.AxisZ * amount, tol, nature);

        /// <summary>The area extruded by the vector, as a closed mesh.</summary>
        public Mesh ExtrudeAsMesh(Vector3D amount, double tol, Mesh.natureType nature)
        {
            Mesh m = ConvertToMesh(tol, nature);
            // The moved copy keeps the outward side: the base faces away from the extrusion.
            Vector3D normal = new Vector3D();
            foreach (IndexTriangle t in m.Triangles) normal = normal + Vector3D.Cross(m.Vertices[t.V2] - m.Vertices[t.V1], m.Vertices[t.V3] - m.Vertices[t.V1]);
            if (Vector3D.Dot(normal, amount) > 0) m.FlipNormal();
            m.ExtrudePlanar(amount.X, amount.Y, amount.Z);
            return m;
        }
    }
}
