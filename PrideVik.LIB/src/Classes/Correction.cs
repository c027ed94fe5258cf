using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MoreLinq;
using P7DataCenter;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Correction classe.
    /// </summary>
    [Serializable]
    public class Correction : INotifyPropertyChanged
    {
        #region Field
        string _code;
        string _imagePath;
        string _hMeasure;
        string _vMeasure;
        string _zMeasure;
        double _width;
        double _length;
        double _thickness;
        string _hardness;
        int _maxWidth;
        int _minWidth;
        int _maxLength;
        int _minLength;
        int _maxThickness;
        int _minThickness;
        /// <summary>
        /// The mesh is excluded from serialization, so after deserializing, EntityObject is null
        /// and every member that reads the mesh throws until a mesh is assigned. These are
        /// CurrentThickness, Centroid, DeltaX, DeltaY and DeltaRotation.
        /// </summary>
        [NonSerialized]
        Mesh _entityObject;
        double _maxDelta;
        #endregion

        #region Event
        /// <summary>
        /// Property value change event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets code.
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                if (value == _code)
                    return;

                _code = value;
                NotifyPropertyChanged("Code");
            }
        }
        /// <summary>
        /// Gets display.
        /// </summary>
        public string Display
        {
            get
            {
                // Matching here ignores case, but Coef and the Mesh constructor compare codes
                // exactly. A null Code throws, and an unknown code gives an empty title.
                switch (Code.ToLower())
                {
                    case "base":
                        return "AJUSTEMENT DU MOULAGE";
                    case "arc":
                        return "PARAMÉTRAGE DE L'APPUI RÉTRO CAPITAL (ARC)";
                    case "brc":
                        return "PARAMÉTRAGE DE LA BARRE RÉTRO CAPITAL (BRC)";
                    case "thermo-voute":
                        return "PARAMÉTRAGE DE LA VOUTE";
                    case "thermo-epi":
                        return "PARAMÉTRAGE DE LA ELEMENT POSTERIEUR INTERN (EPI)";
                    case "thermo-csp":
                        return "PARAMÉTRAGE COIN SUPINATEUR POSTERIEUR (CSP)";
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Gets or sets image path.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (value == _imagePath)
                    return;

                _imagePath = value;
                NotifyPropertyChanged("ImagePath");
            }
        }
        /// <summary>
        /// Gets coeficient.
        /// </summary>
        public double Coef
        {
            get
            {
                // Only the exact code "FootScan" uses the foot coefficient. Every other code,
                // including null, uses the correction coefficient.
                if (Code == "FootScan")

                    return Tools.FootCoeficiant;

                else
                    return Tools.CorrectionCoeficiant;
            }
        }
        /// <summary>
        /// Gets or sets horizontal measure.
        /// </summary>
        public string HMeasure
        {
            get { return _hMeasure; }
            set
            {
                if (value == _hMeasure)
                    return;

                _hMeasure = value;
                NotifyPropertyChanged("HMeasure");
            }
        }
        /// <summary>
        /// Gets or sets vertical measure.
        /// </summary>
        public string VMeasure
        {
            get { return _vMeasure; }
            set
            {
                if (value == _vMeasure)
                    return;

                _vMeasure = value;
                NotifyPropertyChanged("VMeasure");
            }
        }
        /// <summary>
        /// Gets or sets thickness measure.
        /// </summary>
        public string ZMeasure
        {
            get { return _zMeasure; }
            set
            {
                if (value == _zMeasure)
                    return;

                _zMeasure = value;
                NotifyPropertyChanged("ZMeasure");
            }
        }
        /// <summary>
        /// Gets or sets width.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                if (value == _width)
                    return;

                _width = value;
                // Setting Width also rewrites HMeasure to one decimal, so 42.36 gives "42.4 mm.".
                // The decimal separator follows the current culture. HMeasure raises its event
                // before Width does.
                HMeasure = Math.Round(value, 1) + " mm.";
                NotifyPropertyChanged("Width");
            }
        }
        /// <summary>
        /// Gets or sets length.
        /// </summary>
        public double Length
        {
            get { return _length; }
            set
            {
                if (value == _length)
                    return;

                _length = value;
                VMeasure = Math.Round(value, 1) + " mm.";
                NotifyPropertyChanged("Length");
            }
        }
        /// <summary>
        /// Gets or sets thickness.
        /// </summary>
        public double Thickness
        {
            get { return _thickness; }
            set
            {
                if (value == _thickness)
                    return;

                _thickness = value;
                ZMeasure = Math.Round(value, 1) + " mm.";
                NotifyPropertyChanged("Thickness");
            }
        }
        /// <summary>
        /// Gets or sets hardness.
        /// </summary>
        public string Hardness
        {
            get { return _hardness; }
            set
            {
                if (value == _hardness)
                    return;

                _hardness = value;
                NotifyPropertyChanged("Hardness");
            }
        }

        /// <summary>
        /// This is read live from the mesh box, while Thickness only changes when it is set or when
        /// Recalculate runs.
        /// </summary>
        public double CurrentThickness { get { return EntityObject.BoxMax.Z - EntityObject.BoxMin.Z; } }
        /// <summary>
        /// Gets max width.
        /// </summary>
        public int MaxWidth

        { get
            {
                // The limit is computed on first read and then cached, so later changes to Width
                // do not move it. A value of zero or less counts as "not computed yet".
                // Convert.ToInt32 rounds to the nearest integer and sends halves to the even one.
                // For example, Width 40 with Coef 0.2 gives a maximum of 48 and a minimum of 32.
                if (_maxWidth > 0)
                    return _maxWidth;

                // A "FootScan" piece gets no upward margin, so its maximum equals its width, while
                // MinWidth still subtracts the coefficient.
                if (Code == "FootScan")
                {
                    _maxWidth = Convert.ToInt32(Width);
                    return _maxWidth;
                }

                _maxWidth = Convert.ToInt32(Width + (Width * Coef));
                return _maxWidth;
            }
            set
            {
                _maxWidth = value;
            }
        }
        /// <summary>
        /// Gets min width.
        /// </summary>
        public int MinWidth
        {
            get
            {
                if (_minWidth > 0)
                    return _minWidth;

                // If the result is zero or negative it is returned but not kept. It is then
                // recomputed on every read.
                _minWidth = Convert.ToInt32(Width - (Width * Coef));
                return _minWidth;
            }
            set
            {
                _minWidth = value;
            }
        }
        /// <summary>
        /// Gets max length.
        /// </summary>
        public int MaxLength
        {
            get
            {
                if (_maxLength > 0)
                    return _maxLength;

                _maxLength = Convert.ToInt32(Length + (Length * Coef));
                return _maxLength;
            }
            set
            {
                _maxLength = value;
            }
        }
        /// <summary>
        /// Gets min length.
        /// </summary>
        public int MinLength
        {
            get
            {
                if (_minLength > 0)
                    return _minLength;

                _minLength = Convert.ToInt32(Length - (Length * Coef));
                return _minLength;
            }
            set
            {
                _minLength = value;
            }
        }
        /// <summary>
        /// Gets max thickness.
        /// </summary>
        public int MaxThickness
        {
            get
            {
                if (_maxThickness > 0)
                    return _maxThickness;

                _maxThickness = Convert.ToInt32(Thickness + (Thickness * Coef));
                return _maxThickness;
            }
            set
            {
                _maxThickness = value;
            }
        }
        /// <summary>
        /// Gets min thickness.
        /// </summary>
        public int MinThickness
        {
            get
            {
                if (_minThickness > 0)
                    return _minThickness;

                _minThickness = Convert.ToInt32(Thickness - (Thickness * Coef));
                // The minimum is clamped to at least 1. For example, Thickness 0.8 with Coef 0.5
                // rounds 0.4 to 0, which then becomes 1.
                if (_minThickness <= 0)
                    _minThickness = 1;

                return _minThickness;
            }
            set
            {
                _minThickness = value;
            }
        }
        /// <summary>
        /// Order.
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// Gets or sets last defined material name.
        /// </summary>
        public string LastDefinedMaterialName { get; set; }
        /// <summary>
        /// Can apply material.
        /// </summary>
        public bool CanApplyMaterial { get; set; }
        /// <summary>
        /// Gets or sets entity object.
        /// </summary>
        public Mesh EntityObject
        {
            get { return _entityObject; }
            set
            {
                if (value == _entityObject)
                    return;

                _entityObject = value;
                NotifyPropertyChanged("EntityObject");
            }
        }

        public double MaxDelta
        {
            get { return _maxDelta; }
            set
            {
                // This raises the change event even when the value is unchanged.
                _maxDelta = value;
                NotifyPropertyChanged("MaxDelta");
            }
        }

        /// <summary>
        /// The text is rebuilt from MaxDelta on each read with one decimal and culture group
        /// separators, so 1234.56 gives "1,234.6 mm.".
        /// </summary>
        public string DeltaText { get { return String.Format("{0:N1}", MaxDelta) + " mm."; } }

        public double DeltaX
        {
            // This is how far the tracked pivot vertex has moved from the pivot position copied at
            // construction. Both values are set only by the Mesh constructor for "thermo-base" and
            // "template".
            get { return EntityObject.Vertices[PivotPointIndex].X - this.PivotPoint.X; ; }
        }

        public Point3D InitialCentroid { get; set; }
        public Point3D Centroid
        {
            get
            {
                Point3D result;
                EntityObject.GetArea(out result);
                return result;
            }
        }

        public double DeltaY
        {
            get { return EntityObject.Vertices[PivotPointIndex].Y - this.PivotPoint.Y; }
        }

        /// <summary>
        /// Gets the Delta rotation angle
        /// </summary>
        public double DeltaRotation
        {
            get
            {
                // The signed angle in degrees from InitialVector to the first-to-last vertex
                // vector, counterclockwise positive as CalculateAngle. An unchanged vector gives 0.
                Vector3D currentVector = new Vector3D(EntityObject.Vertices[0], EntityObject.Vertices[EntityObject.Vertices.Count() - 1]);
                double result = Math.Atan2(this.InitialVector.X * currentVector.Y - this.InitialVector.Y * currentVector.X, this.InitialVector.X * currentVector.X + this.InitialVector.Y * currentVector.Y) * (180.0 / Math.PI);
                return result;
            }
        }

        public Vector3D InitialVector { get; set; }

        public Point3D InitialBoxMin { get; set; }

        public Point3D InitialBoxMax { get; set; }

        public Point3D InitialFirstPoint { get; set; }


        public Point3D PivotPoint { get; set; }
        public int PivotPointIndex { get; set; }
        public double? HollowingDepth { get; set; }

        public string WorkshopProjectID { get; set; }

        public string PieceID { get; set; }
        #endregion

        #region Constructor 
        /// <summary>
        /// Initializes new instance.
        /// </summary>
        public Correction(Picture ent)
        {
            // The code comes from the entity's EntityData, and a null EntityData throws here.
            Code = ent.EntityData.ToString();
            // The picture is replaced by a flat rectangle built from its bounding box at Z 0. The
            // first corner is repeated to close the outline.
            EntityObject = Mesh.CreatePlanar(new List<Point3D>() {
            new Point3D(ent.BoxMin.X,ent.BoxMin.Y),
                new Point3D(ent.BoxMin.X,ent.BoxMax.Y),
                new Point3D(ent.BoxMax.X,ent.BoxMax.Y),
                new Point3D(ent.BoxMax.X,ent.BoxMin.Y),
                new Point3D(ent.BoxMin.X,ent.BoxMin.Y),
            }, Mesh.natureType.RichPlain);

            Width = ent.BoxMax.X - ent.BoxMin.X;
            Length = ent.BoxMax.Y - ent.BoxMin.Y;
            // Thickness is taken from the picture's box, not from the flat mesh, which has no
            // height.
            Thickness = ent.BoxMax.Z - ent.BoxMin.Z;
            InitialBoxMax = ent.BoxMax;
            InitialBoxMin = ent.BoxMin;
            // The first point is read from the picture's vertices, not from the new mesh.
            InitialFirstPoint = ent.Vertices[0];
        }
        /// <summary>
        /// Initializes new instance.
        /// </summary>
        public Correction(Mesh ent)
        {
            Code = ent.EntityData.ToString();
            EntityObject = ent;
            Width = ent.BoxMax.X - ent.BoxMin.X;
            Length = ent.BoxMax.Y - ent.BoxMin.Y;
            Thickness = ent.BoxMax.Z - ent.BoxMin.Z;
            InitialBoxMax = ent.BoxMax;
            InitialBoxMin = ent.BoxMin;
            InitialFirstPoint = ent.Vertices[0];

            // Only these two codes record a centroid, an initial vector and a pivot. For other
            // codes these stay at their defaults, and DeltaX, DeltaY and DeltaRotation depend on
            // them.
            if (Code == "thermo-base" || Code == "template")
            {
                Point3D movePivot;
                ent.GetArea(out movePivot);
                this.InitialCentroid = movePivot;
                InitialVector = new Vector3D(ent.Vertices[0], ent.Vertices[ent.Vertices.Count() - 1]);
                var pivotPoint = GetPivotPoint(ent);
                // A separate copy keeps the original pivot position, while PivotPointIndex follows
                // the vertex as the mesh moves. DeltaX and DeltaY are the difference between the
                // two.
                PivotPoint = new Point3D(pivotPoint.X, pivotPoint.Y, pivotPoint.Z);
                // Only a mesh with no height in Y makes GetPivotPoint fall back to a synthesized
                // point, which may not be one of the vertices, and IndexOf then gives -1.
                PivotPointIndex = ent.Vertices.ToList().IndexOf(pivotPoint);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Method for raising property change event
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void Recalculate()
        {
            this.Width = EntityObject.BoxMax.X - EntityObject.BoxMin.X;
            this.Length = EntityObject.BoxMax.Y - EntityObject.BoxMin.Y;
            this.Thickness = EntityObject.BoxMax.Z - EntityObject.BoxMin.Z;
        }
        /// <summary>
        /// Retrieves angle between two vectors based on PivotPoint point coordinates
        /// </summary>
        /// <param name="moveFrom">Point from which we rotated.</param>
        /// <param name="moveTo">Point to which we rotated.</param>
        internal double CalculateAngle(Point3D moveFrom, Point3D moveTo)
        {
            Vector3D v1 = new Vector3D(this.EntityObject.Vertices[this.PivotPointIndex], moveTo);
            Vector3D v2 = new Vector3D(this.EntityObject.Vertices[this.PivotPointIndex], moveFrom);
            // Only X and Y are used. Atan2 of the cross and dot products gives the signed angle
            // between the vectors, and the sign is flipped so that counterclockwise from moveFrom
            // to moveTo is positive. With the pivot at (0,0), moving from (1,0) to (0,1) gives det
            // -1 and dot 0, so Atan2 is -90° and the method returns 90. A point on the pivot gives
            // 0.
            double det = v1.X * v2.Y - v2.X * v1.Y;
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            double angle = Math.Atan2(det, dot) * (180.0 / Math.PI); ;
            return -angle;
        }
        /// <summary>
        /// Retrieves angle between two vectors based on PivotPoint point coordinates
        /// </summary>
        /// <param name="ent">Entity where we find pivot point.</param>
        /// <param name="moveFrom">Point from which we rotated.</param>
        /// <param name="moveTo">Point to which we rotated.</param>
        internal static double CalculateAngle(Entity ent, Point3D pivot, Point3D moveFrom, Point3D moveTo)
        {
            // This uses the same angle rule, measured around the given pivot.
            Vector3D v1 = new Vector3D(pivot, moveTo);
            Vector3D v2 = new Vector3D(pivot, moveFrom);

            double det = v1.X * v2.Y - v2.X * v1.Y;
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            double angle = Math.Atan2(det, dot) * (180.0 / Math.PI); ;
            return -angle;
        }
        /// <summary>
        /// Retrieves angle between two vectors based on pivotPoint coordinates.
        /// </summary>
        /// <param name="moveFrom">Point from which we rotated.</param>
        /// <param name="moveTo">Point to which we rotated.</param>
        /// <param name="pivotPoint">Pivot point coordinates.</param>
        public static double CalculateAngle(Point3D moveFrom, Point3D moveTo, Point3D pivotPoint)
        {
            // This uses the same angle rule with the pivot passed last.
            Vector3D v1 = new Vector3D(pivotPoint, moveTo);
            Vector3D v2 = new Vector3D(pivotPoint, moveFrom);

            double det = v1.X * v2.Y - v2.X * v1.Y;
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            double angle = Math.Atan2(det, dot) * (180.0 / Math.PI); ;
            return -angle;
        }

        /// <summary>
        /// Finds pivot point coordinates for the entity.
        /// </summary>
        /// <param name="ent">Entity which contains pivot point.</param>
        public static Point3D GetPivotPoint(Entity ent)
        {
            // The heel is the lowest quarter of the box's height. A box from Y 0 to 300 keeps
            // vertices below 75, and a box from Y 100 to 300 keeps those below 150.
            var vertices = ent.Vertices.Where(ro => ro.Y < ent.BoxMin.Y + (ent.BoxMax.Y - ent.BoxMin.Y) / 4).ToList();
            Point3D pivotPoint;
            if (vertices.Count > 0)
            {
                var centerX = (vertices.Max(ro => ro.X) + vertices.Min(ro => ro.X)) / 2;
                // This picks the lowest vertex within ±2 in X of the heel's centre. If no vertex
                // lies in that band, the heel vertex nearest the centre in X is taken, the lowest first.
                pivotPoint = ent.Vertices.Where(ro => ro.X >= centerX - 2 && ro.X <= centerX + 2 && ro.Y >= ent.BoxMin.Y).OrderBy(ro => ro.Y).FirstOrDefault()
                    ?? vertices.OrderBy(ro => Math.Abs(ro.X - centerX)).ThenBy(ro => ro.Y).First();
            }
            else
            {
                var centerX = (ent.BoxMax.X + ent.BoxMin.X) / 2;
                // The fallback, for a mesh with no height in Y, is the middle of the box's bottom
                // edge at Z 0.
                pivotPoint = new Point3D(centerX, ent.BoxMin.Y, 0);
            }

            return pivotPoint;
        }

        /// <summary>
        /// Finds pivot point coordinates for the entity.
        /// </summary>
        /// <param name="pic">Picture which contains pivot point.</param>
        public static Point3D GetPivotPoint(Picture pic)
        {
            // A picture's pivot is always the middle of its bottom edge at Z 0.
            var centerX = (pic.BoxMax.X + pic.BoxMin.X) / 2;
            var pivotPoint = new Point3D(centerX, pic.BoxMin.Y, 0);

            return pivotPoint;
        }

        /// <summary>
        /// Finds pivot point coordinates for the entity.
        /// </summary>
        /// <param name="ent">Entity which contains pivot point.</param>
        public static Point3D GetBottomMiddlePoint(Entity ent)
        {
            var centerX = (ent.BoxMin.X + ent.BoxMax.X) / 2;
            // Unlike GetPivotPoint, this centres on the whole box, not on the heel vertices.
            var pivotPoint = ent.Vertices.Where(ro => ro.X >= centerX - 2 && ro.X <= centerX + 2 && ro.Y >= ent.BoxMin.Y).OrderBy(ro => ro.Y).FirstOrDefault();

            return pivotPoint;
        }

        /// <summary>
        /// Redimensions template to current shoe size.
        /// </summary>
        /// <param name="shoeSize">Customer shoe size.</param>
        /// <param name="piece">Template piece.</param>
        /// <param name="refSize">Reference size index.</param>
        public static void RedimensionTemplate(byte? shoeSize, Mesh piece, int refSize)
        {
            try
            {
                // The coefficient table is loaded once and shared through Tools for later calls.
                if (Tools.PieceCoefs == null)
                    Tools.PieceCoefs = PodosatDataProvider.GetTemplateCoeficients();

                // A null shoeSize throws here. That exception and any other go on to the caller,
                // and by then the piece may already carry some of the scale steps.
                var currentSize = shoeSize.Value;
                if (currentSize < refSize)
                {
                    // Need to expand
                    while (currentSize < refSize)
                    {
                        var templateCoefs = Tools.PieceCoefs.FirstOrDefault(ro => ro.Coef_Size == currentSize);
                        if (templateCoefs != null)
                        {
                            piece.Scale(Convert.ToDouble(templateCoefs.Coef_WidthCollapsingRate), Convert.ToDouble(templateCoefs.Coef_LengthCollapsingRate), 1);
                        }

                        currentSize++;
                    }
                }
                else if (currentSize > refSize)
                {
                    // Need to collapse
                    while (currentSize > refSize)
                    {
                        var templateCoefs = Tools.PieceCoefs.FirstOrDefault(ro => ro.Coef_Size == currentSize);
                        if (templateCoefs != null)
                        {
                            piece.Scale(Convert.ToDouble(templateCoefs.Coef_WidthExpansionRate), Convert.ToDouble(templateCoefs.Coef_LengthExpansionRate), 1);
                        }

                        currentSize--;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
