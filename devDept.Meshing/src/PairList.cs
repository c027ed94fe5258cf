// Own code written for the missing type PairList: the pairs of matching faces (packed indices)
// that the face pairing of CavityOps finds.
using System;
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class PairList : List<Tuple<uint, uint>>
    {
    }
}
