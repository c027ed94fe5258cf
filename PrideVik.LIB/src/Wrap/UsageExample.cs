/*
 * Loads a foot STL and a template STL and colors them. It shows the foot in the static model and
 * marks the three detected landmark points with blue spheres. Then it runs FootWrap.CreateFootWrap
 * and reads smoothed.stl back into the model. The STL names are relative, so they resolve against
 * the working directory.
 */
using PrideVik.LIB.Wrap;
using devDept.Eyeshot.Translators;

namespace PrideVik.LIB.Wrap
{
    public class UsageExample
    {
        /// <summary>
        /// Must be assigned before the constructor runs, because the constructor adds entities to
        /// it directly.
        /// </summary>
        public static devDept.Eyeshot.Model model;

        public UsageExample()
        {
            var wrapper = new FootWrap();
            var actLeft = new ReadSTL("left.stl");
            var templeft = new ReadSTL("tempLeft.stl");
            actLeft.DoWork();
            templeft.DoWork();

            var mesh = (devDept.Eyeshot.Entities.Mesh)actLeft.Entities[0];
            var templateMesh = (devDept.Eyeshot.Entities.Mesh)templeft.Entities[0];
            // Shifts the template 15 units in X before it is passed to the wrap.
            templateMesh.Translate(15, 0, 0);
            mesh.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            mesh.Color = System.Drawing.Color.Green;
            templateMesh.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            templateMesh.Color = System.Drawing.Color.Red;
            model.Entities.Add(mesh);

            // Passing true selects the left-foot branch of the detector.
            var points = TriPointDetection.GetFootSpecificPoints(mesh, true);
            points.ForEach(point =>
            {
                var sphere = devDept.Eyeshot.Entities.Mesh.CreateSphere(4, 50, 50);
                sphere.Translate(point.X, point.Y, point.Z);
                sphere.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                sphere.Color = System.Drawing.Color.Blue;
                model.Entities.Add(sphere);
            });
            wrapper.CreateFootWrap(mesh, templateMesh, points, "", true);

            // Reads the file name that SmoothFile writes into the assembly folder, but this
            // relative path resolves against the working directory.
            actLeft = new ReadSTL("smoothed.stl");
            actLeft.DoWork();
            var smoothed = actLeft.Entities[0];
            smoothed.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            smoothed.Color = System.Drawing.Color.Red;
            model.Entities.Add(smoothed);
            model.Invalidate();
        }
    }
}
