// Stand-in for g3.DMesh3Builder: collects the meshes that a reader reads.
using System.Collections.Generic;

namespace g3
{
    public class DMesh3Builder
    {
        public List<DMesh3> Meshes = new List<DMesh3>();
    }
}
