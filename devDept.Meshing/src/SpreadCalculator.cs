/// <summary>
/// Picks a point for a triangle by a one-dimensional search. ComputeSpread sets a bracket from the
/// triangle's edge products and runs LineMinimizer twice over a TriangleFrame built from the three
/// nodes. It then evaluates the frame at the optimum into result. TriangleFrame keeps a local copy
/// of the node coordinates along with projection and edge data derived from it.
/// </summary>
internal sealed class SpreadCalculator {
	public SpreadCalculator() {
	}

	public void ComputeSpread(devDept.Meshing.dense2D points, Triangle triangle, double[] result, double tolerance, double scale) {
		double lower = 0.0;
		double upper;
		SpreadCalculator.TriangleFrame frame;
		double middle = 0.0;
		upper = 0.0;
		double minimum;
		double optimum = 0.0;
		frame = new SpreadCalculator.TriangleFrame(points, triangle);
		Triangle.ComputeEdgeProducts(points, 0u, triangle.GetIndices(), ref lower, ref middle, ref upper);
		minimum = MeshUtils.MinOfThree(lower, middle, upper);
		double maximum = MeshUtils.MaxOfThree(lower, middle, upper);
		// The bracket runs from the square root of two thirds of the smallest product to the
		// square root of the largest; for example, products 6, 9 and 16 give 2 and 4.
		lower = System.Math.Sqrt(0.6666666666666666 * minimum);
		upper = System.Math.Sqrt(maximum);
		LineMinimizer.Minimize(ref lower, ref optimum, ref upper, frame, 10u, ref tolerance);
		LineMinimizer.Minimize(ref lower, ref optimum, ref upper, frame, -scale, scale * (upper - lower), ref tolerance);
		frame.EvaluatePoint(optimum, 0u, result);
	}

	internal sealed class TriangleFrame : Minimizer.ElementContext {
		private devDept.Meshing.matrix_fixed coordinates = new devDept.Meshing.matrix_fixed(3u, 3u);

		private double[] projection = new double[3];

		private double[] edges = new double[3];

		private Triangle localTriangle = new Triangle();

		public TriangleFrame(devDept.Meshing.dense2D points, Triangle triangle) {
			for (uint node = 0u; node < 3u; node++) {
				VectorKernels.CopyTriple(points.data_col(triangle.GetNodeAt(node)), points, coordinates.data_col(node), coordinates);
			}
			localTriangle = new Triangle(0u, 1u, 2u);
			localTriangle.ProjectOntoFixed(coordinates, projection);
			localTriangle.ComputeFixedEdges(coordinates, ref edges);
			// The local node order is reversed after the projection and edges are computed.
			localTriangle.SwapFirstAndLast();
		}
	}
}
