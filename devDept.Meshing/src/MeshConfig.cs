// Own code written for the missing type MeshConfig: per-element measures that ArcWeightEstimator
// compares, for an element given by its column in the connectivity: its volume, and how many
// elements of the local size it holds. Six times the volume (the Jacobian determinant, as the
// kernel measures it) over the volume 1/(6*sqrt 2) of a regular unit tetrahedron scaled by h^3.
using System;

namespace devDept.Meshing
{
    internal sealed class MeshConfig
    {
        public double ElementVolume(Geometry points, uint column, SparseColumnMatrix connectivity)
        {
            return Math.Abs(TetraNodeSet.TetraVolume(points, column, connectivity)) / 6.0;
        }

        /// <summary>The element's volume in units of regular tetrahedra of the mean node size.</summary>
        public double ElementCount(Geometry points, ElementSet sizes, uint column, SparseColumnMatrix connectivity)
        {
            double h = 0.0;
            for (uint k = 0; k < 4u; k++)
            {
                h += sizes.getAt(connectivity.getAt(column + k));
            }
            return CountFor(points, h / 4.0, column, connectivity);
        }

        /// <summary>The element's volume in units of regular tetrahedra of the given size.</summary>
        public double ElementCount(Geometry points, Complex size, uint column, SparseColumnMatrix connectivity)
        {
            return CountFor(points, (double)size, column, connectivity);
        }

        private double CountFor(Geometry points, double h, uint column, SparseColumnMatrix connectivity)
        {
            if (h <= 0.0 || h >= double.MaxValue)
            {
                return 0.0;
            }
            return ElementVolume(points, column, connectivity) * 6.0 * Math.Sqrt(2.0) / (h * h * h);
        }
    }
}
