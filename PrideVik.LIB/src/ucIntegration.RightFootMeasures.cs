/*
 * Reads the right foot's measurement export, a tab-separated text file picked by scan mode, and
 * copies values from fixed row positions into CurrentScan.RightFoot. Single values come from
 * column index 2 of their rows and 3D landmark points from column indices 4, 5 and 6, while shoe
 * size is worked out from the foot length rather than read. Once every field is set, the arch and
 * joint point helpers are called with "right". scanMode and tempFolder must hold their values
 * before FillRightFoot runs, because together they decide which file is opened.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using System;
using Telerik.Windows.Controls;
using System.Windows.Forms;
using System.IO;
using System.Windows.Controls;
using devDept;
using System.Windows;
using PrideVik.LIB.Classes;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography;
using Podosat3DCore;
using System.Xml.Linq;
using System.Drawing.Printing;
using System.Printing;
using System.Drawing.Text;


namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {


        /// <summary>
        /// Compared only against "single" in FillRightFoot; any other value, null included, makes
        /// it read the double-scan file instead.
        /// </summary>
        private string scanMode;
        /// <summary>
        /// Joined directly to a relative path with no separator in between, so it needs a trailing
        /// backslash for the file to be looked up inside the right or Double subfolder.
        /// </summary>
        private string tempFolder;


        /// <summary>
        /// Fills the right foot in place, field by field, with no rollback. If File.ReadAllLines
        /// throws because the file is missing, nothing is changed. If the file has fewer than 116
        /// lines, or a row has too few columns, an IndexOutOfRangeException stops the run partway
        /// and the fields already assigned keep their new values.
        /// </summary>
        private void FillRightFoot()
        {
            // Single scans read right\Right_Mesurement.csv and every other mode reads
            // Double\Double_Mesurement.csv. Both files are read with the same row positions below,
            // so the two exports must share one layout.
            var kmalPath = "";
            if (scanMode == "single")
                kmalPath = tempFolder + "right\\Right_Mesurement.csv";
            else
                kmalPath = tempFolder + "Double\\Double_Mesurement.csv";


            // The whole file is loaded at once and indexed from zero, so allLines[55] is the
            // file's 56th line.
            string[] allLines = System.IO.File.ReadAllLines(kmalPath);
            // Splitting with StringSplitOptions.None keeps empty cells, so column indices count
            // blanks too; for example "a\t\tb" splits into "a", "" and "b", putting b at index 2.
            var delimiter = new string[] { "\t" };
            // Each single value sits in column index 2 of a fixed row. Changing the export layout
            // means moving these row numbers, since no header or label is checked.
            CurrentScan.RightFoot.FootLength = MakeDouble(allLines[55].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.ArchLength = MakeDouble(allLines[56].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.OneMetToHeelTip = MakeDouble(allLines[57].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.FiveMetToHeelTip = MakeDouble(allLines[58].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.HcToHeelTip = MakeDouble(allLines[59].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.LatArchToHeelTip = MakeDouble(allLines[60].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MedArchToHeelTip = MakeDouble(allLines[61].Split(delimiter, StringSplitOptions.None)[2]);
            // Rows 62 and 63 are skipped; the width values run from row 64 to row 67.
            CurrentScan.RightFoot.ForeFootWidth = MakeDouble(allLines[64].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.HeelWidth = MakeDouble(allLines[65].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MidFootWidth = MakeDouble(allLines[66].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.OneFiveMet = MakeDouble(allLines[67].Split(delimiter, StringSplitOptions.None)[2]);
            // Rows are read in no particular order (70, then 79 to 81, then 73) because each
            // assignment reads its own row on its own and nothing depends on the order.
            CurrentScan.RightFoot.ArchHeight = MakeDouble(allLines[70].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MedialHeight = MakeDouble(allLines[79].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.AreaHeight = MakeDouble(allLines[80].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.LateralHeight = MakeDouble(allLines[81].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.ToeAngle = MakeDouble(allLines[73].Split(delimiter, StringSplitOptions.None)[2]);
            // Worked out from FootLength instead of read from the file, so it has to come after
            // FootLength is assigned; moving it up would compute the size from the previous value.
            CurrentScan.RightFoot.ShoeSize = ScanResult.ReturnShoeNumber(CurrentScan.RightFoot.FootLength);
            CurrentScan.RightFoot.ArchIndex = MakeDouble(allLines[84].Split(delimiter, StringSplitOptions.None)[2]);
            // Kept as the raw cell text with no conversion or trimming, unlike the numeric fields;
            // HalluxType below is read the same way.
            CurrentScan.RightFoot.ArchType = allLines[85].Split(delimiter, StringSplitOptions.None)[2];
            CurrentScan.RightFoot.HalluxAngle = MakeDouble(allLines[88].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.HalluxType = allLines[89].Split(delimiter, StringSplitOptions.None)[2];
            // Landmark points take rows 95 to 108, one point per row, with X, Y and Z in column
            // indices 4, 5 and 6. Each point gets a fresh CustomPoint3D, so the one from an
            // earlier load is replaced, not updated, and the row is split once for each
            // coordinate.
            CurrentScan.RightFoot.FirstMet = new CustomPoint3D();
            CurrentScan.RightFoot.FirstMet.X = MakeDouble(allLines[95].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.FirstMet.Y = MakeDouble(allLines[95].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.FirstMet.Z = MakeDouble(allLines[95].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.FifthMet = new CustomPoint3D();
            CurrentScan.RightFoot.FifthMet.X = MakeDouble(allLines[96].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.FifthMet.Y = MakeDouble(allLines[96].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.FifthMet.Z = MakeDouble(allLines[96].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.HeelCenter = new CustomPoint3D();
            CurrentScan.RightFoot.HeelCenter.X = MakeDouble(allLines[97].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.HeelCenter.Y = MakeDouble(allLines[97].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.HeelCenter.Z = MakeDouble(allLines[97].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.ToeTip = new CustomPoint3D();
            CurrentScan.RightFoot.ToeTip.X = MakeDouble(allLines[98].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.ToeTip.Y = MakeDouble(allLines[98].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.ToeTip.Z = MakeDouble(allLines[98].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.HeelTip = new CustomPoint3D();
            CurrentScan.RightFoot.HeelTip.X = MakeDouble(allLines[99].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.HeelTip.Y = MakeDouble(allLines[99].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.HeelTip.Z = MakeDouble(allLines[99].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.MedForeFoot = new CustomPoint3D();
            CurrentScan.RightFoot.MedForeFoot.X = MakeDouble(allLines[100].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.MedForeFoot.Y = MakeDouble(allLines[100].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.MedForeFoot.Z = MakeDouble(allLines[100].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.LatForeFoot = new CustomPoint3D();
            CurrentScan.RightFoot.LatForeFoot.X = MakeDouble(allLines[101].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.LatForeFoot.Y = MakeDouble(allLines[101].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.LatForeFoot.Z = MakeDouble(allLines[101].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.MedHeel = new CustomPoint3D();
            CurrentScan.RightFoot.MedHeel.X = MakeDouble(allLines[102].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.MedHeel.Y = MakeDouble(allLines[102].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.MedHeel.Z = MakeDouble(allLines[102].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.LatHeel = new CustomPoint3D();
            CurrentScan.RightFoot.LatHeel.X = MakeDouble(allLines[103].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.LatHeel.Y = MakeDouble(allLines[103].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.LatHeel.Z = MakeDouble(allLines[103].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.Arch = new CustomPoint3D();
            CurrentScan.RightFoot.Arch.X = MakeDouble(allLines[104].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.Arch.Y = MakeDouble(allLines[104].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.Arch.Z = MakeDouble(allLines[104].Split(delimiter, StringSplitOptions.None)[6]);
            // The two user points follow the same row and column layout as the named landmarks.
            CurrentScan.RightFoot.UserPoint1 = new CustomPoint3D();
            CurrentScan.RightFoot.UserPoint1.X = MakeDouble(allLines[105].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.UserPoint1.Y = MakeDouble(allLines[105].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.UserPoint1.Z = MakeDouble(allLines[105].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.UserPoint2 = new CustomPoint3D();
            CurrentScan.RightFoot.UserPoint2.X = MakeDouble(allLines[106].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.UserPoint2.Y = MakeDouble(allLines[106].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.UserPoint2.Z = MakeDouble(allLines[106].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.LatArch = new CustomPoint3D();
            CurrentScan.RightFoot.LatArch.X = MakeDouble(allLines[107].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.LatArch.Y = MakeDouble(allLines[107].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.LatArch.Z = MakeDouble(allLines[107].Split(delimiter, StringSplitOptions.None)[6]);
            CurrentScan.RightFoot.MedToe = new CustomPoint3D();
            CurrentScan.RightFoot.MedToe.X = MakeDouble(allLines[108].Split(delimiter, StringSplitOptions.None)[4]);
            CurrentScan.RightFoot.MedToe.Y = MakeDouble(allLines[108].Split(delimiter, StringSplitOptions.None)[5]);
            CurrentScan.RightFoot.MedToe.Z = MakeDouble(allLines[108].Split(delimiter, StringSplitOptions.None)[6]);
            // The last four values, in rows 112 to 115, go back to column index 2 like the single
            // values above.
            CurrentScan.RightFoot.MedArchArea = MakeDouble(allLines[112].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.MedArchVoume = MakeDouble(allLines[113].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.FootProjectionAreaWithoutToes = MakeDouble(allLines[114].Split(delimiter, StringSplitOptions.None)[2]);
            CurrentScan.RightFoot.ArchAreaRelativeHeight = MakeDouble(allLines[115].Split(delimiter, StringSplitOptions.None)[2]);


            // Called only after every field from the file has been assigned, so anything these
            // helpers read from CurrentScan.RightFoot already comes from this file.
            AddLissChopartPoints("right");
            AddArchWidthPoints("right");
        }


    }
}
