/// <summary>
/// Allocates working arrays of a given length: CreateElements fills every slot with a new
/// TetraNodeSet, while CreateDoubles and CreateUints return arrays holding default zeros.
/// </summary>
static class BufferPool
{
    public static TetraNodeSet[] CreateElements(uint count)
    {
        var elements = new TetraNodeSet[count];
        for (int index = 0; index < count; index++)
        {
            elements[index] = new TetraNodeSet();
        }

        return elements;
    }

    public static double[] CreateDoubles(uint count)
    {
        var values = new double[count];
        return values;
    }

    public static uint[] CreateUints(uint count)
    {
        var values = new uint[count];
        return values;
    }
}
