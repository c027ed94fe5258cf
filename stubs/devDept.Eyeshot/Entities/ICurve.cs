// Stand-in for devDept.Eyeshot.Entities.ICurve: an entity that is a curve (its vertices in order).
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public interface ICurve
    {
        Point3D StartPoint { get; }
        Point3D EndPoint { get; }
        double Length();
    }
}
