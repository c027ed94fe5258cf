/*
 * Scans per-point values with their weights, keeps the smallest signed weighted square, and builds
 * a result point from the columns of points. ElementContext bundles mesh, right-hand side,
 * solution, tolerance and residual data.
 */
using System;
using devDept.Meshing;

internal sealed class Minimizer
{
	internal class ElementContext
	{
		public readonly dense2D Mesh;
		public readonly dense1D Rhs;
		public readonly dense1D Lhs;
		public dense1D Solution;
		public readonly double Tolerance;
		public readonly double[] Residuals;
		public double[] Workspace = new double[3];
		protected ElementContext()
		{
		}
		public ElementContext(dense2D mesh, dense1D rhs, dense1D lhs, dense1D solution, double tolerance, double[] residuals, double[] workspace)
		{
			Mesh = mesh;
			Rhs = rhs;
			Lhs = lhs;
			Solution = solution;
			Tolerance = tolerance;
			Residuals = residuals;
			Workspace = workspace;
		}
	}
	/// <summary>
	/// Each weighted value is value²·weight carrying value's sign. While the minimum stays
	/// positive, every positive value adds its column scaled by 1/value. A non-positive value that
	/// sets the minimum replaces result with its column. Example: values 2 and 4 with weight 1 give
	/// 4 and 16, minimum 4, and result p0/2 + p1/4. It returns true only for a positive, finite
	/// minimum.
	/// </summary>
	public bool TryFindMinimum(dense2D points, dense1D weights, dense1D values, double tolerance, double[] result, ref double minimum)
	{
		double value = 0;
		double weighted = 0;
		uint index = 0;
		uint valueIndex = 0;
		uint weightIndex = 0;
		uint count = values.size();
		valueIndex = values.begin();
		weightIndex = weights.begin();
		VectorKernels2.FillArray(0, result);
		minimum = System.Double.MaxValue;
		index = 0U;
		while (index < count)
		{
			value = values.getAt(valueIndex);
			double weight = weights.getAt(weightIndex);
			weighted = value * value * (weight);
			if (value < 0)
			{
				weighted = -weighted;
			}
			if (weighted < minimum)
			{
				minimum = weighted;
			}
			if ((value > 0) && (minimum > 0))
			{
				VectorKernels.AddScaledTriple(1.0 / value, points.data_col(index), points, 0U, result);
			}
			else if ((value <= 0) && (weighted == minimum))
			{
				VectorKernels.CopyTriple(points.data_col(index), points, 0U, result);
			}
			index++;
			valueIndex++;
			weightIndex++;
		}
		return (minimum > 0) && (minimum < System.Double.MaxValue);
	}
}
