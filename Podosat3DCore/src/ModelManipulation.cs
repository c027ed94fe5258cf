/*
 * Declares the contract for interactive editing of an Eyeshot model. An implementer keeps the
 * active model and entity, a drag start point, an entity index, the last corrected piece and the
 * scan type. It handles WPF key and mouse events from a left and a right scene, and Reset clears
 * that state.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using System.Windows.Input;
using devDept.Geometry;
using PrideVik.LIB.Classes;
using static Podosat3DCore.Core.TDTools;

namespace Podosat3DCore.Core
{
    public interface ModelManipulation
    {
        Model ActiveModel { get; set; }
        Entity ActiveEntity { get; set; }
        
        Point3D MoveFrom { get; set; }
        int EntityIndex { get; set; }

        Correction LastManipulatedPiece { get; set; }
        /// <summary>
        /// AcquistionType comes from TDTools through the static using above.
        /// </summary>
        AcquistionType ScanType { get; set; }

        void Reset();

        void sceneLeft_KeyUp(object sender, KeyEventArgs e);
        void sceneRight_KeyUp(object sender, KeyEventArgs e);
        void MouseMove(object sender, MouseEventArgs e);

        void scene_PreviewMouseUp(object sender, MouseButtonEventArgs e);
        void Scene_PreviewMouseDown(object sender, MouseButtonEventArgs e);
    }
}
