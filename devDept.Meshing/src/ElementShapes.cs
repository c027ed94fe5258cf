// Own code written for the missing element-shape table that BuildConnectivityChecked reads by
// element code (ElementFlags): nodes per element, neighbours (boundaries) per element and nodes per
// boundary. Codes outside the table give 0, which no matrix matches.
namespace devDept.Meshing
{
    internal static class ElementShapes
    {
        //                                      NODE EDGE2 FACET3 FACEQ4 FACE_MIX TETRA4 PYRAMID5 WEDGE6 HEXA8
        private static readonly uint[] nodes =      { 1, 2, 3, 4, 4, 4, 5, 6, 8 };
        private static readonly uint[] boundaries = { 0, 2, 3, 4, 4, 4, 5, 5, 6 };
        private static readonly uint[] boundaryNodes = { 0, 1, 2, 2, 2, 3, 4, 4, 4 };

        public static uint NodeCount(uint code)
        {
            return code < nodes.Length ? nodes[code] : 0u;
        }

        public static uint BoundaryCount(uint code)
        {
            return code < boundaries.Length ? boundaries[code] : 0u;
        }

        public static uint BoundaryNodeCount(uint code)
        {
            return code < boundaryNodes.Length ? boundaryNodes[code] : 0u;
        }
    }
}
