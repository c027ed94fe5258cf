// Own code written for the missing type Smoothing used by SurfaceMesher.ComputeOptimalPosition:
// the new position of a node is the mean of the nodes of the faces around it (Laplacian
// smoothing); shift is the squared distance moved. The kernel's own rule is not in the sources.
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class Smoothing
    {
        private readonly double tolerance;

        public Smoothing(double tolerance)
        {
            this.tolerance = tolerance;
        }

        public void MovePosition(dense2D points, List<Triangle> faces, ref double[] position, ref double shift)
        {
            shift = 0.0;
            if (faces.Count == 0)
            {
                return;
            }
            uint dim = (uint)position.Length;
            double[] target = new double[dim];
            uint n = 0;
            foreach (Triangle face in faces)
            {
                foreach (uint node in face.GetIndices())
                {
                    uint column = points.data_col(node);
                    for (uint k = 0; k < dim; k++)
                    {
                        target[k] += points.getAt(column + k);
                    }
                    n++;
                }
            }
            for (uint k = 0; k < dim; k++)
            {
                double value = target[k] / n;
                double d = value - position[k];
                shift += d * d;
                position[k] = value;
            }
        }
    }
}
