/*
 * Pairs an element quality measure and an edge value measure, both built on the same mesher, with
 * a weight. Blend uses the weight as an exponent for geometric interpolation between two values.
 */
using devDept.Meshing;
using System;
internal sealed class StepControl
{
	private ElementQualityMeasure primary;
	private EdgeValueMeasure secondary;
	private double weight;
	public StepControl(TetrameshMesher mesher, double initialWeight, bool flag)
	{
		primary = new ElementQualityMeasure(mesher);
		secondary = new EdgeValueMeasure(mesher, flag);
		weight = initialWeight;
	}
    public void SetWeight(double value)
	{
		weight = value;
    }
    public ElementQualityMeasure GetPrimary()
	{
		return primary;
    }
    public EdgeValueMeasure GetSecondary()
	{
		return secondary;
    }
    public double GetComplement()
	{
		return 1.00 - weight;
    }
    public double GetWeight()
	{
		return weight;
    }
    public bool IsBelowOne()
	{
		return weight < 1.00;
    }
    public bool IsAboveZero()
	{
		return weight > 0.00;
    }
    public double GetPrimaryValue(TetraNodeSet nodes)
	{
		return primary.Evaluate(nodes);
    }
    public double GetSecondaryValue(EdgeKey edge, bool flag)
	{
		return secondary.Evaluate(edge, flag);
    }
    public double Blend(double from, double to)
	{
        return Interpolate(from, to, weight);
    }
    /// <summary>
    /// Geometric interpolation: from·(to/from)^exponent for exponents below 1, and to itself from 1
    /// upward. Example: from 1, to 4 and exponent 0.5 give 2. An exponent of 0 gives from.
    /// </summary>
    public static double Interpolate(double from, double to, double exponent)
	{
        double result;
		if (exponent < 1.00)
		{
			result = Math.Pow(to / from, exponent) * from;
		}
		else
		{
			result = to;
        }
        return result;
    }
}
