// Stand-in for devDept.Eyeshot.Entities.textureMappingType: how a texture is laid on a mesh.
namespace devDept.Eyeshot.Entities
{
    public enum textureMappingType { Plate, Cubic, Cylindrical, Spherical }
}
