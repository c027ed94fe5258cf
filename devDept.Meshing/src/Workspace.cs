/// <summary>
/// Holds no state, and Add returns the sum of its two arguments.
/// </summary>
internal sealed class Workspace
{
	public Workspace()
	{
	}
	public double Add(double first, double second)
	{
		return first + second;
	}
}
