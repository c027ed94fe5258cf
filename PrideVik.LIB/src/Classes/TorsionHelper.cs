/*
 * Builds and drives an on-screen torsion control around a base entity: eight white spheres are
 * placed 4 units outside its bounding box, joined into a closed loop of lines, and split into four
 * translucent yellow quarter zones whose shared inner corner sits at sphere 2's X and sphere 8's
 * Y. Every marker is found again by its EntityData tag (t-sphere-N, t-line-N, t-zone-N, with
 * -selected appended to chosen zones), so rebuilding works by clearing and re-adding entities.
 * Zone clicks toggle that suffix, GetSelectedBal turns the selected zones into one sphere, and
 * SetTorsion then lowers vertices of the entity tagged warped-base in Z around that sphere. The
 * public effect methods apply the same lowering from bounding-box points instead of spheres. The
 * static ActiveEffectCode and the model's ActiveTorsionType carry state between these calls;
 * spheres must exist before lines, and zones before any zone or torsion call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MoreLinq;
using PrideVik.LIB.Classes;
using Point = devDept.Geometry.Point3D;
using Color = System.Drawing.Color;

namespace PrideVik.LIB.Classes
{
   /// <summary>
   /// Кўп осиллилик функцияларга доир методлар ва функцияларни мана шу 
   /// классдан изланг
   /// </summary>
   public static class TorsionHelper
   {
      #region 3D objects

      /// <summary>
      /// Кўп осиллилик функцияларни яратучи метод 
      /// Торсион сфераларни яратиб беради
      /// </summary>
      /// <param name="model">Моdель нуқтаси</param>
      /// <param name="baseEntity">Бошланғич база </param>
      public static void AddTorsionSpheres(CustomModel model, Entity baseEntity)
      {
      
         // 1 number
         ModelCleaner.ClearManipulationEntities(model);

         // Spheres are numbered clockwise from the top-left corner: 1 top-left, 2 top-centre, 3
         // top-right, 4 right-centre, 5 bottom-right, 6 bottom-centre, 7 bottom-left, 8
         // left-centre. Each sits 4 units outside the base's X/Y box, at its lowest Z. For a box
         // from (0,0) to (10,20), sphere 1 lands at (-4,24), sphere 3 at (14,24) and sphere 7 at
         // (-4,-4). The index passed to CreateSphere becomes both the tag suffix and the
         // GroupIndex that later code sorts by.
         Point topLeftCoordinate = new Point( ((Point2D)baseEntity.BoxMin).X - 4d, 
                         ((Point2D)baseEntity.BoxMax).Y + 4, baseEntity.BoxMin.Z);
         var firstSphere = CreateSphere(topLeftCoordinate, 1);
         model.Entities.Add(firstSphere);


         // 2 number
         Point topCenterCoordinate = new Point((((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2, 
                        ((Point2D)baseEntity.BoxMax).Y + 4, baseEntity.BoxMin.Z);
         // The middle spheres take the mean of the box's X or Y, so for the example box sphere 2
         // sits at X 5 and sphere 6 shares that X, while spheres 4 and 8 share Y 10.
         var secondSphere = CreateSphere(topCenterCoordinate, 2);
         model.Entities.Add(secondSphere);


         // 3 number
         Point topRightCoordinate = new Point(((Point2D)baseEntity.BoxMax).X + 4, 
                        ((Point2D)baseEntity.BoxMax).Y + 4, baseEntity.BoxMin.Z);
         var thirdSphere = CreateSphere(topRightCoordinate, 3);
         model.Entities.Add(thirdSphere);
         

         // 4 number
         Point rightCenterCoordinate = new Point(((Point2D)baseEntity.BoxMax).X + 4,
                        (((Point2D)baseEntity.BoxMin).Y + ((Point2D)baseEntity.BoxMax).Y) / 2, baseEntity.BoxMin.Z);
         // Spheres 4 and 8 share the base's middle Y just as 2 and 6 share its middle X;
         // MoveSphere keeps each of these pairs aligned by moving both members together.
         var fourthSphere = CreateSphere(rightCenterCoordinate, 4);
         model.Entities.Add(fourthSphere);


         // 5 number
         Point rightBottomCoordinate = new Point(((Point2D)baseEntity.BoxMax).X + 4, 
                        ((Point2D)baseEntity.BoxMin).Y - 4, baseEntity.BoxMin.Z);
         var fifthSphere = CreateSphere(rightBottomCoordinate, 5);
         model.Entities.Add(fifthSphere);


         // 6 number
         Point bottomCenterCoordinate = new Point((((Point2D)baseEntity.BoxMin).X + ((Point2D)baseEntity.BoxMax).X) / 2 , 
                        ((Point2D)baseEntity.BoxMin).Y - 4, baseEntity.BoxMin.Z);
         var sixthSphere = CreateSphere(bottomCenterCoordinate, 6);
         model.Entities.Add(sixthSphere);


         // 7 number
         Point bottomLeftCoordinate = new Point(((Point2D)baseEntity.BoxMin).X - 4, 
                        ((Point2D)baseEntity.BoxMin).Y - 4, baseEntity.BoxMin.Z);
         var seventhSphere = CreateSphere(bottomLeftCoordinate, 7);
         model.Entities.Add(seventhSphere);

         
         // 8 number
         Point leftCenterCoordinate = new Point(((Point2D)baseEntity.BoxMin).X - 4, 
                        (((Point2D)baseEntity.BoxMin).Y + ((Point2D)baseEntity.BoxMax).Y) / 2, baseEntity.BoxMin.Z );
         var eigthSphere = CreateSphere(leftCenterCoordinate, 8);
         model.Entities.Add(eigthSphere);


         // Now create torsion lines
         CreateTorsionLines(model);

         // And lines are created now create zones
         CreateTorsionZones(model);


         // Regen prepares the newly added entities for drawing and Invalidate requests a redraw of
         // the model.
         model.Entities.Regen();
         model.Invalidate();
      }

      /// <summary>
      /// Кўпосиллик функциялари учун зоналарни ясайди
      /// </summary>
      /// <param name="model">Моdель</param>
      public static void CreateTorsionZones(CustomModel model)
      {
         // Clearing here lets zones be rebuilt after a sphere moves without duplicates. It also
         // removes the torsion lines, so they are built again before the zones.
         ModelCleaner.ClearTorsionLineAndZones(model);
         // Lines are rebuilt from the current sphere positions, so calling this after a sphere
         // moves yields lines and zones that match. Each centroid lookup below throws if its
         // sphere is missing, because GetSphereCentroid uses First.
         CreateTorsionLines(model);
         // Get Centroids of spheres
         var firstCentroid = GetSphereCentroid(model, "t-sphere-1");
         var secondCentroid = GetSphereCentroid(model, "t-sphere-2");
         var thirdCentroid = GetSphereCentroid(model, "t-sphere-3");
         var fourthCentroid = GetSphereCentroid(model, "t-sphere-4");
         var fifthCentroid = GetSphereCentroid(model, "t-sphere-5");
         var sixthCentroid = GetSphereCentroid(model, "t-sphere-6");
         var seventhCentroid = GetSphereCentroid(model, "t-sphere-7");
         var eighthCentroid = GetSphereCentroid(model, "t-sphere-8");
         


         # region First Quarter

         // Create yellow mesh 1
         var zone1 = Mesh.CreatePlanar(
                                new List<Point>() {
                                    firstCentroid,
                                    secondCentroid,
                                    new Point(secondCentroid.X , eighthCentroid.Y , secondCentroid.Z),
                                    eighthCentroid,
                                    firstCentroid,
                                }, Mesh.natureType.RichSmooth);

         // Each zone is a closed outline, with the first point repeated last, through sphere
         // centroids and the shared inner corner (sphere 2's X, sphere 8's Y, sphere 2's Z). With
         // the example box, zone 1 runs (-4,24), (5,24), (5,10), (-4,10), which is the top-left
         // quarter. Alpha 5 keeps it nearly transparent; ZoneClick raises it to 100 while the zone
         // is selected.
         zone1.Color = Color.FromArgb(5, Color.Yellow);
         zone1.ColorMethod = colorMethodType.byEntity;
         // The t-zone-N tag is what GetZone, GetSelectedBal and ZoneClick search for. ZoneClick
         // appends -selected to it, which is why those lookups match by prefix rather than by
         // equality.
         zone1.EntityData = "t-zone-1";
         model.Entities.Add(zone1);

         #endregion
         # region Second Quarter

         // Create yellow mesh 2
         var zone2 = Mesh.CreatePlanar(
                                new List<Point>() {
                                    secondCentroid,
                                    thirdCentroid,
                                    fourthCentroid,
                                    new Point(secondCentroid.X , eighthCentroid.Y , secondCentroid.Z),
                                    secondCentroid,
                                }, Mesh.natureType.RichSmooth);
         // Zone 2 covers spheres 2, 3, 4 and the inner corner, which is the top-right quarter. It
         // alone is given a sharp edge style.
         zone2.EdgeStyle = Mesh.edgeStyleType.Sharp;
         var edges = zone2.Edges;
         zone2.Color = Color.FromArgb(5, Color.Yellow);
         zone2.ColorMethod = colorMethodType.byEntity;
         zone2.EntityData = "t-zone-2";
         model.Entities.Add(zone2);

         #endregion
         # region Third Quarter

         // Create yellow mesh 3
         var zone3 = Mesh.CreatePlanar(
                                new List<Point>() {
                                    fourthCentroid,
                                    fifthCentroid,
                                    sixthCentroid,
                                    new Point(secondCentroid.X , eighthCentroid.Y , secondCentroid.Z),
                                    fourthCentroid,
                                }, Mesh.natureType.RichSmooth);
         // Zone 3 covers spheres 4, 5, 6 and the inner corner, which is the bottom-right quarter.
         zone3.Color = Color.FromArgb(5, Color.Yellow);
         zone3.ColorMethod = colorMethodType.byEntity;
         zone3.EntityData = "t-zone-3";
         model.Entities.Add(zone3);

         #endregion
         # region Fourth Quarter

         // Create yellow mesh 4
         var zone4 = Mesh.CreatePlanar(
                                new List<Point>() {
                                    sixthCentroid,
                                    seventhCentroid,
                                    eighthCentroid,
                                    new Point(secondCentroid.X , eighthCentroid.Y , secondCentroid.Z),
                                    sixthCentroid,
                                }, Mesh.natureType.RichSmooth);
         // Zone 4 covers spheres 6, 7, 8 and the inner corner, which is the bottom-left quarter.
         // The four zones therefore tile the loop: each corner sphere touches one zone and each
         // middle sphere touches two.
         zone4.Color = Color.FromArgb(5, Color.Yellow);
         zone4.ColorMethod = colorMethodType.byEntity;
         zone4.EntityData = "t-zone-4";
         model.Entities.Add(zone4);

         # endregion

         model.Entities.Regen();
         model.Invalidate();

         // Rebuilt zones come back with plain t-zone-N tags, so an active heel torsion would lose
         // its zone selection here. ActivateHeelZones selects zones 3 and 4 again to restore it.
         if (model.ActiveTorsionType == TorsionType.Heel)
         {
            ActivateHeelZones(model);
         }
      }

      /// <summary>
      /// Юмалоқнинг марказий нуқтасини аниқлайди
      /// </summary>
      /// <param name="model">модель</param>
      private static Point GetSphereCentroid(Model model, String data)
      {
         // Takes the first entity whose tag starts with the given text; First throws
         // InvalidOperationException when none matches. The as-cast expects a Mesh, which is what
         // CreateSphere produces.
         var sphere = model.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith(data)) as Mesh;
         Point centroid;
         // GetArea returns the surface area and reports the area centroid through the out
         // parameter. Only the centroid is kept; for the symmetric sphere mesh it is the sphere's
         // centre, even after scaling about that centre.
         sphere.GetArea(out centroid);

         return centroid;
      }

      /// <summary>
      /// Юмалоқни ясайди
      /// </summary>
      /// <param name="refPoint">юмалоқ яратиладиган марказий нуқта</param>
      /// <param name="index">индекси</param>
      private static Mesh CreateSphere(Point refPoint, Int32 index)
      {
         // Builds a sphere of radius 1.5 (diameter 3) with 40 by 40 divisions around the origin,
         // then moves it to refPoint. InactivateSphere relies on that diameter of 3 when it scales
         // a sphere back to its resting size.
         var sphereMesh = Mesh.CreateSphere(1.5, 40, 40, Mesh.natureType.RichSmooth);
         // Set entity data for identification at last
         sphereMesh.EntityData = "t-sphere-" + index.ToString();
         // Move to reference point
         sphereMesh.Translate(refPoint.X, refPoint.Y, refPoint.Z);
         // Color white
         sphereMesh.Color = Color.White;
         // ColorMethod byEntity makes the entity's own white Color apply when it is drawn.
         sphereMesh.ColorMethod = colorMethodType.byEntity;
         // Set Index
         sphereMesh.GroupIndex = index;

         return sphereMesh;
      }

      /// <summary>
      /// Индекс рақамидан эффект кодини аниқлаб олади
      /// </summary>
      /// <param name="index">индекс рақами</param>
      /// <param name="left">сол оёқми</param>
      /// <returns>эффект коди</returns>
      private static string GetCodeFromIndex(int index, bool left)
      {
         // Maps a sphere index to an effect code and mirrors the left and right foot. On the left,
         // index 1 gives the pronator-front code; on the right it gives the supinator-front code,
         // and index 3 does the reverse. Indexes 2 and 6 give the same code for either side. Any
         // index outside 1 to 8 matches no case and returns the empty string.
         var code = "";

         switch (index)
         {
            case 1:
               if(left)
                  code = "effect-pronator-front";
               else
                  code = "effect-supinator-front";
               break;
            case 2:
               code = "effect-front-foot";
               break;
            case 3:
               if(left)
                  code = "effect-supinator-front";
               else
                  code = "effect-pronator-front";
               break;
            case 4:
               if (left)
                  code = "effect-supination";
               else
                  code = "effect-pronation";
               break;
            case 5:
               if (left)
                  code = "effect-supinator-back";
               else
                  code = "effect-pronator-back";
               break;
            case 6:
               code = "effect-talonnette";
               break;
            case 7:
               if (left)
                  code = "effect-pronator-back";
               else
                  code = "effect-supinator-back";
               break;
            case 8:
               if (left)
                  code = "effect-pronation";
               else
                  code = "effect-supination";
               break;
         }
         return code;
      }

      /// <summary>
      /// Торсион соҳаларини бирлаштириб турувчи линияни яратади
      /// </summary>
      /// <param name="model">модель</param>
      internal static void CreateTorsionLines(Model model)
      {
         // As in CreateTorsionZones, clearing first lets repeated calls rebuild the loop instead
         // of adding a second set of lines. Sorting the spheres by GroupIndex puts sphere N at
         // spheres[N-1]. At least eight tagged spheres must exist, or the indexing below throws
         // ArgumentOutOfRangeException.
         ModelCleaner.ClearTorsionLineAndZones(model);

         // Get spheres
         var spheres = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-")).OrderBy(ro => ro.GroupIndex).ToList();

         // Now create lines
         CreateLine("t-line-1", spheres[0], spheres[1], model);
         CreateLine("t-line-2", spheres[1], spheres[2], model);
         CreateLine("t-line-3", spheres[2], spheres[3], model);
         CreateLine("t-line-4", spheres[3], spheres[4], model);
         CreateLine("t-line-5", spheres[4], spheres[5], model);
         CreateLine("t-line-6", spheres[5], spheres[6], model);
         CreateLine("t-line-7", spheres[6], spheres[7], model);
         // t-line-N joins sphere N to sphere N+1, and t-line-8 closes the loop from sphere 8 back
         // to sphere 1. ActivateSphere relies on this numbering to pick the lines around a sphere.
         CreateLine("t-line-8", spheres[7], spheres[0], model);
      }

      /// <summary>
      /// Draws a straight line between the centroids of two sphere meshes, white and with weight 2.
      /// Only tags ending in -h or -v switch to yellow with weight 5. The t-line-N tags from
      /// CreateTorsionLines end in a digit, so they keep the white style.
      /// </summary>
      private static void CreateLine(string entityData, Entity firstEntity, Entity secondEntity, Model model)
      {
         Point firstCentroid;

         (firstEntity as Mesh).GetArea(out firstCentroid);

         Point secondCentroid;
         (secondEntity as Mesh).GetArea(out secondCentroid);

         // create line
         var line1 = new Line(firstCentroid, secondCentroid);
         line1.LineWeight = 2;
         // LineWeightMethod byEntity makes this line's own LineWeight apply when it is drawn.
         line1.LineWeightMethod = colorMethodType.byEntity;
         line1.Color = Color.White;
         // 1 2 vertical 
         if (entityData.EndsWith("-h") || entityData.EndsWith("-v"))
         {
            line1.Color = Color.Yellow;
            line1.LineWeight = 5;
         }
         line1.ColorMethod = colorMethodType.byEntity;
         line1.EntityData = entityData;
         model.Entities.Add(line1);
      }

      #endregion
      #region Sphere Selection

      /// <summary>
      /// Doubles the sphere about its own centroid, so a resting diameter of 3 becomes 6, and marks
      /// it selected; InactivateSphere later scales it back. The number after the last dash of the
      /// tag picks the effect code: "t-sphere-4" splits into t, sphere and 4, giving index 4. A
      /// model whose name contains "left" in any letter case counts as the left foot.
      /// </summary>
      internal static void ActivateSphere(Entity ent, Model model)
      {
         Point centroid = null;
         (ent as Mesh).GetArea(out centroid);
         ent.Scale(centroid, 2, 2, 2);
         ent.Selected = true;


         // This query is lazy and runs when the loop below iterates. Every loop line is deselected
         // before the lines around this sphere are selected.
         var otherEntities = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-line-"));

         // then get last charachter and understand effect
         String[] valueParts = (ent.EntityData).ToString().Split('-');
         var index = int.Parse(valueParts[(valueParts.Length - 1)]);

         // get code for effect
         ActiveEffectCode = GetCodeFromIndex(index, model.Name.ToLower().Contains("left"));
         foreach (var item in otherEntities)
         {
            item.Selected = false;
         }

         switch (ent.EntityData.ToString())
         {
            case "t-sphere-1":
               // ForEach is the MoreLinq extension and runs its action on each match at once. The
               // same filter is evaluated twice, once to select and once to set the weight.
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-8" || ro.EntityData.ToString() == "t-line-1")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-8" || ro.EntityData.ToString() == "t-line-1")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-2":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-1" || ro.EntityData.ToString() == "t-line-2" || ro.EntityData.ToString() == "t-line-3" || ro.EntityData.ToString() == "t-line-8")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-1" || ro.EntityData.ToString() == "t-line-2" || ro.EntityData.ToString() == "t-line-3" || ro.EntityData.ToString() == "t-line-8")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-3":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-2" || ro.EntityData.ToString() == "t-line-3")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-2" || ro.EntityData.ToString() == "t-line-3")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-4":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-2" || ro.EntityData.ToString() == "t-line-3" || ro.EntityData.ToString() == "t-line-4" || ro.EntityData.ToString() == "t-line-5")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-2" || ro.EntityData.ToString() == "t-line-3" || ro.EntityData.ToString() == "t-line-4" || ro.EntityData.ToString() == "t-line-5")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-5":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-4" || ro.EntityData.ToString() == "t-line-5")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-4" || ro.EntityData.ToString() == "t-line-5")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-6":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-4" || ro.EntityData.ToString() == "t-line-5" || ro.EntityData.ToString() == "t-line-6" || ro.EntityData.ToString() == "t-line-7")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-4" || ro.EntityData.ToString() == "t-line-5" || ro.EntityData.ToString() == "t-line-6" || ro.EntityData.ToString() == "t-line-7")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-7":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-6" || ro.EntityData.ToString() == "t-line-7")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-6" || ro.EntityData.ToString() == "t-line-7")).ForEach(ro => ro.LineWeight = 4);
               break;
            case "t-sphere-8":
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-6" || ro.EntityData.ToString() == "t-line-7" || ro.EntityData.ToString() == "t-line-8" || ro.EntityData.ToString() == "t-line-1")).ForEach(ro => ro.Selected = true);
               model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-line-6" || ro.EntityData.ToString() == "t-line-7" || ro.EntityData.ToString() == "t-line-8" || ro.EntityData.ToString() == "t-line-1")).ForEach(ro => ro.LineWeight = 4);
               break;
         }

      }

      /// <summary>
      /// Restores a sphere to its resting size whatever its current scale. dif is the sphere's X
      /// extent, and scaling by 3/dif brings that extent back to 3. An activated sphere of width 6
      /// gets a scale of 0.5, and one already at rest gets a factor of about 1. Scaling is about
      /// the centroid, so the sphere stays where it is.
      /// </summary>
      internal static void InactivateSphere(Entity ent)
      {
         var dif = ((Point2D)ent.BoxMax).X - ((Point2D)ent.BoxMin).X;

         var scale = 3 / dif;

         Point centroid = null;
         (ent as Mesh).GetArea(out centroid);

         ent.Scale(centroid, scale, scale, scale);
         ent.Selected = false;
      }

      /// <summary>
      /// Only upward motion is applied. A positive delta.Z lifts the entity; zero or negative
      /// values are ignored, and so are the X and Y parts of delta.
      /// </summary>
      internal static void MoveVertical(Model model, Entity entity, Vector3D delta)
      {
         if (delta.Z > 0)
            entity.Translate(0, 0, delta.Z);
      }

      /// <summary>
      /// Only the middle spheres move, in pairs and along one axis: 2 and 6 slide together in X,
      /// and 4 and 8 slide together in Y. Each pair therefore stays aligned, and the zones' inner
      /// corner follows them. Corner spheres and any other entity fall through both branches, yet
      /// the lines and zones are rebuilt in every case.
      /// </summary>
      internal static void MoveSphere(CustomModel model, Entity entity, Vector3D delta)
      {
         if (entity.EntityData.ToString() == "t-sphere-2" || entity.EntityData.ToString() == "t-sphere-6")
         {
            // Top must be translated beetween t-sphere-1 and t-sphere-3
            Entity beforeEntity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-sphere-1").First();
            Entity afterEntity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-sphere-3").First();

            // The move is applied only if the dragged sphere's box would stay strictly between
            // sphere 1's right edge and sphere 3's left edge. Take spheres 1 and 3 centred at X -4
            // and 14 (edges -2.5 and 12.5) and sphere 2 spanning 3.5 to 6.5. A delta.X of 5 gives
            // 8.5 to 11.5 and is accepted. A delta.X of 8 gives 11.5 to 14.5 and is rejected
            // outright, with no clamping.
            if (delta.X + ((Point2D)entity.BoxMin).X > ((Point2D)beforeEntity.BoxMax).X
                  && delta.X + ((Point2D)entity.BoxMax).X < ((Point2D)afterEntity.BoxMin).X)
            {
               // Both spheres of the pair get the same X shift, whichever one was dragged, and
               // only the dragged sphere's box was tested. The Y and Z parts of delta are dropped.
               var other = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-sphere-2" || ro.EntityData.ToString() == "t-sphere-6")).ToList();
               foreach (var item in other)
               {
                  item.Translate(delta.X, 0, 0);
               }
            }
         }
         else if (entity.EntityData.ToString() == "t-sphere-4" || entity.EntityData.ToString() == "t-sphere-8")
         {
            Entity beforeEntity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-sphere-7").First();
            Entity afterEntity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-sphere-1").First();

            // The Y bounds come from sphere 7's top edge and sphere 1's bottom edge, which are the
            // bottom-left and top-left corners. Only the dragged sphere's box is tested before
            // both 4 and 8 shift by delta.Y.
            if ((delta.Y + ((Point2D)entity.BoxMin).Y) > ((Point2D)beforeEntity.BoxMax).Y
                  && (delta.Y + ((Point2D)entity.BoxMax).Y) < ((Point2D)afterEntity.BoxMin).Y)
            {
               var other = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-sphere-4" || ro.EntityData.ToString() == "t-sphere-8")).ToList();
               foreach (var item in other)
               {
                  item.Translate(0, delta.Y, 0);
               }
            }
         }

              

         // Delete all lines and points and reset
         CreateTorsionLines(model);
         // CreateTorsionZones rebuilds the lines again itself and lays new zones on the moved
         // centroids. The new zones get plain t-zone-N tags, so a zone selection is re-established
         // only in the heel case, through ActivateHeelZones.
         CreateTorsionZones(model);
      }

      /// <summary>
      /// Кўп осиллилик функцияларни юза пойдеворга қўлловчи метод
      /// </summary>
      /// <param name="model">модель</param>
      /// <returns>функция таркиби</returns>
      internal static TorsionType SetTorsion(Model model, double delta)
      {
         // Returns None and leaves the base untouched when the zone selection does not resolve to
         // a sphere. Otherwise it needs an entity tagged exactly warped-base (First throws without
         // one) and the eight spheres sorted by GroupIndex, so spheres[N-1] is sphere N and can
         // serve as a bound for the chosen deformation.
         var selectedEntity = GetSelectedBal(model);

         if (selectedEntity == null)
            return TorsionType.None;

         TorsionType type = TorsionType.None;

         var isLeft = model.Name.ToLower().Contains("left");

         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         // Get spheres
         var spheres = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-")).OrderBy(ro => ro.GroupIndex).ToList();

         // Each case lowers a region of the base near the chosen sphere and records a type and
         // effect code that mirror between the feet. Sphere 1 gives SupinationFrontal on the left
         // foot and PronationFrontal on the right; sphere 3 gives the reverse. Sphere 2 deforms
         // the top part but leaves the type None and ActiveEffectCode unchanged. Sphere 6 gives
         // Heel on both sides.
         switch (selectedEntity.EntityData.ToString())
         {
            case "t-sphere-1":
               // The bounds are sphere 8 for Y and sphere 2 for X, so only vertices at or left of
               // sphere 2's left edge and at or above sphere 8's top edge are lowered.
               var supinationFrontal = SetTorsionFromLeftTopCorner(baseEntity, delta, selectedEntity, spheres[7], spheres[1]);
               
               if (isLeft)
               {
                  ActiveEffectCode = "supination-frontal-effect";
                  type = TorsionType.SupinationFrontal;
               }
               else
               {
                  ActiveEffectCode = "pronation-frontal-effect";
                  type = TorsionType.PronationFrontal;
               }
               break;
            case "t-sphere-2":
               // Sphere 8's top edge bounds the lowered area from below, so only vertices above it
               // drop, and they drop most near sphere 2's Y.
               SetTorsionTopCenter(baseEntity, delta, selectedEntity, spheres[7]);
               type = TorsionType.None;
               break;
            case "t-sphere-3":
               // Sphere 2's left edge and sphere 4's top edge bound the top-right region that is
               // lowered.
               SetTorsionFromRightTopCorner(baseEntity, delta, selectedEntity, spheres[1], spheres[3]);
               
               if (isLeft)
               {
                  ActiveEffectCode = "pronation-frontal-effect";
                  type = TorsionType.PronationFrontal;
               }
               else
               {
                  ActiveEffectCode = "supination-frontal-effect";
                  type = TorsionType.SupinationFrontal;
               }
               break;
            case "t-sphere-4":
               // Vertices right of sphere 2's right edge are lowered, and they drop most near
               // sphere 4's X.
               SetTorsionRightCenter(baseEntity, delta, selectedEntity, spheres[1]);
               
               if (isLeft)
               {
                  ActiveEffectCode = "pronation-effect";
                  type = TorsionType.Pronation;
               }
               else
               {
                  ActiveEffectCode = "supination-effect";
                  type = TorsionType.Supination;
               }
               break;
            case "t-sphere-5":
               // Sphere 6's left edge and sphere 4's top edge bound the bottom-right region that
               // is lowered.
               SetTorsionFromRightBottomCorner(baseEntity, delta, selectedEntity, spheres[3], spheres[5]);
               
               if (isLeft)
               {
                  ActiveEffectCode = "pronation-back-effect";
                  type = TorsionType.PronationBack;
               }
               else
               {
                  ActiveEffectCode = "supination-back-effect";
                  type = TorsionType.SupinationBack;
               }
               break;
            case "t-sphere-6":
               // The Y bound again comes from sphere 8's top edge, so every vertex below it is
               // lowered, and they drop most near sphere 6's Y.
               SetTorsionBottomCenter(baseEntity, delta, selectedEntity, spheres[7]);
               ActiveEffectCode = "heel-effect";
               type = TorsionType.Heel;
               break;
            case "t-sphere-7":
               // Sphere 6's left edge and sphere 8's top edge bound the bottom-left region that is
               // lowered.
               SetTorsionFromLeftBottomCorner(baseEntity, delta, selectedEntity, spheres[5], spheres[7]);
               if (isLeft)
               {
                  ActiveEffectCode = "supination-back-effect";
                  type = TorsionType.SupinationBack;
               }
               else
               {
                  ActiveEffectCode = "pronation-back-effect";
                  type = TorsionType.PronationBack;
               }
               break;
            case "t-sphere-8":
               // Vertices left of sphere 2's right edge are lowered, and they drop most near
               // sphere 8's X.
               SetTorsionLeftCenter(baseEntity, delta, selectedEntity, spheres[1]);

               
               if (isLeft)
               {
                  ActiveEffectCode = "supination-effect";
                  type = TorsionType.Supination;
               }
               else
               {
                  ActiveEffectCode = "pronation-effect";
                  type = TorsionType.Pronation;
               }
               break;
         }

         return type;
      }

      /// <summary>
      /// Рангли харитадан қайсидир композитни
      /// караётганини билиб олади
      /// </summary>
      /// <param name="model">модель</param>
      /// <returns>сфера</returns>
      private static Entity GetSelectedBal(Model model)
      {
         // Reads the selection state from the -selected suffix on the four zone tags. All four
         // zones must exist, because GetZone yields null for a missing zone and reading its
         // EntityData then throws. A single selected zone maps to its outer corner sphere: zone 1
         // to sphere 1, zone 2 to sphere 3, zone 3 to sphere 5 and zone 4 to sphere 7.
         var firstZone = GetZone(model, "t-zone-1").EntityData.ToString().Contains("selected");
         var secondZone = GetZone(model, "t-zone-2").EntityData.ToString().Contains("selected");
         var thirdZone = GetZone(model, "t-zone-3").EntityData.ToString().Contains("selected");
         var fourthZone = GetZone(model, "t-zone-4").EntityData.ToString().Contains("selected");

         if (firstZone && !secondZone && !thirdZone && !fourthZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-1")).FirstOrDefault();
            return entity;
         }
         else if (!firstZone && secondZone && !thirdZone && !fourthZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-3")).FirstOrDefault();
            return entity;
         }
            
         else if (!firstZone && !secondZone && thirdZone && !fourthZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-5")).FirstOrDefault();
            return entity;
         }
            
         else if (!firstZone && !secondZone && !thirdZone && fourthZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-7")).FirstOrDefault();
            return entity;
         }
            
         else if (firstZone && secondZone)
         {
            // Pairs are tested in the order 1-2, 2-3, 3-4, 4-1, and each test ignores the other
            // two zones. Three selected zones such as 1, 2 and 3 therefore resolve to sphere 2 by
            // the first match. Only the diagonal pairs (1 with 3, or 2 with 4) on their own, or no
            // selection at all, reach the final branch and give null.
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-2")).FirstOrDefault();
            return entity;
         }
            
         else if (secondZone && thirdZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-4")).FirstOrDefault();
            return entity;
         }

         else if (thirdZone && fourthZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-6")).FirstOrDefault();
            return entity;
         }

         else if (fourthZone && firstZone)
         {
            var entity = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-8")).FirstOrDefault();
            return entity;
         }

         else
            return null;
        }

      #region Torsion by sphere ON Base
      # region Top
      /// <summary>
      /// Lowers every base vertex at or above limitBall's top edge (sphere 8 when called from
      /// SetTorsion) by delta * (1 - y/max). Here y is the vertex's Y distance from the origin
      /// sphere's centroid, and max is the largest DistanceYToOrigin among the CustomPoint copies
      /// built around that centroid. With delta 2 and max 20, a vertex at y 5 drops 1.5 and one at
      /// y 20 stays put. An empty selection makes Max throw.
      /// </summary>
      private static void SetTorsionTopCenter(Entity baseEnt, double delta, Entity originBall, Entity limitBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.Y >= limitBall.BoxMax.Y).ToList();

         // The copies only supply distances for max. The loop below writes to the original vertex
         // objects, so the base mesh itself changes.
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceYToOrigin);
         double y = 0;
         foreach (var item in items)
         {
            y = Math.Abs(item.Y - centroid.Y);
            item.Z -= (delta - (delta * Math.Abs(y / max)));
         }
      }
      #endregion
      # region Bottom
      /// <summary>
      /// Mirror of the top-centre case: vertices at or below limitBall's top edge drop by delta *
      /// (1 - y/max), with y measured from the bottom-centre sphere's centroid, so the drop is
      /// largest nearest that sphere's Y.
      /// </summary>
      private static void SetTorsionBottomCenter(Entity baseEnt, double delta, Entity originBall, Entity limitBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.Y <= limitBall.BoxMax.Y).ToList();

         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceYToOrigin);
         double y = 0;
         foreach (var item in items)
         {
            y = Math.Abs(item.Y - centroid.Y);
            item.Z -= (delta - (delta * Math.Abs(y / max)));
         }
      }
      #endregion
      #region Right
      /// <summary>
      /// Selects vertices at or right of limitBall's right edge and lowers each by delta * (1 -
      /// x/max). x is the vertex's X distance from the origin sphere's centroid, so the drop
      /// shrinks linearly away from that sphere.
      /// </summary>
      private static void SetTorsionRightCenter(Entity baseEnt, double delta, Entity originBall, Entity limitBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.X >= limitBall.BoxMax.X).ToList();

         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceXToOrigin);
         double x = 0;
         foreach (var item in items)
         {
            x = Math.Abs(item.X - centroid.X);
            item.Z -= (delta - (delta * Math.Abs(x / max)));
         }
      }
      #endregion
      #region Left

      /// <summary>
      /// Left-hand counterpart: it takes vertices at or left of limitBall's right edge and lowers
      /// them most where X is closest to the origin sphere's centroid.
      /// </summary>
      private static void SetTorsionLeftCenter(Entity baseEnt, double delta, Entity originBall, Entity limitBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);
         
         var items = baseEnt.Vertices.Where(ro => ro.X <= limitBall.BoxMax.X).ToList();

         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceXToOrigin);
         double x = 0;
         foreach (var item in items)
         {
            x = Math.Abs(item.X - centroid.X);
            item.Z -= (delta - (delta * Math.Abs(x / max)));
         }
      }

      /// <summary>
      /// Point-based overload used by the public Supination, Pronation and full-length methods.
      /// limitBall.X bounds the selection from the right, and originBall is the reference for both
      /// x and max. In Supination on the left foot, limitBall is BoxMax, so every vertex qualifies,
      /// and the origin is BoxMin. With delta 2 and max 10, a vertex 5 from BoxMin.X drops 2 -
      /// 2*0.5 = 1.
      /// </summary>
      private static void SetTorsionLeftCenter(Entity baseEnt, double delta, Point originBall, Point limitBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.X <= limitBall.X).ToList();

         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceXToOrigin);
         double x = 0;
         foreach (var item in items)
         {
            x = Math.Abs(item.X - originBall.X);
            item.Z -= (delta - (delta * Math.Abs(x / max)));
         }
      }
      #endregion
      # region Right
      /// <summary>
      /// Mirror of the point-based left case: it takes vertices at or right of limitBall.X,
      /// measured from originBall. With limitBall at the box centre, as in the full-length methods,
      /// only the right half of the base is lowered.
      /// </summary>
      private static void SetTorsionRightCenter(Entity baseEnt, double delta, Point originBall, Point limitBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.X >= limitBall.X).ToList();

         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceXToOrigin);
         double x = 0;
         foreach (var item in items)
         {
            x = Math.Abs(item.X - originBall.X);
            item.Z -= (delta - (delta * Math.Abs(x / max)));
         }
      }
      # endregion
      #region Activators

      #region Left
      #region Effects
      /// <summary>
      /// Lowers a top-left region (X at most afterBall.X, Y at least beforeBall.Y) in two passes.
      /// The vertex nearest originBall becomes refPoint. Each vertex first drops by delt = delta *
      /// (1 - d*d/(max*max)), where d is its distance to refPoint and max the largest such
      /// distance. The second pass adds back delt * (1 - dis*dis/(maxDis*maxDis)), where dis is the
      /// X distance to afterBall.X. The net drop is delt * (dis/maxDis) squared: zero along
      /// afterBall.X and the full delt at the far edge.
      /// </summary>
      private static Point SupinationFrontalEffect(Entity baseEnt, double delta, Point originBall, Point beforeBall, Point afterBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.X <= afterBall.X && ro.Y >= beforeBall.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         // OrderBy followed by First picks the vertex closest to originBall. With no vertex in the
         // region, First throws InvalidOperationException.
         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         // Each entry keeps the vertex object together with the amount it was lowered, so the
         // second pass can scale that same amount back.
         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());

            // With delta 2 and d equal to max/2, delt is 2 * (1 - 0.25) = 1.5. If the vertex also
            // sits halfway in X (dis = maxDis/2), the second pass leaves a net drop of 1.5 * 0.25
            // = 0.375.
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         // maxDis is the X span from the region's leftmost vertex to afterBall.X, which is the
         // largest dis the second pass can see. It is zero when every vertex shares afterBall's X,
         // and the division then gives a non-finite result.
         var maxDis = Math.Abs(items.Min(ro => ro.X) - afterBall.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - afterBall.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }

         return refPoint.ToPoint3D();
      }
      /// <summary>
      /// Top-right counterpart: it takes vertices with X at least beforeBall.X and Y at least
      /// afterBall.Y and drops them around the vertex nearest originBall. It then restores them
      /// toward beforeBall.X by the same squared rule, with maxDis taken from the rightmost vertex.
      /// Unlike the top-left version, it returns nothing.
      /// </summary>
      private static void PronationFrontalEffect(Entity baseEnt, double delta, Point originBall, Point beforeBall, Point afterBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.X >= beforeBall.X && ro.Y >= afterBall.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Max(ro => ro.X) - beforeBall.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - beforeBall.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }
         
      }
      /// <summary>
      /// Bottom-right region: X at least afterBall.X and Y at most beforeBall.Y. The restore pass
      /// measures X distance from afterBall.X out to the rightmost vertex, so vertices on
      /// afterBall.X end with no net drop.
      /// </summary>
      private static void SupinationBackEffect(Entity baseEnt, double delta, Point originBall, Point beforeBall, Point afterBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.X >= afterBall.X && ro.Y <= beforeBall.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Max(ro => ro.X) - afterBall.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - afterBall.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }
      }
      /// <summary>
      /// Bottom-left region: X at most beforeBall.X and Y at most afterBall.Y. The restore pass
      /// measures X distance from beforeBall.X out to the leftmost vertex.
      /// </summary>
      private static void PronationBackEffect(Entity baseEnt, double delta, Point originBall, Point beforeBall, Point afterBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.X <= beforeBall.X && ro.Y <= afterBall.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Min(ro => ro.X) - beforeBall.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - beforeBall.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }
      }
      /// <summary>
      /// Lowers every vertex at or below limitBall.Y by delta * (1 - y/max), where y is the Y
      /// distance from originBall. With the bottom-edge origin used by the public HeelEffect, the
      /// drop is largest along the base's lowest Y and fades toward the limit.
      /// </summary>
      private static void HeelEffect(Entity baseEnt, double delta, Point originBall, Point limitBall)
      {
         var items = baseEnt.Vertices.Where(ro => ro.Y <= limitBall.Y).ToList();

         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, originBall)).ToList();

         var max = itemsClone.Max(ro => ro.DistanceYToOrigin);
         double y = 0;
         foreach (var item in items)
         {
            y = Math.Abs(item.Y - originBall.Y);
            item.Z -= (delta - (delta * Math.Abs(y / max)));
         }
      }
      #endregion
      /// <summary>
      /// Sphere-driven version of the top-left effect. The region is bounded by afterBall's left
      /// edge in X and beforeBall's top edge in Y, and refPoint is the vertex nearest the origin
      /// sphere's centroid; SetTorsion passes spheres 1, 8 and 2. The drop and restore follow the
      /// same squared rule, with dis measured from afterBall's left edge, and refPoint is returned.
      /// </summary>
      private static Point SetTorsionFromLeftTopCorner(Entity baseEnt, double delta, Entity originBall, Entity beforeBall, Entity afterBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.X <= afterBall.BoxMin.X && ro.Y >= beforeBall.BoxMax.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            // Vertices are changed in place on the base entity. The same Point objects are stored
            // in loweredVertices, so the second pass adjusts those same vertices.
            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Min(ro => ro.X) - afterBall.BoxMin.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - afterBall.BoxMin.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }

         return refPoint.ToPoint3D();
      }
      #endregion
      #region Right
      #region Effects

      #endregion
      /// <summary>
      /// Top-right region: X at or right of beforeBall's left edge (sphere 2 from SetTorsion) and Y
      /// at or above afterBall's top edge (sphere 4). The restore factor is 1 at sphere 2's left
      /// edge and 0 at the rightmost vertex.
      /// </summary>
      private static void SetTorsionFromRightTopCorner(Entity baseEnt, double delta, Entity originBall, Entity beforeBall, Entity afterBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.X >= beforeBall.BoxMin.X && ro.Y >= afterBall.BoxMax.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Max(ro => ro.X) - beforeBall.BoxMin.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - beforeBall.BoxMin.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }

      }
      /// <summary>
      /// Bottom-right region: X at or right of afterBall's left edge (sphere 6) and Y at or below
      /// beforeBall's top edge (sphere 4). The restore pass is measured from sphere 6's left edge
      /// out to the rightmost vertex.
      /// </summary>
      private static void SetTorsionFromRightBottomCorner(Entity baseEnt, double delta, Entity originBall, Entity beforeBall, Entity afterBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.X >= afterBall.BoxMin.X && ro.Y <= beforeBall.BoxMax.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Max(ro => ro.X) - afterBall.BoxMin.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - afterBall.BoxMin.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }

      }
      /// <summary>
      /// Bottom-left region: X at or left of beforeBall's left edge (sphere 6) and Y at or below
      /// afterBall's top edge (sphere 8). The restore pass is measured from sphere 6's left edge
      /// out to the leftmost vertex.
      /// </summary>
      private static void SetTorsionFromLeftBottomCorner(Entity baseEnt, double delta, Entity originBall, Entity beforeBall, Entity afterBall)
      {
         Point centroid;
         (originBall as Mesh).GetArea(out centroid);

         var items = baseEnt.Vertices.Where(ro => ro.X <= beforeBall.BoxMin.X && ro.Y <= afterBall.BoxMax.Y).ToList();
         var itemsClone = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, centroid)).ToList();

         var refPoint = itemsClone.OrderBy(ro => ro.DistanceToOrigin).First();

         var t = items.Select(ro => new CustomPoint(ro.X, ro.Y, ro.Z, refPoint.ToPoint3D())).ToList();
         var max = t.Max(ro => ro.DistanceToOrigin);
         double distance = 0;

         var loweredVertices = new List<KeyValuePair<Point, double>>();

         foreach (var item in items)
         {
            distance = Point3D.Distance(item, refPoint.ToPoint3D());
            var delt = delta - ((delta * (distance * distance)) / (max * max));

            item.Z -= delt;
            loweredVertices.Add(new KeyValuePair<Point, double>(item, delt));
         }

         var maxDis = Math.Abs(items.Min(ro => ro.X) - beforeBall.BoxMin.X);
         double dis = 0;
         foreach (var item in loweredVertices)
         {
            dis = Math.Abs(item.Key.X - beforeBall.BoxMin.X);

            item.Key.Z += item.Value - ((item.Value * (dis * dis)) / (maxDis * maxDis));
         }

      }

      #endregion
      #endregion
      #endregion
      #endregion
      #region Zone Selection
      /// <summary>
      /// Toggles the clicked zone and clears others so that the selection stays within the pairs
      /// GetSelectedBal understands. It returns whether any zone ends up selected. Exceptions,
      /// including a missing zone or a null tag, are reported through ParseError and give false.
      /// </summary>
      public static bool ZoneClick(CustomModel model, Entity entity)
      {
       try
       {
         var firstZone = GetZone(model, "t-zone-1");
         var secondZone = GetZone(model, "t-zone-2");
         var thirdZone = GetZone(model, "t-zone-3");
         var fourthZone = GetZone(model, "t-zone-4");

         // While a torsion type is active the selection is frozen: nothing changes, and the result
         // only reports whether a zone is already selected. ActivateHeelZones sets the type to
         // None before clicking so that its clicks get past this check.
         if (model.ActiveTorsionType != TorsionType.None)
         {
            // if any of them is selected then skip this event
            return (firstZone.EntityData.ToString().Contains("selected") ||
                     secondZone.EntityData.ToString().Contains("selected") ||
                     thirdZone.EntityData.ToString().Contains("selected") ||
                     fourthZone.EntityData.ToString().Contains("selected"));
         }

         // deselect all
         InactivateAllSpheres(model);

         // value holds the tag from before the toggle, and it still starts with t-zone-N either
         // way, so the clearing checks below run whether the click selected or cleared the zone.
         var value = entity.EntityData.ToString();
         
         // Take out selected from entity
         // Or add selected at last of string
         if (value.EndsWith("-selected"))
         {
            // Removing the suffix returns the zone to alpha 5; adding it raises alpha to 100 so
            // the selected quarter shows in stronger yellow. Clicking a selected zone therefore
            // deselects it.
            entity.EntityData = value.Replace("-selected", "");
            entity.Color = Color.FromArgb(5, Color.Yellow);
         }
         else
         {
            entity.EntityData = value + "-selected";
            entity.Color = Color.FromArgb(100, Color.Yellow);
         }

            // Deselect all

            if (value.StartsWith("t-zone-1"))
         {
            // Clicking zone 1 clears zones 2 and 3, which leaves zone 4 as its only possible
            // partner (the 4-1 pair, sphere 8). Likewise, zone 2 clears zones 1 and 4 (partner 3,
            // sphere 4), zone 3 clears zone 1 (partner 2 or 4), and zone 4 clears zone 2 (partner
            // 1 or 3).
            thirdZone.EntityData = thirdZone.EntityData.ToString().Replace("-selected", "");
            thirdZone.Color = Color.FromArgb(5, Color.Yellow);

            secondZone.EntityData = secondZone.EntityData.ToString().Replace("-selected", "");
            secondZone.Color = Color.FromArgb(5, Color.Yellow);
         }
         if (value.StartsWith("t-zone-2"))
         {
            fourthZone.EntityData = fourthZone.EntityData.ToString().Replace("-selected", "");
            fourthZone.Color = Color.FromArgb(5, Color.Yellow);

            firstZone.EntityData = firstZone.EntityData.ToString().Replace("-selected", "");
            firstZone.Color = Color.FromArgb(5, Color.Yellow);
         }
         if (value.StartsWith("t-zone-3"))
         {
            firstZone.EntityData = firstZone.EntityData.ToString().Replace("-selected", "");
            firstZone.Color = Color.FromArgb(5, Color.Yellow);
         }
         if (value.StartsWith("t-zone-4"))
         {
            secondZone.EntityData = secondZone.EntityData.ToString().Replace("-selected", "");
            secondZone.Color = Color.FromArgb(5, Color.Yellow);
         }


         model.Entities.Regen();
         model.Invalidate();

         // The result covers all four zones after clearing, not only the clicked one, so
         // deselecting one zone can still return true.
         return (firstZone.EntityData.ToString().Contains("selected") ||
                     secondZone.EntityData.ToString().Contains("selected") ||
                     thirdZone.EntityData.ToString().Contains("selected") ||
                     fourthZone.EntityData.ToString().Contains("selected"));
         }
         catch (Exception ex)
         {
            UserMethods.ParseError(ex, "ZoneClick", true);
            return false;
         }
      }

      /// <summary>
      /// Returns the first entity whose tag starts with the given prefix, so it finds a zone
      /// whether or not -selected is appended. It returns null when no such entity exists.
      /// </summary>
      private static Entity GetZone(Model model, String data)
      {
         var firstZone = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith(data)).FirstOrDefault();
         return firstZone;
      }

      /// <summary>
      /// Shrinks every sphere back to its resting size and deselects all loop lines. Line weights
      /// set by ActivateSphere are left as they are.
      /// </summary>
      private static void InactivateAllSpheres(Model model)
      {
         var allSpheres = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-sphere-")).ToList();
         foreach (var sphere in allSpheres)
         {
            TorsionHelper.InactivateSphere(sphere);
         }

         var otherEntities = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-line-"));
         
         foreach (var item in otherEntities)
         {
            item.Selected = false;
         }
      }

      #endregion

      /// <summary>
      /// True when any zone tag carries the -selected suffix.
      /// </summary>
      internal static bool HasSelectedTorsionItems(CustomModel model)
      {
         // Is anythine else selected
         return model.Entities.Any(ro => ro.EntityData != null && 
               ro.EntityData.ToString().StartsWith("t-zone-") && 
               ro.EntityData.ToString().EndsWith("-selected"));
      }

      /// <summary>
      /// Tests for any entity whose tag starts with t-zone-, so it reports true once
      /// CreateTorsionZones has run.
      /// </summary>
      internal static bool HasTorsionSpheres(CustomModel model)
      {
         return model.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-zone-"));
      }

      /// <summary>
      /// Кўп осиллилик функцияни поғонга қўлловчи метод
      /// </summary>
      /// <param name="model">модель</param>
      public static void Supination(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         // On a left foot this lowers the left side of the base: limit BoxMax admits every vertex,
         // and the drop fades from BoxMin.X. On a right foot, limit BoxMin admits every vertex,
         // and the drop fades from BoxMax.X. Both sides record supination-effect.
         var isLeft = model.Name.ToLower().Contains("left");

         if (isLeft)
         {
            SetTorsionLeftCenter(baseEntity, delta, baseEntity.BoxMin, baseEntity.BoxMax);
            ActiveEffectCode = "supination-effect";
         }
         else
         {
            SetTorsionRightCenter(baseEntity, delta, baseEntity.BoxMax, baseEntity.BoxMin);
            ActiveEffectCode = "supination-effect";
         }
      }

      /// <summary>
      /// Кўп осиллилик функцияни собиқликка қўлловчи метод
      /// </summary>
      /// <param name="model">модель</param>
      public static void Pronation(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         // Mirror of Supination: a left foot lowers the right side, measured from BoxMax.X, and a
         // right foot lowers the left side, measured from BoxMin.X.
         var isLeft = model.Name.ToLower().Contains("left");

         if (isLeft)
         {
            SetTorsionRightCenter(baseEntity, delta, baseEntity.BoxMax, baseEntity.BoxMin); 
            ActiveEffectCode = "pronation-effect";
         }
         else
         {
            SetTorsionLeftCenter(baseEntity, delta, baseEntity.BoxMin, baseEntity.BoxMax);
            ActiveEffectCode = "pronation-effect";
         }
      }

      /// <summary>
      /// Кўргонча
      /// </summary>
      public static void FullLengtSupinator(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         var isLeft = model.Name.ToLower().Contains("left");

         // The box centre, with Z 0, serves as the limit, so only half of the base is lowered: the
         // left half on a left foot, measured from BoxMin.X, and the right half otherwise. For a
         // box from X 0 to 10 the centre X is 5, so on a left foot only vertices with X at most 5
         // move.
         var centralValue = new Point(
            (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
            (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
            0);
         if (isLeft)
         {
            SetTorsionLeftCenter(baseEntity, delta, baseEntity.BoxMin, centralValue);
            ActiveEffectCode = "supination-full-effect";
         }
         else
         {
            SetTorsionRightCenter(baseEntity, delta, baseEntity.BoxMax, centralValue);
            ActiveEffectCode = "supination-full-effect";
         }
      }

      /// <summary>
      /// Қўргонча
      /// </summary>
      /// <param name="model">модель</param>
      /// <param name="delta">фарқи</param>
      public static void FullLengthPronator(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         // Uses the same half-width limit as the full-length supinator with the sides swapped: the
         // right half on a left foot and the left half otherwise.
         var isLeft = model.Name.ToLower().Contains("left");

         var centralValue = new Point(
             (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
            (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
            0);

         if (isLeft)
         {
            SetTorsionRightCenter(baseEntity, delta, baseEntity.BoxMax, centralValue);
            ActiveEffectCode = "pronation-full-effect";
         }
         else
         {
            SetTorsionLeftCenter(baseEntity, delta, baseEntity.BoxMin, centralValue);
            ActiveEffectCode = "pronation-full-effect";
         }
      }

      public static void SupinationFrontalEffect(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         var isLeft = model.Name.ToLower().Contains("left");


         // On a left foot this lowers the top-left quarter, with the origin at the top-left box
         // corner and the bounds at mid X and mid Y. On a right foot it lowers the top-right
         // quarter from BoxMax through PronationFrontalEffect. Both sides record
         // supination-frontal-effect.
         if (isLeft)
         {
            var topCenter = new Point(
                (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
               ((Point2D)baseEntity.BoxMax).Y,
               0);

            var rightCenter = new Point(
               ((Point2D)baseEntity.BoxMax).X,
               (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
               0);

            SupinationFrontalEffect(baseEntity, delta, new Point(((Point2D)baseEntity.BoxMin).X, ((Point2D)baseEntity.BoxMax).Y, 0), rightCenter, topCenter);
            ActiveEffectCode = "supination-frontal-effect";
         }
         else
         {
            var topCenter = new Point(
                (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
                ((Point2D)baseEntity.BoxMax).Y,
                0);

            var rightCenter = new Point(
                ((Point2D)baseEntity.BoxMax).X,
                (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
                0);

            PronationFrontalEffect(baseEntity, delta, baseEntity.BoxMax, topCenter, rightCenter);
            ActiveEffectCode = "supination-frontal-effect";
         }
      }

      public static void PronationFrontalEffect(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         var isLeft = model.Name.ToLower().Contains("left");

         // Mirror of SupinationFrontalEffect: the top-right quarter on a left foot and the
         // top-left quarter on a right foot, both recorded as pronation-frontal-effect.
         if (isLeft)
         {
            var topCenter = new Point(
                (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
               ((Point2D)baseEntity.BoxMax).Y,
               0);

            var rightCenter = new Point(
               ((Point2D)baseEntity.BoxMax).X,
               (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
               0);

            PronationFrontalEffect(baseEntity, delta, baseEntity.BoxMax, topCenter, rightCenter);
            ActiveEffectCode = "pronation-frontal-effect";
         }
         else
         {
            var topCenter = new Point(
                (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
                ((Point2D)baseEntity.BoxMax).Y,
                0);

            var rightCenter = new Point(
                ((Point2D)baseEntity.BoxMax).X,
                (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
                0);

            SupinationFrontalEffect(baseEntity, delta, new Point(((Point2D)baseEntity.BoxMin).X, ((Point2D)baseEntity.BoxMax).Y, 0), rightCenter, topCenter);
            ActiveEffectCode = "pronation-frontal-effect";
         }
      }

      public static void SupinationBackEffect(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         var isLeft = model.Name.ToLower().Contains("left");


         // On a left foot the bottom-left quarter is lowered from BoxMin, bounded by mid X and mid
         // Y. On a right foot the bottom-right quarter is lowered from the (BoxMax.X, BoxMin.Y)
         // corner, bounded by mid X and mid Y.
         if (isLeft)
         {
            var downCenter = new Point(
           (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
           ((Point2D)baseEntity.BoxMin).Y,
           0);

            var leftCenter = new Point(
               ((Point2D)baseEntity.BoxMin).X,
               (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
               0);

            PronationBackEffect(baseEntity, delta, baseEntity.BoxMin, downCenter, leftCenter);
            ActiveEffectCode = "supination-back-effect";
         }
         else
         {
            var topCenter = new Point(
            ((Point2D)baseEntity.BoxMax).X,
            (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
            0);

            var bottomCenter = new Point(
                (((Point2D)baseEntity.BoxMin).X + ((Point2D)baseEntity.BoxMax).X) / 2,
                ((Point2D)baseEntity.BoxMin).Y / 2,
                0);

            SupinationBackEffect(baseEntity, delta, new Point(((Point2D)baseEntity.BoxMax).X, ((Point2D)baseEntity.BoxMin).Y, 0), topCenter, bottomCenter);
            ActiveEffectCode = "supination-back-effect";
         }
      }

      public static void PronationBackEffect(Model model, double delta)
      {
         // Selected base is 
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         var isLeft = model.Name.ToLower().Contains("left");

         // Mirror of SupinationBackEffect: the bottom-right quarter on a left foot and the
         // bottom-left quarter on a right foot.
         if (isLeft)
         {
            var topCenter = new Point(
            ((Point2D)baseEntity.BoxMax).X,
            (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
            0);

            var bottomCenter = new Point(
                (((Point2D)baseEntity.BoxMin).X + ((Point2D)baseEntity.BoxMax).X) / 2,
                ((Point2D)baseEntity.BoxMin).Y / 2,
                0);

            SupinationBackEffect(baseEntity, delta, new Point(((Point2D)baseEntity.BoxMax).X, ((Point2D)baseEntity.BoxMin).Y, 0), topCenter, bottomCenter);
            ActiveEffectCode = "pronation-back-effect";
         }
         else
         {
            var downCenter = new Point(
            (((Point2D)baseEntity.BoxMax).X + ((Point2D)baseEntity.BoxMin).X) / 2,
            ((Point2D)baseEntity.BoxMin).Y,
            0);

            var leftCenter = new Point(
                ((Point2D)baseEntity.BoxMin).X,
                (((Point2D)baseEntity.BoxMax).Y + ((Point2D)baseEntity.BoxMin).Y) / 2,
                0);

            PronationBackEffect(baseEntity, delta, baseEntity.BoxMin, downCenter, leftCenter);
            ActiveEffectCode = "pronation-back-effect";
         }
      }

      public static void HeelEffect(Model model, double delta)
      {
         var baseEntity = model.Entities.First(ro => ro.EntityData != null && (ro.EntityData).ToString() == "warped-base");

         // Lowers the lower half of the base, meaning vertices at or below the centre Y. The drop
         // is largest at the bottom edge's Y and fades toward the centre. Unlike the other
         // effects, it does not depend on the foot side.
         HeelEffect(baseEntity, delta, new Point((((Point2D)baseEntity.BoxMin).X + ((Point2D)baseEntity.BoxMax).X) / 2, ((Point2D)baseEntity.BoxMin).Y, 0),
            new Point((((Point2D)baseEntity.BoxMin).X + ((Point2D)baseEntity.BoxMax).X) / 2, (((Point2D)baseEntity.BoxMin).Y + ((Point2D)baseEntity.BoxMax).Y) / 2, 0));
         ActiveEffectCode = "heel-effect";
      }

      /// <summary>
      /// Only the type string heeleffect does anything. It hides spheres 2 and 6 and the entity
      /// tagged t-torsion-line-zone-v, skipping any that are absent. Other types leave the model
      /// unchanged.
      /// </summary>
      internal static void HidePointsAndLines(Model model, string type)
      {
         if (type == "heeleffect" )
         {
            var torsionSphere = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-sphere-2");
            if (torsionSphere != null)
               torsionSphere.Visible = false;

            torsionSphere = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-sphere-6");
            if (torsionSphere != null)
               torsionSphere.Visible = false;

            var torsionLine = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-torsion-line-zone-v");
            if (torsionLine != null)
               torsionLine.Visible = false;
         }
      }

      /// <summary>
      /// Ушбу функция Пятка зонасини фақат танлаб олинишига ўтказади, элиминация учун 
      /// Зоналарнинг қолганига катта ёрдам беради
      /// </summary>
      /// <param name="model">Модель</param>
      internal static void ActivateHeelZones(CustomModel model)
      {
         // Clicking zone 4 and then zone 3 on freshly built zones selects zone 4 (clearing zone 2)
         // and then zone 3 (clearing zone 1). That leaves the 3-4 pair, which GetSelectedBal maps
         // to sphere 6, the heel. The variable named third holds zone 4. Zone 3 is looked up with
         // First, so it must exist whenever zone 4 does. Without zone 4 the type stays None.
         model.ActiveTorsionType = TorsionType.None;
         var third = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-zone-4");
         if (third != null)
         {
            var fourth = model.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "t-zone-3");
            ZoneClick(model, third);
            ZoneClick(model, fourth);
            model.ActiveTorsionType = TorsionType.Heel;
         }
      }
      // Кўп суюкли ѓункциялар таркиби
      public static String ActiveEffectCode = "";

      /// <summary>
      /// The value SetTorsion returns and the type kept in the model's ActiveTorsionType. Any value
      /// other than None freezes ZoneClick, and Heel makes CreateTorsionZones reselect zones 3 and
      /// 4 after a rebuild.
      /// </summary>
      public enum TorsionType
      {
         None = 0,
         SupinationFrontal = 1,
         PronationFrontal = 2,
         SupinationBack = 3,
         PronationBack = 4,
         Heel = 5,
         Supination = 6,
         Pronation = 7,
      }
   }
}
