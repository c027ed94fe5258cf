/*
 * Tries to raise a fourth node over a triangle and move it so the resulting tetrahedron scores
 * well. Optimize loads the three base nodes' coordinates, values and acceptor indices into
 * four-column buffers. It then calls TryRelocateApex with a starting height that halves after
 * every rejected attempt. TryRelocateApex runs a damped iteration that pulls or pushes the apex
 * along each base-to-apex vector, scores each position with QualityEvaluator and StepControl, and
 * restores the best scoring state. The Acceptor both relocates the apex and checks every trial
 * edge.
 */
using System;
using devDept.Meshing;

internal sealed class CoordinateSolver {

    public static uint One() {
        return 1;
    }

    /// <summary>
    /// Sizes of the tetrahedron being built: columns 0 to 2 hold the base triangle and column 3
    /// holds the new apex.
    /// </summary>
    public enum MeshSizes : int {

        Dimension = 3,
        NBR_NODES = 4,
        NBR_BASE_NODES = 3,
        NBR_NEW_NODES = 1,
        NBR_NEW_EDGES = 3
    }

    /// <summary>
    /// Both node sets refer to columns of the local positions matrix, not to global mesh nodes.
    /// </summary>
    private readonly Triangle baseTriangle;

    private readonly TetraNodeSet tetra;

    public CoordinateSolver() {

        baseTriangle = new Triangle(0, 1, 2);

        tetra = new TetraNodeSet(0, 1, 2, 3);
    }

    /**
        This method corrects the quality of an element by changing the position of a node.
    */
    public double Optimize(Triangle triangle, Geometry geometry, ElementSet values, matrix_fixed result, Complex[] resultValues, Acceptor acceptor, QualityEvaluator evaluator, double
        weight) {
        bool accepted;
        uint node, index, step;
        uint nofSteps = 6;
        uint k, nodeCount;
        double stepLength, quality, measure;
        uint apex, nodeIndex;
        uint[] indices;
        step = 0;
        nodeCount = System.Convert.ToUInt32(MeshSizes.NBR_NODES);
        matrix_fixed positions = new matrix_fixed(System.Convert.ToUInt32(MeshSizes.Dimension), nodeCount);
        Complex[] nodeValues = new Complex[nodeCount];
        for (k = 0; k < nodeCount; k++) nodeValues[k] = new Complex();
        double[] point = new double[3];
        indices = new uint[nodeCount];
        // uint.MaxValue marks an index not yet known; the apex slot later copies the last base
        // node's index as its starting index.
        ArrayFactory2.FillArray(indices, uint.MaxValue);
        apex = System.Convert.ToUInt32(MeshSizes.Dimension);
        index = uint.MaxValue;
        stepLength = 1;
        quality = 0;
        measure = 0;
        uint dim = System.Convert.ToUInt32(MeshSizes.Dimension);
        for (node = 0; node < dim; node += 1) {
            nodeIndex = triangle.GetNodeAt(node);
            VectorKernels.CopyRange2(geometry.seg(nodeIndex), point);
            VectorKernels.CopyTriple(0, point, positions.data_col(node), positions);
            values.ReadAt(nodeIndex, nodeValues[node]);
            index = acceptor.GetIndexAt(nodeIndex);
            // A base node without an index gets one from the acceptor, seeded with node 0's index,
            // or with uint.MaxValue for node 0 itself.
            if (index == uint.MaxValue) {
                index = indices[0];
                acceptor.UpdateIndex(point, ref index);
            }
            indices[node] = index;
        }
        indices[apex] = index;
        // There are at most six attempts, with stepLength 1, 0.5, 0.25 and so on down to 1/32
        // scaling the first apex height.
        do {
            accepted = this.TryRelocateApex(positions, nodeValues, indices, acceptor, stepLength, evaluator, weight, ref quality);
            stepLength = stepLength * 0.5;
            if (accepted) {
                break;
            }
            step = step + 1;
        } while (step < nofSteps);
        // Only an accepted position with quality above 1E-12 is written out: the apex goes to
        // result column 0 and its value to resultValues[0]. Otherwise the method returns 0.
        if (accepted && quality > 1E-12) {
            VectorKernels.CopyTriple(positions.data_col(apex), positions, result.data_col(0), result);
            resultValues[0] = nodeValues[apex];
            measure = -tetra.ComputeShapeMeasure(positions);
        }
        return measure;
    }

    /**
     Places the fourth node above the base triangle and moves it step by step towards the target edge lengths.
     The best positions and node values found are kept when they beat the first result.
     @return whether the operation was successful. The quality of the kept position is set by reference.
    */
    private bool TryRelocateApex(matrix_fixed positions, Complex[] nodeValues, uint[] indices, Acceptor acceptor, double
        stepLength, QualityEvaluator evaluator, double
        weight, ref double quality) {
        bool ok;
        double correction, sizeSum, valueSum, maxChange, current, ratio, length;
        double minRatio, initialBest, inverse, scoreNow, bestScore, edgeRatio;
        uint apex, dim, baseCount;
        uint baseNode, col, iter, k;
        uint nodeIndex, index;
        Complex nodeValue, trialValue;
        Complex[] bestValues;
        matrix_fixed bestPositions;
        double[] ratios, centroid, edge, edges, direction, other, trial, move;
        bestPositions = new matrix_fixed(0.0, System.Convert.ToUInt32(MeshSizes.Dimension), System.Convert.ToUInt32(MeshSizes.NBR_NODES));
        bestValues = new Complex[4];
        FillHelper.FillArray(bestValues, new Complex(0.0));
        nodeValue = new Complex(0.0);
        trialValue = new Complex(0.0);
        ratios = new double[3];
        centroid = new double[3];
        edge = new double[3];
        edges = new double[3];
        direction = new double[3];
        other = new double[3];
        trial = new double[3];
        move = new double[3];
        sizeSum = valueSum = minRatio = scoreNow = bestScore = edgeRatio = 0;
        initialBest = 1;
        apex = 3;
        dim = System.Convert.ToUInt32(MeshSizes.Dimension);
        baseCount = System.Convert.ToUInt32(MeshSizes.Dimension);
        ok = true;
        quality = 0;
        // The apex starts at the base centroid, offset by height times the vector that
        // ComputeFixedEdges writes into edges.
        baseTriangle.ComputeFixedEdges(positions, ref edges);
        baseTriangle.ProjectOntoFixed(positions, centroid);
        for (col = 0; col < dim; col += 1) {
            nodeValue = nodeValues[col];
            VectorKernels.DifferenceRange(positions.seg(col), centroid, edge);
            length = VectorKernels2.NormalizeArray(edge);
            // sizeSum weights each base node's size by the value NormalizeArray returns for its
            // offset from the centroid. The height below blends the plain size sum (weight 0) with
            // √3 times this weighted sum (weight 1); with three sizes of 1, weight 0 and
            // stepLength 1, the height equals SqrtTwoThirds().
            sizeSum = sizeSum + nodeValue.Size() * length;
            valueSum = valueSum + nodeValue.Size();
        }
        sizeSum = sizeSum * System.Math.Sqrt(3);
        double height = (valueSum + weight * (sizeSum - valueSum)) * (TetraNodeSet.SqrtTwoThirds() * (1.0 / 3.0) * stepLength);
        VectorKernels.CopyRange(centroid, trial);
        VectorKernels.ScaleRangeAdd(height, 0, edges, 0, trial);
        VectorKernels.CopyTriple(0, trial, positions.data_col(apex), positions);
        index = System.Convert.ToUInt32((indices[apex]));
        ok = acceptor.TryStep(trial, ref index, trialValue);
        (indices[apex]) = index;
        // If the acceptor rejects the starting apex, the loop never runs and the method returns
        // false, because bestScore 0 stays below initialBest 1.
        if (ok) {
            nodeValues[apex] = trialValue;
        }
        for (iter = 0; iter < 10 & ok; iter += 1) {
            ArrayFactory.CreateColumnVector(move, 0.0);
            maxChange = 0;
            for (baseNode = 0; baseNode < baseCount & ok; baseNode += 1) {
                VectorKernels.CopyRange(positions.seg(baseNode), other);
                VectorKernels.CopyRange(positions.seg(apex), trial);
                VectorKernels.Difference(trial, other, direction);
                nodeValue = nodeValues[baseNode];
                trialValue = nodeValues[apex];
                uint baseIndex = indices[baseNode];
                uint apexIndex = indices[apex];
                // TryEvaluate yields edgeRatio for the edge from this base node to the apex; a
                // failure ends both loops.
                ok = acceptor.TryEvaluate(other, baseIndex, nodeValue, trial, apexIndex, trialValue, ref edgeRatio);
                if (!(ok)) {
                    break;
                }
                inverse = 1 / edgeRatio;
                // ratios keeps min(r, 1/r), so ratios lie in (0, 1] and equal 1 only when
                // edgeRatio is 1.
                ratios[baseNode] = edgeRatio > 1 ? inverse : edgeRatio;
                correction = inverse - 1;
                if (Math.Abs(correction) > maxChange) {
                    maxChange = Math.Abs(correction);
                }
                // The step is damped: 1/r − 1 becomes √(1/r) − 1, is clamped to [−0.5, 1], then
                // halved. r = 4 adds −0.25 times (apex − base) to move, and r = 0.25 adds 0.5
                // times it.
                correction = Math.Sqrt(1 + correction) - 1;
                correction = Math.Min(correction, 1);
                correction = Math.Max(correction, -0.5);
                correction = correction * 0.5;
                VectorKernels.ScaleRangeAdd(correction, 0, direction, 0, move);
            }
            if (!(ok)) {
                break;
            }
            ratio = VectorKernels2.MinimumValueArray(ratios);
            current = -evaluator.EvaluateFixedNorm(positions, nodeValues, tetra);
            // A negated norm below 1E-12 fails the attempt at once.
            if (current < 1E-12) {
                ok = false;
                break;
            }
            // The reference score is reset on the first pass, and whenever the worst ratio is
            // below 1/√2 yet better than any seen so far. The new score then becomes both
            // initialBest and bestScore.
            if (iter == 0 || ((ratio < 0.7071067811865476) && (ratio > minRatio))) {
                minRatio = ratio;
                double score = StepControl.Interpolate(ratio, current, weight);
                initialBest = score;
                scoreNow = score;
                bestScore = score;
            }
            else {
                scoreNow = StepControl.Interpolate(ratio, current, weight);
            }
            // A drop in score ends the iteration; otherwise positions and values are saved, so a
            // later worse step can be undone.
            ok = scoreNow >= bestScore;
            if (ok) {
                bestScore = scoreNow;
                bestPositions.CopyFrom(positions);
                for (k = 0; k < nodeValues.Length; k += 1) {
                    bestValues[k] = new Complex((double)nodeValues[k]);
                }
                quality = current;
            }
            if (ok && maxChange > 1E-12) {
                VectorKernels.ScaleCopy(move, trial);
                VectorKernels.CopyTriple(0, trial, positions.data_col(apex), positions);
                nodeIndex = indices[apex];
                index = System.Convert.ToUInt32(nodeIndex);
                ok = acceptor.TryStep(trial, ref index, trialValue);
                nodeIndex = index;
                indices[apex] = nodeIndex;
                if (ok) {
                    nodeValues[apex] = trialValue;
                }
            }
            // The iteration also stops once the largest relative correction is 0.02 or less.
            ok = ok && maxChange > 0.02;
        }
        // Success needs a final best score no lower than the reference. It also restores the saved
        // state, which is the last scored state, not the last trial.
        ok = bestScore >= initialBest;
        if (ok) {
            positions.CopyFrom(bestPositions);
            k = 0;
            for (; k < bestValues.Length; k += 1) {
                nodeValues[k] = new Complex((double)bestValues[k]);
            }
        }
        return ok;
    }

}
