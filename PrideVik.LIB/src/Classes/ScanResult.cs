/*
 * Stores scan data as a ScanResult that holds project fields and a left and a right FootScan,
 * where each FootScan keeps landmark points, measurement tool lists and measurements derived from
 * those points. Both classes can be binary-serialized and implement INotifyPropertyChanged, but
 * their event fields are left out of serialization. In FootScan, assigning a landmark raises its
 * change event and then, inside NotifyPropertyChanged, recomputes the distances, angles, heights
 * and shoe size that depend on it. The derived setters raise their own events only when the value
 * really changes. Distances are planar X-Y lengths rounded to one decimal, and
 * ScanResult.ReturnShoeNumber turns the heel-to-toe length into a size through a fixed table of
 * length bands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using devDept.Geometry;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Project-level record with one FootScan per side. Only LeftFoot, RightFoot, Title and
    /// GlobalComment raise PropertyChanged; every other property here is a plain auto-property that
    /// raises nothing when set.
    /// </summary>
    [Serializable]
    public class ScanResult  : INotifyPropertyChanged
    {
        public bool PositionValidated { get; set; }

        public bool Acquisition2D { get; set; }

        public string ProjectID { get; set; }

        public string ProjectNo { get; set; }

        public string RootPath { get; set; }

        /// <summary>
        /// Text form of the size, kept apart from the double FootScan.ShoeSize that
        /// ReturnShoeNumber produces.
        /// </summary>
        public string ShoeSize { get; set; }

        public string LeftTemplatePath { get; set; }

        public string RightTemplatePath { get; set; }

        public string ProductionType { get; set; }
        public bool ShoeSizeValidated { get; set; }

        private FootScan _leftFoot;

        public FootScan LeftFoot
        {
            get { return _leftFoot; }
            // Raises the event on every assignment, even when the same FootScan reference is
            // assigned again.
            set { _leftFoot = value; NotifyPropertyChanged("LeftFoot"); }
        }

        private FootScan _rightFoot;

        public FootScan RightFoot
        {
            get { return _rightFoot; }
            set { _rightFoot = value; NotifyPropertyChanged("RightFoot"); }
        }

        public string ScanType { get; set; }

        public bool? Correction { get; set; }

        private string _title;

        public string Title
        {
            get { return _title; }
            // Strings compare by value here, so assigning equal text raises nothing.
            set { if(value != _title) { _title = value; NotifyPropertyChanged("Title"); } }
        }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public string Template { get; set; }

        private string _globalComment;

        public string GlobalComment
        {
            get { return _globalComment; }
            set
            {
                // Same change-only rule as Title: an equal comment raises no event.
                if (_globalComment != value)
                {
                    _globalComment = value;
                    NotifyPropertyChanged("GlobalComment");
                }
            }
        }
        public bool IsPositifForm { get; set; }
        /// <summary>
        /// The branches are tested in order, so each test only sets the upper bound of its band.
        /// The lower bound is where the previous band stopped. Bounds alternate between inclusive
        /// (&lt;=) and exclusive (&lt;): 137 gives 21 but 137.1 gives 21.5, and 150 gives 24 but
        /// 150.5 gives 24.5. Every length of 330 or more gives 49. The result is a plain number that
        /// FootScan uses for its ShoeSize property.
        /// </summary>
        public static double ReturnShoeNumber(double Length)
        {
            // The final else catches whatever no earlier test matched, so this 0 survives only if
            // an exception is caught.
            double Pointure = 0;
            try
            {

                // A length under 123 fails this test and lands in the next branch, so it gives
                // 20.5. That includes the -1 that CalculateDistance returns when a point is
                // missing. NaN fails every comparison and reaches the final else, giving 49.
                if (Length >= 123 && Length < 130)
                {
                    Pointure = 20;
                }
                else if (Length < 134)
                {
                    Pointure = 20.5;
                }
                else if (Length <= 137)
                {
                    Pointure = 21;
                }
                else if (Length < 141)
                {
                    Pointure = 21.5;
                }
                else if (Length <= 143)
                {
                    // The band after 21.5 gives 23. No length in this table yields 22 or 22.5.
                    Pointure = 23;
                }
                else if (Length < 147)
                {
                    Pointure = 23.5;
                }
                else if (Length <= 150)
                {
                    Pointure = 24;
                }
                else if (Length < 154)
                {
                    Pointure = 24.5;
                }
                else if (Length <= 157)
                {
                    Pointure = 25;
                }
                else if (Length < 160)
                {
                    Pointure = 25.5;
                }
                else if (Length <= 163)
                {
                    Pointure = 26;
                }
                else if (Length < 167)
                {
                    Pointure = 26.5;
                }
                else if (Length <= 171)
                {
                    Pointure = 27;
                }
                else if (Length < 174)
                {
                    Pointure = 27.5;
                }
                else if (Length <= 177)
                {
                    Pointure = 28;
                }
                else if (Length < 181)
                {
                    Pointure = 28.5;
                }
                else if (Length <= 183)
                {
                    Pointure = 29;
                }
                else if (Length < 187)
                {
                    Pointure = 29.5;
                }
                else if (Length <= 190)
                {
                    Pointure = 30;
                }
                else if (Length < 194)
                {
                    Pointure = 30.5;
                }
                else if (Length <= 197)
                {
                    Pointure = 31;
                }
                else if (Length < 201)
                {
                    Pointure = 31.5;
                }
                else if (Length <= 203)
                {
                    // From here the table stops alternating between inclusive and exclusive
                    // bounds. Every later test is a strict upper bound.
                    Pointure = 32;
                }
                else if (Length < 207)
                {
                    Pointure = 32.5;
                }
                else if (Length < 220)
                {
                    // Lengths from 207 up to, but not including, 220 give 35, so 33 to 34.5 are
                    // never produced.
                    Pointure = 35;
                }
                else if (Length < 230)
                {
                    Pointure = 36;
                }
                else if (Length < 240)
                {
                    Pointure = 37;
                }
                else if (Length < 250)
                {
                    Pointure = 38;
                }
                else if (Length < 255)
                {
                    Pointure = 39;
                }
                else if (Length < 260)
                {
                    Pointure = 40;
                }
                else if (Length < 270)
                {
                    Pointure = 41;
                }
                else if (Length < 280)
                {
                    Pointure = 42;
                }
                else if (Length < 285)
                {
                    Pointure = 43;
                }
                else if (Length < 290)
                {
                    Pointure = 44;
                }
                else if (Length < 300)
                {
                    Pointure = 45;
                }
                else if (Length < 310)
                {
                    Pointure = 46;
                }
                else if (Length < 320)
                {
                    Pointure = 47;
                }
                else if (Length < 330)
                {
                    Pointure = 48;
                }
                else
                {
                    // Example: 330 and 1000 both reach this branch and give 49.
                    Pointure = 49;
                }
            }
            catch (Exception ex) { UserMethods.ParseError(ex, "ReturnShoeNumber", true); }

            // When the try block completes, Pointure holds exactly one band value from the table
            // above.
            return Pointure;

        }

        public string ProjectStatus { get; set; }


        /// <summary>
        /// The attribute applies to the event's backing field, so subscribers are not written out.
        /// After deserialization the event is null until handlers are attached again.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached. The event is raised with this object as its
        /// sender.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Per-foot data. Landmark points drive derived measurements through NotifyPropertyChanged,
    /// while the tool lists and paths are stored as given.
    /// </summary>
    [Serializable]
    public class FootScan : INotifyPropertyChanged
    {
        public List<CurveObject> DeformationZones { get; set; }
        public IndependentCorrector ZoneCorrector { get; set; }
        public ucIntegration.CurveMode CurveMode { get; set; }
        public Point2D HeelRectangle1 { get; set; }
        public Point2D HeelRectangle2 { get; set; }
        public Point2D HeelRectangle3 { get; set; }
        public string PositifPath { get; set; }
        public string StlPath { get; set; }
        public string MeasuredImagePath { get; set; }

        /// <summary>
        /// The attribute targets the auto-property's backing field, so Corrections is not
        /// serialized. The constructor does not create it either, so it is null until something
        /// assigns it.
        /// </summary>
        [field: NonSerialized]
        public List<Correction> Corrections { get; set; }
        /// <summary>
        /// These tool lists and DeformationZones are created empty in the constructor.
        /// </summary>
        public List<LabelTool> LandmarkTools { get; set; }
        public List<HeightTool> HeightTools { get; set; }
        public List<DistanceTool> DistanceTools { get; set; }
        public List<AngleTool> AngleTools { get; set; }
        public List<SurfaceTool> SurfaceTools { get; set; }
        public WarpedBase WarpedBase { get; set; }

        public string ProcessStatus { get; set; }

        /// <summary>
        /// The Actual/Initial height pairs here are plain values. No code in this class updates
        /// them or raises events for them.
        /// </summary>
        public double ActualArchHeight { get; set; }

        public double InitialArchHeight { get; set; }

        public double ActualHeelRingHeight { get; set; }

        public double InitialHeelRingHeight { get; set; }

        public double ActualExternalArchHeight { get; set; }

        public double InitialExternalArchHeight { get; set; }

        public string HeelImagePath { get; set; }

        private string _comment;

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    NotifyPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Written by NotifyPropertyChanged from the HeelTip-ToeTip distance through
        /// ReturnShoeNumber.
        /// </summary>
        private double _shoeSize;

        public double ShoeSize
        {
            get { return _shoeSize; }
            set
            {
                // Every backed number and string setter in this class has this early return. A
                // repeated value raises no event, which also stops any further recalculation.
                if (value == _shoeSize) return;
                _shoeSize = value;
                NotifyPropertyChanged("ShoeSize");
            }
        }

        /// <summary>
        /// Copied from ArchHeight whenever Arch changes.
        /// </summary>
        private double _medialHeight;

        public double MedialHeight
        {
            get { return _medialHeight; }
            set
            {
                if (value == _medialHeight) return;
                _medialHeight = value;
                NotifyPropertyChanged("MedialHeight");
            }
        }

        private double _areaHeight;

        public double AreaHeight
        {
            get { return _areaHeight; }
            set
            {
                if (value == _areaHeight) return;
                _areaHeight = value;
                NotifyPropertyChanged("AreaHeight");
            }
        }

        private double _lateralHeight;

        public double LateralHeight
        {
            get { return _lateralHeight; }
            set
            {
                if (value == _lateralHeight) return;
                _lateralHeight = value;
                NotifyPropertyChanged("LateralHeight");
            }
        }

        private double _archIndex;

        public double ArchIndex
        {
            get { return _archIndex; }
            set
            {
                if (value == _archIndex) return;
                _archIndex = value;
                NotifyPropertyChanged("ArchIndex");
            }
        }

        private string _archType;

        public string ArchType
        {
            get { return _archType; }
            set
            {
                if (value == _archType) return;
                _archType = value;
                NotifyPropertyChanged("ArchType");
            }
        }

        private double _halluxIndex;

        public double HalluxIndex
        {
            get { return _halluxIndex; }
            set
            {
                if (value == _halluxIndex) return;
                _halluxIndex = value;
                NotifyPropertyChanged("HalluxIndex");
            }
        }

        private string _halluxType;

        public string HalluxType
        {
            get { return _halluxType; }
            set
            {
                if (value == _halluxType) return;
                _halluxType = value;
                NotifyPropertyChanged("HalluxType");
            }
        }

        private double _heelAngle;

        public double HeelAngle
        {
            get { return _heelAngle; }
            set
            {
                if (value == _heelAngle) return;
                _heelAngle = value;
                NotifyPropertyChanged("HeelAngle");
            }
        }

        private string _heelType;

        public string HeelType
        {
            get { return _heelType; }
            set
            {
                if (value == _heelType) return;
                _heelType = value;
                NotifyPropertyChanged("HeelType");
            }
        }

        private double _legAngle;

        public double LegAngle
        {
            get { return _legAngle; }
            set
            {
                if (value == _legAngle) return;
                _legAngle = value;
                NotifyPropertyChanged("LegAngle");
            }
        }

        private string _legType;

        public string LegType
        {
            get { return _legType; }
            set
            {
                if (value == _legType) return;
                _legType = value;
                NotifyPropertyChanged("LegType");
            }
        }

        /// <summary>
        /// Derived from HeelTip and ToeTip. It is -1 when either point is null.
        /// </summary>
        private double _footLength;

        public double FootLength
        {
            get { return _footLength; }
            set
            {
                if (value == _footLength) return;
                _footLength = value;
                NotifyPropertyChanged("FootLength");
            }
        }

        private double _archLength;

        public double ArchLength
        {
            get { return _archLength; }
            set
            {
                if (value == _archLength) return;
                _archLength = value;
                NotifyPropertyChanged("ArchLength");
            }
        }

        /// <summary>
        /// Recomputed from the HeelTip and FirstMet changes, with the same points in either order,
        /// so both paths give the same value.
        /// </summary>
        private double _oneMetToHeelTip;

        public double OneMetToHeelTip
        {
            get { return _oneMetToHeelTip; }
            set
            {
                if (value == _oneMetToHeelTip) return;
                _oneMetToHeelTip = value;
                NotifyPropertyChanged("OneMetToHeelTip");
            }
        }

        private double _fiveMetToHeelTip;

        public double FiveMetToHeelTip
        {
            get { return _fiveMetToHeelTip; }
            set
            {
                if (value == _fiveMetToHeelTip) return;
                _fiveMetToHeelTip = value;
                NotifyPropertyChanged("FiveMetToHeelTip");
            }
        }

        private double _hcToHeelTip;

        public double HcToHeelTip
        {
            get { return _hcToHeelTip; }
            set
            {
                if (value == _hcToHeelTip) return;
                _hcToHeelTip = value;
                NotifyPropertyChanged("HcToHeelTip");
            }
        }

        private double _latArchToHeelTip;

        public double LatArchToHeelTip
        {
            get { return _latArchToHeelTip; }
            set
            {
                if (value == _latArchToHeelTip) return;
                _latArchToHeelTip = value;
                NotifyPropertyChanged("LatArchToHeelTip");
            }
        }

        /// <summary>
        /// Written by three cases: from Arch and HeelTip when Arch changes, and from HeelCenter and
        /// MedForeFoot when either of those changes. It keeps whichever of these ran last.
        /// </summary>
        private double _medArchToHeelTip;

        public double MedArchToHeelTip
        {
            get { return _medArchToHeelTip; }
            set
            {
                if (value == _medArchToHeelTip) return;
                _medArchToHeelTip = value;
                NotifyPropertyChanged("MedArchToHeelTip");
            }
        }

        private double _foreFootWidth;

        public double ForeFootWidth
        {
            get { return _foreFootWidth; }
            set
            {
                if (value == _foreFootWidth) return;
                _foreFootWidth = value;
                NotifyPropertyChanged("ForeFootWidth");
            }
        }

        private double _heelWidth;

        public double HeelWidth
        {
            get { return _heelWidth; }
            set
            {
                if (value == _heelWidth) return;
                _heelWidth = value;
                NotifyPropertyChanged("HeelWidth");
            }
        }

        private double _midFootHip;

        public double MidFootHip
        {
            get { return _midFootHip; }
            set
            {
                if (value == _midFootHip) return;
                _midFootHip = value;
                NotifyPropertyChanged("MidFootHip");
            }
        }

        private double _oneFiveMet;

        public double OneFiveMet
        {
            get { return _oneFiveMet; }
            set
            {
                if (value == _oneFiveMet) return;
                _oneFiveMet = value;
                NotifyPropertyChanged("OneFiveMet");
            }
        }

        /// <summary>
        /// Set from Arch.Z in the Arch case. It is -1 when Arch is null.
        /// </summary>
        private double _archHeight;

        public double ArchHeight
        {
            get { return _archHeight; }
            set
            {
                if (value == _archHeight) return;
                _archHeight = value;
                NotifyPropertyChanged("ArchHeight");
            }
        }



        private double _archWidth;

        /// <summary>
        /// Written from UserPoint1 and Arch when Arch changes, and from ArchWidthMiddle and
        /// ArchWidthExtern when either of those changes. The latest of these assignments wins. A
        /// change to UserPoint1 alone does not recompute it.
        /// </summary>
        public double ArchWidth
        {
            get { return _archWidth; }
            set
            {
                if (value == _archWidth) return;
                _archWidth = value;
                NotifyPropertyChanged("ArchWidth");
            }
        }

        private double _toeAngle;

        /// <summary>
        /// Set in the MedForeFoot and MedToe cases only when both points exist. Otherwise it keeps
        /// its previous value.
        /// </summary>
        public double ToeAngle
        {
            get { return _toeAngle; }
            set
            {
                if (value == _toeAngle) return;
                _toeAngle = value;
                NotifyPropertyChanged("ToeAngle");
            }
        }

        private double _midFootWidth;

        public double MidFootWidth
        {
            get { return _midFootWidth; }
            set
            {
                if (value == _midFootWidth) return;
                _midFootWidth = value;
                NotifyPropertyChanged("MidFootWidth");
            }
        }

        private double _halluxAngle;

        /// <summary>
        /// Always assigned right after ToeAngle, so it mirrors ToeAngle, even when ToeAngle's own
        /// setter skipped an unchanged value.
        /// </summary>
        public double HalluxAngle
        {
            get { return _halluxAngle; }
            set
            {
                if (value == _halluxAngle) return;
                _halluxAngle = value;
                NotifyPropertyChanged("HalluxAngle");
            }
        }

        private double _medArchArea;

        public double MedArchArea
        {
            get { return _medArchArea; }
            set
            {
                if (value == _medArchArea) return;
                _medArchArea = value;
                NotifyPropertyChanged("MedArchArea");
            }
        }

        private double _medArchVolume;

        public double MedArchVoume
        {
            get { return _medArchVolume; }
            set
            {
                if (value == _medArchVolume) return;
                _medArchVolume = value;
                NotifyPropertyChanged("MedArchVolume");
            }
        }

        private double _footProjectionAreaWithoutToes;

        public double FootProjectionAreaWithoutToes
        {
            get { return _footProjectionAreaWithoutToes; }
            set
            {
                if (value == _footProjectionAreaWithoutToes) return;
                _footProjectionAreaWithoutToes = value;
                NotifyPropertyChanged("FootProjectionAreaWithoutToes");
            }
        }

        private double _archAreaRelativeHeight;

        public double ArchAreaRelativeHeight
        {
            get { return _archAreaRelativeHeight; }
            set
            {
                if (value == _archAreaRelativeHeight) return;
                _archAreaRelativeHeight = value;
                NotifyPropertyChanged("ArchAreaRelativeHeight");
            }
        }

        /// <summary>
        /// Each landmark setter raises its event on every assignment, even with the same reference.
        /// With a handler attached, reassigning a point therefore reruns its recalculation case.
        /// The one exception below is LisFrancCenter.
        /// </summary>
        private CustomPoint3D _firstMet;
        public CustomPoint3D FirstMet
        {
            get { return _firstMet; }
            set { _firstMet = value; NotifyPropertyChanged("FirstMet"); }
        }

        private CustomPoint3D _fifthMet;
        public CustomPoint3D FifthMet
        {
            get { return _fifthMet; }
            set { _fifthMet = value; NotifyPropertyChanged("FifthMet"); }
        }

        private CustomPoint3D _heelCenter;
        public CustomPoint3D HeelCenter
        {
            get { return _heelCenter; }
            set { _heelCenter = value; NotifyPropertyChanged("HeelCenter"); }
        }

        private CustomPoint3D _toeTip;
        public CustomPoint3D ToeTip
        {
            get { return _toeTip; }
            set { _toeTip = value; NotifyPropertyChanged("ToeTip"); }
        }

        private CustomPoint3D _heelTip;
        public CustomPoint3D HeelTip
        {
            get { return _heelTip; }
            set { _heelTip = value; NotifyPropertyChanged("HeelTip"); }
        }

        private CustomPoint3D _medForeFoot;
        public CustomPoint3D MedForeFoot
        {
            get { return _medForeFoot; }
            set { _medForeFoot = value; NotifyPropertyChanged("MedForeFoot"); }
        }

        private CustomPoint3D _latForeFoot;

        public CustomPoint3D LatForeFoot
        {
            get { return _latForeFoot; }
            set { _latForeFoot = value; NotifyPropertyChanged("LatForeFoot"); }
        }

        private CustomPoint3D _medHeel;
        public CustomPoint3D MedHeel
        {
            get { return _medHeel; }
            set { _medHeel = value; NotifyPropertyChanged("MedHeel"); }
        }

        private CustomPoint3D _latHeel;
        public CustomPoint3D LatHeel
        {
            get { return _latHeel; }
            set { _latHeel = value; NotifyPropertyChanged("LatHeel"); }
        }

        private CustomPoint3D _arch;
        public CustomPoint3D Arch
        {
            get { return _arch; }
            set { _arch = value; NotifyPropertyChanged("Arch"); }
        }

        private CustomPoint3D _userPoint1;
        public CustomPoint3D UserPoint1
        {
            get { return _userPoint1; }
            set { _userPoint1 = value; NotifyPropertyChanged("UserPoint1"); }
        }

        private CustomPoint3D _userPoint2;
        public CustomPoint3D UserPoint2
        {
            get { return _userPoint2; }
            set { _userPoint2 = value; NotifyPropertyChanged("UserPoint2"); }
        }

        private CustomPoint3D _latArch;
        public CustomPoint3D LatArch
        {
            get { return _latArch; }
            set { _latArch = value; NotifyPropertyChanged("LatArch"); }
        }

        private CustomPoint3D _medToe;
        public CustomPoint3D MedToe
        {
            get { return _medToe; }
            set { _medToe = value; NotifyPropertyChanged("MedToe"); }
        }

        private CustomPoint3D _lateralChopart;
        public CustomPoint3D LateralChopart
        {
            get { return _lateralChopart; }
            set { _lateralChopart = value; NotifyPropertyChanged("LateralChopart"); }
        }

        private CustomPoint3D _medialChopart;
        public CustomPoint3D MedialChopart
        {
            get { return _medialChopart; }
            set { _medialChopart = value; NotifyPropertyChanged("MedialChopart"); }
        }

        private CustomPoint3D _lateralLisFranc;
        public CustomPoint3D LateralLisFranc
        {
            get { return _lateralLisFranc; }
            set { _lateralLisFranc = value; NotifyPropertyChanged("LateralLisFranc"); }
        }

        private CustomPoint3D _medialLisFranc;
        public CustomPoint3D MedialLisFranc
        {
            get { return _medialLisFranc; }
            set { _medialLisFranc = value; NotifyPropertyChanged("MedialLisFranc"); }
        }

        /// <summary>
        /// Unlike the other landmarks, this setter raises no event, so it triggers no
        /// recalculation.
        /// </summary>
        private CustomPoint3D _LisFrancCenter;
        public CustomPoint3D LisFrancCenter
        {
            get { return _LisFrancCenter; }
            set { _LisFrancCenter = value; }
        }

        private CustomPoint3D _ArchWidthExtern;
        public CustomPoint3D ArchWidthExtern
        {
            get { return _ArchWidthExtern; }
            set
            {
                this._ArchWidthExtern = value;
                NotifyPropertyChanged("ArchWidthExtern");
            }
        }

        private CustomPoint3D _ArchWidthMiddle;
        public CustomPoint3D ArchWidthMiddle
        {
            get { return _ArchWidthMiddle; }
            set
            {
                this._ArchWidthMiddle = value;
                NotifyPropertyChanged("ArchWidthMiddle");
            }
        }

        /// <summary>
        /// Plain backed property that raises no event.
        /// </summary>
        private string _status;

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }


        /// <summary>
        /// Not serialized, for the same reason as ScanResult.PropertyChanged. Deserialized scans do
        /// not recompute anything until a handler is attached.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Handlers are called first, then the derived measurements are recomputed. A handler
        /// therefore sees the new landmark while dependent values are still stale, then receives
        /// separate events for each derived value that changes. All recalculation sits inside the
        /// null check, so with no subscriber, setting a landmark updates nothing else. Public so a
        /// caller can force a case by passing a landmark name.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                // Names without a case fall through with no effect. That includes the derived
                // properties' own names, so their events do not cascade further.
                switch (propertyName)
                {
                    case "Arch":
                        // The height is |Z| rounded to one decimal through the current culture's
                        // number format: Z = -23.46 gives 23.5. A cleared Arch gives -1, as the
                        // distances below do. MedialHeight is copied from it below, so ArchHeight
                        // must be assigned first.
                        ArchHeight = Arch == null ? -1 : double.Parse(string.Format("{0:N1}", System.Math.Abs(Arch.Z)));
                        // Distances with a null endpoint come out as -1, so these run safely while
                        // other landmarks are still missing.
                        MedArchToHeelTip = CalculateDistance(Arch, HeelTip);
                        ArchWidth = CalculateDistance(UserPoint1, Arch);
                        MedialHeight = ArchHeight;
                        break;
                    // A new HeelTip refreshes every heel-based distance and the foot length and
                    // size. FootLength and ShoeSize each recompute the same distance.
                    case "HeelTip":
                        OneMetToHeelTip = CalculateDistance(HeelTip, FirstMet);
                        FiveMetToHeelTip = CalculateDistance(HeelTip, FifthMet);
                        HcToHeelTip = CalculateDistance(HeelTip, HeelCenter);
                        FootLength = CalculateDistance(HeelTip, ToeTip);
                        // Example: HeelTip at (0,0) and ToeTip at (0,245) give FootLength 245.
                        // ReturnShoeNumber then picks the 240 to under 250 band, so ShoeSize is
                        // 38.
                        ShoeSize = CalculateShoeSize(HeelTip, ToeTip);
                        break;
                    // Only the length and size depend on ToeTip in this switch.
                    case "ToeTip":
                        FootLength = CalculateDistance(HeelTip, ToeTip);
                        ShoeSize = CalculateShoeSize(HeelTip, ToeTip);
                        break;
                    case "MedForeFoot":
                        ForeFootWidth = CalculateDistance(LatForeFoot, MedForeFoot);
                        MedArchToHeelTip = CalculateDistance(HeelCenter, MedForeFoot);
                        // Checked here because CalculateAngle reads X and Y without a null test.
                        if (MedToe!=null && MedForeFoot!=null)
                        {
                            ToeAngle = CalculateAngle(MedToe, MedForeFoot);
                            HalluxAngle = ToeAngle;
                        }
                        break;
                    // Recomputes the same angle as the MedForeFoot case, under the same null
                    // guard.
                    case "MedToe":
                        if (MedToe != null && MedForeFoot != null)
                        {
                            ToeAngle = CalculateAngle(MedToe, MedForeFoot);
                            HalluxAngle = ToeAngle;
                        }
                        break;
                    // Pairs with the MedForeFoot case: each fore-foot point updates the width and
                    // its own HeelCenter distance.
                    case "LatForeFoot":
                        ForeFootWidth = CalculateDistance(LatForeFoot, MedForeFoot);
                        LatArchToHeelTip = CalculateDistance(HeelCenter, LatForeFoot);
                        break;
                    // Example: FirstMet (10,150) and FifthMet (70,130) give sqrt(3600+400) =
                    // 63.2455..., stored as 63.2 in OneFiveMet.
                    case "FirstMet":
                        OneFiveMet = CalculateDistance(FirstMet, FifthMet);
                        ArchLength = CalculateDistance(FirstMet, HeelCenter);
                        OneMetToHeelTip = CalculateDistance(FirstMet, HeelTip);
                        break;
                    case "FifthMet":
                        OneFiveMet = CalculateDistance(FirstMet, FifthMet);
                        FiveMetToHeelTip = CalculateDistance(FifthMet, HeelTip);
                        break;
                    // Refreshes every measurement that uses HeelCenter as an endpoint.
                    case "HeelCenter":
                        ArchLength = CalculateDistance(FirstMet, HeelCenter);
                        HcToHeelTip = CalculateDistance(HeelTip, HeelCenter);
                        MedArchToHeelTip = CalculateDistance(HeelCenter, MedForeFoot);
                        LatArchToHeelTip = CalculateDistance(HeelCenter, LatForeFoot);
                        break;
                    // ArchWidthMiddle and ArchWidthExtern both lead to the same distance,
                    // whichever one changes.
                    case "ArchWidthMiddle":
                        ArchWidth = CalculateDistance(ArchWidthMiddle, ArchWidthExtern);
                        break;
                    case "ArchWidthExtern":
                        ArchWidth = CalculateDistance(ArchWidthMiddle, ArchWidthExtern);
                        break;
                    // LatHeel and MedHeel both lead to the same width calculation.
                    case "LatHeel":
                        HeelWidth = CalculateDistance(LatHeel, MedHeel);
                        break;
                    case "MedHeel":
                        HeelWidth = CalculateDistance(LatHeel, MedHeel);
                        break;
                }

            }
        }

        /// <summary>
        /// Goes through the same rounded, null-tolerant distance, so a missing point passes -1 to
        /// ReturnShoeNumber.
        /// </summary>
        private double CalculateShoeSize(CustomPoint3D heelTip, CustomPoint3D toeTip)
        {
            var size = CalculateDistance(heelTip, toeTip);
            return ScanResult.ReturnShoeNumber(size);
        }

        /// <summary>
        /// Returns the unsigned angle in degrees between the direction from p2 to p1 and the +Y
        /// axis, in the range 0 to 180. Atan2 is given the X difference first. Either argument
        /// being null throws.
        /// </summary>
        public static double CalculateAngle(CustomPoint3D p1, CustomPoint3D p2)
        {
            var d1 = p1.X - p2.X;
            var d2 = p1.Y - p2.Y;
            // Examples: p1 (1,1) and p2 (0,0) give atan2(1,1) = 45; p1 (1,0) gives 90; p1 (0,-1)
            // gives 180. The result is rounded to two decimals through the current culture's
            // number format.
            var anglebase = double.Parse(string.Format("{0:N2}", System.Math.Abs(System.Math.Atan2(d1, d2) * 180 / System.Math.PI)));
            return anglebase;
        }

        /// <summary>
        /// Returns the angle at pivot between the rays toward p1 and p2, in degrees from 0 to 180.
        /// VectorAngle measures the turn from p1-to-pivot onto pivot-to-p2, so 180 minus that turn
        /// is the interior angle.
        /// </summary>
        public static double CalculateAngle(PointF pivot, PointF p1, PointF p2)
        {
            var angle = VectorAngle(p1, pivot, pivot, p2);
            var degangle = angle / Math.PI * 180;
            // Example: pivot (0,0), p1 (1,0), p2 (0,1) give a 90° turn, so the result is 90. With
            // p1 (-1,0) and p2 (1,0) there is no turn, so the result is 180.
            return 180- System.Math.Abs(degangle);
        }

        /// <summary>
        /// Signed angle in radians from vector p11-to-p12 to vector p21-to-p22. The cosine gives
        /// its size, and the sign of the 2D cross product gives its direction.
        /// </summary>
        private static double VectorAngle(PointF p11, PointF p12, PointF p21, PointF p22)
        {
            var a = new PointF(p12.X - p11.X, p12.Y - p11.Y);
            var b = new PointF(p22.X - p21.X, p22.Y - p21.Y);
            var len1 = Math.Sqrt(a.X * a.X + a.Y * a.Y);
            var len2 = Math.Sqrt(b.X * b.X + b.Y * b.Y);
            var dot = a.X * b.X + a.Y * b.Y;
            // If either vector has zero length, for instance a point equal to the pivot, this
            // divides by zero and the result is NaN.
            var val1 = dot / len1 / len2;
            var det = a.X * b.Y - a.Y * b.X;
            var val2 = det / len1 / len2;
            var rad = Math.Acos(val1);
            
            // A negative cross product means a clockwise turn. The only caller here drops the sign
            // again with Abs.
            if (val2 < 0) rad = -rad;
            return rad;
            
        }

        /// <summary>
        /// A constructor-created scan starts with empty tool and zone lists and no curve mode.
        /// Landmarks, Corrections and WarpedBase start as null.
        /// </summary>
        public FootScan()
        {
            LandmarkTools = new List<LabelTool>();
            DistanceTools = new List<DistanceTool>();
            SurfaceTools = new List<SurfaceTool>();
            HeightTools = new List<HeightTool>();
            AngleTools = new List<AngleTool>();
            CurveMode = ucIntegration.CurveMode.None;
            DeformationZones = new List<CurveObject>();
        }
             
        /// <summary>
        /// Planar distance between two points, rounded to one decimal. It returns -1 when either
        /// point is null.
        /// </summary>
        public static double CalculateDistance(CustomPoint3D p1, CustomPoint3D p2)
        {
            double returned = -1;
            if(p1 != null && p2 != null)
            {
                var d1 = p1.X - p2.X;
                var d2 = p1.Y - p2.Y;
                // The Z difference is forced to zero, so heights never affect these distances.
                // Example: (0,0,5) and (3,4,-9) give 5.
                var d3 = 0;
                returned = System.Math.Sqrt(d1 * d1 + d2 * d2 + d3 * d3);
            }
            // Rounding goes through formatting and parsing in the current culture. Example:
            // 63.2455 becomes "63.2" and parses to 63.2, and -1 comes back as -1.
            return double.Parse(string.Format("{0:N1}", returned));
        }

        /// <summary>
        /// Sets the Status of the named landmark point itself. A name without a case is ignored. A
        /// landmark that is still null makes this throw. No FootScan setter runs, so this raises no
        /// event and recalculates nothing.
        /// </summary>
        public void SetPointStatus(string propertyName, CustomPoint3D.StatusEnum status)
        {
            switch (propertyName)
            {
                case "FirstMet":
                    FirstMet.Status = status;
                    break;
                case "FifthMet":
                    FifthMet.Status = status;
                    break;
                case "HeelCenter":
                    HeelCenter.Status = status;
                    break;
                case "ToeTip":
                    ToeTip.Status = status;
                    break;
                case "HeelTip":
                    HeelTip.Status = status;
                    break;
                case "MedForeFoot":
                    MedForeFoot.Status = status;
                    break;
                case "LatForeFoot":
                    LatForeFoot.Status = status;
                    break;
                case "MedHeel":
                    MedHeel.Status = status;
                    break;
                case "LatHeel":
                    LatHeel.Status = status;
                    break;
                case "Arch":
                    Arch.Status = status;
                    break;
                case "MedToe":
                    MedToe.Status = status;
                    break;
                case "LateralLisFranc":
                    LateralLisFranc.Status = status;
                    break;
                case "MedialLisFranc":
                    MedialLisFranc.Status = status;
                    break;
                case "LateralChopart":
                    LateralChopart.Status = status;
                    break;
                case "MedialChopart":
                    MedialChopart.Status = status;
                    break;
                case "LisFrancCenter":
                    LisFrancCenter.Status = status;
                    break;
                case "ArchWidthExtern":
                    ArchWidthExtern.Status = status;
                    break;
                case "ArchWidthMiddle":
                    ArchWidthMiddle.Status = status;
                    break;

            }
        }
    }


}
