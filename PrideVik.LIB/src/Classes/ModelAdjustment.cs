/*
 * Raises part of a mesh along Z close to one side of a three-point curve. ModifyFootModel clones
 * the input mesh and walks the boundary edges of a DMesh3 built from it. GetAngleBetween works on
 * XY projections and keeps the edges whose first vertex lies on the negative-angle side of both
 * curve segments. Each vertex of the clone within 50 units of a kept boundary vertex is then
 * lifted by amount, scaled linearly from nearly full close by to none at 50.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    public class ModelAdjustment
    {
        /// <summary>
        /// Returns the signed angle in the XY plane from direction p1→p2 to direction p1→p3.
        /// Projecting onto the z = 0 plane drops Z, so the sign shows which side of the line
        /// through p1 and p2 the point p3 lies on.
        /// </summary>
        public static double GetAngleBetween(Point3D p1, Point3D p2, Point3D p3)
        {
            Plane X0YPlane = new Plane(new Point3D(), new Vector3D(0, 0, 1));

            // Project the points onto the XY plane
            var v1 = new Vector2D(X0YPlane.Project(p1), X0YPlane.Project(p2));
            v1.Normalize();
            var v2 = new Vector2D(X0YPlane.Project(p1), X0YPlane.Project(p3));
            v2.Normalize();

            return Vector2D.SignedAngleBetween(v1, v2);
        }

        /// <summary>
        /// curvePoints must hold at least three points, because indexes 0 to 2 are read. The
        /// vertices that get moved are those of the clone, resultMesh.
        /// </summary>
        public static Mesh ModifyFootModel(Mesh meshIn, double amount, List<Point3D> curvePoints)
        {
            Mesh resultMesh = (Mesh)meshIn.Clone();
            int distanceInMm = 50;

            var meshtrio = Wrap.Utilities3D.BuildDMesh(meshIn, 0.8);

            g3.DMesh3 mesh = meshtrio.Item1;

            IEnumerable<int> indices = mesh.BoundaryEdgeIndices();

            var ParticipanceVertices = new List<int>();

            Plane X0YPlane = new Plane(new Point3D(), new Vector3D(0, 0, 1));
            Segment2D currentSegment = new Segment2D(new Point2D(curvePoints[0].X, curvePoints[0].Y), new Point3D(curvePoints[1].X, curvePoints[1].Y));

            foreach (int index in indices)
            {
                Index2i vertexePair = mesh.GetEdgeV(index);

                var vertex1 = mesh.GetVertex(vertexePair[0]);
                var v2 = mesh.GetVertex(vertexePair[1]);

                var angle1 = GetAngleBetween(curvePoints[0], curvePoints[1], new Point3D(vertex1.x, vertex1.y, vertex1.z));
                var angle2 = GetAngleBetween(curvePoints[1], curvePoints[2], new Point3D(vertex1.x, vertex1.y, vertex1.z));

                // An edge is skipped unless its first vertex gives a negative angle against both
                // segment 0→1 and segment 1→2. Only that first vertex is tested, and the second
                // endpoint is kept along with it.
                if (angle1 >= 0 || angle2 >= 0)
                {
                    continue;
                }

                // The Contains checks keep each vertex index once, even when neighbouring boundary
                // edges share it.
                if (!ParticipanceVertices.Contains(vertexePair[0]))
                {
                    ParticipanceVertices.Add(vertexePair[0]);
                }

                if (ParticipanceVertices.Contains(vertexePair[1]))
                {
                    continue;
                }
                ParticipanceVertices.Add(vertexePair[1]);
            }

            var result = ParticipanceVertices.Select(v =>
            {
                var p = mesh.GetVertex(v);

                return new Point3D(p.x, p.y, p.z);
            }).ToList();

            var resultVertices = resultMesh.Vertices;
            for (int i = 0; i < resultVertices.Length; i++)
            {
                Point3D p = resultVertices[i];
                
                // An empty selection, when no boundary vertex passes the side test, counts as out
                // of reach, so the mesh is returned unchanged.
                var distance = result.Select(v => v.DistanceTo(p)).DefaultIfEmpty(distanceInMm).Min();
                if (distance < distanceInMm)
                {
                    if (distance < 1)
                    {
                        distance = 1;
                    }
                    // The weight falls off linearly with distance. At distance 25 it is 1 − 25/50
                    // = 0.5, so Z rises by half of amount. Distances below 1 are clamped first, so
                    // the weight never exceeds 0.98.
                    distance = 1 - (distance / distanceInMm);
                    p.Z += amount * distance;
                }

            }

            return resultMesh;
        }
    }

}
