/*
 * Turns the scanner's measurement export into the left and right foot data of CurrentScan, and
 * lets the user drag landmark entities in the 3D scenes. FillLeftFoot and FillRightFoot pick a
 * tab-separated measurement file under tempFolder according to scanMode. They read values from
 * fixed line indexes and columns and convert each text field through MakeDouble. AddLandmarkPoints
 * then passes the landmark points of the foot named by activeScene to AddSphere. The mouse
 * handlers share the fields move, entityIndex, moveFrom, xyzPlane, tempArrows and activeScene: a
 * left press records the picked entity and its start point on the plane, and each later move
 * shifts that entity by how far the cursor travelled on that plane. Because activeScene is reset
 * on every press, the scene clicked last decides which foot AddLandmarkPoints reads.
 */
using PrideVik.LIB.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for wndUsolScanner.xaml
    /// </summary>
    public partial class wndUsolScanner : Window
    {
        #region Private Method

        /// <summary>
        /// Hands thirteen landmark points of one foot to AddSphere, each paired with a fixed name
        /// string. The points come from the CustomPoint3D objects that FillLeftFoot or
        /// FillRightFoot assigned, so the values drawn are the ones loaded last. Both branches pass
        /// the same thirteen points in the same order, so a point added or removed on one side
        /// should be matched on the other.
        /// </summary>
        private void AddLandmarkPoints()
        {
            // Only the exact, case-sensitive string "left" selects the left foot. Any other value,
            // including null, "right" or a differently cased "Left", falls through to the right
            // foot.
            if (activeScene == "left")
            {
                AddSphere(CurrentScan.LeftFoot.FirstMet, "FirstMet");
                AddSphere(CurrentScan.LeftFoot.FifthMet, "FifthMet");
                AddSphere(CurrentScan.LeftFoot.HeelCenter, "HeelCenter");
                AddSphere(CurrentScan.LeftFoot.ToeTip, "ToeTip");
                AddSphere(CurrentScan.LeftFoot.HeelTip, "HeelTip");
                AddSphere(CurrentScan.LeftFoot.MedForeFoot, "MedForeFoot");
                AddSphere(CurrentScan.LeftFoot.LatForeFoot, "LatForeFoot");
                AddSphere(CurrentScan.LeftFoot.MedHeel, "MedHeel");
                AddSphere(CurrentScan.LeftFoot.LatHeel, "LatHeel");
                AddSphere(CurrentScan.LeftFoot.Arch, "Arch");
                AddSphere(CurrentScan.LeftFoot.LatArch, "LatArch");
                AddSphere(CurrentScan.LeftFoot.UserPoint1, "UserPoint1");
                AddSphere(CurrentScan.LeftFoot.MedToe, "MedToe");
            }
            else
            {
                AddSphere(CurrentScan.RightFoot.FirstMet, "FirstMet");
                AddSphere(CurrentScan.RightFoot.FifthMet, "FifthMet");
                AddSphere(CurrentScan.RightFoot.HeelCenter, "HeelCenter");
                AddSphere(CurrentScan.RightFoot.ToeTip, "ToeTip");
                AddSphere(CurrentScan.RightFoot.HeelTip, "HeelTip");
                AddSphere(CurrentScan.RightFoot.MedForeFoot, "MedForeFoot");
                AddSphere(CurrentScan.RightFoot.LatForeFoot, "LatForeFoot");
                AddSphere(CurrentScan.RightFoot.MedHeel, "MedHeel");
                AddSphere(CurrentScan.RightFoot.LatHeel, "LatHeel");
                AddSphere(CurrentScan.RightFoot.Arch, "Arch");
                AddSphere(CurrentScan.RightFoot.LatArch, "LatArch");
                AddSphere(CurrentScan.RightFoot.UserPoint1, "UserPoint1");
                AddSphere(CurrentScan.RightFoot.MedToe, "MedToe");
            }
        }

        /// <summary>
        /// Loads the left foot's measurements and landmark coordinates from the exporter's text
        /// file into CurrentScan.LeftFoot. Every value comes from a fixed zero-based line index and
        /// tab column, so the method depends completely on the export layout. Unlike the mouse-down
        /// handler it catches nothing, so file and index errors reach the caller.
        /// </summary>
        private void FillLeftFoot()
        {
            string filePath = "";
            // Only scanMode equal to "single" reads the left-only file. Every other value reads
            // the combined Double file, which holds both feet. Both files are read with the same
            // line and column layout.
            if (scanMode == "single")
            {
                filePath = tempFolder + "left\\Left_Mesurement.csv";
            }
            else
            {
                filePath = tempFolder + "\\Double\\Double_Mesurement.csv";
            }

            // The whole file is read before any field is assigned, so a missing file throws
            // without changing LeftFoot. An error further down, such as a short row, leaves the
            // fields before the failing row already overwritten.
            var allLines = System.IO.File.ReadAllLines(filePath);

            // Each scalar row is split on tabs and the left value is taken from column 1, skipping
            // column 0. For example, the row "x\t245.3\t247.1" gives 245.3 here and 247.1 in
            // FillRightFoot. allLines[55] is the file's 56th line. A file with too few lines, or a
            // row with too few fields, throws IndexOutOfRangeException.
            CurrentScan.LeftFoot.FootLength = MakeDouble(allLines[55].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ArchLength = MakeDouble(allLines[56].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.OneMetToHeelTip = MakeDouble(allLines[57].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FiveMetToHeelTip = MakeDouble(allLines[58].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HcToHeelTip = MakeDouble(allLines[59].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatArchToHeelTip = MakeDouble(allLines[60].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedArchToHeelTip = MakeDouble(allLines[61].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ForeFootWidth = MakeDouble(allLines[64].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HeelWidth = MakeDouble(allLines[65].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MidFootWidth = MakeDouble(allLines[66].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.OneFiveMet = MakeDouble(allLines[67].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);

            // Rows are not read in file order (70, 79–81, then 73 and 76) and some indexes are
            // skipped. Each assignment stands alone, so moving statements around changes nothing,
            // but every index must match the export layout.
            CurrentScan.LeftFoot.ArchHeight = MakeDouble(allLines[70].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedialHeight = MakeDouble(allLines[79].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.AreaHeight = MakeDouble(allLines[80].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LateralHeight = MakeDouble(allLines[81].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);

            CurrentScan.LeftFoot.ToeAngle = MakeDouble(allLines[73].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);

            CurrentScan.LeftFoot.ShoeSize = MakeDouble(allLines[76].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);

            CurrentScan.LeftFoot.ArchIndex = MakeDouble(allLines[84].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            // The arch type is kept as the raw column text with no trimming or parsing, so an
            // empty column becomes an empty string.
            CurrentScan.LeftFoot.ArchType = allLines[85].Split(new string[] { "\t" }, StringSplitOptions.None)[1];

            CurrentScan.LeftFoot.HalluxAngle = MakeDouble(allLines[88].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            // Kept as raw text like ArchType. Row 88 above holds the numeric angle that goes with
            // it.
            CurrentScan.LeftFoot.HalluxType = allLines[89].Split(new string[] { "\t" }, StringSplitOptions.None)[1];

            // Rows 95 to 108 each carry one landmark, with the left foot's X, Y and Z in columns
            // 1, 2 and 3. A new CustomPoint3D replaces the previous object each time, so
            // references taken earlier to the old point keep the old coordinates. Each row is
            // split three times, once per coordinate.
            CurrentScan.LeftFoot.FirstMet = new CustomPoint3D();
            CurrentScan.LeftFoot.FirstMet.X = MakeDouble(allLines[95].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FirstMet.Y = MakeDouble(allLines[95].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.FirstMet.Z = MakeDouble(allLines[95].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.FifthMet = new CustomPoint3D();
            CurrentScan.LeftFoot.FifthMet.X = MakeDouble(allLines[96].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FifthMet.Y = MakeDouble(allLines[96].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.FifthMet.Z = MakeDouble(allLines[96].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.HeelCenter = new CustomPoint3D();
            CurrentScan.LeftFoot.HeelCenter.X = MakeDouble(allLines[97].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HeelCenter.Y = MakeDouble(allLines[97].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.HeelCenter.Z = MakeDouble(allLines[97].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.ToeTip = new CustomPoint3D();
            CurrentScan.LeftFoot.ToeTip.X = MakeDouble(allLines[98].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ToeTip.Y = MakeDouble(allLines[98].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.ToeTip.Z = MakeDouble(allLines[98].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.HeelTip = new CustomPoint3D();
            CurrentScan.LeftFoot.HeelTip.X = MakeDouble(allLines[99].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.HeelTip.Y = MakeDouble(allLines[99].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.HeelTip.Z = MakeDouble(allLines[99].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.MedForeFoot = new CustomPoint3D();
            CurrentScan.LeftFoot.MedForeFoot.X = MakeDouble(allLines[100].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedForeFoot.Y = MakeDouble(allLines[100].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.MedForeFoot.Z = MakeDouble(allLines[100].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.LatForeFoot = new CustomPoint3D();
            CurrentScan.LeftFoot.LatForeFoot.X = MakeDouble(allLines[101].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatForeFoot.Y = MakeDouble(allLines[101].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.LatForeFoot.Z = MakeDouble(allLines[101].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.MedHeel = new CustomPoint3D();
            CurrentScan.LeftFoot.MedHeel.X = MakeDouble(allLines[102].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedHeel.Y = MakeDouble(allLines[102].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.MedHeel.Z = MakeDouble(allLines[102].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.LatHeel = new CustomPoint3D();
            CurrentScan.LeftFoot.LatHeel.X = MakeDouble(allLines[103].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatHeel.Y = MakeDouble(allLines[103].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.LatHeel.Z = MakeDouble(allLines[103].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.Arch = new CustomPoint3D();
            CurrentScan.LeftFoot.Arch.X = MakeDouble(allLines[104].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.Arch.Y = MakeDouble(allLines[104].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.Arch.Z = MakeDouble(allLines[104].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.UserPoint1 = new CustomPoint3D();
            CurrentScan.LeftFoot.UserPoint1.X = MakeDouble(allLines[105].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.UserPoint1.Y = MakeDouble(allLines[105].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.UserPoint1.Z = MakeDouble(allLines[105].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            // Row 106 is read into UserPoint2 in the same way as the other landmarks, using
            // columns 1 to 3.
            CurrentScan.LeftFoot.UserPoint2 = new CustomPoint3D();
            CurrentScan.LeftFoot.UserPoint2.X = MakeDouble(allLines[106].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.UserPoint2.Y = MakeDouble(allLines[106].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.UserPoint2.Z = MakeDouble(allLines[106].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.LatArch = new CustomPoint3D();
            CurrentScan.LeftFoot.LatArch.X = MakeDouble(allLines[107].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.LatArch.Y = MakeDouble(allLines[107].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.LatArch.Z = MakeDouble(allLines[107].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);
            CurrentScan.LeftFoot.MedToe = new CustomPoint3D();
            CurrentScan.LeftFoot.MedToe.X = MakeDouble(allLines[108].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedToe.Y = MakeDouble(allLines[108].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.LeftFoot.MedToe.Z = MakeDouble(allLines[108].Split(new string[] { "\t" }, StringSplitOptions.None)[3]);

            // Rows 112 to 115 close the file's used range. They are read from column 1 like the
            // scalar rows, so the file needs at least 116 lines.
            CurrentScan.LeftFoot.MedArchArea = MakeDouble(allLines[112].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.MedArchVoume = MakeDouble(allLines[113].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.FootProjectionAreaWithoutToes = MakeDouble(allLines[114].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
            CurrentScan.LeftFoot.ArchAreaRelativeHeight = MakeDouble(allLines[115].Split(new string[] { "\t" }, StringSplitOptions.None)[1]);
        }

        /// <summary>
        /// Mirrors FillLeftFoot for CurrentScan.RightFoot, reading the same line indexes but
        /// different columns. Scalars come from column 2 and landmark coordinates from columns 4, 5
        /// and 6. Errors are not caught and reach the caller in the same way.
        /// </summary>
        private void FillRightFoot()
        {
            string filePath = "";
            // As on the left side, any scanMode other than "single" reads the combined file. Both
            // paths here are appended straight onto tempFolder.
            if (scanMode == "single")
            {
                filePath = tempFolder + "right\\Right_Mesurement.csv";
            }
            else
            {
                filePath = tempFolder + "Double\\Double_Mesurement.csv";
            }

            var allLines = System.IO.File.ReadAllLines(filePath);

            // The right value sits in column 2 of each scalar row. A single-mode right file
            // therefore has to keep an unused column 1 to match the combined layout. A row with
            // only two fields throws here.
            CurrentScan.RightFoot.FootLength = MakeDouble(allLines[55].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.ArchLength = MakeDouble(allLines[56].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.OneMetToHeelTip = MakeDouble(allLines[57].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.FiveMetToHeelTip = MakeDouble(allLines[58].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.HcToHeelTip = MakeDouble(allLines[59].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.LatArchToHeelTip = MakeDouble(allLines[60].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MedArchToHeelTip = MakeDouble(allLines[61].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.ForeFootWidth = MakeDouble(allLines[64].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.HeelWidth = MakeDouble(allLines[65].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MidFootWidth = MakeDouble(allLines[66].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.OneFiveMet = MakeDouble(allLines[67].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);

            CurrentScan.RightFoot.ArchHeight = MakeDouble(allLines[70].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MedialHeight = MakeDouble(allLines[79].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.AreaHeight = MakeDouble(allLines[80].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.LateralHeight = MakeDouble(allLines[81].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);

            CurrentScan.RightFoot.ToeAngle = MakeDouble(allLines[73].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);

            CurrentScan.RightFoot.ShoeSize = MakeDouble(allLines[76].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);

            CurrentScan.RightFoot.ArchIndex = MakeDouble(allLines[84].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            // Raw text from column 2, not parsed, the same as on the left side.
            CurrentScan.RightFoot.ArchType = allLines[85].Split(new string[] { "\t" }, StringSplitOptions.None)[2];

            CurrentScan.RightFoot.HalluxAngle = MakeDouble(allLines[88].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.HalluxType = allLines[89].Split(new string[] { "\t" }, StringSplitOptions.None)[2];

            // Right-foot coordinates are read from columns 4 to 6 of rows 95 to 108, after the
            // left foot's three columns. Each landmark row therefore needs at least seven
            // tab-separated fields. For example, "p\t1\t2\t3\t4\t5\t6" gives the right point (4,
            // 5, 6).
            CurrentScan.RightFoot.FirstMet = new CustomPoint3D();
            CurrentScan.RightFoot.FirstMet.X = MakeDouble(allLines[95].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.FirstMet.Y = MakeDouble(allLines[95].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.FirstMet.Z = MakeDouble(allLines[95].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.FifthMet = new CustomPoint3D();
            CurrentScan.RightFoot.FifthMet.X = MakeDouble(allLines[96].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.FifthMet.Y = MakeDouble(allLines[96].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.FifthMet.Z = MakeDouble(allLines[96].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.HeelCenter = new CustomPoint3D();
            CurrentScan.RightFoot.HeelCenter.X = MakeDouble(allLines[97].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.HeelCenter.Y = MakeDouble(allLines[97].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.HeelCenter.Z = MakeDouble(allLines[97].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.ToeTip = new CustomPoint3D();
            CurrentScan.RightFoot.ToeTip.X = MakeDouble(allLines[98].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.ToeTip.Y = MakeDouble(allLines[98].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.ToeTip.Z = MakeDouble(allLines[98].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.HeelTip = new CustomPoint3D();
            CurrentScan.RightFoot.HeelTip.X = MakeDouble(allLines[99].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.HeelTip.Y = MakeDouble(allLines[99].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.HeelTip.Z = MakeDouble(allLines[99].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.MedForeFoot = new CustomPoint3D();
            CurrentScan.RightFoot.MedForeFoot.X = MakeDouble(allLines[100].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.MedForeFoot.Y = MakeDouble(allLines[100].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.MedForeFoot.Z = MakeDouble(allLines[100].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.LatForeFoot = new CustomPoint3D();
            CurrentScan.RightFoot.LatForeFoot.X = MakeDouble(allLines[101].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.LatForeFoot.Y = MakeDouble(allLines[101].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.LatForeFoot.Z = MakeDouble(allLines[101].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.MedHeel = new CustomPoint3D();
            CurrentScan.RightFoot.MedHeel.X = MakeDouble(allLines[102].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.MedHeel.Y = MakeDouble(allLines[102].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.MedHeel.Z = MakeDouble(allLines[102].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.LatHeel = new CustomPoint3D();
            CurrentScan.RightFoot.LatHeel.X = MakeDouble(allLines[103].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.LatHeel.Y = MakeDouble(allLines[103].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.LatHeel.Z = MakeDouble(allLines[103].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.Arch = new CustomPoint3D();
            CurrentScan.RightFoot.Arch.X = MakeDouble(allLines[104].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.Arch.Y = MakeDouble(allLines[104].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.Arch.Z = MakeDouble(allLines[104].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.UserPoint1 = new CustomPoint3D();
            CurrentScan.RightFoot.UserPoint1.X = MakeDouble(allLines[105].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.UserPoint1.Y = MakeDouble(allLines[105].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.UserPoint1.Z = MakeDouble(allLines[105].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.UserPoint2 = new CustomPoint3D();
            CurrentScan.RightFoot.UserPoint2.X = MakeDouble(allLines[106].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.UserPoint2.Y = MakeDouble(allLines[106].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.UserPoint2.Z = MakeDouble(allLines[106].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.LatArch = new CustomPoint3D();
            CurrentScan.RightFoot.LatArch.X = MakeDouble(allLines[107].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.LatArch.Y = MakeDouble(allLines[107].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.LatArch.Z = MakeDouble(allLines[107].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.MedToe = new CustomPoint3D();
            CurrentScan.RightFoot.MedToe.X = MakeDouble(allLines[108].Split(new string[] { "\t" }, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.MedToe.Y = MakeDouble(allLines[108].Split(new string[] { "\t" }, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.MedToe.Z = MakeDouble(allLines[108].Split(new string[] { "\t" }, StringSplitOptions.None)[6]);

            CurrentScan.RightFoot.MedArchArea = MakeDouble(allLines[112].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MedArchVoume = MakeDouble(allLines[113].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.FootProjectionAreaWithoutToes = MakeDouble(allLines[114].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.ArchAreaRelativeHeight = MakeDouble(allLines[115].Split(new string[] { "\t" }, StringSplitOptions.None)[2]);
        }

        /// <summary>
        /// Turns a text field into a double so that the file's decimal mark does not have to match
        /// the machine's culture. Spaces are removed first. Then both '.' and ',' are replaced with
        /// the current thread culture's decimal separator, and the result is parsed with that
        /// culture. For example, "245.3" under a culture that uses "," becomes "245,3" and parses
        /// as 245.3, and "1 024.5" becomes "1024.5" under a culture that uses ".".
        /// </summary>
        private double MakeDouble(string value)
        {
            double number;
            // Since ',' is also turned into the decimal separator, text with grouping such as
            // "1,024.5" becomes "1.024.5". That has two decimal marks and fails to parse.
            if (double.TryParse(value.Replace(" ", "").Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator), out number))
            {
                return number;
            }
            else
            {
                // Text that does not parse, including an empty field, gives -1. That value is
                // stored like any other measurement.
                return -1;
            }
        }

        #endregion Private Method

        #region Auto Compare Events

        /// <summary>
        /// Starts a drag on a left press. It records which entity is under the cursor and where the
        /// cursor meets xyzPlane, which is the state Scene_MouseMove uses to move it.
        /// </summary>
        private void Scene_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The WPF mouse position is converted once into the point form that the picking,
                // toolbar and plane calls below take.
                var ptLoc = devDept.Graphics.RenderContextUtility.ConvertPoint((sender as devDept.Eyeshot.Model).GetMousePosition(e));
                // Dragging starts only when move is on, the left button is down, the model is not
                // in one of its own action modes, and the cursor is not over the viewport toolbar.
                // Returning here still runs the finally block.
                if (!move || e.LeftButton != MouseButtonState.Pressed || (sender as devDept.Eyeshot.Model).ActionMode != devDept.Eyeshot.actionType.None || (sender as devDept.Eyeshot.Model).ActiveViewport.ToolBar.Contains(ptLoc)) return;
                // The index is stored in the field before it is checked. A miss leaves -1 in
                // entityIndex, which makes Scene_MouseMove do nothing.
                entityIndex = (sender as devDept.Eyeshot.Model).GetEntityUnderMouseCursor(ptLoc, true);
                // A miss stops here with no start point recorded for this press.
                if (entityIndex < 0) return;
                var selectedEntity = (sender as devDept.Eyeshot.Model).Entities[entityIndex];
                // Entities with no EntityData, with EntityData text starting with "temp-", or
                // ending with "-line" get no new start point. Any other entity has the cursor
                // projected onto xyzPlane, and that 3D point becomes moveFrom, the start of the
                // drag.
                if (selectedEntity.EntityData == null || selectedEntity.EntityData.ToString().StartsWith("temp-") || selectedEntity.EntityData.ToString().EndsWith("-line")) return;
                (sender as devDept.Eyeshot.Model).ScreenToPlane(ptLoc, xyzPlane, out moveFrom);
            }
            catch (Exception ex)
            {
                // Any exception from picking or projection goes to UserMethods.ParseError, with
                // the label "ScneMouseDown" and the flag true.
                UserMethods.ParseError(ex, "ScneMouseDown", true);
            }
            finally
            {
                // Runs on every press, early returns included, so activeScene always names the
                // scene pressed last. The model's Tag text is compared with "left" in
                // AddLandmarkPoints, so a left scene whose Tag text differs from that makes the
                // right foot be used.
                activeScene = (sender as devDept.Eyeshot.Model).Tag.ToString();
            }
        }

        /// <summary>
        /// Handles both hovering and dragging in the scenes. The empty catch at the end throws away
        /// any exception from a move event without reporting it, unlike the mouse-down handler.
        /// </summary>
        private void Scene_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Hover path: with move on and no mouse button held, the cursor point and the
                // model go to TranslateAndShowArrows. This runs before the drag guard below, which
                // then returns because the left button is up.
                if (move && e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed && e.MiddleButton != MouseButtonState.Pressed)
                {
                    TranslateAndShowArrows(devDept.Graphics.RenderContextUtility.ConvertPoint((sender as devDept.Eyeshot.Model).GetMousePosition(e)), sender as devDept.Eyeshot.Model);
                }
                // The same conditions as on mouse-down must hold for a drag step: move on, left
                // button down, no model action mode, and the cursor off the toolbar.
                if (!move || e.LeftButton != MouseButtonState.Pressed || (sender as devDept.Eyeshot.Model).ActionMode != devDept.Eyeshot.actionType.None || (sender as devDept.Eyeshot.Model).ActiveViewport.ToolBar.Contains(devDept.Graphics.RenderContextUtility.ConvertPoint((sender as devDept.Eyeshot.Model).GetMousePosition(e))))
                    return;

                // Skips moves until some press has recorded a start point in moveFrom.
                if (moveFrom == null) return;
                // entityIndex is -1 after a press that hit nothing, so no entity is moved.
                if (entityIndex != -1 && e.LeftButton == MouseButtonState.Pressed)
                {
                    var entity = (sender as devDept.Eyeshot.Model).Entities[entityIndex];

                    // Entities whose EntityData ends with "-line" are never moved. For any other
                    // entity, the four entries of tempArrows are removed from the model's
                    // TempEntities before it moves.
                    if (entity.EntityData == null || entity.EntityData.ToString().EndsWith("-line")) return;

                    (sender as devDept.Eyeshot.Model).TempEntities.Remove(tempArrows[0]);
                    (sender as devDept.Eyeshot.Model).TempEntities.Remove(tempArrows[1]);
                    (sender as devDept.Eyeshot.Model).TempEntities.Remove(tempArrows[2]);
                    (sender as devDept.Eyeshot.Model).TempEntities.Remove(tempArrows[3]);

                    // activeEntity keeps the entity being dragged so that it is available outside
                    // this handler.
                    var myEntity = (sender as devDept.Eyeshot.Model).Entities[entityIndex];
                    activeEntity = myEntity;
                    devDept.Geometry.Point3D moveTo;
                    (sender as devDept.Eyeshot.Model).ScreenToPlane(devDept.Graphics.RenderContextUtility.ConvertPoint((sender as devDept.Eyeshot.Model).GetMousePosition(e)), xyzPlane, out moveTo);
                    // The step is measured from the last plane point, not from the start of the
                    // drag. For example, moveFrom (10,5,0) and moveTo (12,4,0) give the vector
                    // (2,-1,0), and the next event measures from (12,4,0). Without updating
                    // moveFrom, each event would add up all the motion again.
                    devDept.Geometry.Vector3D translationVector = devDept.Geometry.Vector3D.Subtract(moveTo, moveFrom);
                    moveFrom = moveTo;
                    // The geometry is moved in place. The Regen and Invalidate calls then rebuild
                    // the model's graphics and ask for a redraw, so the move shows while the mouse
                    // is still moving.
                    myEntity.Translate(translationVector);

                    (sender as devDept.Eyeshot.Model).Entities.Regen();
                    (sender as devDept.Eyeshot.Model).Invalidate();

                    moveFrom = moveTo;

                    // Before SetSpherePosition is called, the entities are regenerated again.
                    // SetSpherePosition gets the moved entity, its model and the same step vector.
                    if (myEntity.EntityData != null || entity.EntityData.ToString().StartsWith("temp-"))
                    {
                        (sender as devDept.Eyeshot.Model).Entities.Regen();
                        SetSpherePosition(myEntity, sender as devDept.Eyeshot.Model, translationVector);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Auto Compare Events
    }
}
