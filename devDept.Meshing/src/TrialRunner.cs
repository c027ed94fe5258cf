/*
 * Checks whether splitting a set of tetrahedra at an edge by a node gives acceptable elements, and
 * if so, scores the result.
 */
using System;
using devDept.Meshing;

internal sealed class TrialRunner {

    private TetrameshMesher mesher;

    private ScratchBuffer scratch;

    private StepControl stepControl;

    private dense2D_uint faceNodes = new dense2D_uint();

    private dense2D_uint nodeList = new dense2D_uint();

    private dense1D qualities = new dense1D();

    public TrialRunner(TetrameshMesher mesher, ScratchBuffer scratch, StepControl stepControl) {
        this.mesher = mesher;

        this.scratch = scratch;

        this.stepControl = stepControl;
    }

    /// <summary>
    /// Returns false, with score 0 and both outputs cleared, for empty input or when any split
    /// fails the quality limit. On success, score blends the worst split quality with the worst
    /// secondary value over node's distinct neighbours.
    /// </summary>
    public bool TryCollect(EdgeKey edge, uint node, double limit, dense2D_uint elements, dense2D_uint collected, dense1D collectedQualities, ref double score) {
        bool ok;
        double minValue, minQuality;
        uint col, it;
        minValue = minQuality = 1;
        ok = true;
        double value;
        uint fill = uint.MaxValue, boundaryCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        collected.clear();
        collectedQualities.clear();
        score = 0;
        if ((elements.empty())) {
            return false;
        }
        for (col = 0; col < elements.cols() & ok; col += 1) {
            faceNodes.clear();
            scratch.SplitElement(new TetraNodeSet(elements.data_col(col), elements), edge, node, faceNodes);
            // Rows are padded to the element boundary count with uint.MaxValue, so every column
            // added to collected has the same height.
            faceNodes.resize(boundaryCount, faceNodes.cols(), fill);
            collected.push_back(faceNodes);
            // The loop stops after the first element whose split columns fail the threshold.
            ok = mesher.EvaluateColumnsThreshold(faceNodes, qualities, limit);
            collectedQualities.push_back(qualities, true);
        }
        minQuality = System.Convert.ToDouble(VectorKernels2.MinimumValueDense(collectedQualities));
        // Neighbour values are read only when StepControl.IsBelowOne() holds; otherwise minValue
        // stays 1.
        if (ok && stepControl.IsBelowOne()) {
            nodeList.clear();
            GeometryUtil.RebuildColumnSets(collected, (dense1D_uint)nodeList, node);
            ArrayAlgorithms.SortUintRange(nodeList.begin(), nodeList.end(), (dense1D_uint)nodeList);
            // Sorting and then removing adjacent duplicates leaves each neighbour once.
            nodeList.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(nodeList.begin(), nodeList.end(), (dense1D_uint)nodeList) - nodeList.begin());
            for (it = nodeList.begin(); it != nodeList.end(); it++) {
                uint otherNode = nodeList.getAt(it);
                value = stepControl.GetSecondaryValue(new EdgeKey(node, otherNode), true);
                minValue = Math.Min(minValue, value);
            }
        }
        if (ok) {
            score = stepControl.Blend(minValue, minQuality);
        }
        else {
            collected.clear();
            collectedQualities.clear();
        }
        return ok;
    }

}
