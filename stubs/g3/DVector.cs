// Stand-in for g3.DVector: a growable array.
using System.Collections.Generic;

namespace g3
{
    public class DVector<T> : List<T>
    {
        public void Initialize(T[] data)
        {
            Clear();
            AddRange(data);
        }
    }
}
