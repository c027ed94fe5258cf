/*
 * Extends the Eyeshot model so that pressing Delete on a selected milling-correction piece first
 * asks the user to confirm. After a Yes it passes the key to the base handler, reselects the
 * warped base, resets the parent control's selected scene to this model's side and raises
 * PieceDeleted with the piece's tag. HasCorrection reports whether any entity's tag still starts
 * with MillingCorrection_.
 */
using PrideVik.LIB;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Linq;
using System.Windows.Input;

namespace PrideVik.LIB.Classes
{
    public class CustomModel : Model
    {
        public TorsionHelper.TorsionType ActiveTorsionType { get; set; } = TorsionHelper.TorsionType.None;
        /// <summary>
        /// Handlers receive the model and the EntityData text of the removed piece, which starts
        /// with MillingCorrection_.
        /// </summary>
        public delegate void PieceDeletedEventHandler(Model sender, string pieceCode);
        public event PieceDeletedEventHandler PieceDeleted;
        public ucIntegration ParentControl { get; set; }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Only the first selected entity is checked. If it is not a milling correction,
                // the key press ends here and is not passed to the base handler.
                var deleteEntity = Entities.Where(ro => ro.Selected).FirstOrDefault();
                if (deleteEntity == null) return;
                if (deleteEntity.EntityData != null && deleteEntity.EntityData.ToString().StartsWith("MillingCorrection_"))
                {
                    var validationCaption = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "delete-piece");
                    if (PodosatLogManager.LogManager.TorravexMessageBox(validationCaption, "Cadélio", true) == System.Windows.MessageBoxResult.Yes)
                    {
                        // The key is passed on to the base handler only after a Yes answer.
                        base.OnKeyDown(e);
                        var warpScan = Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                        if (warpScan != null)
                        {
                            warpScan.Selected = true;
                        }
                        // Each branch sets the other side first and this model's side last, so
                        // SelectedScene ends on this model's own side.
                        if (Name == "sceneLeft")
                        {
                            ParentControl.SelectedScene = "right";
                            ParentControl.SelectedScene = "left";
                        }
                        else
                        {
                            ParentControl.SelectedScene = "left";
                            ParentControl.SelectedScene = "right";
                        }
                        // The event fires only once the user has confirmed and the piece is removed.
                        if (PieceDeleted != null)
                        {
                            PieceDeleted(this, deleteEntity.EntityData.ToString());
                        }
                    }
                }
            }
        }
        public bool HasCorrection
        {
            get
            {
                return Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("MillingCorrection_"));
            }
        }
    }
}
