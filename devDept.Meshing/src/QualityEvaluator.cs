/*
 * Evaluates tetrahedron quality by passing dense or fixed-size point matrices to the TetraNodeSet
 * given with each call.
 */
using devDept.Meshing;

internal sealed class QualityEvaluator {

    private TetraNodeSet nodes = new TetraNodeSet();

    public QualityEvaluator() { }

    public double EvaluateNorm(dense2D points, ElementSet values, TetraNodeSet element) {
        return element.EvaluateDense(points);
    }

    public double EvaluateFixedNorm(matrix_fixed points, Complex[] values, TetraNodeSet element) {
        return element.EvaluateFixed(points);
    }

}
