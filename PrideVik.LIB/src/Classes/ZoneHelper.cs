/*
 * Finds landmark points on a mesh by sampling thin horizontal bands of vertices, and uses them to
 * rotate and shift one mesh onto another. CreateClothModel fills the static nodes dictionary with
 * a vertex graph built from a g3 DMesh3. GetBorderPoints, GetBoundaryPoints and MovePoints each
 * rebuild that graph before reading it, so every call replaces the previous contents. Border
 * points become marker spheres in the scene, and MovePoints drags nearby border vertices of the
 * base mesh after a marker is moved. The remaining methods are nearest-point queries through
 * CustomPoint and two ways to turn a border loop into a solid.
 */
using PrideVik.LIB.Wrap;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using g3;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideVik.LIB.Classes;

public static class ZoneHelper
{
    /// <summary>
    /// Picks a point on the scanned mesh at 10/70 of the bounding-box height; with a 280 mm box
    /// height the level is 40 above the box bottom. The result is the first vertex in a ±2 band around that level whose
    /// X is within ±2 of the band's mid X, else the band vertex nearest that X. Max/Min
    /// throw if the band holds no vertices at all.
    /// </summary>
    public static Point3D GetHeelCenter(Mesh mesh)
    {
        double boxHeight = mesh.BoxMax.Y - mesh.BoxMin.Y;

        double heelLevel = mesh.BoxMin.Y + boxHeight * (10.0 / 70.0);

        List<Point3D> heelVertices = mesh.Vertices.Where(ro => ro.Y >= heelLevel - 2 && ro.Y <= heelLevel + 2).ToList();

        double xCenter = (heelVertices.Max(ro => ro.X) + heelVertices.Min(ro => ro.X)) / 2;

        var heelCenter = heelVertices.Where(ro => ro.X >= xCenter - 2 && ro.X <= xCenter + 2).FirstOrDefault()
            ?? heelVertices.OrderBy(ro => Math.Abs(ro.X - xCenter)).First();

        return heelCenter;
    }

    /// <summary>
    /// Same search as GetHeelCenter but at 42.5/70 of the box height, so a 280 box gives level 170 above the box bottom.
    /// It also throws on an empty band.
    /// </summary>
    public static Point3D GetFrontFootCenter(Mesh mesh)
    {
        double boxHeight = mesh.BoxMax.Y - mesh.BoxMin.Y;

        double frontCenterLevel = mesh.BoxMin.Y + boxHeight * (42.5 / 70.0);

        List<Point3D> frontCenterVertices = mesh.Vertices.Where(ro => ro.Y >= frontCenterLevel - 2 && ro.Y <= frontCenterLevel + 2).ToList();

        double xCenter = (frontCenterVertices.Max(ro => ro.X) + frontCenterVertices.Min(ro => ro.X)) / 2;

        var frontCenter = frontCenterVertices.Where(ro => ro.X >= xCenter - 2 && ro.X <= xCenter + 2).FirstOrDefault()
            ?? frontCenterVertices.OrderBy(ro => Math.Abs(ro.X - xCenter)).First();

        return frontCenter;
    }

    /// <summary>
    /// Fits the sole to the foot in the XY plane: it builds a heel-to-front axis on each mesh,
    /// draws both axes as lines, turns the sole by the angle between them, then translates it. The
    /// foot mesh is never changed.
    /// </summary>
    public static void SuperPositionTwoEntities(Mesh foot, Mesh sole, devDept.Eyeshot.Model scene, bool left)
    {
        Point3D heelCenterOfFoot = GetHeelCenter(foot);
        Point3D frontCenterOfFoot = GetFrontFootCenter(foot);
        Point3D heelCenterOfSole = GetHeelCenter(sole);
        Point3D frontCenterOfSole = GetFrontFootCenter(sole);

        Vector2D vectorFoot = new Vector2D(heelCenterOfFoot, frontCenterOfFoot);
        Vector2D vectorSole = new Vector2D(heelCenterOfSole, frontCenterOfSole);

        var dotProduct = vectorFoot.X * vectorSole.X + vectorFoot.Y * vectorSole.Y;
        var det = vectorFoot.X * vectorSole.Y - vectorSole.X * vectorFoot.Y;

        // atan2(cross, dot) gives the signed angle from the foot axis to the sole axis, in the
        // range -180..180. For a foot axis (0,100) and a sole axis (10,100): dot = 10000 and cross
        // = -1000, so the angle is about -5.71°. Rotating by its negative turns the sole axis from
        // 84.29° to 90°, which lines it up with the foot.
        double angleInDegrees = Math.Atan2(det, dotProduct) * 180 / Math.PI;

        Line line = new Line(heelCenterOfFoot, frontCenterOfFoot);
        line.Color = System.Drawing.Color.Red;
        line.ColorMethod = colorMethodType.byLayer;
        scene.Entities.Add(line);

        Line line2 = new Line(heelCenterOfSole, frontCenterOfSole);
        line2.Color = System.Drawing.Color.Red;
        line2.ColorMethod = colorMethodType.byLayer;
        scene.Entities.Add(line2);

        // The rotation axis is the Z direction through the world origin, not a point on the sole,
        // so the sole also moves in XY. The translation below is what brings it back over the
        // foot.
        sole.Rotate(-Utility.DegToRad(angleInDegrees), Plane.XY.AxisZ);

        var footBottom = foot.BoxMin.Y;
        var soleBottom = sole.BoxMin.Y;

        var xFoot = foot.Vertices.Where(ro => ro.Y <= footBottom + 3).Select(ro => ro.X).FirstOrDefault();
        var xSole = sole.Vertices.Where(ro => ro.Y <= soleBottom + 3).Select(ro => ro.X).FirstOrDefault();

        var offset = left == true ? 3 : -3;
        // The X shift uses the sole heel centre found before the rotation; it is a vertex of the
        // sole, so the rotation has already moved it. Y lines up the two box bottoms and adds 5,
        // and Z lifts the sole by a fixed 4.
        sole.Translate(heelCenterOfFoot.X - heelCenterOfSole.X, footBottom - soleBottom + 5, 4);
    }

    /// <summary>
    /// Converts the entity to a DMesh3 and rebuilds the shared graph. It returns a new Point3D for
    /// every node touched by a boundary edge, in the order the dictionary enumerates them.
    /// </summary>
    internal static List<Point3D> GetBorderPoints(Entity entity)
    {
        List<Point3D> points = new List<Point3D>();

        var wrapMesh = Utilities3D.BuildDMesh(entity as Mesh);
        var mesh = wrapMesh.Item1;
        CreateClothModel(mesh);

        var borderNodes = nodes.Where(ro => ro.Value.isBorder).ToList();
        foreach (var item in borderNodes)
        {
            points.Add(new Point3D(item.Value.vertex.X, item.Value.vertex.Y, item.Value.vertex.Z));
        }

        return points;
    }

    /// <summary>
    /// Same as GetBorderPoints, but the points are returned as WPF Media3D points.
    /// </summary>
    public static System.Collections.Generic.List<System.Windows.Media.Media3D.Point3D> GetBoundaryPoints(Mesh entity)
    {
        List<System.Windows.Media.Media3D.Point3D> points = new List<System.Windows.Media.Media3D.Point3D>();

        var wrapMesh = Utilities3D.BuildDMesh(entity as Mesh);
        var mesh = wrapMesh.Item1;
        CreateClothModel(mesh);

        var borderNodes = nodes.Where(ro => ro.Value.isBorder).ToList();
        foreach (var item in borderNodes)
        {
            points.Add(new System.Windows.Media.Media3D.Point3D(item.Value.vertex.X, item.Value.vertex.Y, item.Value.vertex.Z));
        }

        return points;
    }

    /// <summary>
    /// Marks the border with radius-1 spheres after clearing earlier manipulation entities. Border
    /// points are split at the box mid X (a point exactly at the middle goes right), and each side
    /// is sorted by Y. Only every second point gets a sphere, and the running counter carries on
    /// from the left list into the right list. With 5 left points, left indices 0, 2 and 4 are
    /// marked; the right list then starts at 5, so its second, fourth and later even-counter points
    /// are marked. Each sphere keeps its border point in EntityData, which MovePoints matches by
    /// exact coordinates.
    /// </summary>
    public static void AddBorderLinePoint(Entity ent, devDept.Eyeshot.Model scene)
    {
        ModelCleaner.ClearManipulationEntities(scene);
        var groupInt = 0;
        var midPoint = (ent.BoxMax.X + ent.BoxMin.X) / 2;
        var borderPoints = GetBorderPoints(ent);
        var leftPoints = borderPoints.Where(ro => ro.X < midPoint).OrderBy(ro => ro.Y).ToList();
        var rightPoints = borderPoints.Where(ro => ro.X >= midPoint).OrderBy(ro => ro.Y).ToList();
        foreach (var item in leftPoints)
        {
            if (groupInt % 2 == 0)
            {
                Mesh line = Mesh.CreateSphere(1, 40, 40, Mesh.natureType.RichSmooth);
                line.EntityData = item;
                line.Translate(item.X, item.Y, item.Z);
                line.Color = System.Drawing.Color.Violet;
                line.ColorMethod = colorMethodType.byLayer;
                line.GroupIndex = groupInt;
                scene.Entities.Add(line);
            }
            groupInt += 1;
        }

        foreach (var item in rightPoints)
        {
            if (groupInt % 2 == 0)
            {
                Mesh line = Mesh.CreateSphere(1, 40, 40, Mesh.natureType.RichSmooth);
                line.EntityData = item;
                line.Translate(item.X, item.Y, item.Z);
                line.Color = System.Drawing.Color.Violet;
                line.ColorMethod = colorMethodType.byLayer;
                line.GroupIndex = groupInt;
                scene.Entities.Add(line);
            }
            groupInt += 1;
        }

        scene.Entities.Regen();
        scene.Invalidate();
    }

    /// <summary>
    /// Called after the marker movedEntity has been dragged. Its area centroid is taken as the new
    /// location of the vertex stored in its EntityData, and nearby border vertices of baseEnt
    /// follow with a smooth falloff. The affected markers are moved by the same amount.
    /// </summary>
    internal static void MovePoints(Entity movedEntity, Entity baseEnt, List<Entity> movePoints)
    {
        var mesh = baseEnt as Mesh;

        var midPoint = (baseEnt.BoxMax.X + baseEnt.BoxMin.X) / 2;
        var area = (movedEntity as Mesh).GetArea(out var centroid);

        // The vertex is found by exact coordinate equality, and First throws if the marker's
        // stored point no longer matches any vertex.
        var refPoint = baseEnt.Vertices.First(ro => ro.X == (movedEntity.EntityData as Point3D).X && ro.Y == (movedEntity.EntityData as Point3D).Y && ro.Z == (movedEntity.EntityData as Point3D).Z);
        var refX = refPoint.X;
        var refY = refPoint.Y;
        var refZ = refPoint.Z;


        var wrapMesh = Utilities3D.BuildDMesh(mesh as Mesh);
        var dMesh = wrapMesh.Item1;
        CreateClothModel(dMesh);

        var borderNodes = nodes.Where(ro => ro.Value.isBorder).Select(ro => ro.Value.vertex).ToList();

        CustomPoint c = CustomPoint.FromPoint3D(refPoint);

        // The displacement runs from the old vertex to the marker's new centroid.
        var vecX = centroid.X - refX;
        var vecY = centroid.Y - refY;
        var vecZ = centroid.Z - refZ;

        // The neighbourhood radius is five times the largest absolute displacement component, cut
        // to five characters and converted to an int. For example, 2.345678 becomes "2.345", then
        // 2, then a radius of 10. Both '.' and ',' are swapped for the current culture's decimal
        // separator so that the parse reads the fraction.
        var veclenght = Math.Max(Math.Abs(vecX), Math.Abs(vecY));
        var maxVector = Math.Max(veclenght, Math.Abs(vecZ));
        var val = maxVector.ToString();
        if (val.Length > 5) val = val.Substring(0, 5);
        int val2 = Convert.ToInt32(Convert.ToDouble((val.Replace(".", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            .Replace(",", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
        int val3 = val2 * 5;
        var nearestPoints = c.GetNearesPoints(borderNodes, val3);
        // With no neighbours the method returns before anything is changed, including the marker's
        // EntityData.
        if (nearestPoints.Count == 0) return;

        // These largest offsets normalise the falloff, so the neighbour farthest from the
        // reference along an axis gets zero shift on the paired axis.
        var maxX = nearestPoints.Max(ro => Math.Abs(ro.X - refX));

        var maxY = nearestPoints.Max(ro => Math.Abs(ro.Y - refY));

        var maxZ = nearestPoints.Max(ro => ro.Distance);

        foreach (var item in nearestPoints)
        {
            var vertice = baseEnt.Vertices.Where(ro => ro.X == item.X && ro.Y == item.Y && ro.Z == item.Z).FirstOrDefault();
            // Point3D is a reference type, so the changes below move the mesh vertex in place.
            // This copy keeps the old position so the marker's shift can be worked out.
            var oldPoint = new Point3D(vertice.X, vertice.Y, vertice.Z);

            var ent = movePoints.Where(ro => (ro.EntityData as Point3D).X == item.X && (ro.EntityData as Point3D).Y == item.Y && (ro.EntityData as Point3D).Z == item.Z).FirstOrDefault();

            var difY = Math.Abs(refY - item.Y);
            var difX = Math.Abs(refX - item.X);


            // The X shift fades with Y distance as vecX·(1 − difY²/maxY²). For example, vecX 4,
            // maxY 10 and difY 5 give 4·(1 − 25/100) = 3. Y fades with X distance in the same way,
            // and Z fades with the neighbour's Distance.
            vertice.X += vecX - (vecX * (difY * difY) / (maxY * maxY));
            var calc = vecY - (vecY * (difX * difX) / (maxX * maxX));
            if (Math.Abs(calc) > Math.Abs(vecY)) calc = 0;
            vertice.Y += calc;

            vertice.Z += vecZ - (vecZ * (item.Distance * item.Distance) / (maxZ * maxZ));

            var diff = Vector3D.Subtract(vertice, oldPoint);

            if (ent != null)
            {
                ent.Translate(diff);
                // Pointing EntityData at the moved vertex keeps the exact-equality lookups working
                // for the next drag.
                ent.EntityData = vertice;
            }
        }

        // The reference vertex is snapped exactly onto the centroid. The marker then points at it,
        // so the next drag starts from there.
        refPoint.X = centroid.X;
        refPoint.Y = centroid.Y;
        refPoint.Z = centroid.Z;

        movedEntity.EntityData = refPoint;
    }

    /// <summary>
    /// Holds the vertex graph keyed by g3 vertex ID. It is shared by every method in this class,
    /// and each CreateClothModel call clears and refills it.
    /// </summary>
    private static Dictionary<int, Node> nodes = new Dictionary<int, Node>();
    private static List<Point3D> borderPoints = new List<Point3D>();

    /// <summary>
    /// Builds the graph in two passes. The first pass creates a node for every vertex ID, so that
    /// nodes[vID] lookups in the second pass always find the neighbour. The second pass, run in
    /// parallel, records each edge neighbour with its distance. It flags a node as border, and
    /// stores a Point3D copy of its position, when any edge touching it is a boundary edge. Each
    /// worker writes only to the node it is processing.
    /// </summary>
    public static void CreateClothModel(DMesh3 mesh)
    {
        nodes.Clear();
        var vtxs = mesh.VertexIndices().ToList();
        vtxs.ForEach(vID =>
        {
            nodes.Add(vID,
                new Node()
                {
                    Position = mesh.GetVertex(vID),
                    ID = vID
                });
        });

        nodes.Values.AsParallel().ForAll(node =>
        {
            var vertexEdges = mesh.VtxEdgesItr(node.ID);
            vertexEdges.ForEach(eID =>
            {
                mesh.GetEdgeV(eID).array.ForEach(vID =>
                {
                    if (vID != node.ID)
                    {
                        node.Connections.Add((nodes[vID], nodes[vID].Position.Distance(node.Position)));



                        if (mesh.IsBoundaryEdge(eID))
                        {
                            node.isBorder = true;
                            node.vertex = new Point3D(node.Position.x, node.Position.y, node.Position.z);
                        }
                    }
                });
            });
        });
    }

    /// <summary>
    /// Scales entToMove in X and Y by the ratio of the two box sizes, leaving Z unchanged. A
    /// reference box of 100×300 against a box of 50×150 gives factors of 2 and 2. It then turns
    /// entToMove about Z through its own BoxMin by the signed angle between the two XY box
    /// diagonals. A zero width or height in entToMove makes the factor infinite.
    /// </summary>
    public static void MakeMatchTwoEntities(devDept.Eyeshot.Model model, Entity entRef, Entity entToMove)
    {
        double height = (entRef.BoxMax.Y - entRef.BoxMin.Y) / (entToMove.BoxMax.Y - entToMove.BoxMin.Y);
        double width = (entRef.BoxMax.X - entRef.BoxMin.X) / (entToMove.BoxMax.X - entToMove.BoxMin.X);
        entToMove.Scale(width, height, 1);

        var vecRef = new Vector2D(entRef.BoxMin, entRef.BoxMax);
        var vecToMove = new Vector2D(entToMove.BoxMin, entToMove.BoxMax);

        var dotProduct = vecToMove.X * vecRef.X + vecToMove.Y * vecRef.Y;
        var det = vecToMove.X * vecRef.Y - vecRef.X * vecToMove.Y;

        var angle = Math.Atan2(det, dotProduct) * 180 / Math.PI;

        entToMove.Rotate(-Utility.DegToRad(angle), Plane.XY.AxisZ, entToMove.BoxMin);

        model.Entities.Regen();
        model.Invalidate();
    }

    /// <summary>
    /// Candidates with a DistanceToOrigin of zero, such as a copy of the query point, are left out.
    /// Min throws if no candidate is left, and First returns the earliest point with that smallest
    /// distance.
    /// </summary>
    public static Point3D GetNearestPoint(Point3D point, List<Point3D> points)
    {
        var customPoints = points.Select(ro => { return new CustomPoint(ro.X, ro.Y, ro.Z, point); }).ToList();
        var minDistance = customPoints.Where(ro => ro.DistanceToOrigin > 0).Min(ro => ro.DistanceToOrigin);
        var nearestPoint = customPoints.First(ro => ro.DistanceToOrigin == minDistance);
        var p3d = nearestPoint.ToPoint3D();
        return p3d;
    }

    /// <summary>
    /// Points equal to any of the three references are dropped first. Each distance is then
    /// computed by CustomPoint against all three references.
    /// </summary>
    public static Point3D GetNearestPoint(Point3D p1, Point3D p2, Point3D p3, List<Point3D> points)
    {
        var customPoints = points.Where(ro => ro != p1 && ro != p2 && ro != p3).Select(ro => { return new CustomPoint(ro.X, ro.Y, ro.Z, p1, p2, p3); }).ToList();
        var minDistance = customPoints.Where(ro => ro.DistanceToOrigin > 0).Min(ro => ro.DistanceToOrigin);
        var nearestPoint = customPoints.First(ro => ro.DistanceToOrigin == minDistance);
        var p3d = nearestPoint.ToPoint3D();
        return p3d;
    }

    /// <summary>
    /// When excludeRefPoint is false, a candidate with zero distance can also be returned.
    /// </summary>
    public static Point3D GetNearestPoint(Point3D p1, Point3D p2, List<Point3D> points, bool excludeRefPoint = true)
    {
        var customPoints = points.Where(ro => ro != p1 && ro != p2).Select(ro => { return new CustomPoint(ro.X, ro.Y, ro.Z, p1, p2); }).ToList();
        double minDistance = 0;
        if (excludeRefPoint)
            minDistance = customPoints.Where(ro => ro.DistanceToOrigin > 0).Min(ro => ro.DistanceToOrigin);
        else
            minDistance = customPoints.Min(ro => ro.DistanceToOrigin);
        var nearestPoint = customPoints.First(ro => ro.DistanceToOrigin == minDistance);
        var p3d = nearestPoint.ToPoint3D();
        Console.Write(p3d == p1);
        Console.Write(p3d == p2);
        return p3d;
    }
    public static Point3D GetNearestPointXYPlane(Point3D point, List<Point3D> points)
    {
        var customPoints = points.Select(ro => { return new CustomPoint(ro.X, ro.Y, ro.Z, point); }).ToList();
        // The filter uses the XY distance but the minimum uses the full distance. As a result,
        // points sitting directly above or below the query are never chosen.
        var minDistance = customPoints.Where(ro => ro.DistanceToOriginXYPlane > 0).Min(ro => ro.DistanceToOrigin);
        var nearestPoint = customPoints.First(ro => ro.DistanceToOrigin == minDistance);
        var p3d = nearestPoint.ToPoint3D();
        return p3d;
    }

    public static Point3D[] GetNearestPoints(Point3D point, List<Point3D> points, int count)
    {
        var customPoints = points.Where(ro => ro != point).Select(ro => { return new CustomPoint(ro.X, ro.Y, ro.Z, point); }).ToList();
        // The nearest points come back in ascending distance order. Fewer than count are returned
        // when the list is short.
        var nearestPoints = customPoints.OrderBy(ro => ro.DistanceToOrigin).Take(count);
        return nearestPoints.Select(ro => ro.ToPoint3D()).ToArray();
    }

    public static Point3D[] GetNearestPointsXYDifferent(Point3D point, List<Point3D> points, int count)
    {
        // Points that share both X and Y with the query are skipped, even when their Z differs.
        var customPoints = points.Where(ro => ro.X != point.X || ro.Y != point.Y).Where(ro => ro != point).Select(ro => { return new CustomPoint(ro.X, ro.Y, ro.Z, point); }).ToList();
        var nearestPoints = customPoints.OrderBy(ro => ro.DistanceToOrigin).Take(count);
        return nearestPoints.Select(ro => ro.ToPoint3D()).ToArray();
    }

    /// <summary>
    /// Sorts the border points by descending angle around upperCentroid and closes the loop with a
    /// copy of the first point. It builds a degree-1 curve through them, and a lower copy scaled
    /// about the centroid by 1.3 in X and 1.145 in Y, then shifted by zFactor in Z. A point 10
    /// units right of the centroid lies 13 units right on the lower curve. A ruled surface between
    /// the two curves becomes the solid.
    /// </summary>
    internal static devDept.Eyeshot.Entities.Solid ExtrudeWithAngle2(List<Point3D> borderPoints, Point3D upperCentroid, double zFactor, double angleInDegree)
    {
        var orderedPoints = borderPoints.Select(ro => new Ordered3DPoint(upperCentroid, ro)).ToList();
        borderPoints = orderedPoints.OrderByDescending(ro => ro.AngleToCentroid).Select(ro => ro.RefPoint).ToList();
        borderPoints.Add(borderPoints[0].Clone() as Point3D);

        Curve upperCurve = new Curve(1, borderPoints);

        Curve lowerCurve = upperCurve.Clone() as Curve;
        lowerCurve.Scale(upperCentroid, 1.3, 1.145, 1);
        lowerCurve.Translate(0, 0, zFactor);
        Surface extrusionSurface = Surface.Ruled(upperCurve, lowerCurve);
        extrusionSurface.Regen(0.1);
        var isovSolid = extrusionSurface.ConvertToSolid();



        return isovSolid;
    }

    /// <summary>
    /// Sorts the points by ascending angle, so the loop runs the opposite way to ExtrudeWithAngle2.
    /// The closed degree-1 curve is extruded by zFactor in Z with the given draft angle, and only
    /// the first returned surface is turned into the solid.
    /// </summary>
    internal static devDept.Eyeshot.Entities.Solid ExtrudeWithAngle(List<Point3D> upperEntityBorderPoints, Point3D upperCentroid, double zFactor, double angleInDegree)
    {
        var orderedPoints = upperEntityBorderPoints.Select(ro => new Ordered3DPoint(upperCentroid, ro)).ToList();
        upperEntityBorderPoints = orderedPoints.OrderBy(ro => ro.AngleToCentroid).Select(ro => ro.RefPoint).ToList();

        upperEntityBorderPoints.Add(upperEntityBorderPoints[0].Clone() as Point3D);

        Curve upperCurve = new Curve(1, upperEntityBorderPoints);
        upperCurve.Regen(0.01);

        Surface extrusionSurface = upperCurve.ExtrudeAsSurface(new Vector3D(0, 0, zFactor), Utility.DegToRad(angleInDegree), 0.1)[0];
        extrusionSurface.Regen(0.1);
        var isovSolid = extrusionSurface.ConvertToSolid();

        return isovSolid;
    }
}
