/*
 * Builds and refines polyline node lists over a coordinate matrix whose columns are points. The
 * point-adding methods check their counts and reserve space, then forward to MeshSubdivider.
 * Connecting two points funnels through ChainSegments, which calls EvaluateSplineSegment once per
 * consecutive node pair. Every method returns an int status: 0 for success and usually for empty
 * input, negative codes for bad input, and -199 when a reserve or resize fails. Some methods cut
 * coordinates or newNodes back to their size at entry when a step fails.
 */
using devDept.Meshing;

/// <summary>
/// Helper functions shared between multiple classes.
/// </summary>
static class MeshHelpers
{
    /// <summary>
    /// Appends one 2-row column per consecutive node pair after the existing columns: nodes [4, 7,
    /// 9] on a 5-column array add columns 5 and 6 holding (4, 7) and (7, 9), so interior nodes
    /// appear in two segments. A single node returns -1, and a non-empty segments array must
    /// already have 2 rows.
    /// </summary>
    public static int FillSegmentPairs(dense1D_uint nodes, dense2D_uint segments)
    {
        uint indexInputBegin, size, colInsertLocationFrom;
        uint numberOfInputSegments;
        uint columnsOfOutputSegments;

        // input initialize
        indexInputBegin = nodes.begin();
        size = nodes.size();

        // parameters
        numberOfInputSegments = size - 1;

        // output initialize
        columnsOfOutputSegments = segments.cols();

        if (size == 0)
        {
            // empty dense array
            return 0;
        }

        if (size < 2)
        {
            // dense array too small
            return -1;
        }

        if (!segments.empty() && (segments.rows() != 2))
        {
            return -2;
        }

        if (!segments.reserve(2, columnsOfOutputSegments + numberOfInputSegments, 2))
        {
            return -199;
        }

        segments.resize(2, columnsOfOutputSegments + numberOfInputSegments);

        // data_col gives the flat start of the first new column; each pass writes two rows and
        // steps by the leading dimension to the next column.
        colInsertLocationFrom = segments.data_col(columnsOfOutputSegments);
        uint segmentIndex, leadingDimension;

        for (segmentIndex = 0, leadingDimension = segments.ld(); segmentIndex < numberOfInputSegments; segmentIndex++)
        {
            // insert cells information
            segments.insert(colInsertLocationFrom, nodes.getAt(indexInputBegin));
            indexInputBegin++;
            segments.insert(colInsertLocationFrom + 1, nodes.getAt(indexInputBegin));
            colInsertLocationFrom += leadingDimension;
        }
        return 0;
    }

    /// <summary>
    /// count is unsigned, so count &lt;= 0 only catches 0; points are added from startColumn with
    /// both size arguments 0.0 and the flag false.
    /// </summary>
    public static int ApplyWeightedRange(dense2D coordinates, uint startColumn, double[] direction, uint count, dense1D_uint newNodes)
    {

        if (count <= 0)
        {
            return 0;
        }

        return MeshSubdivider.AddSubdivisionPoints(coordinates, startColumn, direction, 0.0, 0.0, count, false, newNodes);
    }

    /// <summary>
    /// Requires a 3-row or empty matrix, reserves count + 1 extra columns and passes origin to
    /// HouseholderOps.bih. It then subdivides from the column count read before that call.
    /// </summary>
    public static int ApplyBlendedRange(dense2D coordinates, double[] origin, double[] direction, uint count, dense1D_uint newNodes)
    {
        uint columns = coordinates.cols();
        int status;
        if (count <= 0)
        {
            return 0;
        }

        if (!coordinates.empty() && (coordinates.rows() != 3))
        {
            return -1;
        }

        if (!coordinates.reserve(3, columns + count + 1, 1))
        {
            return -199;
        }

        HouseholderOps.bih(origin, coordinates);

        status = MeshSubdivider.AddSubdivisionPoints(coordinates, columns, direction, 0.0, 0.0, count, false, newNodes);
        // On failure the matrix is cut back to its column count at entry, discarding whatever was
        // added.
        if (status < 0)
        {
            coordinates.resize(coordinates.rows(), columns);
        }

        return status;
    }

    /// <summary>
    /// Here a zero count is an error, -5, whereas the sibling methods return 0 for it.
    /// </summary>
    public static int ApplyPairedWeights(dense2D coordinates, uint startColumn, double[] direction, double[] projection, uint count, dense1D_uint newNodes)
    {
        if (count <= 0)
        {
            return -5;
        }

        return MeshSubdivider.AddProjectedSubdivisions(coordinates, startColumn, direction, projection, 0.0, 0.0, count, false, newNodes);
    }

    /// <summary>
    /// Same checks, reserve and rollback as ApplyBlendedRange, but the projection goes on to
    /// AddProjectedSubdivisions and the rollback fixes the row count at 3.
    /// </summary>
    public static int ApplyTriplePoints(dense2D coordinates, double[] origin, double[] direction, double[] projection, uint count, dense1D_uint newNodes)
    {
        uint columns = coordinates.cols();
        int status;
        if (count <= 0)
        {
            return 0;
        }

        if (!coordinates.empty() && (coordinates.rows() != 3))
        {
            return -1;
        }

        if (!coordinates.reserve(3, columns + count + 1, 1))
        {
            return -199;
        }

        HouseholderOps.bih(origin, coordinates);

        status = MeshSubdivider.AddProjectedSubdivisions(coordinates, columns, direction, projection, 0.0, 0.0, count, false, newNodes);
        if (status < 0)
        {
            coordinates.resize(3, columns);
        }

        return status;
    }

    /// <summary>
    /// Error codes: -1 for a dimension other than 2 or 3, -2 for fewer than 2 nodes, -3 for a
    /// parameter size mismatch or a MeshChecks.bwg failure, -4 for too few lengths or an oa.dme
    /// failure, -6 for minCount 0 or above maxCount.
    /// </summary>
    public static int EvaluateSplineSegment(dense2D coordinates, dense1D_uint nodes, dense1D parameters, dense1D lengths, bool closed, uint minCount, uint maxCount, double startSize, double endSize, dense1D_uint newNodes, dense1D newParameters, dense1D normals)
    {
        uint dimension = coordinates.rows();
        uint nodeCount = nodes.size();
        dense1D_uint createdNodes = new dense1D_uint();
        dense1D createdParameters = new dense1D();
        int status = 0;

        // newParameters is cleared even on an early return, while newNodes and normals are only
        // appended to, so a caller can gather nodes across calls.
        newParameters.clear();

        if ((dimension != 2) && (dimension != 3))
        {
            return -1; // unsupported dimension
        }

        if (nodeCount < 2)
        {
            return -2; // empty container for nodes to move
        }

        if (parameters.size() != nodeCount)
        {
            return -3; // dimension of step does not match nodes to move
        }

        if (!MeshChecks.bwg(parameters))
        {
            return -3; // dimension of step does not match nodes to move
        }

        if (lengths.size() < nodeCount)
        {
            return -4; // insufficient number of trajects
        }

        if (!oa.dme(lengths.sub_vector(0, nodeCount)))
        {
            return -4; // insufficient number of trajects
        }

        if (minCount > maxCount)
        {
            return -6; // minimum number of nodes > maximum number of nodes
        }


        if (minCount == 0)
        {
            return -6; // minimum number of nodes = 0
        }

        // Either extreme double becomes a start size of 0; ChainSegments passes double.MaxValue
        // here.
        if ((startSize == double.MaxValue) || (startSize == double.MinValue))
        {
            startSize = 0;
        }

        // The 2D and 3D branches are identical apart from the dimension each SegmentMath is built
        // with.
        if (dimension == 2)
        {
            dense1D subLengths = lengths.sub_vector(0, nodeCount);
            SegmentMath dimed = new SegmentMath(dimension);
            SegmentMath norm = new SegmentMath(dimension);
            ElementSet trajectory = new ElementSet(subLengths, dimed);
            ElementSet inputNorm = new ElementSet(norm);
            status = MeshSubdivider.BuildCheckedSplitSequence(coordinates, nodes, parameters, trajectory, closed, minCount, maxCount, startSize, endSize, createdNodes, createdParameters, inputNorm);
            normals.push_back((dense1D)inputNorm, true);
        }
        else if (dimension == 3)
        {
            dense1D subLengths = lengths.sub_vector(0, nodeCount);
            SegmentMath dimne = new SegmentMath(dimension);
            SegmentMath norm = new SegmentMath(dimension);
            ElementSet trajectory = new ElementSet(subLengths, dimne);
            ElementSet inputNorm = new ElementSet(norm);
            status = MeshSubdivider.BuildCheckedSplitSequence(coordinates, nodes, parameters, trajectory, closed, minCount, maxCount, startSize, endSize, createdNodes, createdParameters, inputNorm);
            normals.push_back((dense1D)inputNorm, true);
        }

        // The created nodes and parameters are appended whatever status BuildCheckedSplitSequence
        // returned.
        newNodes.push_back(createdNodes, true);
        newParameters.push_back(createdParameters, true);

        return status;
    }

    /// <summary>
    /// Places each target between two path nodes by parameter: for parameters [0, 0.5, 1] and
    /// target parameter 0.75, the lower bound lands on index 2, the bracketing parameters are 0.5
    /// and 1, and ratio = (0.75 - 0.5) / 0.5 = 0.5 goes to InterpolateRange, which writes the
    /// target's column.
    /// </summary>
    public static int InterpolateAlongPath(dense2D coordinates, dense1D_uint nodes, dense1D parameters, dense1D_uint targets, dense1D targetParameters)
    {
        uint parameterIndex;
        double lowerParameter;
        uint targetIndex, targetParameterIndex, position, iteration, lowerNode;
        double upperParameter, targetParameter, ratio;
        uint dimension = coordinates.rows();
        uint targetCount = targets.size();
        targetIndex = targets.begin();
        parameterIndex = parameters.begin();
        targetParameterIndex = targetParameters.begin();

        // consistency control
        if (parameters.size() != nodes.size())
        {
            return -2;
        }

        if (!MeshChecks.bwg(parameters))
        {
            return -3;
        }

        if (targetParameters.size() != targets.size())
        {
            return -4;
        }

        if (!MeshChecks.bwg(targetParameters))
        {
            return -5;
        }

        for (iteration = 0; iteration < targetCount; iteration++)
        {
            uint upperNode;
            uint targetNode = targets.getAt(targetIndex);
            targetIndex++;
            targetParameter = targetParameters.getAt(targetParameterIndex);
            targetParameterIndex++;

            // The search resumes from the previous target's match, not from begin, so each target
            // only looks at or after the last match.
            parameterIndex = ArrayAlgorithms.LowerBoundDense1D(parameterIndex, parameters.end(), parameters, targetParameter);
            position = parameterIndex - parameters.begin();
            lowerNode = upperNode = nodes.getAt(position);
            lowerParameter = upperParameter = parameters.getAt(parameterIndex);

            // At position 0 both ends are the same node; equal parameters leave ratio at 0 instead
            // of dividing by zero.
            if (position > 0)
            {
                lowerNode = nodes.getAt(position - 1);
                lowerParameter = parameters.getAt(parameterIndex - 1);
            }

            ratio = 0;
            if (upperParameter > lowerParameter)
            {
                ratio = (targetParameter - lowerParameter) / (upperParameter - lowerParameter);
            }

            VectorKernels.InterpolateRange(ratio, coordinates.data_col(lowerNode), coordinates, coordinates.data_col(upperNode), coordinates, coordinates.data_col(targetNode), coordinates, dimension);
        }

        return 0;
    }

    /// <summary>
    /// Spaces the pair evenly: a distance of 10 with count 4 gives 2.5 at both ends. A zero count
    /// returns 0 before the division.
    /// </summary>
    public static int ConnectIndexPair(dense2D coordinates, uint first, uint second, uint count, dense1D_uint newNodes)
    {
        uint columns = coordinates.cols();
        if (count <= 0)
        {
            return 0;
        }

        if (first >= columns)
        {
            return -2;
        }

        if (second >= columns)
        {
            return -3;
        }

        double length = VectorKernels.Distance(coordinates.seg(first), coordinates.seg(second)) / ((double)count);

        return ConnectWithLengths(coordinates, first, second, length, length, false, newNodes);
    }

    /// <summary>
    /// Indices must lie inside the matrix (-2, -3) and both lengths must be positive (-4, -5); the
    /// pair is then run through ChainSegments.
    /// </summary>
    public static int ConnectWithLengths(dense2D coordinates, uint first, uint second, double firstLength, double secondLength, bool closed, dense1D_uint newNodes)
    {
        uint columns = coordinates.cols();
        dense1D_uint pair = new dense1D_uint(2);
        dense1D pairLengths = new dense1D(2);

        if (first >= columns)
        {
            return -2;
        }

        if (second >= columns)
        {
            return -3;
        }

        if (firstLength <= 0)
        {
            return -4;
        }

        if (secondLength <= 0)
        {
            return -5;
        }

        pair.insert(0, first);
        pair.insert(1, second);

        pairLengths.insert(0, firstLength);
        pairLengths.insert(1, secondLength);

        return ChainSegments(coordinates, pair, pairLengths, closed, newNodes);
    }

    /// <summary>
    /// Refines each consecutive node pair with EvaluateSplineSegment, using the same
    /// unitParameters, minCount 1, no upper count and an unset start size. An empty node list
    /// returns 0, but a single node returns -2.
    /// </summary>
    public static int ChainSegments(dense2D coordinates, dense1D_uint nodes, dense1D lengths, bool closed, dense1D_uint newNodes)
    {
        uint segmentIndex;
        int status;
        uint columns = coordinates.cols();
        uint nodeCount;
        dense1D unitParameters;
        uint rows = coordinates.rows();
        nodeCount = nodes.size();
        uint initialSize = newNodes.size();

        dense1D normals = new dense1D();
        unitParameters = new dense1D();
        dense1D parameters = new dense1D();

        // consistency
        if (nodes.empty())
        {
            return 0;
        }

        if (nodes.size() < 2)
        {
            return -2;
        }

        if (!MeshChecks.bwg(nodes, columns))
        {
            return -2;
        }

        if (lengths.size() < nodes.size())
        {
            return -3;
        }

        if (!oa.dme(lengths.sub_vector(0, nodeCount)))
        {
            return -3;
        }

        // dummy trajectories of unitary length
        unitParameters.push_back(0.0, 1.0);

        segmentIndex = 0;
        do
        {
            // After each pair the last appended node is popped so the next pair's first node is
            // not repeated, and nodes.back() is appended once after the loop. Each call clears
            // parameters, while normals keeps growing.
            dense1D_uint pair = nodes.sub_vector(segmentIndex, 2);
            dense1D pairLengths = lengths.sub_vector(segmentIndex, 2);
            status = EvaluateSplineSegment(coordinates, pair, unitParameters, pairLengths, closed, 1, uint.MaxValue, double.MaxValue, 0, newNodes, parameters, normals);
            newNodes.pop_back();
            segmentIndex++;
        } while (segmentIndex < (nodeCount - 1) && status == 0);
        newNodes.push_back(nodes.back());

        // restore initial config
        if (status != 0)
        {
            // Restores the matrix size and the newNodes length from entry, which also drops the
            // final node pushed above.
            coordinates.resize(rows, columns);
            newNodes.resize(initialSize);
        }

        return status;
    }

    /// <summary>
    /// Gives each interior node 2 * |d1 - d2| / (L1 + L2), from the directions d1, d2 of its two
    /// segments and the lengths L1, L2 that NormalizeArray returns. For a right-angle turn between
    /// unit segments with directions (1, 0) and (0, 1), that is 2 * sqrt(2) / 2, about 1.414.
    /// </summary>
    public static int ComputeCurvatureWeights(dense2D coordinates, dense1D_uint nodes, dense1D weights)
    {
        double[] direction;
        uint count, index, dimension;
        double length;
        uint next, position, current;
        double[] previousDirection;
        double previousLength;
        uint columns = coordinates.cols();
        dimension = coordinates.rows();
        count = nodes.size();
        index = nodes.begin();

        // containers initialization
        previousDirection = new double[3];
        // Both arrays hold 3 entries; in 2D only two are written, so the third stays 0.
        direction = new double[3];

        // data structure setting
        weights.clear();

        if (count == 0) return 0;
        if ((dimension != 2) && (dimension != 3)) return -1;
        if (!MeshChecks.bwg(nodes, columns)) return -2;

        // weights is sized and zeroed before the count check, so 1 or 2 nodes return all-zero
        // weights.
        if (!weights.resize(count, 0)) return -199;

        if (count < 3) return 0;

        // compute curvature for 2D segments and 3D mesh line
        current = nodes.getAt(index);
        next = nodes.getAt(index + 1);
        VectorKernels.DifferenceRange(coordinates.data_col(next), coordinates, coordinates.data_col(current), coordinates, 0, direction, dimension);

        length = VectorKernels2.NormalizeArray(direction);

        for (position = 1; position < count - 1; position++)
        {
            current = next;
            // index trails position by one, so index + 2 is the node after current.
            next = nodes.getAt(index + 2);

            ArrayFactory.CreateColumnVector(previousDirection, direction);
            previousLength = length;
            VectorKernels.DifferenceRange(coordinates.data_col(next), coordinates, coordinates.data_col(current), coordinates, 0, direction, dimension);
            length = VectorKernels2.NormalizeArray(direction);

            // A zero-length segment on either side leaves that weight at 0.
            if (previousLength > 0 && length > 0)
            {
                weights.insert(position, 2.0 * (VectorKernels.Distance(previousDirection, direction) / (previousLength + length)));
            }

            index++;
        }

        // completing the mesh line
        weights.insert(0, weights[1]);
        // The end nodes copy their neighbour's weight; with 3 nodes all three get the middle
        // value.
        weights.insert(count - 1, weights[count - 2]);

        return 0;
    }

}
