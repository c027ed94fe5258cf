/*
 * Reshapes the flat bottom of an insole mesh by moving the points gathered from vertices near Z =
 * 0. Those points are reordered and split into Y bands set as fractions of the largest Y. A
 * parabolic Y lift comes first. Then parabolic X shifts pull both arch sides and the toe toward
 * the middle, mirrored for left and right feet, and neighbour-averaging passes end it. Each step
 * mutates the same point objects, so it sees every earlier change.
 */
using System;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace PrideVik.LIB.Classes
{
    public static class InsoleBottomGenerator
    {
        public static void GenerateMonoblocMilledBottom(Mesh entity, bool left)
        {
            //Buscamos la planta:
            var vertexs = entity.Vertices.Where(ro => ro.Z >= -0.1 && ro.Z <= 0.1).ToList();
            // The ±0.1 Z tolerance keeps only the sole plane; if nothing falls in it, these
            // averages are NaN and the later Max calls throw.
            var centroidX = vertexs.Sum(ro => ro.X) / vertexs.Count;
            var centroidY = vertexs.Sum(ro => ro.Y) / vertexs.Count;
            var minZ = vertexs.Sum(ro => ro.Z) / vertexs.Count;
            var centroid = new Point3D(centroidX, centroidY, minZ);
            Point3D min;
            entity.GetArea(out min);

            var horizontalCenter = (vertexs.Max(ro => ro.X) + vertexs.Min(ro => ro.X)) / 2;
            var verticalCenter = (vertexs.Max(ro => ro.Y) + vertexs.Min(ro => ro.Y)) / 2;

            //Ordenamos todos los puntos de la planta para seleccionar el arco interno:
            var orderedVertexes = vertexs.Select(ro => new Ordered3DPoint(centroid, ro)).ToList();
            // Points are sorted by each wrapper's AngleToCentroid, largest first, and taken back
            // through RefPoint; later Where filters keep this order, and the stable OrderBy keeps
            // it among equal Y values.
            vertexs = orderedVertexes.OrderByDescending(ro => ro.AngleToCentroid).Select(ro => ro.RefPoint).ToList();

            Point3D curCentroid = new Point3D(centroidX, centroidY, minZ);

            var maxYTotal = vertexs.Max(ro => ro.Y);
            // Bands are fractions of the largest Y: with maxYTotal 250, archMaxY is 170 and
            // archMinY is 50. Both lists are taken before the lift, so membership follows the
            // original Y.
            var archMaxY = maxYTotal * 68 / 100;
            var archMinY = maxYTotal * 20 / 100;
            var overMax = vertexs.Where(ro => ro.Y <= archMaxY).ToList();
            var overMin = vertexs.Where(ro => ro.Y <= archMinY).ToList();

            //Realizamos una traslación vertical sobre los puntos de la planta que están por debajo del arco máximo, los cálculos son:
            //dY = 4 - (4 * y^2 / archMaxY^2).
            foreach (var p in overMax)
            {
                // The lift is 4 at Y = 0 and 0 at archMaxY; with archMaxY 170, a point at Y 85
                // rises by 3. Every later Y filter sees the lifted values.
                var dY = 4 - (4 * Math.Pow(p.Y, 2) / Math.Pow(archMaxY, 2));
                p.Y = p.Y + dY;
            }

            var archRefPoint = new Point3D(horizontalCenter, (archMaxY + archMinY) / 2, 0);

            if (left)
            {
                #region Desplazamiento de puntos del arco.
                var LeftSet = vertexs.Where(ro => ro.Y > archMinY && ro.Y < archMaxY && ro.X < horizontalCenter).ToList();
                LeftSet = LeftSet.OrderBy(ro => ro.Y).ToList();

                var RightSet = vertexs.Where(ro => ro.Y > archMinY && ro.Y < archMaxY && ro.X > horizontalCenter).ToList();
                RightSet = RightSet.OrderBy(ro => ro.Y).ToList();

                // LeftSet must not be empty, as Max throws on an empty list; points exactly on
                // horizontalCenter join neither set.
                var archMiddleY = (LeftSet.Max(ro => ro.Y) + LeftSet.Min(ro => ro.Y)) / 2;
                var archMiddleX = LeftSet.Max(ro => Math.Abs(horizontalCenter - ro.X));
                var envergadura = LeftSet.Max(ro => Math.Abs(ro.Y - archMiddleY));
                // midLength is half of LeftSet's Y span and is reused for RightSet, whose points
                // farther than midLength from archMiddleY get a negative dX and move the other
                // way.
                var midLength = LeftSet.Max(ro => ro.Y) - archMiddleY;

                #region Arco externo:
                foreach (var p in LeftSet)
                {
                    var difArchMiddleY = Math.Abs(archMiddleY - p.Y);
                    var difArchMiddleX = Math.Abs(horizontalCenter - p.X);

                    var dY = p.Y - archMiddleY;
                    // The shift peaks at 15 on archMiddleY and is 0 at the span ends; with
                    // midLength 40, a point 20 away gets 15 - 15 * 0.25 = 11.25, added since it
                    // lies left of centre.
                    var dX = 15 - (15 * Math.Pow(dY, 2) / Math.Pow(midLength, 2));
                    p.X = p.X + dX;
                }
                #endregion

                #region Arco interno:
                foreach (var p in RightSet)
                {
                    var difArchMiddleY = Math.Abs(archMiddleY - p.Y);
                    var difArchMiddleX = Math.Abs(horizontalCenter - p.X);

                    var dY = p.Y - archMiddleY;
                    // Same parabola with peak 3, subtracted here, so both sides move toward
                    // horizontalCenter.
                    var dX = 3 - (3 * Math.Pow(dY, 2) / Math.Pow(midLength, 2));
                    p.X = p.X - dX;
                }
                #endregion

                #region Desplazamiento de la punta del pie:
                foreach (var p in overMin)
                {
                    if (p.X > horizontalCenter)
                        continue;

                    // Toe points left of centre move right by 1.5 * (Y / archMinY)², using the
                    // lifted Y: with archMinY 50, Y 25 gives 0.375.
                    var dX = 1.5 * p.Y * p.Y / Math.Pow(archMinY, 2);
                    p.X += dX;
                }
                #endregion

                #region Suavizado del arco inferior izquierdo
                // Takes points left of centre within 15 of archMinY, in Y order. Each pass sets X
                // to the mean of a point and its two neighbours, and the left neighbour was
                // already updated in this pass; X values 10, 16, 13 make the middle 13. Only X
                // changes. The loop ends at Count - 3, so the first point and the last two keep
                // their X, and fewer than four points skip it.
                var leftBottom = vertexs.Where(ro => ro.X < horizontalCenter && ro.Y <= archMinY + 15 && ro.Y >= archMinY - 15).OrderBy(ro => ro.Y).ToList();
                for (int i = 0; i < 10; i++)
                {
                    for (int ji = 1; ji < leftBottom.Count - 2; ji++)
                    {
                        var t = leftBottom[ji];
                        var t2 = leftBottom[ji - 1];
                        var t3 = leftBottom[ji + 1];

                        t.X = (t3.X + t.X + t2.X) / 3;
                    }
                }
                #endregion

                #region Suavizado del arco superior izquierdo
                leftBottom = vertexs.Where(ro => ro.X < horizontalCenter && ro.Y <= archMaxY + 15 && ro.Y >= archMaxY - 15).OrderBy(ro => ro.Y).ToList();
                for (int i = 0; i < 10; i++)
                {
                    // This loop reaches Count - 2, fixing only the two ends; fewer than three
                    // points skip it.
                    for (int ji = 1; ji < leftBottom.Count - 1; ji++)
                    {
                        var t = leftBottom[ji];
                        var t2 = leftBottom[ji - 1];
                        var t3 = leftBottom[ji + 1];

                        t.X = (t2.X + t3.X + t.X) / 3;
                    }
                }
                #endregion
                #endregion
            }
            else
            {
                #region Desplazamiento de puntos del arco.
                // The right foot mirrors the left: LeftSet is now right of centre and gets the 15
                // peak subtracted, RightSet is left of it and gets the 3 peak added, so both still
                // move inward.
                var LeftSet = vertexs.Where(ro => ro.Y > archMinY && ro.Y < archMaxY && ro.X > horizontalCenter).ToList();
                LeftSet = LeftSet.OrderBy(ro => ro.Y).ToList();

                var RightSet = vertexs.Where(ro => ro.Y > archMinY && ro.Y < archMaxY && ro.X < horizontalCenter).ToList();
                RightSet = RightSet.OrderBy(ro => ro.Y).ToList();

                var archMiddleY = (LeftSet.Max(ro => ro.Y) + LeftSet.Min(ro => ro.Y)) / 2;
                var archMiddleX = LeftSet.Max(ro => Math.Abs(horizontalCenter - ro.X));
                var envergadura = LeftSet.Max(ro => Math.Abs(ro.Y - archMiddleY));
                var midLength = LeftSet.Max(ro => ro.Y) - archMiddleY;

                #region Arco externo:
                foreach (var p in LeftSet)
                {
                    var difArchMiddleY = Math.Abs(archMiddleY - p.Y);
                    var difArchMiddleX = Math.Abs(horizontalCenter - p.X);

                    var dY = p.Y - archMiddleY;
                    var dX = 15 - (15 * Math.Pow(dY, 2) / Math.Pow(midLength, 2));
                    p.X = p.X - dX;
                }
                #endregion

                #region Arco interno:
                foreach (var p in RightSet)
                {
                    var difArchMiddleY = Math.Abs(archMiddleY - p.Y);
                    var difArchMiddleX = Math.Abs(horizontalCenter - p.X);

                    var dY = p.Y - archMiddleY;
                    var dX = 3 - (3 * Math.Pow(dY, 2) / Math.Pow(midLength, 2));
                    p.X = p.X + dX;
                }
                #endregion

                #region Desplazamiento de la punta del pie:
                foreach (var p in overMin)
                {
                    // Only toe points right of centre move, leftward, with a peak of 0.9 instead
                    // of 1.5.
                    if (p.X > horizontalCenter)
                        p.X -= 0.9 * p.Y * p.Y / Math.Pow(archMinY, 2);
                    else
                        continue;
                }
                #endregion

                #region Suavizado del arco inferior derecho
                var leftBottom = vertexs.Where(ro => ro.X > horizontalCenter && ro.Y <= archMinY + 15 && ro.Y >= archMinY - 15).OrderBy(ro => ro.Y).ToList();
                for (int i = 0; i < 10; i++)
                {
                    for (int ji = 1; ji < leftBottom.Count - 1; ji++)
                    {
                        var t = leftBottom[ji];
                        var t2 = leftBottom[ji - 1];
                        var t3 = leftBottom[ji + 1];

                        t.X = (t2.X + t3.X + t.X) / 3;
                    }
                }
                #endregion

                #region Suavizado del arco superior derecho 
                leftBottom = vertexs.Where(ro => ro.X > horizontalCenter && ro.Y <= archMaxY + 15 && ro.Y >= archMaxY - 15).OrderBy(ro => ro.Y).ToList();
                for (int i = 0; i < 10; i++)
                {
                    for (int ji = 1; ji < leftBottom.Count - 1; ji++)
                    {
                        var t = leftBottom[ji];
                        var t2 = leftBottom[ji - 1];
                        var t3 = leftBottom[ji + 1];

                        t.X = (t2.X + t3.X + t.X) / 3;
                    }
                }
                #endregion
                #endregion
            }
        }
    }
}
