// Stand-in for devDept.Eyeshot.Camera: the orientation of a viewport's camera.
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public class Camera
    {
        public Quaternion Rotation { get; set; } = new Quaternion();
        public Point3D Target { get; set; } = Point3D.Origin;
        public devDept.Graphics.projectionType ProjectionMode { get; set; } = devDept.Graphics.projectionType.Perspective;
    }
}
