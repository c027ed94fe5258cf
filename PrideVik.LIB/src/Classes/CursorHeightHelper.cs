/*
 * Shows the height of a piece's surface as a text label at the cursor in the active viewport, and
 * removes that label again. ShowLabel reads the Z of a vertex near the cursor's X and Y and adds a
 * label tagged "Height-indicator". HideLabels removes one label with that tag per call, so each
 * ShowLabel needs its own HideLabels before none remain.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Media;

namespace PrideVik.LIB.Classes
{
    class CursorHeightHelper
    {
        #region Constructor
        public CursorHeightHelper()
        {
        }
        #endregion

        #region Method
        /// <summary>
        /// Shows height label on custom model.
        /// </summary>
        /// <param name="model">CustomModel.</param>
        /// <param name="entity">Template piece.</param>
        /// <param name="position">Cursor position.</param>
        public void ShowLabel(CustomModel model, Entity entity, Point3D position)
        {
            var zCoord = this.FindNearestPoint(entity, position.X, position.Y);

            // The sign is dropped, so a vertex at Z -5.24 shows as "5.2 mm." With no vertex near
            // the cursor, the label reads "0.0 mm."
            var currentLabel = new TextOnly(new Point3D(position.X, position.Y, position.Z), string.Format("{0:N1}", Math.Abs(zCoord)) + " mm.", new Font("Tahoma", 12, FontStyle.Regular), System.Drawing.Color.Black);
            currentLabel.LabelData = "Height-indicator";
            currentLabel.Color = new SolidColorBrush(System.Windows.Media.Colors.Black);
            currentLabel.FillColor = System.Drawing.Color.White;

            model.ActiveViewport.Labels.Add(currentLabel);
            model.ActiveViewport.Labels.Regen();
            model.Invalidate();
        }
        /// <summary>
        /// Hides height label from CustomModel.
        /// </summary>
        /// <param name="model">CustomModel.</param>
        public void HideLabels(CustomModel model)
        {
            // The tag set in ShowLabel is what tells this label apart from others in the viewport.
            var label = model.ActiveViewport.Labels.FirstOrDefault(ro => ro.LabelData != null && ro.LabelData.ToString() == "Height-indicator");
            if (label != null)
            {
                model.ActiveViewport.Labels.Remove(label);
                model.Invalidate();
            }
        }
        /// <summary>
        /// Finds nearest point near cursor position.
        /// </summary>
        /// <param name="entity">Template piece.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        private double FindNearestPoint(Entity entity, double x, double y)
        {
            // The first vertex in list order inside a square of ±4 around the cursor wins, not the
            // closest one. For a cursor at (10, 20), a vertex at (13, 17) qualifies.
            var nearestPoint = entity.Vertices.FirstOrDefault(ro => ro.X >= x - 4 && ro.X <= x + 4 && ro.Y >= y - 4 && ro.Y <= y + 4);
            if (nearestPoint == null)
                return 0;
            return nearestPoint.Z;
        }
        #endregion
    }
}
