namespace PrideVik.LIB {
    using devDept.Eyeshot;
    using PodosatControls;
    using System.Linq;
    
    
    /// <summary>
    /// ucIntegration
    /// </summary>
    public partial class ucIntegration {
        
        /// <summary>
        /// Builds the milled monobloc bottom for one foot. The scene must already hold an entity
        /// tagged "warped-base", because First() throws when none exists. The left and right
        /// branches differ only in their scene and the left flag passed to the helpers.
        /// </summary>
        private void ApplyPremier(bool left) {
            string solPath = System.IO.Path.Combine(this.AppointmentsRoot, "InsoleProjects", this.CurrentProject.Proj_ID);
            if (left) {
                // The recover surface is saved before the warped base is changed below, so the
                // file gets the surface as it stood before thickening.
                PrideVik.LIB.Classes.SolePremierHelper.SaveForRecoverSurface(solPath, this.sceneLeft, true);

                devDept.Eyeshot.Entities.Mesh mesh = this.sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").First() as devDept.Eyeshot.Entities.Mesh;
                // This lowers the base by the chosen thickness. For example, a base at Z 0 with a
                // thickness of 4 moves down to Z -4. The value is read through .Value.Value, so an
                // empty thickness field throws here.
                mesh.Translate(0, 0, -this.nuBaseThickness.Value.Value);
                mesh.FlipNormal();
                // The normal is flipped before the 100-unit upward extrusion, which makes the
                // solid grow from the lowered surface. The XY plane cut then trims it.
                mesh.ExtrudePlanar(0, 0, 100);
                mesh.CutBy(devDept.Geometry.Plane.XY, true);
                
                PrideVik.LIB.Classes.InsoleBottomGenerator.GenerateMonoblocMilledBottom(mesh, true);
                mesh.Selected = false;
                PrideVik.LIB.Classes.SolePremierHelper.SaveAndOpenForVolume(solPath, this.sceneLeft, true);
                // This retags the first entity, whatever it is after SaveAndOpenForVolume. Later
                // lookups by "insole" depend on that entity's position in the list.
                this.sceneLeft.Entities[0].EntityData = "insole";
            }
            else {
                PrideVik.LIB.Classes.SolePremierHelper.SaveForRecoverSurface(solPath, this.sceneRight, false);

                devDept.Eyeshot.Entities.Mesh mesh = this.sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").First() as devDept.Eyeshot.Entities.Mesh;
                mesh.Translate(0, 0, -this.nuBaseThickness.Value.Value);
                mesh.FlipNormal();
                mesh.ExtrudePlanar(0, 0, 100);
                mesh.CutBy(devDept.Geometry.Plane.XY, true);
                
                PrideVik.LIB.Classes.InsoleBottomGenerator.GenerateMonoblocMilledBottom(mesh, false);
                mesh.Selected = false;
                PrideVik.LIB.Classes.SolePremierHelper.SaveAndOpenForVolume(solPath, this.sceneRight, false);
                this.sceneRight.Entities[0].EntityData = "insole";
            }
        }
    }

}
