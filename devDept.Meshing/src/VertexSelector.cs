/*
 * Picks a vertex by cost minus degree, where degree counts eliminated neighbors. Evaluate is
 * called for each candidate and keeps the lowest score, with ties going to the higher degree; for
 * example, a score of 7 with degree 4 replaces a score of 7 with degree 3. Eliminate appends the
 * vertex to Selected, sets its cost to uint.MaxValue, raises its neighbors' degrees, and resets
 * the best score for a new round of Evaluate calls.
 */
using devDept.Meshing;
internal sealed class VertexSelector
{
	public uint BestCost;

	public uint BestTieBreak;

	public uint BestVertex;

	public devDept.Meshing.dense1D_uint Costs;

	public devDept.Meshing.dense1D_uint Selected;

	public readonly NeighborGraph Graph;

	public devDept.Meshing.dense1D_uint Degrees = new devDept.Meshing.dense1D_uint();

	public devDept.Meshing.dense1D_uint Neighbors = new devDept.Meshing.dense1D_uint();

	public VertexSelector(NeighborGraph graph, devDept.Meshing.dense1D_uint costs, devDept.Meshing.dense1D_uint selected)
	{
		BestCost = uint.MaxValue;
		BestTieBreak = 0u;
		BestVertex = 0u;
		Costs = costs;
		Selected = selected;
		Graph = graph;
		Degrees.resize(costs.size(), 0u);
	}

	public void Eliminate(uint vertex)
	{
		BestCost = uint.MaxValue;
		BestTieBreak = 0u;
		Selected.push_back(vertex);
		Costs.insert(vertex, uint.MaxValue);
		UpdateDegrees(vertex);
	}

	public bool Evaluate(uint vertex)
	{
		uint degree = Degrees.getAt(vertex);
		uint cost = Costs.getAt(vertex) - degree;
		if (cost < BestCost)
		{
			BestCost = cost;
			BestTieBreak = degree;
			BestVertex = vertex;
		}
		else
		{
			if (cost == BestCost && degree > BestTieBreak)
			{
				BestTieBreak = degree;
				BestVertex = vertex;
			}
		}

		return true;
	}

	public uint BestVertex2()
	{
		return BestVertex;
	}

	private void UpdateDegrees(uint vertex)
	{
		Neighbors.clear();
		Graph.GetNeighbors(vertex, Neighbors);
		for (uint index = Neighbors.begin(); index != Neighbors.end(); index++)
		{
			uint degree = Degrees.getAt(Neighbors.getAt(index));
			degree++;
			Degrees.insert(Neighbors.getAt(index), degree);
		}
	}
}
