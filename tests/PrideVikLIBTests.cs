using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using PrideVik.LIB.Classes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The insole design (003): the geometry that its jobs run, clear of the viewport. The local
    /// projects store (SqliteHelper), MeshLabHelper, UndoHelper and ScanResult can't be reached
    /// under Mono: they go through Classes.Tools' static brushes, ProjectsVM's Visibility or
    /// ucIntegration's nested enums, which need PresentationCore.
    /// </summary>
    public class PrideVikLIBTests
    {
        /// <summary>A sole: a grid every 10 units, x 0..100, y 0..250, at z 0 (its underside) and at z 5 (its top).</summary>
        private static Mesh Sole()
        {
            var v = new List<Point3D>();
            foreach (double z in new[] { 0.0, 5.0 })
                for (int y = 0; y <= 250; y += 10)
                    for (int x = 0; x <= 100; x += 10)
                        v.Add(new Point3D(x, y, z));
            var t = new List<IndexTriangle>();
            for (int y = 0; y < 25; y++)
                for (int x = 0; x < 10; x++)
                {
                    int i = y * 11 + x;
                    t.Add(new IndexTriangle(i, i + 1, i + 12));
                    t.Add(new IndexTriangle(i, i + 12, i + 11));
                }
            return new Mesh(v, t);
        }

        // ApplyPremier (monoblock milled): the underside is reshaped, the outer arch pushed in, the top kept.
        [Fact]
        public void MonoblocMilledBottom_PushesTheArchesOfTheUndersideOnly()
        {
            Mesh sole = Sole();
            var before = sole.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();

            InsoleBottomGenerator.GenerateMonoblocMilledBottom(sole, true);

            // The outer edge of a left sole (x 0) at mid-arch (y 110) moves inward by about 15.
            int outer = before.FindIndex(p => p.X == 0 && p.Y == 110 && p.Z == 0);
            Assert.InRange(sole.Vertices[outer].X, 10, 16);
            // The inner edge (x 100) moves outward by at most 3.
            int inner = before.FindIndex(p => p.X == 100 && p.Y == 110 && p.Z == 0);
            Assert.InRange(sole.Vertices[inner].X, 97, 100);
            // The heel end is lifted by 4 along the length.
            int heel = before.FindIndex(p => p.X == 50 && p.Y == 0 && p.Z == 0);
            Assert.Equal(4, sole.Vertices[heel].Y, 6);
            // The top face isn't touched.
            for (int i = 0; i < before.Count; i++)
                if (before[i].Z == 5)
                    Assert.True(before[i].X == sole.Vertices[i].X && before[i].Y == sole.Vertices[i].Y);
        }

        // The form under the foot is placed by the heel and forefoot centres, wherever the scan starts.
        [Fact]
        public void HeelAndFrontFootCentresAreMeasuredFromTheHeelEndOfTheScan()
        {
            var v = new List<Point3D>();
            for (int y = 100; y <= 380; y++)
                for (int x = 20; x <= 60; x++)
                    v.Add(new Point3D(x, y, 0));
            var foot = new Mesh(v, new IndexTriangle[0]);
            Assert.InRange(ZoneHelper.GetHeelCenter(foot).Y, 138, 142);
            Assert.InRange(ZoneHelper.GetFrontFootCenter(foot).Y, 268, 272);
        }

        // A correction turned by the mouse: the angle swept about the pivot, counter-clockwise positive.
        [Fact]
        public void CalculateAngle_IsTheSignedTurnAboutThePivot()
        {
            var pivot = new Point3D(10, 10, 0);
            Assert.Equal(90, Correction.CalculateAngle(new Point3D(20, 10, 0), new Point3D(10, 20, 0), pivot), 6);
            Assert.Equal(-45, Correction.CalculateAngle(new Point3D(10, 20, 0), new Point3D(20, 20, 0), pivot), 6);
        }

        // A correction's pivot: the lowest vertex of its heel, in the middle of the heel's width.
        [Fact]
        public void GetPivotPoint_IsTheHeelMiddleOfThePiece()
        {
            Point3D pivot = Correction.GetPivotPoint(Sole());
            Assert.Equal(50, pivot.X, 6);
            Assert.Equal(0, pivot.Y, 6);
        }

        // A thermo-base lying away from Y 0 is pivoted on its own heel vertex, and its moves are read from that vertex.
        [Fact]
        public void ThermoBaseCorrection_TracksItsHeelVertexWhereverThePieceLies()
        {
            Mesh sole = Sole();
            sole.Translate(0, 200, 1);
            sole.EntityData = "thermo-base";
            var correction = new Correction(sole);
            Assert.Equal(new Point3D(50, 200, 1), correction.PivotPoint);

            sole.Translate(7, -3, 0);
            Assert.Equal(7, correction.DeltaX, 6);
            Assert.Equal(-3, correction.DeltaY, 6);

            // A small turn is read back as its angle in degrees, counterclockwise positive.
            sole.Rotate(Math.PI / 18, Vector3D.AxisZ, new Point3D(57, 197, 1));
            Assert.Equal(10, correction.DeltaRotation, 6);
        }

        // A coarse piece, a box of eight corners, has no vertex near its heel's middle: its pivot is the heel vertex nearest it.
        [Fact]
        public void TemplateCorrection_OfACoarsePiece_PivotsOnAHeelCorner()
        {
            var v = new List<Point3D>();
            foreach (double z in new[] { 0.0, 5.0 })
                foreach (double y in new[] { 0.0, 250.0 })
                    foreach (double x in new[] { 0.0, 100.0 })
                        v.Add(new Point3D(x, y, z));
            var box = new Mesh(v, new[] { new IndexTriangle(0, 1, 3), new IndexTriangle(0, 3, 2) }) { EntityData = "template" };

            var correction = new Correction(box);
            Assert.Equal(new Point3D(0, 0, 0), correction.PivotPoint);
            Assert.Equal(0, correction.PivotPointIndex);
        }

        // The arch points' angle: from p1->p2 to p1->p3 in the XY plane, its sign the side of p3.
        [Fact]
        public void GetAngleBetween_IsSignedBySideOfTheThirdPoint()
        {
            var p1 = new Point3D(0, 0, 0);
            double above = ModelAdjustment.GetAngleBetween(p1, new Point3D(10, 0, 3), new Point3D(0, 10, 7));
            double below = ModelAdjustment.GetAngleBetween(p1, new Point3D(10, 0, 3), new Point3D(0, -10, 7));
            Assert.Equal(Math.PI / 2, Math.Abs(above), 6);
            Assert.Equal(-above, below, 6);
        }
    }
}
