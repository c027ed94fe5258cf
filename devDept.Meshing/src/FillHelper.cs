// Own code written for the missing fill helpers: resizing a list to a count (new entries take the
// given value) and filling an array of metrics with copies of one value.
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal static class FillHelper
    {
        public static void Resize<T>(List<T> list, int count, T value)
        {
            if (count < list.Count)
            {
                list.RemoveRange(count, list.Count - count);
            }
            while (list.Count < count)
            {
                list.Add(value);
            }
        }

        public static void FillArray(Complex[] values, Complex value)
        {
            for (int k = 0; k < values.Length; k++)
            {
                values[k] = new Complex((double)value);
            }
        }
    }
}
