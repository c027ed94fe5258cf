// Stand-in for devDept.Serialization.contentType: how much of a scene file is read.
namespace devDept.Serialization
{
    public enum contentType { Full, GeometryOnly }
}
