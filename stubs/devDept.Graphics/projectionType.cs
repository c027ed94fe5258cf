// Stand-in for devDept.Graphics.projectionType: how a camera projects the scene.
namespace devDept.Graphics
{
    public enum projectionType { Perspective, Orthographic }
}
