/*
 * Adds to ElementNode an angle computed from an apex point and three other points in a coordinate
 * table.
 */
using System;
using devDept.Meshing;

internal class TetraElementBase : ElementNode
{
    public TetraElementBase()
    {
    }

    /// <summary>
    /// Normalizes the three edge vectors from the apex. The numerator is their triple product,
    /// whose sign follows the orientation of the points. The denominator is a dot product of edge2
    /// and edge3 taken after the two ScaleCopy calls overwrite them. The result is twice the atan2
    /// of the two, so it lies in (-2π, 2π].
    /// </summary>
    public static double ComputeDihedralAngle(uint apex, uint first, uint second, uint third, dense2D points)
    {
        double[] edge1 = new double[3];
        double[] edge2 = new double[3];
        double[] edge3 = new double[3];
        VectorKernels.DifferenceTriple(first, points, apex, points, 0u, edge1);
        VectorKernels.DifferenceTriple(second, points, apex, points, 0u, edge2);
        VectorKernels.DifferenceTriple(third, points, apex, points, 0u, edge3);
        VectorKernels2.NormalizeArray(edge1);
        VectorKernels2.NormalizeArray(edge2);
        VectorKernels2.NormalizeArray(edge3);
        double denominator;
        double numerator = VectorKernels.TripleProduct(0u, edge1, 0u, edge2, 0u, edge3);
        VectorKernels.ScaleCopy(edge2, edge3);
        VectorKernels.ScaleCopy(edge1, edge2);
        denominator = VectorKernels.DotAll(edge2, edge3);
        return 2d * Math.Atan2(numerator, denominator);
    }

    public enum ReferenceDimensions : int
    {
        REFERENCE_DIM = 3,
    }
}
