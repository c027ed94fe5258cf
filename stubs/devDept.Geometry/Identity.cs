// Stand-in for devDept.Geometry.Identity: the transformation that leaves space as it is.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Identity : Transformation
    {
    }
}
