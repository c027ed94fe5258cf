/*
 * Evaluate passes TetraNodeSet.ProjectedDistance the given element and connectivity, plus a
 * 3-entry column vector built from column `column` of nodes, and returns that distance; Reset does
 * nothing.
 */
using devDept.Meshing;

internal sealed class MatrixEvaluator
{
	TetraNodeSet nodeSet = new TetraNodeSet();
	public MatrixEvaluator()
	{
	}
	public void Reset(bool clearAll)
	{
	}
	public double Evaluate(dense2D nodes, uint element, dense2D_uint connectivity, uint column, ElementSet elementSet)
	{
		return TetraNodeSet.ProjectedDistance(nodes, element, connectivity, ArrayFactory.CreateColumnVector(nodes.data_col(column), (dense1D)nodes, 3u));
	}
}
