/*
 * Puts interactive resize handles around a mesh in an Eyeshot model and applies the resulting size
 * changes to it. AddResizeEntities must run first: it stores the model, entity and thicknesses,
 * places eight tagged spheres around the entity's bounding box, draws an outline with two
 * dimensions, and adds a vertical sizer control to the model's parent panel. Resize takes a handle
 * and a position delta, picks a branch by the handle's EntityData tag, scales the mesh in X and/or
 * Y about the opposite side, moves the handles that share that edge, and then rebuilds the
 * outline. Thickness changes from the sizer scale the mesh in Z, and hardness changes from the
 * sizer are passed on as PieceHardnessChanged.
 */
using PrideVik.LIB.Controls;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// State set by AddResizeEntities (model, entity, thicknesses) is shared by Resize and the
    /// sizer handlers, so neither of them works before that call.
    /// </summary>
    public class ShapeResizer
    {
        #region Events

        public delegate void PieceHardnessChangedEventHandler(string hardness);
        /// <summary>
        /// Raised from Ucv_HardnessChanged with the string the sizer reported, and only when a
        /// handler is attached.
        /// </summary>
        public event PieceHardnessChangedEventHandler PieceHardnessChanged;

        public delegate void ShownEventHandler(bool left);
        /// <summary>
        /// Raised at the end of AddResizeEntities; the flag is true when the model's Name contains
        /// "Left".
        /// </summary>
        public event ShownEventHandler Shown;

        /// <summary>The event triggered when we hide the resizer.</summary>
        public delegate void HiddenEventHandler(bool left);
        public event HiddenEventHandler Hidden;

        #endregion

        #region Properties

        /// <summary>The model containing the entity we are going to resize.</summary>
        public Model CurrentModel { get; set; }

        /// <summary>The entity we are going to resize.</summary>
        public Entity CurrentEntity { get; set; }

        /// <summary>
        /// Passed to the ucVerticalSizer constructor, so it is assigned before the sizer is built.
        /// </summary>
        public double InitialThickness { get; set; }

        /// <summary>
        /// Denominator of the Z scale in Ucv_ValueChanged, then replaced by each new value, so it
        /// must not be zero when the sizer fires.
        /// </summary>
        public double CurrentThickness { get; set; }

        /// <summary>
        /// Chooses the fixed point for Z scaling: BoxMax when true, so the top face stays put, and
        /// BoxMin otherwise, so the bottom face stays put.
        /// </summary>
        public bool Reversed { get; set; }

        #endregion

        #region Constructors

        public ShapeResizer(bool _reversed = false)
        {
            Reversed = _reversed;
        }
        #endregion

        /// <summary>Creates all the ShapeResizer components.</summary>
        /// <param name="model">The Eyeshot model where the dimensions will be shows.</param>
        /// <param name="entity">The entity being resized.</param>
        /// <param name="position">The position where the resizer UI component will appear.</param>
        /// <param name="initialThickness">The thickness of the model when it was first created.</param>
        /// <param name="currentThickness">The current thickness of the model.</param>
        public void AddResizeEntities(Model model, Entity entity, Point position, double initialThickness, double currentThickness, string hardness, string insoleType)
        {
            // Case-sensitive match on the model name; it drives the sizer's alignment, grid column
            // and margin, and the argument passed to Shown.
            bool isLeft = model.Name.Contains("Left");

            this.CurrentModel = model;
            // Runs before any new handle is added, so whatever it removes cannot include the
            // handles built below.
            ModelCleaner.ClearManipulationEntities(model);

            // A null entity keeps the previously stored CurrentEntity, so the first call needs a
            // non-null entity for the BoxMin and BoxMax reads below.
            if (entity != null)
                this.CurrentEntity = entity;
            //Resizing icons
            CreateSphere("t-resizer-top-min", new Point3D(this.CurrentEntity.BoxMin.X - 1d, this.CurrentEntity.BoxMax.Y + 1d, this.CurrentEntity.BoxMin.Z), model);
            // Handles sit 1 unit outside the box at BoxMin.Z; for a box with X from 0 to 100 and Y
            // from 0 to 40, top-min lands at (-1, 41, 0), top-max at (101, 41, 0) and right-middle
            // at (101, 20, 0).
            CreateSphere("t-resizer-top-max", new Point3D(this.CurrentEntity.BoxMax.X + 1d, this.CurrentEntity.BoxMax.Y + 1d, this.CurrentEntity.BoxMin.Z), model);
            CreateSphere("t-resizer-bottom-min", new Point3D(this.CurrentEntity.BoxMin.X - 1d, this.CurrentEntity.BoxMin.Y - 1d, this.CurrentEntity.BoxMin.Z), model);
            CreateSphere("t-resizer-bottom-max", new Point3D(this.CurrentEntity.BoxMax.X + 1d, this.CurrentEntity.BoxMin.Y - 1d, this.CurrentEntity.BoxMin.Z), model);
            CreateSphere("t-resizer-top-middle", new Point3D((this.CurrentEntity.BoxMin.X + this.CurrentEntity.BoxMax.X) / 2, this.CurrentEntity.BoxMax.Y + 1d, this.CurrentEntity.BoxMin.Z), model);
            CreateSphere("t-resizer-right-middle", new Point3D(this.CurrentEntity.BoxMax.X + 1d, (this.CurrentEntity.BoxMax.Y + this.CurrentEntity.BoxMin.Y) / 2, this.CurrentEntity.BoxMin.Z), model);
            CreateSphere("t-resizer-bottom-middle", new Point3D((this.CurrentEntity.BoxMin.X + this.CurrentEntity.BoxMax.X) / 2, this.CurrentEntity.BoxMin.Y - 1d, this.CurrentEntity.BoxMin.Z), model);
            CreateSphere("t-resizer-left-middle", new Point3D(this.CurrentEntity.BoxMin.X - 1d, (this.CurrentEntity.BoxMax.Y + this.CurrentEntity.BoxMin.Y) / 2, this.CurrentEntity.BoxMin.Z), model);

            // Thicknesses are stored before the sizer is created, because its constructor reads
            // InitialThickness.
            this.InitialThickness = initialThickness;

            this.CurrentThickness = currentThickness;

            // Last added entities appear in 1st position. We have to make this UIElement appear in the first position in the even the user is using angled lasts.
            // If not, the user will not be able to drag and drop the component as the mouse events will be captured by other UIElements in the same place.
            var ucv = new ucVerticalSizer(entity, InitialThickness, hardness, insoleType);
            // Top-aligned in both cases; only the side, grid column and margin depend on isLeft.
            ucv.VerticalAlignment = VerticalAlignment.Top;
            // A left model puts the sizer in column 0 with a 60-unit left margin, and a right
            // model puts it in column 1 against the right edge.
            if (isLeft)
            {
                ucv.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetColumn(ucv,0);
                ucv.Margin = new Thickness(60, 5, 0, 0);
            }
            else
            {
                ucv.HorizontalAlignment = HorizontalAlignment.Right;
                ucv.Margin = new Thickness(0, 5, 5, 0);
                Grid.SetColumn(ucv, 1);
            }
            // Both handlers act on the state stored above: thickness changes rescale CurrentEntity
            // and hardness changes are relayed.
            ucv.ValueChanged+= Ucv_ValueChanged;
            ucv.HardnessChanged+= Ucv_HardnessChanged;
            (((FrameworkElement)model).Parent as System.Windows.Controls.Panel).Children.Add(ucv);

            // Draws the outline and dimensions from the current bounding box; CreateLines clears
            // earlier ones first, so they do not pile up.
            this.CreateLines(this.CurrentEntity, model);

            // Regen builds render data for the entities just added and Invalidate redraws the
            // view; without them the new handles would not appear.
            model.Entities.Regen();
            model.Invalidate();

            // Raised last, so handlers see the handles, the outline and the sizer already in
            // place.
            if(Shown != null)
                Shown(isLeft);
        }

        /// <summary>
        /// Relays the sizer's hardness string unchanged.
        /// </summary>
        private void Ucv_HardnessChanged(string hardness)
        {
            if (PieceHardnessChanged != null)
                PieceHardnessChanged(hardness);
        }

        /// <summary>Creates an arrow entity along a given vector.</summary>
        /// <param name="centroid">The point where the arrow will start.</param>
        /// <param name="model">The model containing the arrow entity.</param>
        private void CreateArrow(Point3D centroid, Model model)
        {
            // Builds an arrow mesh starting at the centroid, tags it "t-thickness-arrow" and
            // colors it green by entity.
            Mesh me = Mesh.CreateArrow(centroid, new Vector3D(centroid.X, centroid.Y, centroid.Z + 5000d), 0.5, 10, 2.5, 5, 20, devDept.Eyeshot.Entities.Mesh.natureType.RichSmooth, devDept.Eyeshot.Entities.Mesh.edgeStyleType.Sharp);
            me.ColorMethod = colorMethodType.byEntity;
            me.EntityData = "t-thickness-arrow";
            me.Color = System.Drawing.Color.Green;
            model.Entities.Add(me);
        }

        /// <summary>Updates the model when we change it's height.</summary>
        private void Ucv_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Mesh toApply = this.CurrentEntity as Mesh;
            Point3D point;
            toApply.GetArea(out point);

            // Ratio of the new thickness to the current one; going from 10 to 12 gives scaleZ =
            // 1.2 and scales only Z.
            double scaleZ = e.NewValue / this.CurrentThickness;

            // Only the fixed point changes with Reversed: X and Y factors are 1, so the footprint
            // is unchanged and only one face moves.
            if (Reversed)
                this.CurrentEntity.Scale(this.CurrentEntity.BoxMax, 1, 1, scaleZ);
            else
                this.CurrentEntity.Scale(this.CurrentEntity.BoxMin, 1, 1, scaleZ);
            // The next ratio is taken against this value; without the update each event would
            // scale relative to a stale thickness and compound the change.
            this.CurrentThickness = e.NewValue;
            // Regenerates and redraws so the rescaled mesh shows immediately.
            this.CurrentModel.Entities.Regen();
            this.CurrentModel.Invalidate();
        }

        /// <summary>Creates the dimensions of X and Y around the model.</summary>
        /// <param name="entity">The entity the dimensions are drawn around.</param>
        /// <param name="model">The Eyeshot model where the dimensions will be shows.</param>
        private void CreateLines(Entity entity, Model model)
        {
            // Runs on every call from AddResizeEntities and Resize, so only one outline and one
            // pair of dimensions exists at a time.
            ClearLines(model);

            //Lines
            CreateLine("l-resizer-top", new Point3D(entity.BoxMin.X - 1, entity.BoxMax.Y + 1, entity.BoxMin.Z), new Point3D(entity.BoxMax.X + 1, entity.BoxMax.Y + 1, entity.BoxMin.Z), model);
            // Several lines share the "l-resizer-right" tag, but FindLines matches only the
            // "l-resizer-" prefix, so all four are removed together.
            CreateLine("l-resizer-right", new Point3D(entity.BoxMax.X + 1, entity.BoxMax.Y + 1, entity.BoxMin.Z), new Point3D(entity.BoxMax.X + 1, entity.BoxMin.Y - 1, entity.BoxMin.Z), model);
            CreateLine("l-resizer-right", new Point3D(entity.BoxMin.X - 1, entity.BoxMin.Y - 1, entity.BoxMin.Z), new Point3D(entity.BoxMax.X + 1, entity.BoxMin.Y - 1, entity.BoxMin.Z), model);
            CreateLine("l-resizer-right", new Point3D(entity.BoxMin.X - 1, entity.BoxMin.Y - 1, entity.BoxMin.Z), new Point3D(entity.BoxMin.X - 1, entity.BoxMax.Y + 1, entity.BoxMin.Z), model);

            //Dimensions
            model.Entities.Add(new LinearDim(Plane.XY, new Point3D(entity.BoxMax.X, entity.BoxMax.Y, entity.BoxMin.Z), new Point3D(entity.BoxMin.X, entity.BoxMax.Y, entity.BoxMin.Z), new Point3D((entity.BoxMin.X + entity.BoxMax.X) / 2, entity.BoxMax.Y + 4, entity.BoxMax.Z), 4) { Color = System.Drawing.Color.Black, ColorMethod = colorMethodType.byEntity, EntityData = "ld-resizer", LineWeight = 3, Precision = 1, TextSuffix = "mm.", TextGap = 5, LineWeightMethod = colorMethodType.byEntity, Billboard = true });
            // The X dimension above and this Y dimension span the raw box edges, with text offset
            // 4 units outside. Both are tagged "ld-resizer" for removal, show one decimal place
            // with the suffix "mm.", and are drawn as billboards.
            model.Entities.Add(new LinearDim(Plane.YX, new Point3D(entity.BoxMax.X, entity.BoxMin.Y, entity.BoxMin.Z), new Point3D(entity.BoxMax.X, entity.BoxMax.Y, entity.BoxMin.Z), new Point3D(entity.BoxMax.X + 4, (entity.BoxMin.Y + entity.BoxMax.Y) / 2, entity.BoxMax.Z), 4) { Color = System.Drawing.Color.Black, ColorMethod = colorMethodType.byEntity, EntityData = "ld-resizer", LineWeight = 3, LineWeightMethod = colorMethodType.byEntity, Precision = 1, Billboard = true, TextSuffix = "mm.", TextGap = 5, TextColor = System.Drawing.Color.Black });
        }

        /// <summary>Predicate to find lines related to the ShapeResizer.</summary>
        /// <param name="ent">Entity that we are testing.</param>
        private bool FindLines(Entity ent)
        {
            // Matches only the outline and dimension tags; handle spheres use the "t-resizer-"
            // prefix, so they survive ClearLines. Entities with null EntityData never match.
            if (ent.EntityData != null && (ent.EntityData.ToString().StartsWith("l-resizer-") || ent.EntityData.ToString().StartsWith("ld-resizer")))
                return true;

            return false;
        }

        /// <summary>Removes all ShapeResizer lines.</summary>
        /// <param name="model">The model being cleaned.</param>
        private void ClearLines(Model model)
        {
            Predicate<Entity> predicate = this.FindLines;
            // Removes every matching entity from the model's entity list in one pass.
            model.Entities.RemoveAll(predicate);
        }

        /// <summary>Creates a single resise line.</summary>
        /// <param name="entityData">Specific line identifier.</param>
        /// <param name="p1">Start point.</param>
        /// <param name="p2">End point.</param>
        /// <param name="model">The model containing the line.</param>
        private void CreateLine(string entityData, Point3D p1, Point3D p2, Model model)
        {
            // A plain green line of weight 1 that carries its own color and weight rather than a
            // layer's.
            Line lin = new Line(p1, p2);
            lin.EntityData = entityData;
            lin.Color = System.Drawing.Color.Green;
            lin.ColorMethod = colorMethodType.byEntity;
            lin.LineWeight = 1;
            lin.LineWeightMethod = colorMethodType.byEntity;
            model.Entities.Add(lin);
        }

        /// <summary>Creates a single sphere for the icons in the UI.</summary>
        /// <param name="entityData">Type of identifier to use.</param>
        /// <param name="point">Point where to put the sphere.</param>
        /// <param name="model">The model containing the sphere.</param>
        private Mesh CreateSphere(string entityData, Point3D point, Model model)
        {
            // A sphere of radius 3 built at the origin, then moved to the target point below.
            Mesh sph = Mesh.CreateSphere(3.0d, 20, 20);
            // AddResizeEntities passes only "t-resizer-" tags, so its handles are yellow-green;
            // only the "t-trash-can" tag gives red.
            if (entityData == "t-trash-can")
                sph.Color = System.Drawing.Color.Red;
            else
                sph.Color = System.Drawing.Color.YellowGreen;
            sph.ColorMethod = colorMethodType.byEntity;
            sph.EntityData = entityData;
            // The sphere is added before it is translated; the move acts on the same object that
            // is already in the list, and Regen later rebuilds its render data.
            model.Entities.Add(sph);
            sph.Translate(point.X, point.Y, point.Z);
            return sph;
        }

        /// <summary>
        /// Builds a flat icon from a closed outline of twelve points in the XY plane, within 0 to 4
        /// in X and 0 to 5 in Y, converted to a mesh. It is colored, tagged and placed the same way
        /// as CreateSphere.
        /// </summary>
        private Mesh CreateDeleteIcon(string entityData, Point3D point, Model model)
        {
            Region trash = new Region(new LinearPath(Plane.XY, new Point2D[] { new Point2D(0, 0), new Point2D(-1, 1), new Point2D(0.5, 2.5), new Point2D(-1, 4), new Point2D(0, 5), new Point2D(1.5, 3.5), new Point2D(3, 5), new Point2D(4, 4), new Point2D(2.5, 2.5), new Point2D(4, 1), new Point2D(3, 0), new Point2D(1.5, 1.5), new Point2D(0, 0) }), Plane.XY);
            Mesh sph = trash.ConvertToMesh(0, devDept.Eyeshot.Entities.Mesh.natureType.Smooth);
            trash.Translate(point.X, point.Y, 0);
            if (entityData == "t-trash-can")
                sph.Color = System.Drawing.Color.Red;
            else
                sph.Color = System.Drawing.Color.YellowGreen;
            sph.ColorMethod = colorMethodType.byEntity;
            sph.EntityData = entityData;
            model.Entities.Add(sph);
            // This translation places the mesh; the region was already converted, so moving the
            // region earlier does not move the mesh.
            sph.Translate(point.X, point.Y, point.Z);
            return sph;
        }

        /// <summary>Scales or moves the currently selected until to the new size.</summary>
        /// <param name="entity">Selected handler (sphere).</param>
        /// <param name="delta">Change in position from the last step.</param>
        internal void Resize(Model model, Entity entity, Vector3D delta)
        {
            // Sizes are read once, before any scaling, and serve as the base of every ratio below.
            double sizeY = this.CurrentEntity.BoxMax.Y - this.CurrentEntity.BoxMin.Y;
            double sizeX = this.CurrentEntity.BoxMax.X - this.CurrentEntity.BoxMin.X;

            // Every branch reads EntityData, so the handle must carry a tag. An unmatched tag
            // skips all scaling and only rebuilds the outline.
            if (entity.EntityData.ToString() == "t-resizer-top-middle")
            {
                // The two corner handles on the top edge ride along with the middle handle so the
                // row stays aligned.
                List<Entity> margeEnts = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-top-min" || ro.EntityData.ToString() == "t-resizer-top-max")).ToList();
                entity.Translate(0d, delta.Y, 0);
                // With sizeY = 40 and delta.Y = 4 (dragged upward), scaleY = 40 / 36 ≈ 1.11, so
                // the height becomes about 44.4. A delta equal to sizeY divides by zero.
                double scaleY = sizeY / (sizeY - delta.Y);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                // Fixed at the bottom edge and the middle X, so only the top edge moves. The Z
                // factor is 1, which means the pivot's Z value has no effect.
                this.CurrentEntity.Scale(new Point3D((CurrentEntity.BoxMin.X + CurrentEntity.BoxMax.X) / 2, CurrentEntity.BoxMin.Y, area.X), 1, scaleY, 1);

                foreach (Entity item in margeEnts)
                    item.Translate(0.0d, delta.Y, 0.0d);
            }
            else if (entity.EntityData.ToString() == "t-resizer-bottom-middle")
            {
                List<Entity> margeEnts = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-bottom-min" || ro.EntityData.ToString() == "t-resizer-bottom-max")).ToList();
                entity.Translate(0d, delta.Y, 0);
                // Dragging down gives a negative delta: sizeY = 40 and delta.Y = -4 give scaleY =
                // 40 / 36, which grows the height.
                double scaleY = sizeY / (sizeY + delta.Y);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                // Fixed at the top edge, so only the bottom edge moves.
                this.CurrentEntity.Scale(new Point3D((CurrentEntity.BoxMin.X + CurrentEntity.BoxMax.X) / 2, CurrentEntity.BoxMax.Y, area.X), 1, scaleY, 1);

                foreach (Entity item in margeEnts)
                    item.Translate(0.0d, delta.Y, 0.0d);
            }
            else if (entity.EntityData.ToString() == "t-resizer-left-middle")
            {
                // Corner handles on the left column follow the left-middle handle in X.
                List<Entity> margeEnts = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-bottom-min" || ro.EntityData.ToString() == "t-resizer-top-min")).ToList();
                entity.Translate(delta.X, 0, 0);
                // With sizeX = 100 and delta.X = -5 (dragged left), scaleX = 100 / 95 ≈ 1.05,
                // which widens the shape.
                double scaleX = sizeX / (sizeX + delta.X);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                // Fixed at the right edge, so only the left edge moves.
                this.CurrentEntity.Scale(new Point3D(CurrentEntity.BoxMax.X, (CurrentEntity.BoxMax.Y + CurrentEntity.BoxMin.Y) / 2, area.X), scaleX, 1, 1);
                
                foreach (Entity item in margeEnts)
                    item.Translate(delta.X, 0.0d, 0.0d);
            }
            else if (entity.EntityData.ToString() == "t-resizer-right-middle")
            {
                // Corner handles on the right column follow the right-middle handle in X.
                List<Entity> margeEnts = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-bottom-max" || ro.EntityData.ToString() == "t-resizer-top-max")).ToList();
                entity.Translate(delta.X, 0, 0);
                // Dragging right gives a positive delta: sizeX = 100 and delta.X = 5 give 100 /
                // 95, which widens the shape.
                double scaleX = sizeX / (sizeX - delta.X);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                // Fixed at the left edge, so only the right edge moves.
                this.CurrentEntity.Scale(new Point3D(CurrentEntity.BoxMin.X, (CurrentEntity.BoxMax.Y + CurrentEntity.BoxMin.Y) / 2, area.X), scaleX, 1, 1);
                
                foreach (Entity item in margeEnts)
                    item.Translate(delta.X, 0, 0);
            }
            else if(entity.EntityData.ToString() == "t-resizer-top-min")
            {
                // For a corner, handles in the same column (margeXY) follow in X and handles in
                // the same row (margeY) follow in Y, so the other handles keep their alignment.
                List<Entity> margeXY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-left-middle" || ro.EntityData.ToString() == "t-resizer-bottom-min")).ToList();
                List<Entity> margeY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-top-middle" || ro.EntityData.ToString() == "t-resizer-top-max")).ToList();
                entity.Translate(delta.X, delta.Y, 0);
                // Top-left corner: a leftward drag (negative X) and an upward drag (positive Y)
                // both give ratios above 1, enlarging the shape.
                double scaleX = sizeX / (sizeX + delta.X);
                double scaleY = sizeY / (sizeY - delta.Y);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                // Pivot is the opposite bottom-right corner. The Z factor is 1, so the centroid Z
                // used for the pivot does not move anything.
                this.CurrentEntity.Scale(new Point3D(CurrentEntity.BoxMax.X, CurrentEntity.BoxMin.Y, area.Z), scaleX, scaleY, 1);
                
                foreach (Entity item in margeXY)
                    item.Translate(delta.X, 0d, 0d);
                foreach (Entity item in margeY)
                    item.Translate(0d, delta.Y, 0d);
            }
            else if (entity.EntityData.ToString() == "t-resizer-top-max")
            {
                // Top-right corner: the right-middle and bottom-max handles share its column, and
                // the top-middle and top-min handles share its row.
                List<Entity> margeXY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-right-middle" || ro.EntityData.ToString() == "t-resizer-bottom-max")).ToList();
                List<Entity> margeY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-top-middle" || ro.EntityData.ToString() == "t-resizer-top-min")).ToList();
                entity.Translate(delta.X, delta.Y, 0);
                // A rightward and upward drag enlarges the shape; the shape is fixed at the
                // bottom-left corner.
                double scaleX = sizeX / (sizeX - delta.X);
                double scaleY = sizeY / (sizeY - delta.Y);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                this.CurrentEntity.Scale(new Point3D(CurrentEntity.BoxMin.X, CurrentEntity.BoxMin.Y, area.Z), scaleX, scaleY, 1);
                
                foreach (Entity item in margeXY)
                    item.Translate(delta.X, 0d, 0d);
                foreach (Entity item in margeY)
                    item.Translate(0d, delta.Y, 0d);
            }
            else if (entity.EntityData.ToString() == "t-resizer-bottom-max")
            {
                // Bottom-right corner: the right-middle and top-max handles share its column, and
                // the bottom-middle and bottom-min handles share its row.
                List<Entity> margeXY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-right-middle" || ro.EntityData.ToString() == "t-resizer-top-max")).ToList();
                List<Entity> margeY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-bottom-middle" || ro.EntityData.ToString() == "t-resizer-bottom-min")).ToList();
                entity.Translate(delta.X, delta.Y, 0);
                // A rightward and downward drag enlarges the shape; the shape is fixed at the
                // top-left corner.
                double scaleX = sizeX / (sizeX - delta.X);
                double scaleY = sizeY / (sizeY + delta.Y);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                this.CurrentEntity.Scale(new Point3D(CurrentEntity.BoxMin.X, CurrentEntity.BoxMax.Y, area.Z), scaleX, scaleY, 1);
                
                foreach (Entity item in margeXY)
                    item.Translate(delta.X, 0d, 0d);
                foreach (Entity item in margeY)
                    item.Translate(0d, delta.Y, 0d);
            }
            else if (entity.EntityData.ToString() == "t-resizer-bottom-min")
            {
                // Bottom-left corner: the left-middle and top-min handles share its column, and
                // the bottom-middle and bottom-max handles share its row.
                List<Entity> margeXY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-left-middle" || ro.EntityData.ToString() == "t-resizer-top-min")).ToList();
                List<Entity> margeY = model.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "t-resizer-bottom-middle" || ro.EntityData.ToString() == "t-resizer-bottom-max")).ToList();
                entity.Translate(delta.X, delta.Y, 0);
                // A leftward and downward drag gives negative deltas, and both ratios exceed 1;
                // the shape is fixed at the top-right corner.
                double scaleX = sizeX / (sizeX + delta.X);
                double scaleY = sizeY / (sizeY + delta.Y);
                Point3D area;
                (this.CurrentEntity as Mesh).GetArea(out area);
                this.CurrentEntity.Scale(new Point3D(CurrentEntity.BoxMax.X, CurrentEntity.BoxMax.Y, area.Z), scaleX, scaleY, 1);
                
                foreach (Entity item in margeXY)
                    item.Translate(delta.X, 0d, 0d);
                foreach (Entity item in margeY)
                    item.Translate(0d, delta.Y, 0d);
            }

            // The outline and dimensions are rebuilt from the scaled box on every call, whichever
            // branch ran, and the model is then regenerated and redrawn.
            this.CreateLines(this.CurrentEntity, model);
            model.Entities.Regen();
            model.Invalidate();
        }
    }
}
