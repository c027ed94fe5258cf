// Own code written for the missing type ElementFlags: the element types of a connectivity matrix.
// The kernel hands EDGE2, FACET3 and TETRA4 on as the codes 1, 2 and 5; the others follow in the
// same order (faces, then solids).
namespace devDept.Meshing
{
    public enum ElementFlags : uint
    {
        CM2_NODE = 0,
        CM2_EDGE2 = 1,
        CM2_FACET3 = 2,
        CM2_FACEQ4 = 3,
        CM2_FACE_MIX = 4,
        CM2_TETRA4 = 5,
        CM2_PYRAMID5 = 6,
        CM2_WEDGE6 = 7,
        CM2_HEXA8 = 8,
        CM2_SOLID_MIX = 9
    }
}
