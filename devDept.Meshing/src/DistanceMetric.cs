/*
 * Contract for measuring between point columns first and second with an ElementSet; overloads
 * return the value, report it through status and value given a threshold, or take a Complex.
 */
using devDept.Meshing;
internal abstract class DistanceMetric
{
	public abstract double Measure(devDept.Meshing.dense2D points, ElementSet evaluator, uint first, uint second);

	public abstract void Measure(devDept.Meshing.dense2D points, ElementSet evaluator, uint first, uint second, double threshold, ref int status, ref double value);

	public abstract double Measure(devDept.Meshing.dense2D points, ElementSet evaluator, uint first, uint second, Complex value);
}
