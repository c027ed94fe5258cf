using System;  // C#
using devDept.Meshing;

/** @class ArrayFactory
 *  @brief C counterpart of some important Fortran functions
 */
internal sealed class ArrayFactory
{
  /** @brief Fills a C array with a value
   *  @param vet [in,out] C array
   *  @param val [in] value
   */
  public static void CreateColumnVector(double[] vet, double val)
  {
    // Fills every element of vet with val.
    VectorKernels2.copy_n(val, vet, (System.UInt32)vet.Length);
    return;
  }

  /** @brief C counterpart of copyn function, C++-style
   *  @param vet [in,out] destination array
   *  @param ivet [in] source array, copied whole
   */
  public static void CreateColumnVector(double[] vet, double[] ivet)
  {
    // Copies ivet.Length elements, so vet must be at least as long as ivet.
    VectorKernels.copy_n(0u, ivet, 0u, vet, (System.UInt32)ivet.Length);
    return;
  }

  /** @brief Fills a static vector with a value
   *  @param vet [in,out] static C vector
   *  @param val [in] value
   */
  public static void CreateColumnVector(matrix_fixed vet, double val)
  {
    VectorKernels2.copy_n(val, vet.dat, vet.size());
    return;
  }

  /** @brief C counterpart of copyn function, C-style
   *  @param ins  first element to copy
   *  @param vet    [in]  C vector
   *  @return array the result of the copy
   */
  public static double[] CreateColumnVector(uint ins, double[] vet)
  {
    // The result has vet.Length elements. Entries before ins stay 0, and an ins at or past the end
    // gives all zeros.
    double[] array = new double[vet.Length];
    uint n = ins;
    for (; n < vet.Length; n++)
    {
      array[n] = vet[n];
    }
    return array;
  }
  /** @brief C counterpart of copyn function, C-style
   *  @param ins  first element to copy
   *  @param size1  number of elements to copy
   *  @param vet    [in]  C vector
   *  @return array the result of the copy
   */
  public static double[] CreateColumnVector(uint ins, dense1D vet, uint size1)
  {
    // Copies size1 elements starting at ins into positions 0..size1-1 of a new array.
    double[] array = new double[size1];
    VectorKernels.copy_n(ins, vet, 0, array, size1);
    return array;
  }

  /** @brief C counterpart of copyn function, C-style
   *  @param ins  first element to copy
   *  @param size1  number of elements to copy
   *  @param vet [in] static C vector
   *  @return array the result of the copy
   */
  public static double[] CreateColumnVector(uint ins, matrix_fixed vet, uint size1)
  {
    double[] array = new double[size1];
    VectorKernels.copy_n(ins, vet, 0, array, size1);
    return array;
  }
} // end of ArrayFactory
