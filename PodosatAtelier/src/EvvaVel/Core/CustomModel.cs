/*
 * Intercepts the Delete key in an Eyeshot Model: a selected entity tagged "ARC" or "BRC" reaches
 * the base key handling only after a Yes answer to a confirmation box, after which the
 * "warped-base" entity is selected and the parent control's selected scene is set again.
 */
using devDept.Eyeshot;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace EvvaVel.Core
{
    public class CustomModel:Model
    {
        public PrideVik.LIB.ucIntegration ParentControl { get; set; }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Only the first selected entity is checked, even when several are selected.
                var entity = this.Entities.Where(ro => ro.Selected == true).FirstOrDefault();
                if(entity == null)
                {
                    return;
                }
                // Tags are compared by their string form; a null or other tag ends the method
                // without calling the base handler.
                if (entity.EntityData != null && (entity.EntityData.ToString() == "ARC" || entity.EntityData.ToString() == "BRC"))
                {
                    var answer=MessageBox.Show("Voulez-vous supprimer la pièce ?", "Anatool CAD", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (answer == MessageBoxResult.Yes)
                    {
                        base.OnKeyDown(e);
                        var warpedBase = Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                        if (warpedBase!=null)
                            warpedBase.Selected = true;

                        // The opposite scene is set first and this model's own scene last, so the
                        // final assignment differs from the one before it; any name other than
                        // sceneLeft ends on "right".
                        if (this.Name == "sceneLeft")
                        {
                            this.ParentControl.SelectedScene = "right";
                            this.ParentControl.SelectedScene = "left";
                        }
                        else
                        {
                            this.ParentControl.SelectedScene = "left";
                            this.ParentControl.SelectedScene = "right";
                        }
                    }
                }
            }
        }
    }
}
