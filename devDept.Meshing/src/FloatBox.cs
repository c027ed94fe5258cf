/// <summary>
/// Mutable holder for one float; the parameterless Value reads it and Value(float) overwrites it.
/// </summary>
internal sealed class FloatBox
{
	float value;

	public FloatBox()
	{
	}
	public float Value()
	{
		return value;
	}
	public void Value(float newValue)
	{
		value = newValue;
	}
}
