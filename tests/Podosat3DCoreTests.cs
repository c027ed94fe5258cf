/*
 * Tests for the static 3D mesh helpers and 2D image helpers, each run without a viewport. Most
 * tests build meshes with the two local factories and check their bounding-box sizes, which gives
 * exact expected numbers. The two sizing tables are handed in directly for pieces, but the
 * template test writes its coefficient rows into the shared database first, so its outcome depends
 * on that stored state. The image and serialization tests work through a temporary file and a
 * serialized string, and none of the tests uses a viewport.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using P7DataCenter;
using Podosat3DCore.Core;
using PodosatControls.Podosat7WebService;
using Xunit;

namespace Tests
{
    /// <summary>The 3D/2D scene helpers (005, built into PrideVik.LIB): their geometry and files, clear of the viewport.</summary>
    public class Podosat3DCoreTests
    {
        /// <summary>A flat footprint: a point every unit, x from x0 to x0 + width, y from 0 to length.</summary>
        private static Mesh Footprint(double x0, int width, int length)
        {
            // The mesh has no triangles, so only vertex positions matter; Footprint(20, 40, 280)
            // gives 41 × 281 points with x from 20 to 60, so every centre's X should be near 40.
            List<Point3D> v = new List<Point3D>();
            for (int y = 0; y <= length; y++)
                for (int x = 0; x <= width; x++)
                    v.Add(new Point3D(x0 + x, y, 0));
            return new Mesh(v, new IndexTriangle[0]);
        }

        /// <summary>A flat rectangle of two triangles, width by length, at the origin.</summary>
        private static Mesh Plate(double width, double length) =>
            new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(width, 0, 0), new Point3D(width, length, 0), new Point3D(0, length, 0) },
                     new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) });

        [Fact]
        public void ScanPathIsTheAppointmentsScansFolder()
        {
            // The expected path keeps only the file name of the source, drops its leading folders
            // and joins the parts with backslashes.
            string path = TDHelper.GetScanPathFor3D("/acquisitions/left.stl", "rdv-7");
            Assert.EndsWith("rdv-7" + @"\Scans\left.stl", path);
            Assert.StartsWith(PodosatControls.Tools.AppointmentRoot, path);
        }

        [Fact]
        public void FootOntoTemplateFindsHeelAndForefootCentres()
        {
            // MatchPosition turns and moves the foot by these two points of each mesh.
            Mesh foot = Footprint(20, 40, 280);
            // With y from 0 to 280, a seventh gives a heel Y of 40 and 0.607 gives a forefoot Y
            // near 170; after the shift by 100 the forefoot expected is 270.
            Point3D heel = TDHelper.GetHeelCenter(foot);
            Point3D front = TDHelper.GetFrontFootCenter(foot);
            Assert.InRange(heel.X, 38, 42);
            Assert.InRange(heel.Y, 38, 42);   // a seventh of the length
            Assert.InRange(front.X, 38, 42);
            Assert.InRange(front.Y, 168, 172); // 0.607 of the length
            // A scan that doesn't start at y 0: the level is measured from its heel end.
            foot.Translate(0, 100, 0);
            Assert.InRange(TDHelper.GetFrontFootCenter(foot).Y, 268, 272);
        }

        [Fact]
        public void HeelCentreIsNullWhenNoPointLiesMidway()
        {
            // Two separate bands: nothing within 2 of the span's middle.
            Mesh foot = Footprint(0, 5, 280);
            // The merged bands span x 0 to 65, so the middle is 32.5, while the nearest points sit
            // at x 5 and x 60.
            foot.MergeWith(Footprint(60, 5, 280));
            Assert.Null(TDHelper.GetHeelCenter(foot));
        }

        [Fact]
        public void TurnOfACorrectionIsTheSignedAngleBetweenItsAxes()
        {
            Assert.Equal(90, TDHelper.CalculateAngle2D(new Vector3D(1, 0, 0), new Vector3D(0, 1, 0)), 6);
            Assert.Equal(-90, TDHelper.CalculateAngle2D(new Vector3D(0, 1, 0), new Vector3D(1, 0, 0)), 6);
            // The point overload ignores Z: (2, 0) lies at 0° and (3, 3) at 45°, so the turn is
            // 45.
            Assert.Equal(45, TDHelper.CalculateAngle2D(new Point3D(2, 0, 5), new Point3D(3, 3, -1)), 6);
        }

        [Fact]
        public void FlipYMirrorsTheMeshAboutItsCentroid()
        {
            // The centroid of the three vertices is (4/3, 1), so vertex 0 at x 0 moves to 8/3 and
            // vertex 1 at x 4 moves to 2·4/3 − 4 = −4/3.
            Mesh m = new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(4, 0, 0), new Point3D(0, 3, 0) }, new[] { new IndexTriangle(0, 1, 2) });
            TDHelper.FlipY(m);
            // The centroid (4/3, 1) stays; x is mirrored about it.
            Assert.Equal(8.0 / 3, m.Vertices[0].X, 6);
            Assert.Equal(-4.0 / 3, m.Vertices[1].X, 6);
            // Vertex 2 keeps Y equal to 3, so the assertions show Y left as it was.
            Assert.Equal(3, m.Vertices[2].Y, 6);
            Assert.All(m.Vertices, p => Assert.Equal(0, p.Z, 6));
        }

        [Fact]
        public void HollowingIsAnEllipticCylinderNamedByItsType()
        {
            Entity hollowing = TDHelper.CreateHollowingEntity("m1");
            Assert.Equal("m1", hollowing.EntityData);
            // A circle of radius 8 stretched 1.2 times along Y (its facets make Y a little short).
            Assert.Equal(16, hollowing.BoxSize.X, 6);
            // The exact stretched diameter would be 16 × 1.2 = 19.2; the range allows the slightly
            // smaller value the faceted circle gives.
            Assert.InRange(hollowing.BoxSize.Y, 19.1, 19.2);
        }

        [Fact]
        public void PieceIsSizedByTheRowOfTheShoeSize()
        {
            List<PieceSize> sizes = new List<PieceSize>
            {
                new PieceSize { Size_Size = 38, Size_RefSize = 42, Size_Width = 90, Size_Height = 243 },
                new PieceSize { Size_Size = 42, Size_RefSize = 42, Size_Width = 100, Size_Height = 270 },
            };
            Mesh piece = Plate(100, 270);
            // The row with Size_Size 38 sets the target directly: 90 wide and 243 long, starting
            // from a 100 × 270 plate.
            TDHelper.RedimensionPiece(piece, 38, sizes, true, false);
            Assert.Equal(90, piece.BoxSize.X, 6);
            Assert.Equal(243, piece.BoxSize.Y, 6);

            // By shoe size, shoe 37 takes the piece size 37, whose row is 37 or the one above (38).
            Mesh other = Plate(100, 270);
            TDHelper.RedimensionPiece(other, 37, sizes, false, false);
            Assert.Equal(90, other.BoxSize.X, 6);
        }

        [Fact]
        public void PieceBelowTheSmallestSizeShrinksStepByStepOnlyWhenAsked()
        {
            List<PieceSize> sizes = new List<PieceSize>
            {
                new PieceSize { Size_Size = 36, Size_RefSize = 36, Size_Width = 80, Size_Height = 200 },
                new PieceSize { Size_Size = 38, Size_RefSize = 36, Size_Width = 100, Size_Height = 250 },
            };
            Mesh kept = Plate(100, 250);
            // Size 33 is below the smallest row (36), and with the last argument false the plate
            // keeps its 100 width.
            TDHelper.RedimensionPiece(kept, 33, sizes, true, false);
            Assert.Equal(100, kept.BoxSize.X, 6);

            Mesh piece = Plate(100, 250);
            TDHelper.RedimensionPiece(piece, 34, sizes, true, true);
            // Two steps (34 -> 36) at 80/100 each, on both axes.
            Assert.Equal(64, piece.BoxSize.X, 6);
            Assert.Equal(160, piece.BoxSize.Y, 6);
        }

        [Fact]
        public void TemplateIsScaledByTheCoefficientsOfEachSizeUpToTheReference()
        {
            using (Podosat7Entities dc = Database.Open())
            {
                // Rows for sizes 40 to 44 are removed before the new ones are added, so repeated
                // runs start from the same table; the rows stay in the database after the test.
                dc.TemplateDimensionCoeficients.RemoveRange(dc.TemplateDimensionCoeficients.Where(ro => ro.Coef_Size >= 40 && ro.Coef_Size <= 44));
                dc.TemplateDimensionCoeficients.AddRange(
                    new TemplateDimensionCoeficients { Coef_Size = 40, Coef_WidthCollapsingRate = 0.9m, Coef_LengthCollapsingRate = 0.95m },
                    new TemplateDimensionCoeficients { Coef_Size = 41, Coef_WidthCollapsingRate = 0.8m, Coef_LengthCollapsingRate = 0.5m },
                    new TemplateDimensionCoeficients { Coef_Size = 43, Coef_WidthExpansionRate = 1.1m, Coef_LengthExpansionRate = 1.2m });
                dc.SaveChanges();
            }
            Mesh smaller = Plate(100, 200);
            // Going from 40 up to the reference 42 applies rows 40 and 41: width 100 × 0.9 × 0.8 =
            // 72 and length 200 × 0.95 × 0.5 = 95.
            TDHelper.RedimensionTemplate(40, smaller);
            Assert.Equal(72, smaller.BoxSize.X, 6);
            Assert.Equal(95, smaller.BoxSize.Y, 6);

            // 44 -> 42 applies 44 (no row: skipped) and 43.
            Mesh larger = Plate(100, 200);
            TDHelper.RedimensionTemplate(44, larger);
            Assert.Equal(110, larger.BoxSize.X, 6);
            // Only row 43 contributes: 100 × 1.1 = 110 and 200 × 1.2 = 240.
            Assert.Equal(240, larger.BoxSize.Y, 6);

            Mesh none = Plate(100, 200);
            // A null size leaves the template at its original 100 width.
            TDHelper.RedimensionTemplate(null, none);
            Assert.Equal(100, none.BoxSize.X, 6);
        }

        [Fact]
        public void ModelImageKeepsBothFeetSideBySideAtAHundredPixels()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The source image is 200 × 100, red on its left half and blue on its right half.
            using (Bitmap b = new Bitmap(200, 100))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Red);
                    g.FillRectangle(Brushes.Blue, 100, 0, 100, 100);
                }
                b.Save(path);
            }
            TwoDHelper.ReshapeModelImage(path);
            using (Bitmap result = new Bitmap(path))
            {
                // The result is 100 pixels wide and 78 high; red near the left edge and blue near
                // the right edge show the halves keep their order.
                Assert.Equal(100, result.Width);
                Assert.Equal(78, result.Height);
                Assert.Equal(Color.Red.ToArgb(), result.GetPixel(5, 40).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(95, 40).ToArgb());
            }
            File.Delete(path);
        }

        [Fact]
        public void ProjectDataOfAnotherTypeIsRefusedBeforeItIsBuilt()
        {
            // A scan record itself can't be written here: FootScan's CurveMode (ucIntegration) needs PresentationFramework.
            string other = TwoDHelper.ObjectToString(new System.Collections.Hashtable { { "Scan", 1 } });
            // A serialized Hashtable is not the expected type, so StringToObject throws
            // SerializationException for it.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => TwoDHelper.StringToObject(other));
        }
    }
}
