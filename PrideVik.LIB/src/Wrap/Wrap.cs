/*
 * Wraps a template cloth mesh around a foot scan and writes the result as STL files. FootWrap,
 * marked obsolete, runs a mass-spring simulation. CreateClothModel turns template vertices into
 * Node objects linked to their edge neighbours with rest lengths, a plane through the foot points
 * marks front nodes, and ProcessModel moves nodes under gravity and spring forces until each comes
 * within 0.3 of the scan and is fixed. NewFootWrap instead projects each template node straight
 * down onto the scan, extrapolating along the surface slope where a node misses or lands too low.
 * Both write node positions back into the template mesh by vertex ID before saving and running
 * MeshLab smoothing, so CreateClothModel must fill the node dictionary before ProcessModel runs.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows.Controls;
using PrideVik.LIB.Classes;
using Newtonsoft.Json;
using MoreLinq;
using System.IO;
using PrideVik.LIB;
using Podosat3DCore;
using Podosat3DCore.Enums;
using static PrideVik.LIB.Wrap.NewFootWrap;

namespace PrideVik.LIB.Wrap
{
	public class FootWrap
	{
		/// <summary>
		/// Simulation constants: k is the spring stiffness, m the node mass, dt the time step,
		/// speedLimit the per-axis velocity clamp and numberOfIterations the fixed step count.
		/// </summary>
		double k = 5_000;
		double m = 1;
		double dt = .005;
		double speedLimit = 30;
		int numberOfIterations = 1000;
		/// <summary>
		/// Keyed by template vertex ID, so node.ID is also the index used to write positions back
		/// into the cloth mesh.
		/// </summary>
		Dictionary<int, Node> nodes = new();
		[Obsolete("This class is replaced by NewFootWrap class.")]
		public void CreateFootWrap(Mesh footScanMesh, Mesh templateMesh, List<Point3D> footPoints, string rootPath, bool left)
		{
            // Both foot points get the same +20 in Y, so the direction is just footPoints[0] to
            // footPoints[1]; crossing it with Z gives a horizontal normal, making the plane
            // through footPoints[0] vertical.
            Vector3D v1Dir = new Vector3D(new Point3D(((Point2D)footPoints[0]).X, ((Point2D)footPoints[0]).Y + 20, footPoints[0].Z), new Point3D(((Point2D)footPoints[1]).X, ((Point2D)footPoints[1]).Y + 20, footPoints[1].Z));
            v1Dir.Normalize();
            Vector3D dirVec = Vector3D.Cross(v1Dir, Vector3D.AxisZ);
            Plane plane = new Plane(footPoints[0],dirVec);
            double d = plane.DistanceTo(footPoints[2]);
            // Flips the normal so footPoints[2] lies on the non-negative side; nodes at negative
            // distance, on the far side, become front nodes.
            if (d < 0)
            {
                plane = new Plane(footPoints[0],dirVec*-1);
            }
            // The template is read from a side-named file, for example rootPath +
            // "left_Template.obj".
            DMesh3 clothDMesh = OpenMesh(rootPath + (left ? "left_" : "right_") + "Template.obj");
            CreateClothModel(clothDMesh);
            nodes.Values.AsParallel().ForEach((node) =>
            {
                if (plane.DistanceTo(new Point3D(node.Position.x, node.Position.y, node.Position.z)) < 0)
                {
                    node.isFront = true;
                }
            }
            );
            ProcessModel(footScanMesh, false);
            nodes.Values.ForEach(node => { clothDMesh.SetVertex(node.ID, node.Position); });
            SaveSmoothMesh(clothDMesh, rootPath + "processed.stl");
            // The three MeshLab passes chain through intermediate files, each reading the previous
            // output; only the side-named Final.stl is meant to remain afterwards.
            MeshLabHelper.LaplacianSmoothing(rootPath + "processed.stl", rootPath + "Smoothed.stl");
            MeshLabHelper.LightBoundrySmoothing(rootPath + "Smoothed.stl", rootPath + "LightBoundrySmoothed.stl");
            MeshLabHelper.LaplacianSmoothing(rootPath + "LightBoundrySmoothed.stl", rootPath + (left ? "left_" : "right_") + "Final.stl");
            try
            {
                File.Delete(rootPath + "processed.stl");
                File.Delete(rootPath + "Smoothed.stl");
                File.Delete(rootPath + "LightBoundrySmoothed.stl");
            }
            catch (Exception e)
            {
            }
        }
        public void CreateClothModel(DMesh3 mesh)
        {
            var indexes = mesh.VertexIndices().ToList();
            // Dictionary.Add throws on a duplicate key, so this can run only once per instance.
            indexes.ForEach(vID => {
                nodes.Add(vID, new Node { Position = mesh.GetVertex(vID), ID = vID });
            });

            // Each lambda appends only to its own node's Connections and just reads other nodes.
            // Every edge at the vertex contributes its other endpoint, paired with the rest length
            // measured on the undeformed template.
            nodes.Values.AsParallel().ForAll(node => {
                var neighbourEdges = mesh.VtxEdgesItr(node.ID);
                neighbourEdges.ForEach(eID => {
                    mesh.GetEdgeV(eID).array.ForEach(vID => {
                        if (vID == node.ID)
                            return;

                        node.Connections.Add((nodes[vID], nodes[vID].Position.Distance(node.Position)));
                    });
                });
            });
        }
        public void ProcessModel(Mesh footScan, bool saveInterpolatedPositions = false)
        {
            var (mesh, meshTree) = (Utilities3D.BuildDMesh(footScan, .8));

            IEnumerable<int> edges = mesh.BoundaryEdgeIndices();
            List<int> edgeVertices = new List<int>();
            List<Vector3d> edgeDirections = new List<Vector3d>();
            // Stores one direction per boundary vertex, from the scan vertex nearest a point 6
            // above p0 toward p0. Both endpoints of an edge get the direction computed at its
            // first endpoint, and a vertex keeps the direction from the first boundary edge that
            // lists it.
            foreach (var e in edges)
            {
                var esegment = mesh.GetEdgeV(e);
                var p0 = mesh.GetVertex(esegment[0]);
                var p1 = mesh.GetVertex(esegment[1]);
                var offset = p0 + new Vector3d(0, 0, 6);
                var pOut = mesh.GetVertex(meshTree.FindNearestVertex(offset));
                var dir = p0 - pOut;
                dir.Normalize();
                if (!edgeVertices.Contains(esegment[0]))
                {
                    edgeVertices.Add(esegment[0]);
                    edgeDirections.Add(dir);
                }
                if (!edgeVertices.Contains(esegment[1]))
                {
                    edgeVertices.Add(esegment[1]);
                    edgeDirections.Add(dir);
                }
            }
            // Each iteration first moves nodes with forces from the previous iteration, then
            // recomputes forces; in iteration 0 force and velocity are still zero, so nothing
            // moves until iteration 1.
            for (int i = 0; i < numberOfIterations; i++)
            {
                Console.WriteLine("Iteration " + i.ToString());
                // Shared by all parallel lambdas but only ever set to true, so one front node
                // reaching the scan fixes every front node after this pass.
                bool setAllFrontPoints = false;
                nodes.Values.AsParallel().ForAll((node) =>
                {
                    if (saveInterpolatedPositions)
                    {
                        node.Positions.Add(node.Position);
                    }
                    if (node.isFixed)
                        return;
                    else
                    {
                        var nearestVert = meshTree.FindNearestVertex(node.Position);
                        var d = mesh.GetVertex(nearestVert).DistanceSquared(node.Position);
                        var distanceFromBoundry = 0.3;
                        // Near the scan boundary, the test also samples 80 points stepping 0.4
                        // from the boundary vertex against its stored direction, up to 31.6 away,
                        // so nodes can settle against an extension of the open edge.
                        if (edgeVertices.Contains(nearestVert))
                        {
                            var v = edgeDirections[edgeVertices.IndexOf(nearestVert)];
                            for (int j = 0; j < 80; j++)
                            {
                                var tmp = (mesh.GetVertex(nearestVert) - v * (j * 0.4)).DistanceSquared(node.Position);
                                if (tmp < d)
                                {
                                    d = tmp;
                                }
                            }
                        }
                        // Nodes farther than 0.3 (compared squared, 0.09) keep moving by explicit
                        // Euler, each velocity component clamped to ±speedLimit. Example: a net
                        // force of 500 adds 500 / 1 * 0.005 = 2.5 to velocity per step.
                        if (d > distanceFromBoundry * distanceFromBoundry)
                        {
                            node.VelocityVector += (node.ForceVector / m) * dt;
                            node.VelocityVector.x = Math.Min(Math.Max(node.VelocityVector.x, -speedLimit), speedLimit);
                            node.VelocityVector.y = Math.Min(Math.Max(node.VelocityVector.y, -speedLimit), speedLimit);
                            node.VelocityVector.z = Math.Min(Math.Max(node.VelocityVector.z, -speedLimit), speedLimit);
                            node.Position += node.VelocityVector * dt;
                        }
                        else
                        {
                            // A node within 0.3 is fixed for good; fixed nodes skip both
                            // integration and force updates.
                            if (node.isFront)
                            {
                                setAllFrontPoints = true;
                            }
                            node.isFixed = true;
                        }
                    }
                }
                );



                if (setAllFrontPoints)
                {
                    nodes.Values.AsParallel().ForAll(node =>
                    {
                        if (node.isFront)
                        {
                            node.isFixed = true;
                        }
                    }
                    );
                }
                // Force is gravity plus a Hooke spring to each neighbour. Example: a neighbour at
                // 2.1 with rest length 2.0 gives (2.1 - 2.0) * 5000 = 500 pulling toward it; a
                // compressed spring gives a negative value and pushes away.
                nodes.Values.AsParallel().ForAll((node) =>
                {
                    if (node.isFixed)
                        return;
                    node.ForceVector = new Vector3d(0, 0, -9.81 * m);
                    node.Connections.ForEach(connection =>
                    {
                        var p = connection.Item1.Position;
                        var d1 = connection.Item2;
                        var d2 = (p.Distance(node.Position) - d1) * k;
                        var dir = p - node.Position;
                        dir.Normalize();
                        node.ForceVector += dir * d2;
                    }

                    );
                }
                    );
            }

        }
        /// <summary>
        /// StandardMeshWriter picks the format from the path's extension, here as binary STL, and
        /// the written file is then handed to Utilities3D.SmoothFile.
        /// </summary>
        public static void SaveSmoothMesh(DMesh3 mesh, string path)
        {
            var opt = new WriteOptions();
            opt.bWriteBinary = true;
            using (var writer = new StandardMeshWriter())
            {
                var writer2 = new STLWriter();
                var outMeshes = new List<WriteMesh>();
                var wm = new WriteMesh(mesh) { Name = "" };
                outMeshes.Add(wm);
                writer.Write(path, outMeshes, opt);
            }
            Utilities3D.SmoothFile(path);
        }
        /// <summary>
        /// Returns the first mesh read; Meshes[0] throws if the reader produced none.
        /// </summary>
        public static DMesh3 OpenMesh(string path)
        {
            ReadOptions readOptions = new ReadOptions();
            WriteOptions wo;
            wo.bWriteBinary = true;
            var builder = new DMesh3Builder();
            StandardMeshReader.ReadFile(path, readOptions, builder);
            var result = builder.Meshes[0];
            return result;
        }
    }
    /// <summary>
    /// One cloth vertex: its current Position, the simulation state FootWrap uses and the border
    /// distance NewFootWrap computes.
    /// </summary>
    public class Node
    {
        public int ID;
        public Vector3d Position;
        public double k;
        /// <summary>
        /// Filled once per iteration only when FootWrap.ProcessModel runs with
        /// saveInterpolatedPositions.
        /// </summary>
        public List<Vector3d> Positions = new List<Vector3d>();
        public Vector3d ForceVector = new Vector3d();
        public Vector3d VelocityVector = new Vector3d();

        public bool isFront = false;
        public bool isFixed = false;
        public bool isBorder = false;
        public Point3D vertex = null;
        public bool FoundProjection = false;
        /// <summary>
        /// int.MaxValue means no path to a boundary vertex has been found yet; boundary vertices
        /// start at 0.
        /// </summary>
        public int distanceFromBorder = int.MaxValue;

        /// <summary>
        /// Each entry pairs a neighbour with the edge's rest length on the template.
        /// </summary>
        public List<(Node, double)> Connections = new List<(Node, double)>();
    }
    /// <summary>
    /// Nodes are dropped onto the scan rather than simulated; of WrapAlgorithmParameters this class
    /// reads only FootSide and maxInsoleHeight.
    /// </summary>
    public class NewFootWrap
    {
        Dictionary<int, Node> nodes = new();
        /// <summary>
        /// Set by CreateClothModel to the largest hop count from the template boundary and only
        /// printed in this class.
        /// </summary>
        int maxDistanceFromBorder = 0;
        public void CreateFootWrap(Mesh footScanMesh, Mesh templateMesh, List<Point3D> footPoints, string rootPath, bool left, WrapAlgorithmParameters parameters)
        {
            // Same vertical dividing plane as FootWrap, built directly from footPoints[0] to
            // footPoints[1], with footPoints[2] on the non-negative side.
            Vector3D v1Dir = new Vector3D(footPoints[0], footPoints[1]) ;
            v1Dir.Normalize();
            Vector3D dirVec = Vector3D.Cross(v1Dir, Vector3D.AxisZ);
            Plane plane = new Plane(footPoints[0], dirVec);
            double d = plane.DistanceTo(footPoints[2]);
            if (d < 0)
            {
                plane = new Plane(footPoints[0], dirVec * -1);
            }
            var (clothDMesh, tree) = Utilities3D.BuildDMesh(templateMesh, 4);

            CreateClothModel(clothDMesh);
            // Front nodes are lowered to at most the lowest foot point's Z and fixed; ProcessModel
            // returns early for them, so they keep this position.
            nodes.Values.AsParallel().ForAll((node) =>
            {
                if (plane.DistanceTo(new Point3D(node.Position.x, node.Position.y, node.Position.z)) < 0)
                {
                    node.isFront = true;
                    node.Position = new Vector3d(node.Position.x, node.Position.y, Math.Min(node.Position.z, footPoints.Min(p => p.Z)));
                    node.isFixed = true;
                }
            }
            );
            // This writes into the caller's parameters object, so its FootSide reflects the latest
            // call.
            if (left) parameters.FootSide = FootSide.Left;
            else parameters.FootSide = FootSide.Right;
            ProcessModel(footScanMesh, parameters, false);
            nodes.Values.ForEach(node => { clothDMesh.SetVertex(node.ID, node.Position); });
            // processed.stl is the smoothing input and stays under rootPath; the result goes to
            // the side-named Final.stl.
            SaveSmoothMesh(clothDMesh, rootPath + "processed.stl");
            MeshLabHelper.LaplacianSmoothing(rootPath + "processed.stl", rootPath + (left ? "left_" : "right_") + "Final.stl");
        }
        public void CreateClothModel(DMesh3 mesh)
        {
            var indexes = mesh.VertexIndices().ToList();

            IEnumerable<int> edges = mesh.BoundaryEdgeIndices();
            List<int> edgeVertices = new List<int>();
            foreach (var e in edges)
            {
                var esegment = mesh.GetEdgeV(e);
                if (!edgeVertices.Contains(esegment[0]))
                {
                    edgeVertices.Add(esegment[0]);
                }
                if (!edgeVertices.Contains(esegment[1]))
                {
                    edgeVertices.Add(esegment[1]);
                }
            }

            indexes.ForEach(vID => {
                var node = new Node { Position = mesh.GetVertex(vID), ID = vID, isBorder = edgeVertices.Contains(vID) };
                if (node.isBorder)
                {
                    node.distanceFromBorder = 0;
                }
                nodes.Add(vID, node);
            });

            nodes.Values.AsParallel().ForAll(node => {
                var neighbourEdges = mesh.VtxEdgesItr(node.ID);
                neighbourEdges.ForEach(eID => {
                    mesh.GetEdgeV(eID).array.ForEach(vID => {
                        if (vID == node.ID)
                            return;

                        node.Connections.Add((nodes[vID], nodes[vID].Position.Distance(node.Position)));
                    });
                });
            });
            // Relaxes hop counts from the boundary: a node takes one more than its smallest
            // neighbour value when that value is smaller than its own. Updates happen in place in
            // dictionary order, so one pass can spread several hops, and 300 passes reach every
            // node within 300 hops. Example: a neighbour at 2 turns a node at int.MaxValue into 3.
            // Min throws for a node with no connections.
            for (int i = 0; i < 300; i++)
            {
                nodes.ForEach(node =>
                {
                    var distance = node.Value.Connections.Min(n => n.Item1.distanceFromBorder);
                    if (distance != int.MaxValue && distance < node.Value.distanceFromBorder)
                    {
                        node.Value.distanceFromBorder = distance + 1;
                        maxDistanceFromBorder = Math.Max(maxDistanceFromBorder, distance + 1);
                    }
                });
            }
            // Recomputed over all nodes, so it is int.MaxValue if any node never reached the
            // boundary, as on a template without open edges.
            maxDistanceFromBorder = nodes.Max(node => node.Value.distanceFromBorder);

            Console.WriteLine("Max distance: " + maxDistanceFromBorder);
        }
        public void ProcessModel(Mesh footScan, WrapAlgorithmParameters parameters, bool saveInterpolatedPositions = false)
        {
            var (mesh, meshTree) = (Utilities3D.BuildDMesh(footScan, 1));
            int curvatureOffset = 3;
            var scanCenter = new Vector3d();
            mesh.Vertices().ForEach(p =>
            {
                scanCenter += p;
            });
            scanCenter /= mesh.Vertices().Count();

            var maxY = mesh.Vertices().Max(p => p.y);
            var minY = mesh.Vertices().Min(p => p.y);

            // centerSegment runs along Y at the vertex average's x and z = 0, from 90% to 10% of
            // the Y span. Example: Y from 0 to 250 gives endpoints y = 225 and y = 25.
            Segment3d centerSegment = new Segment3d(new(scanCenter.x, minY+(maxY-minY)*.9,0), new(scanCenter.x, maxY - (maxY - minY) * .9, 0));
            nodes.Values.AsParallel().ForAll((node) =>
            {
                if (node.isFront)
                    return;

                // dirVec points from the centre line out to the node; with the segment at z = 0 it
                // also carries the node's height, and subtracting it steps inward.
                var nearestPoint = centerSegment.NearestPoint(node.Position);
                var dirVec = node.Position - nearestPoint;
                dirVec.Normalize();

                var offsetDir = node.Position - scanCenter;
                // Atan2(x, y) measures from +Y toward +X. For the left foot isMultipleHit covers
                // the -X side except within 27 degrees of -Y, and the right foot mirrors this on
                // +X; these nodes skip the height clamps below.
                var offsetDirAngle = Math.Atan2(offsetDir.x, offsetDir.y);

                bool isMultipleHit = false;

                if (parameters.FootSide == FootSide.Left)
                {
                    isMultipleHit = offsetDirAngle < 0 && offsetDirAngle > (-153 * Math.PI) / 180;
				}
				else if (parameters.FootSide == FootSide.Right)
                {
					isMultipleHit = offsetDirAngle > 0 && offsetDirAngle < (153 * Math.PI) / 180;
				}

                // Casts straight down up to 1000; the hit triangle's centroid, not the exact hit
                // point, becomes the projected position.
                var nHit = meshTree.FindNearestHitTriangle(new Ray3d(node.Position, new Vector3d(0, 0, -1)), 1000);
                if (nHit > -1)
                {

                    var triCentroid = mesh.GetTriCentroid(nHit);
                    // A landing point below -maxInsoleHeight takes its slope from a second ray 3
                    // inward and slides along that line to z = -maxInsoleHeight. Example:
                    // maxInsoleHeight 14, centroid z -20, dir.z -0.5: reqH = 6, reqMul = -12, so z
                    // becomes -20 + 6 = -14.
                    if (triCentroid.z < -parameters.maxInsoleHeight && !isMultipleHit)
                    {
                        Vector3d anotherProject;
                        anotherProject = new Vector3d();


                        var curvePoint = node.Position - (dirVec * (double)curvatureOffset);
                        nHit = meshTree.FindNearestHitTriangle(new Ray3d(curvePoint, new Vector3d(0, 0, -1)), 1000);
                        if (nHit > -1)
                        {
                        anotherProject = mesh.GetTriCentroid(nHit);

                        var dir = triCentroid - anotherProject;
                        dir.Normalize();

                        var org = new Vector2d(node.Position.x, node.Position.y);
                        var target = new Vector2d(triCentroid.x, triCentroid.y);
                        var diff = org.Distance(target);
                        Vector3d temp = triCentroid + dir * diff;

                        var reqH = -parameters.maxInsoleHeight - triCentroid.z;
                        var reqMul = reqH / dir.z;
                        triCentroid += dir * reqMul;
                        }
                    }

                    // The centroid is used whether or not the second ray hit, clamped only if it
                    // did.
                    node.Position = triCentroid;
                    node.FoundProjection = true;
                    node.isFixed = true;
                }
                else
                {
                    int nHit2 = int.MaxValue;
                    var anotherProject = new Vector3d();
                    var compare = new Vector3d();

                    // The node missed the scan, so this steps inward in 0.5 mm increments, up to
                    // 50 mm, until a downward ray hits. It then takes a second hit a further
                    // curvatureOffset inward to estimate the surface slope. If every step misses,
                    // the node keeps its position.
                    for (double i = .5; i < 50; i += .5)
                    {
                        var curvePoint = node.Position - (dirVec * (double)i);
                        nHit2 = meshTree.FindNearestHitTriangle(new Ray3d(curvePoint, new Vector3d(0, 0, -1)), 1000);
                        if (nHit2 == -1) continue;
                        anotherProject = mesh.GetTriCentroid(nHit2);
                        curvePoint = node.Position - (dirVec * ((double)i + curvatureOffset));
                        nHit2 = meshTree.FindNearestHitTriangle(new Ray3d(curvePoint, new Vector3d(0, 0, -1)), 1000);
                        // If this second ray misses, the search moves on to the next step.
                        if (nHit2 == -1) continue;
                        compare = mesh.GetTriCentroid(nHit2);
                        break;
                    }
                    if (nHit2 == -1) return;

                    // normalVec runs outward along the surface from the farther inward hit to the
                    // nearer one, and head extends from the nearer hit by the node's horizontal
                    // distance to it, continuing the scan's slope out to the node.
                    var normalVec = anotherProject - compare;
                    normalVec.Normalize();
                    var normalVecProject = new Vector2d(node.Position.x, node.Position.y);
                    var curveNormalProject = new Vector2d(anotherProject.x, anotherProject.y);
                    var diff2 = normalVecProject.Distance(curveNormalProject);
                    var head = anotherProject + normalVec * diff2;
                    // A head below -maxInsoleHeight is first pulled back to half the extension; if
                    // still too low and outside the isMultipleHit sector, it moves along normalVec
                    // to exactly z = -maxInsoleHeight, as in the hit branch.
                    if (head.z < -parameters.maxInsoleHeight)
                    {
                        head = anotherProject + (normalVec * diff2 * 0.5);
                    }
                    if (head.z < -parameters.maxInsoleHeight && !isMultipleHit)
                    {
                        var reqH = -parameters.maxInsoleHeight - anotherProject.z;
                        var reqMul = reqH / normalVec.z;
                        head = anotherProject + normalVec * reqMul;

                    }
                    // Unlike the hit branch, isFixed is left unchanged here.
                    node.Position = head;
                    node.FoundProjection = true;
                }

            }
                );
        }
        /// <summary>
        /// Same path as FootWrap.SaveSmoothMesh: binary STL chosen by extension, then
        /// Utilities3D.SmoothFile on the written file.
        /// </summary>
        public static void SaveSmoothMesh(DMesh3 mesh, string path)
        {
            var opt = new WriteOptions();
            opt.bWriteBinary = true;
            using (var writer = new StandardMeshWriter())
            {
                var writer2 = new STLWriter();
                var outMeshes = new List<WriteMesh>();
                var wm = new WriteMesh(mesh) { Name = "" };
                outMeshes.Add(wm);
                writer.Write(path, outMeshes, opt);
            }
            Utilities3D.SmoothFile(path);
        }
    }
    /// <summary>
    /// maxInsoleHeight sets the lowest z, as -maxInsoleHeight, that projected nodes are clamped to
    /// outside the isMultipleHit sector.
    /// </summary>
    public class WrapAlgorithmParameters
    {
        public int numberOfIterations = 1000;
        public double k = 2_000;
        public double m = 1;
        public double dt = .004;
        public double speedLimit = 10;

        public double collisionSpeedLimit = 4;

        public int maxInsoleHeight = 14;


        /// <summary>
        /// Overwritten by NewFootWrap.CreateFootWrap from its left argument before ProcessModel
        /// reads it.
        /// </summary>
        public FootSide FootSide = FootSide.Left;
    }
}
