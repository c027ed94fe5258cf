/*
 * Places initial Lisfranc and Chopart landmark points on a scanned foot mesh and stores them on
 * the current scan's left or right foot. For each joint side it takes a horizontal band of
 * vertices at a fixed fraction of the mesh's Y extent and picks the vertex with the largest or
 * smallest X in that band. The left foot takes lateral points at maximum X and medial points at
 * minimum X, and the right foot mirrors this. A fifth point near the mesh's X midline is stored as
 * the Lisfranc center, and every point is marked with the Initial status.
 */
using PrideVik.LIB.Classes;
using P7DataCenter;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Controls;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable
    {
        private void AddLissChopartPoints(string foot)
        {
            // The comparison is case-sensitive, so any other value, including null or "Left",
            // takes the right-foot branch.
            if (foot == "left")
            {
                // Requires the scene to hold at least one entity, and the first one is read as the
                // foot mesh.
                var currEnt = sceneLeft.Entities[0];
                // Each band centre scales the sum of the highest and lowest Y, not the span; with
                // Y from 0 to 300 the four centres are 100, 150, about 93.1 and about 77.8.
                double midYLateralLisFranc = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) * 0.33333333333333337;
                double midYMedialLisFranc = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) / 2;
                double midYLateralChopart = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) * 0.31034482758620685;
                double midYMedialChopart = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) * 0.2592592592592593;
                //
                // Lateral Lis-Franc Intersection
                //
                var tempList = currEnt.Vertices.Where(ro => ro.Y >= midYLateralLisFranc - 1 && ro.Y <= midYLateralLisFranc + 1).ToList();
                // The band is 2 units tall (centre ±1); if no vertex falls in it, Max throws
                // InvalidOperationException on the empty list.
                double xRef = tempList.Max(ro => ro.X);
                // Exact equality is reliable here because xRef was read from this same list; among
                // ties, the first vertex in mesh order wins.
                var b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.LeftFoot.LateralLisFranc = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);
                //
                // Medial Lis-Franc Intersection
                //
                tempList = currEnt.Vertices.Where(ro => ro.Y >= midYMedialLisFranc - 1 && ro.Y <= midYMedialLisFranc + 1).ToList();
                // On the left foot, medial points are the minimum-X extreme and lateral points are
                // the maximum-X extreme.
                xRef = tempList.Min(ro => ro.X);
                b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.LeftFoot.MedialLisFranc = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);
                //
                // Lateral Chopart Intersection
                //
                tempList = currEnt.Vertices.Where(ro => ro.Y >= midYLateralChopart - 1 && ro.Y <= midYLateralChopart + 1).ToList();
                // The lateral Chopart band sits slightly below the lateral Lisfranc band, because
                // its factor is smaller.
                xRef = tempList.Max(ro => ro.X);
                b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.LeftFoot.LateralChopart = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);
                //
                // Medial Chopart Intersection
                //
                tempList = currEnt.Vertices.Where(ro => ro.Y >= midYMedialChopart - 1 && ro.Y <= midYMedialChopart + 1).ToList();
                // The medial Chopart band has the smallest factor of the four, so it lies lowest
                // in Y.
                xRef = tempList.Min(ro => ro.X);
                b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.LeftFoot.MedialChopart = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);

                //
                // Lisfranc & Chopart Intersections
                //
                var midY = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) / 1.7;
                // With Y from 0 to 300, midY is about 176.5, so the search window covers Y from
                // about 181.5 to 184.5.
                var midX = (currEnt.Vertices.Max(ro => ro.X) + currEnt.Vertices.Min(ro => ro.X)) / 2;
                // The window is 2 units wide around the X midpoint, and it can hold no vertex at
                // all.
                var lisFrancCenter = currEnt.Vertices.Where(ro => ro.X >= midX - 1 &&
                                                                            ro.X <= midX + 1 &&
                                                                            ro.Y >= midY + 5 && ro.Y <= midY + 8).FirstOrDefault();

                // Unlike the side points, this lookup uses FirstOrDefault, so an empty window
                // passes the default vertex value on to PointToCustomPoint instead of throwing.
                CurrentScan.LeftFoot.LisFrancCenter = CustomPoint3D.PointToCustomPoint(lisFrancCenter, CustomPoint3D.StatusEnum.Initial);
            }
            else
            {
                // The right branch repeats the left-foot band fractions but swaps Min and Max for
                // X, so lateral and medial stay anatomically correct on the mirrored foot.
                var currEnt = sceneRight.Entities[0];
                double midYLateralLisFranc = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) * 0.33333333333333337;
                double midYMedialLisFranc = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) / 2;
                double midYLateralChopart = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) * 0.31034482758620685;
                double midYMedialChopart = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) * 0.2592592592592593;
                //
                // Lateral Lis-Franc Intersection
                //
                var tempList = currEnt.Vertices.Where(ro => ro.Y >= midYLateralLisFranc - 1 && ro.Y <= midYLateralLisFranc + 1).ToList();
                // On the right foot, lateral points are the minimum-X extreme.
                double xRef = tempList.Min(ro => ro.X);
                var b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.RightFoot.LateralLisFranc = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);
                //
                // Medial Lis-Franc Intersection
                //
                tempList = currEnt.Vertices.Where(ro => ro.Y >= midYMedialLisFranc - 1 && ro.Y <= midYMedialLisFranc + 1).ToList();
                // On the right foot, medial points are the maximum-X extreme.
                xRef = tempList.Max(ro => ro.X);
                b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.RightFoot.MedialLisFranc = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);
                //
                // Lateral Chopart Intersection
                //
                tempList = currEnt.Vertices.Where(ro => ro.Y >= midYLateralChopart - 1 && ro.Y <= midYLateralChopart + 1).ToList();
                // Empty bands throw here the same way they do on the left foot.
                xRef = tempList.Min(ro => ro.X);
                b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.RightFoot.LateralChopart = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);
                //
                // Medial Chopart Intersection
                //
                tempList = currEnt.Vertices.Where(ro => ro.Y >= midYMedialChopart - 1 && ro.Y <= midYMedialChopart + 1).ToList();
                // Among ties, the first maximum-X vertex in mesh order is used.
                xRef = tempList.Max(ro => ro.X);
                b = tempList.Where(ro => ro.X == xRef).First();
                CurrentScan.RightFoot.MedialChopart = CustomPoint3D.PointToCustomPoint(b, CustomPoint3D.StatusEnum.Initial);

                //
                // Lisfranc & Chopart Intersections
                //
                var midY = (currEnt.Vertices.Max(ro => ro.Y) + currEnt.Vertices.Min(ro => ro.Y)) / 1.7;
                // The centre search is identical to the left foot's, because it does not depend on
                // which side is medial.
                var midX = (currEnt.Vertices.Max(ro => ro.X) + currEnt.Vertices.Min(ro => ro.X)) / 2;
                var lisFrancCenter = currEnt.Vertices.Where(ro => ro.X >= midX - 1 &&
                                                                            ro.X <= midX + 1 &&
                                                                            ro.Y >= midY + 5 && ro.Y <= midY + 8).FirstOrDefault();

                // A window with no vertex passes the default value here as well.
                CurrentScan.RightFoot.LisFrancCenter = CustomPoint3D.PointToCustomPoint(lisFrancCenter, CustomPoint3D.StatusEnum.Initial);
            }
        }
    }
}
