/// <summary>
/// Static helpers that fill a uint array with one value, copy a uint array from a start index, or
/// extract count values from a dense1D_uint into a new array.
/// </summary>
internal sealed class ArrayFactory2
     {
		public ArrayFactory2()
        {
        }

		public static void FillArray(uint[] values, uint value)
		{
			VectorKernels2.copy_n(value, values, (uint)values.Length);
		}

		public static uint[] CloneArrayFrom(uint start, uint[] source)
		{
			var array = new uint[source.Length];
			// Entries before start keep the default 0.
			for (var index = start; index < source.Length; index++)
			{
				array[index] = source[(int)index];
			}

			return array;
		}

		public static uint[] ExtractArray(uint start, devDept.Meshing.dense1D_uint source, uint count)
		{
			var array = new uint[(int)count];
			VectorKernels.copy_n(start, source, 0u, array, count);
			return array;
		}
	}
