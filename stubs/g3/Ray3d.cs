// Stand-in for g3.Ray3d: a ray from Origin along the unit Direction.
namespace g3
{
    public struct Ray3d
    {
        public Vector3d Origin;
        public Vector3d Direction;

        public Ray3d(Vector3d origin, Vector3d direction)
        {
            Origin = origin;
            Direction = direction.Normalized;
        }
    }
}
