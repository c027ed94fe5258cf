/*
 * Keeps three control points on a base entity inside an Eyeshot Model and uses them to tilt that
 * entity's vertices. CreateSpheres swaps any earlier markers, found by their EntityData tags, for
 * three red spheres and a red spline through P1, P2 and P3. ArrangePoints takes a moved sphere and
 * rewrites the point it is tagged with. ModifyFootModel reads the spline back from the model by
 * CurveName, so CreateSpheres must run first, and point changes affect the deformation only after
 * it runs again.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class IndependentCorrector
    {
        public Point3D P1 { get; set; }
        public Point3D P2 { get; set; }
        public Point3D P3 { get; set; }
        public Entity BaseEntity { get; set; }
        /// <summary>
        /// X midpoint of the base entity's bounding box, which splits left from right; e.g.
        /// BoxMin.X -40 and BoxMax.X 60 give 10.
        /// </summary>
        public double VerticalCenter { get; set; }
        public double HorizontalCenter { get; set; }

        public Model CurrentModel { get; set; }

        public bool Initialised { get; set; }
        public bool LeftSide { get; set; }

        /// <summary>
        /// Last delta applied by ModifyFootModel, which applies only the difference from it;
        /// ArrangePoints resets it to 0.
        /// </summary>
        public double LastValue { get; set; }

        public bool EnableSlider { get; set; }

        /// <summary>
        /// EntityData tag of the spline, used to remove the old one and to find it when deforming.
        /// </summary>
        public string CurveName = "Independent-Curve";

        public IndependentCorrector(Model model, Entity entity, Point3D p1, Point3D p2, Point3D p3)
        {
            P1 = p1;
            P2 = p2;
            P3 = p3;

            BaseEntity = entity;
            CurrentModel = model;

            VerticalCenter = (entity.BoxMax.X + entity.BoxMin.X) / 2;
            HorizontalCenter = (entity.BoxMax.Y + entity.BoxMin.Y) / 2;

            EnableSlider = false;
            LastValue = 0;
        }

        /// <summary>
        /// Removes only the first entity carrying each of the four tags, so calling this again
        /// replaces the markers rather than duplicating them.
        /// </summary>
        public void CreateSpheres()
        {
            var s1 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-1");
            var s2 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-2");
            var s3 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-3");
            var line = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == CurveName);

            if (s1 != null)
                CurrentModel.Entities.Remove(s1);

            if (s2 != null)
                CurrentModel.Entities.Remove(s2);

            if (s3 != null)
                CurrentModel.Entities.Remove(s3);

            if (line != null)
                CurrentModel.Entities.Remove(line);

            Mesh s = Mesh.CreateSphere(2, 40, 40);
            s.Translate(P1.X, P1.Y, P1.Z);
            s.Color = System.Drawing.Color.Red;
            s.ColorMethod = colorMethodType.byEntity;
            s.EntityData = "s-independent-1";

            Mesh ss = Mesh.CreateSphere(2, 40, 40);
            ss.Translate(P2.X, P2.Y, P2.Z);
            ss.Color = System.Drawing.Color.Red;
            ss.ColorMethod = colorMethodType.byEntity;
            ss.EntityData = "s-independent-2";

            Mesh sss = Mesh.CreateSphere(2, 40, 40);
            sss.Translate(P3.X, P3.Y, P3.Z);
            sss.Color = System.Drawing.Color.Red;
            sss.ColorMethod = colorMethodType.byEntity;
            sss.EntityData = "s-independent-3";

            Curve curve1 = Curve.CubicSplineInterpolation(new Point3D[] { P1, P2, P3 }, true);
            curve1.Color = System.Drawing.Color.Red;
            curve1.ColorMethod = colorMethodType.byEntity;
            curve1.EntityData = CurveName;

            CurrentModel.Entities.Add(s);
            CurrentModel.Entities.Add(ss);
            CurrentModel.Entities.Add(sss);
            CurrentModel.Entities.Add(curve1);

            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
            Initialised = true;
        }

        /// <summary>
        /// Moves the point matching the sphere's tag to the sphere mesh's area centroid, so the
        /// sphere must be a Mesh with non-null EntityData. There is no try/catch here: if no base
        /// vertex lies within 2 units of the Y being searched, Min or Max throws to the caller.
        /// </summary>
        public void ArrangePoints(Entity sphere)
        {           
            Point3D centroidSphere;
            EnableSlider = true;
            (sphere as Mesh).GetArea(out centroidSphere);
            double res;

            // P1's X snaps to the base entity's edge at the sphere's height: the smallest vertex X
            // within Y ±2 on the left half, the largest on the right. Example: centroid (-38, 30),
            // VerticalCenter 10, band vertices spanning X -42 to 55 give P1 = (-42, 30, old Z).
            if (sphere.EntityData.ToString() == "s-independent-1")
            {
                if (centroidSphere.X < VerticalCenter)
                {
                    LeftSide = true;
                    res = BaseEntity.Vertices.Where(ro => ro.Y >= centroidSphere.Y - 2 && ro.Y <= centroidSphere.Y + 2).Min(ro => ro.X);
                    // If P3 lies on the opposite half, it is snapped to this side's edge at its
                    // own Y, so both ends stay on one side.
                    if (P3.X >= VerticalCenter)
                    {
                        var res2 = BaseEntity.Vertices.Where(ro => ro.Y >= P3.Y - 2 && ro.Y <= P3.Y + 2).Min(ro => ro.X);
                        var s33 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-3");

                        P3 = new Point3D(res2, P3.Y, P3.Z);
                    }
                }
                else
                {
                    res = BaseEntity.Vertices.Where(ro => ro.Y >= centroidSphere.Y - 2 && ro.Y <= centroidSphere.Y + 2).Max(ro => ro.X);
                    if (P3.X <= VerticalCenter)
                    {
                        var res2 = BaseEntity.Vertices.Where(ro => ro.Y >= P3.Y - 2 && ro.Y <= P3.Y + 2).Max(ro => ro.X);
                        var s33 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-3");

                        P3 = new Point3D(res2, P3.Y, P3.Z);
                    }
                }

                P1 = new Point3D(res, centroidSphere.Y, P1.Z);
            }
            else if (sphere.EntityData.ToString() == "s-independent-3")
            {
                if (centroidSphere.X < VerticalCenter)
                {
                    LeftSide = true;
                    res = BaseEntity.Vertices.Where(ro => ro.Y >= centroidSphere.Y - 2 && ro.Y <= centroidSphere.Y + 2).Min(ro => ro.X);
                    if (P1.X >= VerticalCenter)
                    {
                        var res2 = BaseEntity.Vertices.Where(ro => ro.Y >= P1.Y - 2 && ro.Y <= P1.Y + 2).Min(ro => ro.X);
                        var s11 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-1");

                        P1 = new Point3D(res2, P1.Y, P1.Z);
                    }
                }
                else
                {
                    res = BaseEntity.Vertices.Where(ro => ro.Y >= centroidSphere.Y - 2 && ro.Y <= centroidSphere.Y + 2).Max(ro => ro.X);
                    if (P1.X <= VerticalCenter)
                    {
                        var res2 = BaseEntity.Vertices.Where(ro => ro.Y >= P1.Y - 2 && ro.Y <= P1.Y + 2).Max(ro => ro.X);
                        var s11 = CurrentModel.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-independent-1");

                        P1 = new Point3D(res2, P1.Y, P1.Z);
                    }
                }

                P3 = new Point3D(res, centroidSphere.Y, P3.Z);
            }
            else
            {
                // Any other tag, including s-independent-2, moves P2 straight to the centroid's X
                // and Y with no snapping.
                P2 = new Point3D(centroidSphere.X, centroidSphere.Y, P2.Z);
            }

            // Reset so the next ModifyFootModel delta counts from zero.
            LastValue = 0;            
        }

        /// <summary>
        /// Tilts base vertices in place by the change from LastValue to delta, measured against the
        /// spline, and returns the same BaseEntity. Nothing changes if no curve tagged CurveName is
        /// in the model.
        /// </summary>
        public Entity ModifyFootModel(double delta)
        {
            try
            {
                var curve = CurrentModel.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == CurveName).FirstOrDefault();
                
                if (curve != null)
                {
                    if (P1.X <= VerticalCenter)
                    {
                        foreach (var item in BaseEntity.Vertices)
                        {
                            // On the left half, each vertex uses the first curve vertex in list
                            // order that is within Y ±3 and not to its left; this is not
                            // necessarily the nearest one. Vertices with no such match stay
                            // unchanged.
                            var res = (Point3D)curve.Vertices.FirstOrDefault(ro => ro.Y >= item.Y - 3 && ro.Y <= item.Y + 3 && ro.X >= item.X);
                            if (res != null)
                            {                                
                                // Both branches reduce to Z += (delta - LastValue) * (X - curveX)
                                // / 50. Example: delta 10, LastValue 4, vertex X -30 and curve X
                                // -20 give 6 * -10 / 50 = -1.2, so the vertex drops 1.2. Vertices
                                // farther outside the curve move more, and an unchanged delta
                                // moves nothing.
                                if (delta > LastValue)
                                    item.Z += (delta - LastValue) * (item.X - res.X) / 50;
                                else
                                    item.Z -= (LastValue - delta) * (item.X - res.X) / 50;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in BaseEntity.Vertices)
                        {
                            // On the right half the match must lie at or left of the vertex, and
                            // the sign is flipped, so a rising delta again lowers the outer
                            // vertices.
                            var res = (Point3D)curve.Vertices.FirstOrDefault(ro => ro.Y >= item.Y - 3 && ro.Y <= item.Y + 3 && ro.X <= item.X);
                            if (res != null)
                            {
                                if (delta > LastValue)
                                    item.Z -= (delta - LastValue) * (item.X - res.X) / 50;
                                else
                                    item.Z += (LastValue - delta) * (item.X - res.X) / 50;
                            }
                        }
                    }

                // Stored so the next call applies only the increment; this line runs only when a
                // curve was found.
                LastValue = delta;

                BaseEntity.Color = Color.FromArgb(220, Color.Gray);
                BaseEntity.ColorMethod = colorMethodType.byEntity;
                               
                }


            }
            catch (Exception ex)
            {
                // Exceptions go to UserMethods.ParseError under the name ModifyIndependentZone,
                // and BaseEntity is still returned.
                UserMethods.ParseError(ex, "ModifyIndependentZone", true);
            }

            return BaseEntity;
        }
    }   
}
