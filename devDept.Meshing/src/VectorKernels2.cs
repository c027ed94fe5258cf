/*
 * Provides static, loop-unrolled kernels that add, divide, scale, fill, sum, negate, normalize and
 * find extremes over plain arrays and over the meshing library's dense1D, dense1D_uint, dense2D
 * segment and buffer types. Most range kernels share one shape. They process length / 4 blocks of
 * four consecutive elements, reduce length to its remainder with length &= 3, and pass a leftover
 * of two or three elements to a Pair or Triple helper at the current index. Whole-container
 * wrappers supply the start index (0, or begin() for dense types) and the length, then defer to
 * the matching range kernel. No state is kept between calls; each method reads or changes only the
 * containers passed to it.
 */
using System;
using devDept.Meshing;

/// <summary>
/// Static holder for the kernels; it declares no fields, so calls interact only through the
/// containers their callers pass in.
/// </summary>
static internal class VectorKernels2 {
   /// <summary>
   /// Adds value to every element of where, from index 0 up to its Length; an empty array is left
   /// unchanged.
   /// </summary>
   public static void AddScalarToArray(double value, double[] where) {
      AddScalarToRange(value, where, (uint)where.Length);
   }

   /// <summary>
   /// Unsigned counterpart of AddScalarToArray; in an unchecked context each sum wraps modulo 2^32.
   /// </summary>
   public static void AddScalarToUIntArray(uint value, uint[] where) {
      AddScalarToUIntRange(value, where, (uint)where.Length);
   }

   /// <summary> works only for two elements </summary>
   public static void AddScalarToPair(double value, uint index, double[] where) {
      where[index + 0] += value;
      where[index + 1] += value;
   }

   /// <summary> works only for two elements </summary>
   public static void AddScalarToUIntPair(uint value, uint index, uint[] where) {
      where[index + 0] += value;
      where[index + 1] += value;
   }

   /// <summary> works only for three elements</summary>
   public static void AddScalarToTriple(double value, uint index, double[] where) {
      where[index + 0] += value;
      where[index + 1] += value;
      where[index + 2] += value;
   }

   /// <summary> works only for three elements</summary>
   public static void AddScalarToUIntTriple(uint value, uint index, uint[] where) {
      where[index + 0] += value;
      where[index + 1] += value;
      where[index + 2] += value;
   }

   /// <summary>
   /// Adds value to the first length elements of where, always starting at index 0, so length may
   /// be smaller than where.Length but never larger. Example with length 11: quotient_4 is 2, the
   /// loop updates indices 0 to 7, length becomes 11 &amp; 3 = 3, and AddScalarToTriple finishes
   /// indices 8 to 10.
   /// </summary>
   public static void AddScalarToRange(double value, double[] where, uint length) {
      // i is the start of the next block; after the loop it equals 4 * quotient_4, which is where
      // the tail helpers begin.
      uint i = 0;
      if (length >= 4) {
         uint quotient_4 = length / 4;
         // Masking with 3 keeps length mod 4, the count of elements the four-wide loop will not
         // reach; it must come after the quotient is taken, or the quotient would be lost.
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            where[i + 0] += value;
            where[i + 1] += value;
            where[i + 2] += value;
            where[i + 3] += value;

            i += 4;
         }
      }

      // Lengths below 4 skip the loop and reach here with i still 0; a length of 0 matches no
      // branch and changes nothing.
      if (length == 1) {
         where[i] += value;
      } else if (length == 2) {
         AddScalarToPair(value, i, where);
      } else if (length == 3) {
         AddScalarToTriple(value, i, where);
      }
   }

   /// <summary>
   /// Same four-wide scheme as AddScalarToRange, applied to uint values, with unsigned wrap-around
   /// on overflow in an unchecked context.
   /// </summary>
   public static void AddScalarToUIntRange(uint value, uint[] where, uint length) {
      uint i = 0;
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            where[i + 0] += value;
            where[i + 1] += value;
            where[i + 2] += value;
            where[i + 3] += value;

            i += 4;
         }
      }

      if (length == 1) {
         where[i] += value;
      } else if (length == 2) {
         AddScalarToUIntPair(value, i, where);
      } else if (length == 3) {
         AddScalarToUIntTriple(value, i, where);
      }
   }

   /// <summary>
   /// Divides every element of dest by value using integer division, which truncates (7 / 2 gives
   /// 3); a value of 0 throws DivideByZeroException unless dest is empty.
   /// </summary>
   public static void DivideAllUIntDenseByScalar(uint value, dense1D_uint dest) {
      DivideUIntRangeByScalar(value, dest.begin(), dest, dest.size());
   }

   /// <summary> works only for two elements </summary>
   public static void DividePairByScalar(double value, uint where, dense1D dest) {
      // Each element is read through getAt, and the quotient is written back through insert at the
      // same index.
      dest.insert(where, dest.getAt(where) / value);
      dest.insert(where + 1, dest.getAt(where + 1) / value);
   }

   /// <summary> works only for two elements </summary>
   public static void DivideUIntPairByScalar(uint value, uint where, dense1D_uint dest) {
      // uint division truncates, so 5 / 2 stores 2.
      dest.insert(where, dest.getAt(where) / value);
      dest.insert(where + 1, dest.getAt(where + 1) / value);
   }

   /// <summary> works only for three elements</summary>
   public static void DivideTripleByScalar(double value, uint where, dense1D dest) {
      dest.insert(where, dest.getAt(where) / value);
      dest.insert(where + 1, dest.getAt(where + 1) / value);
      dest.insert(where + 2, dest.getAt(where + 2) / value);
   }

   /// <summary> works only for three elements</summary>
   public static void DivideUIntTripleByScalar(uint value, uint where, dense1D_uint dest) {
      dest.insert(where, dest.getAt(where) / value);
      dest.insert(where + 1, dest.getAt(where + 1) / value);
      dest.insert(where + 2, dest.getAt(where + 2) / value);
   }

   /// <summary>
   /// Divides length elements of dest starting at index where, reading each through getAt and
   /// writing the quotient back through insert. Unlike the array add kernels, the start index is
   /// advanced itself, so after the loop it points at the first unprocessed element. For doubles, a
   /// value of 0 yields infinities or NaN instead of throwing.
   /// </summary>
   public static void DivideRangeByScalar(double value, uint where, dense1D dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            dest.insert(where + 0, dest.getAt(where) / value);
            dest.insert(where + 1, dest.getAt(where + 1) / value);
            dest.insert(where + 2, dest.getAt(where + 2) / value);
            dest.insert(where + 3, dest.getAt(where + 3) / value);

            where += 4;
         }
      }

      // Example with length 6 from where 10: one block covers 10 to 13, length becomes 2, and
      // DividePairByScalar finishes 14 and 15.
      if (length == 1) {
         dest.insert(where, dest.getAt(where) / value);
      } else if (length == 2) {
         DividePairByScalar(value, where, dest);
      } else if (length == 3) {
         DivideTripleByScalar(value, where, dest);
      }
   }

   /// <summary>
   /// Integer version of DivideRangeByScalar; each quotient truncates, and a zero divisor throws
   /// DivideByZeroException at the first element divided.
   /// </summary>
   public static void DivideUIntRangeByScalar(uint value, uint where, dense1D_uint dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            dest.insert(where + 0, dest.getAt(where) / value);
            dest.insert(where + 1, dest.getAt(where + 1) / value);
            dest.insert(where + 2, dest.getAt(where + 2) / value);
            dest.insert(where + 3, dest.getAt(where + 3) / value);

            where += 4;
         }
      }

      if (length == 1) {
         dest.insert(where, dest.getAt(where) / value);
      } else if (length == 2) {
         DivideUIntPairByScalar(value, where, dest);
      } else if (length == 3) {
         DivideUIntTripleByScalar(value, where, dest);
      }
   }

   /// <summary>
   /// Overwrites elements of dest with value, starting at position 0 and writing dest.size()
   /// elements through copy_n.
   /// </summary>
   public static void FillDense(double value, dense1D dest) {
      copy_n(value, 0, dest, dest.size());
   }

   /// <summary>
   /// Unsigned version of FillDense, with the same start at position 0 and the same count.
   /// </summary>
   public static void FillUIntDense(uint value, dense1D_uint dest) {
      copy_n(value, 0, dest, dest.size());
   }

   /// <summary>
   /// Sets every element of where to value through the array overload of copy_n.
   /// </summary>
   public static void FillArray(double value, double[] where) {
      copy_n(value, where, (uint)where.Length);
   }

   /// <summary>
   /// Writes value into length consecutive positions of dest, beginning at where, through insert;
   /// fills are not unrolled. A length of 0 writes nothing.
   /// </summary>
   public static void copy_n(double value, uint where, dense1D dest, uint length) {
      for (uint i = 0; i < length; i++) {
         double copy = value;
         dest.insert(where, copy);
         where++;
      }
   }

   /// <summary>
   /// Same fill for dense1D_int.
   /// </summary>
   public static void copy_n(int value, uint where, dense1D_int dest, uint length) {
      for (uint i = 0; i < length; i++) {
         int copy = value;
         dest.insert(where, copy);
         where++;
      }
   }

   /// <summary>
   /// Same fill for dense1D_uint.
   /// </summary>
   public static void copy_n(uint value, uint where, dense1D_uint dest, uint length) {
      for (uint i = 0; i < length; i++) {
         uint copy = value;
         dest.insert(where, copy);
         where++;
      }
   }

   /// <summary>
   /// Writes value into length consecutive slots of dest through SetAt, starting at where.
   /// </summary>
   public static void copy_n(EdgeKey value, uint where, ResizableBuffer dest, uint length) {
      for (uint i = 0; i < length; i++) {
         EdgeKey copy = value;
         dest.SetAt(where, copy);
         where++;
      }
   }

   /// <summary>
   /// Same SetAt fill for a CandidateList of distance entries.
   /// </summary>
   public static void copy_n(NeighborSearcher.DistanceEntry value, uint where, CandidateList dest, uint length) {
      for (uint i = 0; i < length; i++) {
         NeighborSearcher.DistanceEntry copy = value;
         dest.SetAt(where, copy);
         where++;
      }
   }

   /// <summary>
   /// Same SetAt fill for an IndexBuffer.
   /// </summary>
   public static void copy_n(Index value, uint where, IndexBuffer dest, uint length) {
      for (uint i = 0; i < length; i++) {
         Index copy = value;
         dest.SetAt(where, copy);
         where++;
      }
   }

   /// <summary>
   /// Array fill that always starts at index 0; if length exceeds dest.Length, the write past the
   /// end throws IndexOutOfRangeException.
   /// </summary>
   public static void copy_n(double value, double[] dest, uint length) {
      for (uint i = 0; i < length; i++) {
         double copy = value;
         dest[i] = copy;
      }
   }

   /// <summary>
   /// Complex array fill from index 0 over length slots.
   /// </summary>
   public static void copy_n(Complex value, Complex[] dest, uint length) {
      for (uint i = 0; i < length; i++) {
         Complex copy = value;
         dest[i] = copy;
      }
   }

   /// <summary>
   /// uint array fill from index 0 over length slots.
   /// </summary>
   public static void copy_n(uint value, uint[] dest, uint length) {
      for (uint i = 0; i < length; i++) {
         uint copy = value;
         dest[i] = copy;
      }
   }

   /// <summary>
   /// Multiplies every element of a dense2D segment by value, starting from the segment's begin()
   /// and covering size() elements.
   /// </summary>
   public static void ScaleAllSegment(double value, dense2D.segment_type dest) {
      ScaleRangeSegment(value, dest.begin(), dest, dest.size());
   }

   /// <summary>
   /// Scales the whole array in place, from index 0 over its full Length.
   /// </summary>
   public static void ScaleArray(double value, double[] dest) {
      ScaleRangeArray(value, 0, dest, (uint)dest.Length);
   }

   /// <summary>
   /// Unsigned scaling multiplies modulo 2^32 in an unchecked context, so large products wrap
   /// instead of failing.
   /// </summary>
   public static void ScaleAllUIntDense(uint value, dense1D_uint dest) {
      ScaleRangeUIntDense(value, dest.begin(), dest, dest.size());
   }

   /// <summary> works only for two elements </summary>
   public static void ScalePairSegment(double value, uint where, dense2D.segment_type dest) {
      double value_temp = value;
      dest[where] = dest[where] * value_temp;
      dest[where + 1] = dest[where + 1] * value_temp;
   }

   /// <summary> works only for two elements </summary>
   public static void ScalePairDense(double value, uint where, dense1D dest) {
      double value_temp = value;
      dest.insert(where, dest.getAt(where) * value_temp);
      dest.insert(where + 1, dest.getAt(where + 1) * value_temp);
   }

   /// <summary> works only for two elements </summary>
   public static void ScalePairUIntDense(uint value, uint where, dense1D_uint dest) {
      uint value_temp = value;
      dest.insert(where, dest.getAt(where) * value_temp);
      dest.insert(where + 1, dest.getAt(where + 1) * value_temp);
   }

   /// <summary> works only for two elements </summary>
   public static void ScalePairArray(double value, uint where, double[] dest) {
      double value_temp = value;
      dest[where] = dest[where] * value_temp;
      dest[where + 1] = dest[where + 1] * value_temp;
   }

   /// <summary> works only for three elements</summary>
   public static void ScaleTripleSegment(double value, uint where, dense2D.segment_type dest) {
      double value_temp = value;

      // All three elements are read through at_Index before any is written back through insert_at,
      // so the order of writes cannot change the values read.
      double temp_result_0 = dest.at_Index(where);
      double temp_result_1 = dest.at_Index(where + 1);
      double temp_result_2 = dest.at_Index(where + 2);

      temp_result_0 *= value_temp;
      temp_result_1 *= value_temp;
      temp_result_2 *= value_temp;

      dest.insert_at(where, temp_result_0);
      dest.insert_at(where + 1, temp_result_1);
      dest.insert_at(where + 2, temp_result_2);
   }

   /// <summary> works only for three elements</summary>
   public static void ScaleTripleDense(double value, uint where, dense1D dest) {
      double value_temp = value;
      dest.insert(where, dest.getAt(where) * value_temp);
      dest.insert(where + 1, dest.getAt(where + 1) * value_temp);
      dest.insert(where + 2, dest.getAt(where + 2) * value_temp);
   }

   /// <summary> works only for three elements</summary>
   public static void ScaleTripleUIntDense(uint value, uint where, dense1D_uint dest) {
      uint value_temp = value;
      dest.insert(where, dest.getAt(where) * value_temp);
      dest.insert(where + 1, dest.getAt(where + 1) * value_temp);
      dest.insert(where + 2, dest.getAt(where + 2) * value_temp);
   }

   /// <summary> works only for three elements</summary>
   public static void ScaleTripleArray(double value, uint where, double[] dest) {
      double value_temp = value;
      dest[where] = dest[where] * value_temp;
      dest[where + 1] = dest[where + 1] * value_temp;
      dest[where + 2] = dest[where + 2] * value_temp;
   }

   /// <summary>
   /// Multiplies length elements of a segment starting at index where, using the segment indexer
   /// for both read and write. The start index is advanced past each block of four, so the tail
   /// helpers start at the first element the loop did not touch.
   /// </summary>
   public static void ScaleRangeSegment(double value, uint where, dense2D.segment_type dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double value_temp = value;
            dest[where + 0] *= value_temp;
            dest[where + 1] *= value_temp;
            dest[where + 2] *= value_temp;
            dest[where + 3] *= value_temp;

            where += 4;
         }
      }

      if (length == 1) {
         double value_temp = value;
         dest[where] *= value_temp;
      } else if (length == 2) {
         ScalePairSegment(value, where, dest);
      } else if (length == 3) {
         ScaleTripleSegment(value, where, dest);
      }
   }

   /// <summary>
   /// dense1D version: each element is read with getAt, multiplied, and written back with insert at
   /// the same index. Example with value 2, length 5 and where 0: indices 0 to 3 are doubled in one
   /// block, length becomes 1, and the single-element branch doubles index 4.
   /// </summary>
   public static void ScaleRangeDense(double value, uint where, dense1D dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double value_temp = value;
            dest.insert(where + 0, dest.getAt(where) * value_temp);
            dest.insert(where + 1, dest.getAt(where + 1) * value_temp);
            dest.insert(where + 2, dest.getAt(where + 2) * value_temp);
            dest.insert(where + 3, dest.getAt(where + 3) * value_temp);

            where += 4;
         }
      }

      if (length == 1) {
         double value_temp = value;
         dest.insert(where, dest.getAt(where) * value_temp);
      } else if (length == 2) {
         ScalePairDense(value, where, dest);
      } else if (length == 3) {
         ScaleTripleDense(value, where, dest);
      }
   }

   /// <summary>
   /// uint version of ScaleRangeDense; products wrap modulo 2^32 in an unchecked context.
   /// </summary>
   public static void ScaleRangeUIntDense(uint value, uint where, dense1D_uint dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            uint value_temp = value;
            dest.insert(where + 0, dest.getAt(where) * value_temp);
            dest.insert(where + 1, dest.getAt(where + 1) * value_temp);
            dest.insert(where + 2, dest.getAt(where + 2) * value_temp);
            dest.insert(where + 3, dest.getAt(where + 3) * value_temp);

            where += 4;
         }
      }

      if (length == 1) {
         uint value_temp = value;
         dest.insert(where, dest.getAt(where) * value_temp);
      } else if (length == 2) {
         ScalePairUIntDense(value, where, dest);
      } else if (length == 3) {
         ScaleTripleUIntDense(value, where, dest);
      }
   }

   /// <summary>
   /// Array version that starts at where rather than 0; where + length must not exceed dest.Length.
   /// </summary>
   public static void ScaleRangeArray(double value, uint where, double[] dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double value_temp = value;

            dest[where] = dest[where] * value_temp;
            dest[where + 1] = dest[where + 1] * value_temp;
            dest[where + 2] = dest[where + 2] * value_temp;
            dest[where + 3] = dest[where + 3] * value_temp;

            where += 4;
         }
      }

      if (length == 1) {
         double value_temp = value;
         dest[where] = dest[where] * value_temp;
      } else if (length == 2) {
         ScalePairArray(value, where, dest);
      } else if (length == 3) {
         ScaleTripleArray(value, where, dest);
      }
   }

   /// <summary> works only for two elements </summary>
   public static double SumPairDense(uint index, dense1D dense_vec) {
      double arg1 = dense_vec[index + 1];
      return dense_vec[index] + arg1;
   }

   /// <summary> works only for two elements </summary>
   public static uint SumPairUIntDense(uint index, dense1D_uint dense_vec) {
      uint arg1 = dense_vec[index + 1];
      return dense_vec[index] + arg1;
   }

   /// <summary> works only for two elements </summary>
   public static double SumPairArray(uint index, double[] dense_vec) {
      double arg1 = dense_vec[index + 1];
      return dense_vec[index] + arg1;
   }

   /// <summary> works only for two elements </summary>
   public static uint SumPairUIntArray(uint index, uint[] dense_vec) {
      uint arg1 = dense_vec[index + 1];
      return dense_vec[index] + arg1;
   }

   /// <summary> works only for three elements</summary>
   public static double SumTripleDense(uint index, dense1D dense_vec) {
      double arg1 = dense_vec[index + 1];
      double arg2 = dense_vec[index + 2];
      return dense_vec[index] + arg1 + arg2;
   }

   /// <summary> works only for three elements</summary>
   public static uint SumTripleUIntDense(uint index, dense1D_uint dense_vec) {
      uint arg1 = dense_vec[index + 1];
      uint arg2 = dense_vec[index + 2];
      return dense_vec[index] + arg1 + arg2;
   }

   /// <summary> works only for three elements</summary>
   public static double SumTripleArray(uint index, double[] dense_vec) {
      double arg1 = dense_vec[index + 1];
      double arg2 = dense_vec[index + 2];
      return dense_vec[index] + arg1 + arg2;
   }

   /// <summary> works only for three elements</summary>
   public static uint SumTripleUIntArray(uint index, uint[] dense_vec) {
      uint arg1 = dense_vec[index + 1];
      uint arg2 = dense_vec[index + 2];
      return dense_vec[index] + arg1 + arg2;
   }

   /// <summary>
   /// Sums length elements of dest from index where and returns the total; a length of 0 returns 0.
   /// Each block adds (a0 + a1) + (a2 + a3) as one partial sum, so double rounding can differ in
   /// the last bits from a plain left-to-right loop, and changing this grouping can change results.
   /// </summary>
   public static double SumRangeDense(uint where, dense1D dest, uint length) {
      double result = 0;
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double arg1 = dest.getAt(where + 1);
            double arg3 = dest.getAt(where + 3);

            result += dest.getAt(where) + arg1 + (dest.getAt(where + 2) + arg3);

            where += 4;
         }
      }

      if (length == 1) {
         // The tail reads through the indexer and the Pair and Triple helpers, while the loop
         // reads through getAt.
         double arg0 = dest[where];
         result += arg0;
      } else if (length == 2) {
         double arg01 = SumPairDense(where, dest);
         result += arg01;
      } else if (length == 3) {
         double arg012 = SumTripleDense(where, dest);
         result += arg012;
      }

      return result;
   }

   /// <summary>
   /// Unsigned sum with the same grouping; in an unchecked context it wraps on overflow, so
   /// elements 4294967295 and 2 sum to 1.
   /// </summary>
   public static uint SumRangeUIntDense(uint where, dense1D_uint dest, uint length) {
      uint result = 0;
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            uint arg1 = dest.getAt(where + 1);
            uint arg3 = dest.getAt(where + 3);

            result += dest.getAt(where) + arg1 + (dest.getAt(where + 2) + arg3);

            where += 4;
         }
      }

      if (length == 1) {
         uint arg0 = dest[where];
         result += arg0;
      } else if (length == 2) {
         uint arg01 = SumPairUIntDense(where, dest);
         result += arg01;
      } else if (length == 3) {
         uint arg012 = SumTripleUIntDense(where, dest);
         result += arg012;
      }

      return result;
   }

   /// <summary>
   /// Array sum over length elements starting at index where; result starts at zero.
   /// </summary>
   public static double SumRangeArray(uint where, double[] dest, uint length) {
      double result = Convert.ToUInt32(0);
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double arg1 = dest[where + 1];
            double arg3 = dest[where + 3];

            result += dest[where] + arg1 + (dest[where + 2] + arg3);

            where += 4;
         }
      }

      if (length == 1) {
         double arg0 = dest[where];
         result += arg0;
      } else if (length == 2) {
         double arg01 = SumPairArray(where, dest);
         result += arg01;
      } else if (length == 3) {
         double arg012 = SumTripleArray(where, dest);
         result += arg012;
      }

      return result;
   }

   /// <summary>
   /// uint array sum over length elements from where; overflow wraps in an unchecked context.
   /// </summary>
   public static uint SumRangeUIntArray(uint where, uint[] dest, uint length) {
      uint result = Convert.ToUInt32(0);
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            uint arg1 = dest[where + 1];
            uint arg3 = dest[where + 3];

            result += dest[where] + arg1 + (dest[where + 2] + arg3);

            where += 4;
         }
      }

      if (length == 1) {
         uint arg0 = dest[where];
         result += arg0;
      } else if (length == 2) {
         uint arg01 = SumPairUIntArray(where, dest);
         result += arg01;
      } else if (length == 3) {
         uint arg012 = SumTripleUIntArray(where, dest);
         result += arg012;
      }

      return result;
   }

   /// <summary>
   /// Sums the whole dense vector from begin() over size() elements.
   /// </summary>
   public static double SumDense(dense1D dest) {
      return SumRangeDense(dest.begin(), dest, dest.size());
   }

   /// <summary>
   /// Unsigned whole-vector sum from begin() over size() elements.
   /// </summary>
   public static uint SumUIntDense(dense1D_uint dest) {
      return SumRangeUIntDense(dest.begin(), dest, dest.size());
   }

   /// <summary>
   /// AggressiveInlining asks the JIT to inline this thin wrapper into its callers.
   /// </summary>
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
   public static double SumArray(double[] where) {
      return SumRangeArray(0, where, (uint)where.Length);
   }

   public static uint SumUIntArray(uint[] where) {
      return SumRangeUIntArray(0, where, (uint)where.Length);
   }

   /// <summary>
   /// Returns the sum of squares of every element, the squared Euclidean norm, without taking a
   /// square root.
   /// </summary>
   public static double SquaredNormArray(double[] dest) {
      return SquaredNormRange(dest, (uint)dest.Length);
   }

   /// <summary>
   /// Squared norm of the whole segment; SquaredNormSegmentRange indexes it from 0 up to size() -
   /// 1.
   /// </summary>
   public static double SquaredNormSegment(dense2D.segment_type dest) {
      return SquaredNormSegmentRange(dest, dest.size());
   }

   /// <summary> works only for two elements </summary>
   public static double SquaredNormPairArray(uint begin_index, double[] dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      return arg0 * arg0 + arg1 * arg1;
   }

   /// <summary> works only for two elements </summary>
   public static double SquaredNormPairMatrix(uint begin_index, matrix_fixed dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      return arg0 * arg0 + arg1 * arg1;
   }

   /// <summary> works only for two elements </summary>
   public static double SquaredNormPairSegment(uint begin_index, dense2D.segment_type dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      return arg0 * arg0 + arg1 * arg1;
   }

   /// <summary> works only for three elements</summary>
   public static double SquaredNormTripleArray(uint begin_index, double[] dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      double arg2 = dest[begin_index + 2];
      return arg0 * arg0 + arg1 * arg1 + arg2 * arg2;
   }

   /// <summary> works only for three elements</summary>
   public static double SquaredNormTripleMatrix(uint begin_index, matrix_fixed dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      double arg2 = dest[begin_index + 2];
      return arg0 * arg0 + arg1 * arg1 + arg2 * arg2;
   }

   /// <summary> works only for three elements</summary>
   public static double SquaredNormTripleSegment(uint begin_index, dense2D.segment_type dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      double arg2 = dest[begin_index + 2];
      return arg0 * arg0 + arg1 * arg1 + arg2 * arg2;
   }

   /// <summary>
   /// Squared norm over the first length elements of dest, starting at 0. Example [1, 2, 2]: length
   /// 3 skips the loop, and SquaredNormTripleArray returns 1 + 4 + 4 = 9. Within a block, squares
   /// are added in two pairs, so double rounding follows that grouping.
   /// </summary>
   public static double SquaredNormRange(double[] dest, uint length) {
      double result = 0;
      uint where = 0;

      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double temp_result_0 = dest[where];
            double temp_result_1 = dest[where + 1];

            double temp_result_2 = dest[where + 2];
            double temp_result_3 = dest[where + 3];

            result += temp_result_0 * temp_result_0 + temp_result_1 * temp_result_1;
            result += temp_result_2 * temp_result_2 + temp_result_3 * temp_result_3;

            where += 4;
         }
      }

      if (length == 1) {
         double temp_result_0 = dest[where];

         result += temp_result_0 * temp_result_0;
      } else if (length == 2) {
         result += SquaredNormPairArray(where, dest);
      } else if (length == 3) {
         result += SquaredNormTripleArray(where, dest);
      }

      return result;
   }

   /// <summary>
   /// Segment version of SquaredNormRange, reading through the segment indexer from index 0.
   /// </summary>
   public static double SquaredNormSegmentRange(dense2D.segment_type dest, uint length) {
      double result = 0;
      uint where = 0;

      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double temp_result_0 = dest[where];
            double temp_result_1 = dest[where + 1];
            double temp_result_2 = dest[where + 2];
            double temp_result_3 = dest[where + 3];

            result += temp_result_0 * temp_result_0 + temp_result_1 * temp_result_1;
            result += temp_result_2 * temp_result_2 + temp_result_3 * temp_result_3;

            where += 4;
         }
      }

      if (length == 1) {
         double temp_result_0 = dest[where];

         result += temp_result_0 * temp_result_0;
      } else if (length == 2) {
         result += SquaredNormPairSegment(where, dest);
      } else if (length == 3) {
         result += SquaredNormTripleSegment(where, dest);
      }

      return result;
   }

   /// <summary>
   /// Delegates to ArrayAlgorithms.IndexOfMaxInArray over the whole array, from 0 to Length.
   /// </summary>
   public static uint IndexOfMaximumArray(double[] dest) {
      return ArrayAlgorithms.IndexOfMaxInArray(0, (uint)dest.Length, dest);
   }

   /// <summary>
   /// The returned position is made relative by subtracting dest.begin(), so the result counts from
   /// the first element of dest.
   /// </summary>
   public static uint IndexOfMinimumUIntDense(dense1D_uint dest) {
      return (ArrayAlgorithms.IndexOfMinUint(dest.begin(), dest.end(), dest) - dest.begin());
   }

   /// <summary>
   /// Delegates to ArrayAlgorithms.IndexOfMinInUintArray over the whole array.
   /// </summary>
   public static uint IndexOfMinimumUIntArray(uint[] dest) {
      return ArrayAlgorithms.IndexOfMinInUintArray(0, (uint)dest.Length, dest);
   }

   /// <summary>
   /// Arithmetic mean, the sum divided by the element count; an empty dest gives 0 / 0, which is
   /// NaN for doubles.
   /// </summary>
   public static double MeanDense(dense1D dest) {
      return SumDense(dest) / dest.size();
   }

   /// <summary>
   /// Largest absolute value among length elements from where. result starts at 0, so an empty
   /// range returns 0 and the result is never negative. Because Math.Max propagates NaN, a NaN
   /// element makes the result NaN. Example [-3, 2, -1]: the triple branch compares 0, 3, 2 and 1
   /// and returns 3.
   /// </summary>
   public static double MaxAbsSegmentRange(uint where, dense2D.segment_type dest, uint length) {
      double result = 0;
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            // max_0_1 carries the running maximum from earlier blocks into this block's chain of
            // comparisons.
            double max_0_1 = result;
            double abs_0 = Math.Abs(dest.at_Index(where));
            double abs_1 = Math.Abs(dest.at_Index(where + 1));
            double abs_2 = Math.Abs(dest.at_Index(where + 2));
            double abs_3 = Math.Abs(dest.at_Index(where + 3));

            result = Math.Max(Math.Max(Math.Max(Math.Max(max_0_1, abs_0), abs_1), abs_2), abs_3);

            where += 4;
         }
      }

      if (length == 1) {
         double abs_0 = Math.Abs(dest.at_Index(where));
         result = Math.Max(result, abs_0);
      } else if (length == 2) {
         double abs_0 = Math.Abs(dest.at_Index(where));
         double abs_1 = Math.Abs(dest.at_Index(where + 1));
         result = Math.Max(Math.Max(result, abs_0), abs_1);
      } else if (length == 3) {
         double abs_0 = Math.Abs(dest.at_Index(where));
         double abs_1 = Math.Abs(dest.at_Index(where + 1));
         double abs_2 = Math.Abs(dest.at_Index(where + 2));
         result = Math.Max(Math.Max(Math.Max(result, abs_0), abs_1), abs_2);
      }

      return result;
   }

   /// <summary>
   /// Whole-segment form of MaxAbsSegmentRange, from begin() over size() elements, marked for
   /// inlining.
   /// </summary>
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
   public static double MaxAbsSegment(dense2D.segment_type dest) {
      return MaxAbsSegmentRange(dest.begin(), dest, dest.size());
   }

   /// <summary>
   /// Widens an existing (min, max) pair with length elements of dest starting at where; the caller
   /// must seed result. Because Tuple is immutable, each new extreme replaces result with a fresh
   /// tuple through the ref parameter. Example with seed (5, 5) and elements 2 and 9: 2 gives (2,
   /// 5), then 9 gives (2, 9).
   /// </summary>
   public static void MinMaxRangeDense(uint where, dense1D dest, uint length, ref Tuple<double, double> result) {
      for (uint i = 0; i < length; i++) {
         double elem = dest.getAt(where);
         double min = result.Item1;
         if (elem < min) {
            result = Tuple.Create(elem, result.Item2);
         }

         // The min and max tests are independent rather than chained with else, so one element is
         // checked against both bounds.
         if (result.Item2 < elem) {
            result = Tuple.Create(result.Item1, elem);
         }

         where++;
      }
   }

   /// <summary>
   /// Array version of MinMaxRangeDense, with the same seeding rule and tuple replacement.
   /// </summary>
   public static void MinMaxRangeArray(uint where, double[] dest, uint length, ref Tuple<double, double> result) {
      for (uint i = 0; i < length; i++) {
         double elem = dest[where];
         double min = result.Item1;
         if (elem < min) {
            result = Tuple.Create(elem, result.Item2);
         }

         if (result.Item2 < elem) {
            result = Tuple.Create(result.Item1, elem);
         }

         where++;
      }
   }
   
   
   /// <summary>
   /// uint array version, with the same seeding rule and tuple replacement.
   /// </summary>
   public static void MinMaxRangeUIntArray(uint where, uint[] dest, uint length, ref Tuple<uint, uint> result) {
      for (uint i = 0; i < length; i++) {
         uint elem = dest[where];
         uint min = result.Item1;
         if (elem < min) {
            result = Tuple.Create(elem, result.Item2);
         }

         if (result.Item2 < elem) {
            result = Tuple.Create(result.Item1, elem);
         }

         where++;
      }
   }
   /// <summary>
   /// Scans the whole array from index 0 into a caller-seeded result, so the seed itself may come
   /// from outside dest.
   /// </summary>
   public static void MinMaxUIntArrayInto(uint[] dest, ref Tuple<uint, uint> result) {
      MinMaxRangeUIntArray(0, dest, (uint)dest.Length,  ref result);
   }

   /// <summary>
   /// Seeds both min and max from the first element, then scans the remaining size() - 1 elements
   /// from begin() + 1; dest must hold at least one element.
   /// </summary>
   public static Tuple<double, double> MinMaxDense(dense1D dest) {
      uint where = dest.begin();
      uint length = dest.size();
      Tuple<double, double> result = new Tuple<double, double>(dest.getAt(where), dest.getAt(where));
      // The pre-increment moves past the seed element so it is not compared with itself.
      MinMaxRangeDense(++where, dest, length - 1, ref result);
      return result;
   }

   /// <summary>
   /// Array version seeded from dest[0], which throws IndexOutOfRangeException on an empty array.
   /// </summary>
   public static Tuple<double, double> MinMaxArray(double[] dest) {
      uint where = 0;
      uint length = (uint)dest.Length;
      Tuple<double, double> result = new Tuple<double, double>(dest[where], dest[where]);
      MinMaxRangeArray(++where, dest, length - 1, ref result);
      return result;
   }

   /// <summary>
   /// uint array version seeded from dest[0]; it needs a non-empty array for the same reason.
   /// </summary>
   public static Tuple<uint, uint> MinMaxUIntArray(uint[] dest) {
      uint where = 0;
      uint length = (uint)dest.Length;
      Tuple<uint, uint> result = new Tuple<uint, uint>(dest[where], dest[where]);
      MinMaxRangeUIntArray(++where, dest, length - 1, ref result);
      return result;
   }

   /// <summary>
   /// Scales the first length elements of dest to unit Euclidean length in place and returns the
   /// length from before scaling. Example [3, 4]: squared norm 25, square root 5, each element
   /// multiplied by 1 / 5, giving [0.6, 0.8] and a return value of 5.
   /// </summary>
   public static double NormalizeRange(double[] dest, uint length) {
      double len = SquaredNormRange(dest, length);
      int one = 1;
      // A zero vector is left unchanged and 0 is returned; a squared norm of exactly 1 skips the
      // square root and the scaling and returns 1, which equals its own root.
      if (len != 0 && len != one) {
         len = Math.Sqrt(len);

         // one is an int, but dividing it by the double len gives a double reciprocal, so each
         // element needs one multiplication instead of a division.
         ScaleRangeArray(one / len, 0, dest, length);
      }

      return len;
   }

   /// <summary>
   /// Negates every element of the array in place.
   /// </summary>
   public static void NegateArrayRange(double[] dest) {
      NegateRange(0, dest, (uint)dest.Length);
   }

   /// <summary>
   /// Finds the position of the largest element between begin() and end() through ArrayAlgorithms
   /// and returns the value stored there.
   /// </summary>
   public static double MaximumValueDense(dense1D dest) {
      uint index = ArrayAlgorithms.IndexOfMaxDouble(dest.begin(), dest.end(), dest);
      return dest.getAt(index);
   }

   /// <summary>
   /// int version: the largest value found between begin() and end().
   /// </summary>
   public static int MaximumValueIntDense(dense1D_int dest) {
      uint index = ArrayAlgorithms.IndexOfMaxInt(dest.begin(), dest.end(), dest);
      return dest.getAt(index);
   }

   /// <summary>
   /// uint version: the largest value found between begin() and end().
   /// </summary>
   public static uint MaximumValueUIntDense(dense1D_uint dest) {
      uint index = ArrayAlgorithms.IndexOfMaxUint(dest.begin(), dest.end(), dest);
      return dest.getAt(index);
   }

   /// <summary>
   /// dense2D_uint version: looks up the position of the maximum and reads it with getAt.
   /// </summary>
   public static uint MaximumValueUIntSegment(dense2D_uint dest) {
      uint index = ArrayAlgorithms.IndexOfMaxInDense2D(dest.begin(), dest.end(), dest);
      return dest.getAt(index);
   }

   /// <summary>
   /// Array version: index of the maximum over 0 to Length, then the value at that index.
   /// </summary>
   public static double MaximumValueArray(double[] dest) {
      uint index = ArrayAlgorithms.IndexOfMaxInArray(0, (uint)dest.Length, dest);
      return dest[index];
   }

   /// <summary>
   /// Smallest value: the position comes from ArrayAlgorithms.IndexOfMinDouble and is read back
   /// with getAt.
   /// </summary>
   public static double MinimumValueDense(dense1D dest) {
      uint index = ArrayAlgorithms.IndexOfMinDouble(dest.begin(), dest.end(), dest);
      return dest.getAt(index);
   }

   /// <summary>
   /// Array version of the minimum over the whole array.
   /// </summary>
   public static double MinimumValueArray(double[] dest) {
      uint index = ArrayAlgorithms.IndexOfMinInArray(0, (uint)dest.Length, dest);
      return dest[index];
   }

   /// <summary>
   /// uint array version of the minimum over the whole array.
   /// </summary>
   public static uint MinimumValueUIntArray(uint[] dest) {
      uint index = ArrayAlgorithms.IndexOfMinInUintArray(0, (uint)dest.Length, dest);
      return dest[index];
   }

   /// <summary>
   /// True only when the array is non-empty and every element equals value exactly under ==, with
   /// no tolerance for rounding.
   /// </summary>
   public static bool AllEqualArray(double[] dest, double value) {
      return AllEqualRangeArray(dest, (uint)dest.Length, value);
   }

   public static bool AllEqualUIntArray(uint[] dest, uint value) {
      return AllEqualRangeUIntArray(dest, (uint)dest.Length, value);
   }

   public static bool AllEqualUIntDense(dense1D_uint dest, uint value) {
      return AllEqualRangeUIntDense(dest, dest.size(), value);
   }

   /// <summary>
   /// result starts false when length is 0, so an empty range is never all-equal. The loop body is
   /// empty; the increment clause stores dest[i] == value and then advances i, and the condition
   /// stops at the first mismatch. Example [4, 4, 5] with value 4: result stays true after indices
   /// 0 and 1, becomes false at 2, and the method returns false.
   /// </summary>
   public static bool AllEqualRangeArray(double[] dest, uint length, double value) {
      bool result = length != 0;
      for (uint i = 0; i < length && result; result = (dest[i] == value), i++) ;

      return result;
   }

   /// <summary>
   /// uint version; the trace is the same as in AllEqualRangeArray.
   /// </summary>
   public static bool AllEqualRangeUIntArray(uint[] dest, uint length, uint value) {
      bool result = length != 0;
      for (uint i = 0; i < length && result; result = (dest[i] == value), i++) ;

      return result;
   }

   /// <summary>
   /// dense1D version, which reads positions 0 through length - 1 through the indexer.
   /// </summary>
   public static bool AllEqualRangeDense(dense1D dest, uint length, double value) {
      bool result = length != 0;
      for (uint i = 0; i < length && result; result = (dest[i] == value), i++) ;

      return result;
   }

   /// <summary>
   /// dense1D_uint version, which reads positions 0 through length - 1 through the indexer.
   /// </summary>
   public static bool AllEqualRangeUIntDense(dense1D_uint dest, uint length, uint value) {
      bool result = length != 0;
      for (uint i = 0; i < length && result; result = (dest[i] == value), i++) ;

      return result;
   }

   /// <summary> works only for two elements </summary>
   public static void NegatePair(uint begin_index, double[] dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      dest[begin_index] = -arg0;
      dest[begin_index + 1] = -arg1;
   }

   /// <summary> works only for three elements</summary>
   public static void NegateTriple(uint begin_index, double[] dest) {
      double arg0 = dest[begin_index];
      double arg1 = dest[begin_index + 1];
      double arg2 = dest[begin_index + 2];
      dest[begin_index] = -arg0;
      dest[begin_index + 1] = -arg1;
      dest[begin_index + 2] = -arg2;
   }

   /// <summary>
   /// Negates length elements of dest starting at where, in place; each block reads its four values
   /// before writing any of them.
   /// </summary>
   public static void NegateRange(uint where, double[] dest, uint length) {
      if (length >= 4) {
         uint quotient_4 = length / 4;
         length &= 3;
         for (uint j = 0; j < quotient_4; j++) {
            double temp_result_0 = dest[where];
            double temp_result_1 = dest[where + 1];
            double temp_result_2 = dest[where + 2];
            double temp_result_3 = dest[where + 3];

            dest[where] = -temp_result_0;
            dest[where + 1] = -temp_result_1;
            dest[where + 2] = -temp_result_2;
            dest[where + 3] = -temp_result_3;

            where += 4;
         }
      }

      if (length == 1) {
         double res0 = dest[where + 0];
         dest[where + 0] = -res0;
      } else if (length == 2) {
         NegatePair(where, dest);
      } else if (length == 3) {
         NegateTriple(where, dest);
      }
   }

   /// <summary>
   /// Normalizes the whole array and returns its former Euclidean norm; NormalizeRange handles the
   /// zero and unit cases.
   /// </summary>
   public static double NormalizeArray(double[] dest) {
      return NormalizeRange(dest, (uint)dest.Length);
   }

   /// <summary>
   /// Euclidean norm, the square root of the sum of squares; [3, 4] gives 5.
   /// </summary>
   public static double NormArray(double[] dest) {
      double res = Math.Sqrt(SquaredNormArray(dest));
      return res;
   }

   /// <summary>
   /// Segment version of NormArray.
   /// </summary>
   public static double NormSegment(dense2D.segment_type dest) {
      double res = Math.Sqrt(SquaredNormSegment(dest));
      return res;
   }

   /// <summary>
   /// Adds min + (max - min) * addit[i] to each element of the segment, which maps each addit value
   /// linearly into [min, max] when addit lies in [0, 1]. The segment is walked from begin() while
   /// addit is read from 0, so addit must hold at least size() entries. Example with min 2, max 6
   /// and addit 0.5: each element gains 2 + 4 * 0.5 = 4.
   /// </summary>
   public static void AccumulateLinearSegment(dense2D.segment_type dest, double min, double max, double[] addit) {
      uint index = dest.begin();
      uint length = dest.size();
      double from_min = min;
      // The span max - min is computed once, outside the loop.
      double _distance_to_max = max - from_min;

      for (uint i = 0; i < length; i++) {
         // pointwise operations
         double distance_to_max = _distance_to_max;
         double dest2 = min + distance_to_max * addit[i];
         // Each element is read via at_Index and written back via insert_at at the same position.
         double res = dest.at_Index(index);
         res += dest2;
         dest.insert_at(index, res);
         index++;
      }
   }

   /// <summary>
   /// Array version of AccumulateLinearSegment; addit must be at least as long as dest, and both
   /// are indexed in step from 0.
   /// </summary>
   public static void AccumulateLinearArray(double[] dest, double min, double max, double[] addit) {
      uint index = 0;
      uint length = (uint)dest.Length;
      double from_min = min;
      double _distance_to_max = max - from_min;

      for (uint i = 0; i < length; i++) {
         // pointwise operations
         double distance_to_max = _distance_to_max;
         double dest2 = min + distance_to_max * addit[i];
         double res = dest[index];
         res += dest2;
         dest[index] = res;
         index++;
      }
   }
}
