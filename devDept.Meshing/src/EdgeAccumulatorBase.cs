/*
 * Builds, for each node, the mean length of its edges. Either accumulator adds each edge's
 * Euclidean length to both endpoints' weights and bumps their counts; NormalizeByCount then
 * divides the sums. The edges come from a two-row matrix or from an ElementIterator. weights and
 * counts are indexed by node id and must cover every endpoint. They are added to rather than
 * reset, so they must start at zero for a plain mean, and normalizing has to come after all
 * accumulation.
 */
using devDept.Meshing;

class EdgeAccumulatorBase
{
    protected double scaleFactor;

    public EdgeAccumulatorBase()
    {
        // Without an argument, scaleFactor is 4.0.
        scaleFactor = 4.0;
    }

    public EdgeAccumulatorBase(double factor)
    {
        scaleFactor = factor;
    }

    protected static void AccumulateEdgeWeights(dense2D points, dense2D_uint edges, dense1D weights, dense1D_uint counts)
    {
        uint first, second;
        double firstValue, secondValue;

        uint edge, column;
        double length;

        uint edgeCount = edges.cols();

        // An empty edge matrix leaves weights and counts untouched.
        if (edges.empty())
        {
            return;
        }

        for (edge = 0; edge < edgeCount; edge++)
        {
            column = edges.data_col(edge);
            first = edges.getAt(column);
            second = edges.getAt(column + 1);

            // Edges whose two ends are the same node add neither length nor count.
            if (first != second)
            {
                length = EdgeKey.EuclideanLength(points, first, second);
                firstValue = weights.getAt(first);
                weights.insert(first, firstValue + length);
                secondValue = weights.getAt(second);
                weights.insert(second, secondValue + length);
                firstValue = counts.getAt(first);
                firstValue++;
                counts.insert(first, (uint) firstValue);
                secondValue = counts.getAt(second);
                secondValue++;
                counts.insert(second, (uint) secondValue);
            }
        }
    }

    protected static void AccumulateEdgeWeightsFromStream(dense2D points, ElementIterator iterator, dense1D weights, dense1D_uint counts)
    {
        EdgeKey edge = new EdgeKey();

        // One EdgeKey is reused, and Next refills it for each edge until the iterator is
        // exhausted.
        while (iterator.Next(edge))
        {
            uint first = edge.ValueAt(0), second = edge.ValueAt(1);

            if (first != second)
            {
                double length = EdgeKey.EuclideanLength(points, first, second);

                double firstWeight = weights.getAt(first);
                weights.insert(first, firstWeight + length);
                double secondWeight = weights.getAt(second);
                weights.insert(second, secondWeight + length);

                uint firstCount = counts.getAt(first);
                counts.insert(first, ++firstCount);
                uint secondCount = counts.getAt(second);
                counts.insert(second, ++secondCount);
            }
        }
    }

    protected static void NormalizeByCount(dense1D weights, dense1D_uint counts)
    {
        uint weightIndex, countIndex, index, count;
        uint size = weights.size();

        weightIndex = weights.begin();
        countIndex = counts.begin();

        index = 0;

        while (index < size)
        {
            count = counts.getAt(countIndex);

            // Nodes with no edges keep their weight as is, which avoids dividing by zero. For
            // example, a node with edges of length 2 and 4 has weight 6 and count 2, and ends at
            // 3.
            if (count != 0)
            {
                weights.insert(weightIndex, weights.getAt(weightIndex) / count);
            }

            index++;
            weightIndex++;
            countIndex++;
        }
    }
}
