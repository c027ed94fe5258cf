/*
 * Holds one double per column of a points matrix (dense2D) and pairs each value with that column's
 * coordinates when calling SegmentMath for segment measures, partitions and splits. Values go into
 * Complex objects through ReadAt for blends and reductions, and single values are written back by
 * index through SetAt. Instance methods that use kernel need one of the constructors that take a
 * SegmentMath, since no other code here sets it.
 */
using System;
using devDept.Meshing;


internal sealed class ElementSet : dense1D
{
    public SegmentMath kernel;
	/// <summary>
	/// Starts at SharedCellCount. ComputeCoefficients passes it as the component count of each
	/// column vector, and Acceptor passes it to the SegmentMath constructor.
	/// </summary>
	public uint tolerance = SegmentMath.SharedCellCount;
	public ElementSet()
	{
	}
    public ElementSet(uint size)
	{
		Initialize(size);
	}
    public ElementSet(dense1D source, SegmentMath segmentMath)
	{
		shallow_copy(source);
		kernel = segmentMath;
	}
    public ElementSet(dense1D source)
	{
		shallow_copy(source);
	}
    public ElementSet(SegmentMath segmentMath)
	{
		kernel = segmentMath;
	}
	public bool IsSatisfied()
	{
		return false;
	}
    /// <summary>
    /// Resizes to size, filling any new entries with 0.0, and returns resize's result.
    /// </summary>
    public bool Initialize(uint size)
	{
		return resize(size, 0.0);
	}
    public ElementSet Slice(uint first, uint last)
	{
		return new ElementSet(sub_vector(first, last));
	}
    public void ReadAt(uint index, Complex value)
	{
		double current;
		current = this[index];
		value.Set(current);
	}
    /// <summary>
    /// Writes value at index through insert.
    /// </summary>
    public void SetAt(uint index, double value)
	{
		double current;
		current = value;
		insert(index, current);
	}
    public void CopyFrom(uint index, ElementSet source, uint sourceIndex)
	{
		double value;
		value = source[sourceIndex];
		SetAt(index, value);
	}
    public void SetAll(dense1D_uint indices, double value)
	{
		for (uint position = indices.begin(); position != indices.end(); position++)
		{
			uint index = indices.getAt(position);
			SetAt(index, value);
		}
	}
    public override bool push_back(double value)
	{
		double current;
		current = value;
		return base.push_back(current);
	}
    public bool MatchesVector(ElementSet other)
	{
        return VectorKernels.AppendVector(other, this);
    }
	public void SyncBack(double value)
	{
		back();
	}
	public bool IsPositiveAt(uint index)
	{
		return (this[index] > 0.0);
	}
    /// <summary>
    /// Walks min(source.size(), this size) positions together in source and target. Each strictly
    /// positive source entry is written to target at the same position, and other positions of
    /// target are left as they were. Example: source [2, -1, 3] writes 2 and 3 at positions 0 and
    /// 2.
    /// </summary>
    public void CopyPositiveTo(dense1D source, ElementSet target)
	{
		uint count = Math.Min(source.size(), size());
        uint targetPosition = target.begin();
        uint sourcePosition = source.begin();
        uint index = 0u;
		while (index < count)
		{
			if (source.getAt(sourcePosition) > 0.0)
			{
				target.insert(targetPosition, source.getAt(sourcePosition));
			}
			index++;
            sourcePosition++;
            targetPosition++;
		}
	}
    /// <summary>
    /// Builds both points from their columns with SharedCellCount components each, and passes them
    /// with the values at the same indices to SegmentMath.ComputeMeasure. Acceptor sums these
    /// segment measures to get path lengths.
    /// </summary>
    public double ComputeDistance(dense2D points, uint first, uint second, bool flag)
	{
		uint firstColumn = points.data_col(first);
        uint secondColumn = points.data_col(second);
		double[] firstPoint = ArrayFactory.CreateColumnVector(firstColumn, (dense1D)points, (uint)SegmentMath.SharedCellCount);
		double[] secondPoint = ArrayFactory.CreateColumnVector(secondColumn, (dense1D)points, (uint)SegmentMath.SharedCellCount);
		double firstValue = this[first];
		double secondValue = this[second];
		return SegmentMath.ComputeMeasure(firstPoint, secondPoint, firstValue, secondValue, flag);
	}
	public double ComputeTarget(double[] first, double[] second, double firstValue, double secondValue, bool flag)
	{
		return SegmentMath.ComputeMeasure(first, second, firstValue, secondValue, flag);
	}
	public void ApplyTransform(dense2D points, uint first, uint second, double ratio, bool flag, uint start, uint count, dense2D output, ElementSet outputValues)
	{
		double firstValue = this[first];
        double secondValue = this[second];
        uint firstColumn = points.data_col(first);
        uint secondColumn = points.data_col(second);
		kernel.FillPartitions(ArrayFactory.CreateColumnVector(firstColumn, (dense1D)points, 3u), ArrayFactory.CreateColumnVector(secondColumn, (dense1D)points, 3u), firstValue, secondValue, ratio, flag, start, count, output, outputValues);
	}
    /// <summary>
    /// Reads both end values through Complex, lets kernel compute output and a split value for the
    /// given ratio, and returns the split in result. The bool from the kernel is passed back
    /// unchanged.
    /// </summary>
    public bool ComputeCoefficients(dense2D points, uint first, uint second, double ratio, double[] output, Complex result)
    {
        Complex firstValue = new Complex();
        Complex secondValue = new Complex();
		double split = 0.0;
		ReadAt(first, firstValue);
		ReadAt(second, secondValue);
        uint firstColumn = points.data_col(first);
        uint secondColumn = points.data_col(second);
		bool ok = kernel.ComputeWithSplit(ArrayFactory.CreateColumnVector(firstColumn, (dense1D)points, tolerance), ArrayFactory.CreateColumnVector(secondColumn, (dense1D)points, tolerance), (double)firstValue, (double)secondValue, ratio, output, ref split);
		result.Set(split);
		return ok;
	}
	public bool TryBlend(double[] weights, uint first, uint second, uint third, uint fourth, Complex result)
	{
        Complex firstValue = new Complex();
        Complex secondValue = new Complex();
        Complex thirdValue = new Complex();
        Complex fourthValue = new Complex();
		ReadAt(first, firstValue);
		ReadAt(second, secondValue);
		ReadAt(third, thirdValue);
		ReadAt(fourth, fourthValue);
		return Complex.Blend(weights, firstValue, secondValue, thirdValue, fourthValue, result);
	}
    public bool TryReduce(double[] weights, uint first, uint second, uint third, uint fourth, Complex result)
	{
        Complex firstValue = new Complex();
        Complex secondValue = new Complex();
        Complex thirdValue = new Complex();
        Complex fourthValue = new Complex();
		ReadAt(first, firstValue);
		ReadAt(second, secondValue);
		ReadAt(third, thirdValue);
		ReadAt(fourth, fourthValue);
		return Complex.Reduce(weights, firstValue, secondValue, thirdValue, fourthValue, result);
	}
    /// <summary>
    /// Walks indices alongside this set by position. The value at position p is written to
    /// indices[p] unless that entry is uint.MaxValue or equals p. The set is then resized to size.
    /// An empty set returns at once, without resizing.
    /// </summary>
    public void Gather(dense1D_uint indices, uint size)
	{
        uint source = indices.begin();
        uint position = begin();
        uint expected = 0u;
		if (empty())
		{
			return;
		}
		while (source < indices.end())
		{
			uint index = indices.getAt(source);
			if (index != uint.MaxValue && index != expected)
			{
	            uint destination = indices.getAt(source);
	            insert(destination, getAt(position));
			}
			source++;
			position++;
			expected++;
		}
		Initialize(size);
	}
	/// <summary>
	/// Measures every edge, with each column of edges holding two point indices, and returns the
	/// smallest, mean and largest measure. Example: measures 1, 2 and 3 give 1, 2 and 3. With no
	/// edges, minimum stays double.MaxValue, maximum double.MinValue, and average becomes 0/0.
	/// </summary>
	public void ComputeStatistics(dense2D points, dense2D_uint edges, ref double minimum, ref double average, ref double maximum, bool flag)
    {
        uint edge;
		double value;
        uint edgeCount = edges.cols();
		minimum = double.MaxValue;
		maximum = double.MinValue;
		average = 0.0;
		for (edge = 0u; edge < edgeCount; edge++)
		{
			uint first = edges.functorMethod(0u, edge);
			uint second = edges.functorMethod(1u, edge);
			value = ComputeDistance(points, first, second, flag);
            minimum = Math.Min(minimum, value);
            maximum = Math.Max(maximum, value);
			average += value;
		}
		average /= edgeCount;
	}
}
