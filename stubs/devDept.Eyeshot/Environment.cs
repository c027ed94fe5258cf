// Stand-in for devDept.Eyeshot.Environment: the WPF control that holds a scene (entities,
// materials, viewport). It is a plain control: it renders nothing, and screen-to-scene picking
// maps the control's pixels onto the viewed plane at one unit per pixel about the scene's centre.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public class Environment : Control
    {
        public EntityList Entities { get; } = new EntityList();
        public EntityList TempEntities { get; } = new EntityList();
        public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
        /// <summary>The named dash patterns of the scene's lines.</summary>
        public Dictionary<string, float[]> LineTypes { get; } = new Dictionary<string, float[]>();
        public Dictionary<string, object> Blocks { get; } = new Dictionary<string, object>();
        public List<Viewport> Viewports { get; } = new List<Viewport> { new Viewport() };
        public Viewport ActiveViewport => Viewports[0];
        public RenderedSettings Rendered { get; } = new RenderedSettings();
        public ObjectManipulator ObjectManipulator { get; } = new ObjectManipulator();
        public actionType ActionMode { get; set; } = actionType.None;
        public bool AccurateTransparency { get; set; }
        public displayType DisplayMode { get; set; } = displayType.Rendered;

        public event EventHandler<WorkCompletedEventArgs> WorkCompleted;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>A selected entity, with the block references that hold it (outermost first).</summary>
        public class SelectedItem
        {
            public Entity Item { get; }
            public List<BlockReference> Parents { get; } = new List<BlockReference>();

            public bool HasParents() => Parents.Count > 0;
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            public List<SelectedItem> AddedItems { get; } = new List<SelectedItem>();
        }

        /// <summary>Accepts the library key; the stand-in has no licence of its own to check.</summary>
        public void Unlock(string key) { }
        /// <summary>Makes the control ready outside a window (for printing); this plain control needs nothing.</summary>
        public void CreateControl() { }

        public void Invalidate() => InvalidateVisual();
        public void Refresh() => InvalidateVisual();
        public void ZoomFit() { }
        public void ZoomFit(int marginPercent) { }
        public void ZoomFit(IList<Entity> entities, bool selectedOnly) { }
        public void SetView(viewType view) => ActiveViewport.View = view;
        public void SetView(viewType view, bool zoomFit, bool animate) => ActiveViewport.View = view;
        public void AdjustNearAndFarPlanes() { }
        public void CompileUserInterfaceElements() { }
        public void InitializeViewports() { }
        public void SetSelectionAsCurrent() { }
        public void Clear() { Entities.Clear(); TempEntities.Clear(); }

        /// <summary>Runs the work now and reports its end through WorkCompleted.</summary>
        public void StartWork(WorkUnit work)
        {
            work.DoWork();
            WorkCompleted?.Invoke(this, new WorkCompletedEventArgs(work));
        }

        /// <summary>Writes the scene's entities to the file (the stand-in's own format: the entities
        /// serialized in binary; Eyeshot's native format is not rebuilt).</summary>
        public void SaveFile(string fileName)
        {
            using (System.IO.FileStream fs = System.IO.File.Create(fileName))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, Entities.ToArray());
        }

        /// <summary>Replaces the scene's entities by those of a file that SaveFile wrote (see Translators.ReadFile).</summary>
        public void OpenFile(string fileName)
        {
            using (System.IO.FileStream fs = System.IO.File.OpenRead(fileName))
            {
                Entity[] read = (Entity[])new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(fs);
                Entities.Clear();
                Entities.AddRange(read);
            }
        }

        /// <summary>How many clicks the mouse event counts (1 single, 2 double).</summary>
        public int GetMouseClicks(MouseButtonEventArgs e) => e.ClickCount;

        public System.Windows.Point GetMousePosition(MouseEventArgs e) => e.GetPosition(this);

        /// <summary>The scene point under the screen point, on the plane (see the class note).</summary>
        public bool ScreenToPlane(System.Drawing.Point screen, Plane plane, out Point3D point)
        {
            Point3D center = Entities.Count > 0 && Entities.Any(e => e.BoxMin != null)
                ? Point3D.MidPoint(new Point3D(Entities.Where(e => e.BoxMin != null).Min(e => e.BoxMin.X), Entities.Where(e => e.BoxMin != null).Min(e => e.BoxMin.Y), 0),
                                   new Point3D(Entities.Where(e => e.BoxMax != null).Max(e => e.BoxMax.X), Entities.Where(e => e.BoxMax != null).Max(e => e.BoxMax.Y), 0))
                : Point3D.Origin;
            Point2D local = plane.Project(center);
            point = plane.PointAt(local.X + screen.X - ActualWidth / 2, local.Y + ActualHeight / 2 - screen.Y);
            return true;
        }

        /// <summary>The index of the entity under the screen point, or -1.</summary>
        public int GetEntityUnderMouseCursor(System.Drawing.Point screen, bool firstOnly = true)
        {
            if (!ScreenToPlane(screen, Plane.XY, out Point3D p)) return -1;
            for (int i = Entities.Count - 1; i >= 0; i--)
            {
                Entity e = Entities[i];
                if (e.Visible && e.BoxMin != null && p.X >= e.BoxMin.X && p.X <= e.BoxMax.X && p.Y >= e.BoxMin.Y && p.Y <= e.BoxMax.Y) return i;
            }
            return -1;
        }

        /// <summary>A blank picture of the viewport's size: the stand-in draws nothing.</summary>
        public System.Drawing.Bitmap RenderToBitmap(System.Drawing.Size size, bool transparentBackground = false, bool cleanSurface = false)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp)) g.Clear(transparentBackground ? System.Drawing.Color.Transparent : System.Drawing.Color.White);
            return bmp;
        }

        public System.Drawing.Bitmap RenderToBitmap(double scale, bool transparentBackground = false, bool cleanSurface = false) => RenderToBitmap(new System.Drawing.Size((int)(ActualWidth * scale), (int)(ActualHeight * scale)), transparentBackground, cleanSurface);
    }
}
