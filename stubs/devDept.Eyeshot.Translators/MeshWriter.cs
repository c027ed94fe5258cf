// Part of the devDept.Eyeshot.Translators stand-in: the triangles of the entities to write.
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public abstract class MeshWriter : WorkUnit
    {
        protected MeshWriter(WriteParams writeParams, string fileName) { Params = writeParams; FileName = fileName; }

        public WriteParams Params { get; }
        public string FileName { get; }

        /// <summary>The triangles of each mesh or solid to write, as corner points.</summary>
        protected IEnumerable<Point3D[]> Triangles()
        {
            foreach (Entity e in Params.Items)
            {
                IndexTriangle[] tris = e is Mesh m ? m.Triangles : e is Solid s ? s.Triangles : null;
                if (tris == null) continue;
                foreach (IndexTriangle t in tris) yield return new[] { e.Vertices[t.V1], e.Vertices[t.V2], e.Vertices[t.V3] };
            }
        }
    }
}
