/// <summary>
/// Multiplies count entries of values by factor, starting at offset and spaced stride apart, using
/// one-based positions shifted by offset - 1. Nothing changes when count or stride is zero or
/// negative. With unit stride, the leading entries given by StringHelpers.RemainderInt(count, 5)
/// are scaled one at a time, and the rest in unrolled groups of five. For example, count 7 scales
/// positions offset and offset+1 first, then offset+2 through offset+6 in one group.
/// </summary>
sealed class Configuration
{
    public Configuration()
    {
    }

    public void ScaleByStride(int count, double factor, ref double[] values, int offset, int stride)
    {
        int index = 0;
        int remainder = 0;
        int limit = 0;

        int shift = -1 + offset;

        if (count <= 0 || stride <= 0)
        {
            return;
        }

        if (stride != 1)
        {
            limit = count * stride;
            index = 1;

            for (; stride >= 0 ? index <= limit : index >= limit; index += stride)
            {
                values[index + shift] *= factor;
            }
        }
        else
        {
            remainder = StringHelpers.RemainderInt(count, 5);

            if (remainder != 0)
            {
                index = 1;

                for (; index <= remainder; index++)
                {
                    values[index + shift] *= factor;
                }

                if (count < 5)
                {
                    return;
                }
            }

            index = remainder + 1;

            for (; index <= count; index += 5)
            {
                values[index + shift] *= factor;
                values[index + 1 + shift] *= factor;
                values[index + 2 + shift] *= factor;
                values[index + 3 + shift] *= factor;
                values[index + 4 + shift] *= factor;
            }
        }
    }
}
