using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Podosat3DCore.Core;
using PrideVik.LIB.Classes;
using static Podosat3DCore.Core.TDTools;

namespace PodosatAtelier.Core
{
    /// <summary>
    /// Moves the template and the correction pieces of a foot's scene with the mouse: a press picks the entity
    /// under the cursor, a drag with the left button moves it in the sole's plane (XY), and the release ends the
    /// move. LastManipulatedPiece is the piece last moved, as a Correction of its mesh.
    /// </summary>
    public class ModelManipulator : ModelManipulation
    {
        public Model ActiveModel { get; set; }
        public Entity ActiveEntity { get; set; }
        public Point3D MoveFrom { get; set; }
        public int EntityIndex { get; set; } = -1;
        public Correction LastManipulatedPiece { get; set; }
        public AcquistionType ScanType { get; set; }

        public ModelManipulator(AcquistionType scanType)
        {
            ScanType = scanType;
        }

        public void Reset()
        {
            ActiveModel = null;
            ActiveEntity = null;
            EntityIndex = -1;
        }

        private static System.Drawing.Point Screen(Model model, MouseEventArgs e)
        {
            System.Windows.Point p = model.GetMousePosition(e);
            return new System.Drawing.Point((int)p.X, (int)p.Y);
        }

        /// <summary>Picks the template or correction piece under the cursor; the scan and the other entities stay.</summary>
        public void Scene_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset();
            LastManipulatedPiece = null;
            if (!(sender is Model model) || e.ChangedButton != MouseButton.Left) return;
            System.Drawing.Point screen = Screen(model, e);
            int index = model.GetEntityUnderMouseCursor(screen);
            if (index < 0 || !(model.Entities[index] is Mesh mesh) || mesh.EntityData == null) return;
            string code = mesh.EntityData.ToString();
            if (code != "template" && !code.StartsWith("CorrectionPiece_")) return;
            if (!model.ScreenToPlane(screen, Plane.XY, out Point3D from)) return;
            ActiveModel = model;
            ActiveEntity = mesh;
            EntityIndex = index;
            MoveFrom = from;
        }

        public void MouseMove(object sender, MouseEventArgs e)
        {
            if (ActiveEntity == null || MoveFrom == null || sender != ActiveModel || e.LeftButton != MouseButtonState.Pressed) return;
            if (!ActiveModel.ScreenToPlane(Screen(ActiveModel, e), Plane.XY, out Point3D to)) return;
            ActiveEntity.Translate(to.X - MoveFrom.X, to.Y - MoveFrom.Y, 0);
            MoveFrom = to;
            LastManipulatedPiece = new Correction((Mesh)ActiveEntity);
            ActiveModel.Entities.Regen();
            ActiveModel.Invalidate();
        }

        public void scene_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Reset();
        }

        /// <summary>Escape drops the piece picked.</summary>
        public void sceneLeft_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Reset();
        }

        public void sceneRight_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Reset();
        }
    }
}
