using PrideVik.LIB.Controls.Drawings;
using System;
using System.Linq;
using System.Threading;

namespace PrideVik.LIB.Classes.CADCore
{
	/// <summary>
	/// Makes the selected scene item flash by adding a translucent yellow mesh copy to the scene's
	/// temporary entities and removing it again on a timer.
	/// </summary>
	public class BlinkManager
	{
        public devDept.Eyeshot.Environment.SelectedItem selectedItem;
        public devDept.Eyeshot.Model CurrentScene { get; set; }
        public MainScene MainUC { get; set; }
        private bool showEntity;

        private System.Threading.Timer blinkTimer;
        private devDept.Eyeshot.Entities.Mesh blinkEntity;

        public BlinkManager(devDept.Eyeshot.Model scene,MainScene uc)
        {
            this.CurrentScene = scene;
            this.MainUC = uc;
        }

        /// <summary>
        /// Start Blinking
        /// </summary>
        /// <param name="intervalMs"></param>
        public void StartBlink(int intervalMs)
        {
            // Not value or Already blinking
            if (selectedItem == null || blinkEntity != null)
                return;

            // The item is replaced by a standalone mesh. For a block reference this is an
            // exploded, merged copy, so changes to the highlight do not touch the block
            // definition.
            blinkEntity = GetUniqueEntity(selectedItem.Item);
            if (selectedItem.Item is devDept.Eyeshot.Entities.BlockReference)
                ((devDept.Eyeshot.Entities.BlockReference)selectedItem.Item).EntityData = blinkEntity;

            // Nested items are stored in their parents' local coordinates. Multiplying each
            // parent's transformation on the left builds the world transform. For parents P1, P2
            // the result is P2*P1.
            if (selectedItem.HasParents())
            {
                devDept.Geometry.Transformation transformation = new devDept.Geometry.Identity();
                foreach (var parent in selectedItem.Parents)
                    transformation = parent.Transformation * transformation;

                blinkEntity.TransformBy(transformation);

                selectedItem.Parents.Last().EntityData = blinkEntity;
            }

            // An alpha of 100 out of 255 keeps the original geometry visible through the
            // highlight.
            blinkEntity.Color = System.Drawing.Color.FromArgb(100, System.Drawing.Color.Yellow);
            blinkEntity.Edges = null;
            blinkEntity.EdgeStyle = devDept.Eyeshot.Entities.Mesh.edgeStyleType.NoEdgeStyle;
            // Meshes that compile must be regenerated after the color and edge changes before they
            // are drawn.
            if (blinkEntity.RegenMode == devDept.Eyeshot.Entities.regenType.RegenAndCompile)
                blinkEntity.Regen(0.1);

            // A due time of 0 makes the first toggle run at once, so the highlight appears
            // immediately. The callbacks then run on thread-pool threads.
            blinkTimer = new System.Threading.Timer(Blink, blinkEntity, 0, intervalMs);
        }

        /// <summary>
        /// Stop Blinking
        /// </summary>
        public void StopBlink()
        {
            // Not Value or Not Blinking
            if (blinkTimer == null)
                return;

            // Removing the entity after disposal ensures the scene is not left holding the
            // highlight if a tick had just added it. Resetting showEntity makes the next blink
            // start in the visible state.
            blinkTimer.Dispose();
            this.CurrentScene.TempEntities.Remove(blinkEntity);
            showEntity = false;
            blinkEntity = null;
        }

        /// <summary>
        /// Blink callback that will run in a separate thread
        /// </summary>
        /// <param name="sender"></param>
        private void Blink(object sender)
        {
            try
            {

                // The toggle, the scene change and Invalidate are marshalled to the dispatcher
                // because this callback runs off the UI thread. A tick that arrives after StopBlink
                // sees a different blinkEntity and does nothing.
                this.MainUC.Dispatcher.Invoke(new Action(() =>
                {
                    if (!ReferenceEquals(blinkEntity, sender))
                        return;

                    showEntity = !showEntity;

                    if (showEntity)
                        this.CurrentScene.TempEntities.Add((devDept.Eyeshot.Entities.Entity)sender);
                    else
                        this.CurrentScene.TempEntities.Remove((devDept.Eyeshot.Entities.Entity)sender);
                    this.CurrentScene.Invalidate();
                }));
            }
            catch (Exception)
            {
            }
        }

        private void EnableDisableBlink(bool enable)
        {
            if (enable)
            {
                // Blinking On/Off
                Tools.BlinkActivated = true;
                // 500 ms per toggle, so one full on-off cycle takes one second.
                StartBlink(500);
            }
            else
            {
                Tools.BlinkActivated = false;
                StopBlink();
            }
            // Redraws straight away, so stopping removes the highlight without waiting for another
            // change to the scene.
            this.CurrentScene.Invalidate();
        }

        /// <summary>
        /// Gets mesh to use for blinking
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private devDept.Eyeshot.Entities.Mesh GetUniqueEntity(devDept.Eyeshot.Entities.Entity ent)
        {
            devDept.Eyeshot.Entities.Mesh mesh = null;

            // must generate a mesh from block, so that mesh does not show in the drawing pane
            if (ent is devDept.Eyeshot.Entities.BlockReference)
            {

                devDept.Eyeshot.Entities.Entity[] meshes;
                meshes = ((devDept.Eyeshot.Entities.BlockReference)ent).Explode
                    (this.CurrentScene.Blocks, convertText: true, explodeNestedInstances: true, layers: null);

                // The cast assumes every exploded entity is a mesh. If the explode returns no
                // entities, the index throws.
                mesh = (devDept.Eyeshot.Entities.Mesh)meshes[0];

                // The remaining pieces are merged into the first one, so a single entity can be
                // added and removed per blink.
                for (int i = 1; i < meshes.Length; i++)
                    mesh.MergeWith((devDept.Eyeshot.Entities.Mesh)meshes[i], false, true);
            }
            else
                mesh = (devDept.Eyeshot.Entities.Mesh)ent.Clone();

            if (mesh.RegenMode == devDept.Eyeshot.Entities.regenType.RegenAndCompile)
                mesh.Regen(0.01);

            return mesh;
        }
    }
}
