/*
 * Writes one point for an element into result. By default this is the node coordinates that
 * connectivity holds at offset + element; with vertexOnly false it is a triangle-based point
 * instead. For that case it gathers the triangle's three nodes and sums, over its edges, the edge
 * length times the Size() of centerValue and of both end values. It may blend that sum with a
 * MetricLength sum, then adds the resulting weight times the triangle's edge vectors to what
 * ProjectOntoMesh writes into result.
 */
using devDept.Meshing;

internal sealed class TriangleQuadrature
{
    public TriangleQuadrature() { }

    public void ComputeTriangleWeight(devDept.Meshing.dense2D points, uint offset, devDept.Meshing.dense2D_uint connectivity, ElementSet elements, Interpolation interpolation, double ratio, bool vertexOnly, uint element, Complex centerValue, double[] result)
    {
        double weightedSum;
        Triangle triangle;
        uint k;
        double interpolatedSum, weight;
        double blend = ratio;
        Complex firstValue;
        double[] edge;
        uint firstNode, secondNode;
        Complex secondValue;

        uint node = connectivity.getAt(offset + element);
        triangle = new Triangle();
        double[] edgeVectors = new double[3];
        edge = new double[3];
        weightedSum = 0.0;
        interpolatedSum = 0.0;
        firstValue = new Complex();
        secondValue = new Complex();

        VectorKernels.CopyRange2(points.seg(node), result);
        if (vertexOnly)
        {
            return;
        }

        TetraNodeSet.CollectFaceNodesFrom1D(element, offset, (devDept.Meshing.dense1D_uint)connectivity, 0, triangle.GetIndices());

        triangle.ComputeEdgeVectors(points, ref edgeVectors);

        for (k = 0; k < 3; k++)
        {
            firstNode = triangle.GetNodeAt(k);
            secondNode = triangle.GetNodeAt((k + 1) % 3);

            elements.ReadAt(firstNode, firstValue);
            elements.ReadAt(secondNode, secondValue);

            VectorKernels.DifferenceRange(points.seg(firstNode), points.seg(secondNode), edge);

            double edgeLength = VectorKernels2.NormalizeArray(edge);
            weightedSum += edgeLength * (centerValue.Size() + firstValue.Size() + secondValue.Size());
            if (blend < 1.0)
            {
                interpolatedSum += Interpolation.MetricLength(firstValue.Size(), centerValue.Size());
            }
        }

        // Multiplying by 3/9 turns each edge's sum of three sizes into their mean.
        weightedSum *= 3.0 / 9.0;

        weight = weightedSum;
        // A ratio below 1 moves weight linearly from weightedSum toward the MetricLength sum; for
        // example, ratio 0.25 with sums 6 and 2 gives 2 + 0.25 * 4 = 3. At 1 or above only
        // weightedSum counts.
        if (blend < 1.0)
        {
            weight = interpolatedSum + blend * (weightedSum - interpolatedSum);
        }
        weight *= (3.0 / 9.0) * TetraNodeSet.SqrtTwoThirds();

        triangle.ProjectOntoMesh(points, result);

        VectorKernels.ScaleRangeAdd(weight, 0, edgeVectors, 0, result);
    }
}
