using devDept.Meshing;  // mesh

/** @class FaceData
 *  Plane rotations applied to triples of vectors
 */
internal sealed class FaceData
{
  // Constructor 
  public FaceData()
  {
  }

  /** @brief Applies a sequence of plane rotations to three vectors
   *  @param n [in] number of elements to process
   *  @param ivet [in,out] first vector
   *  @param m_inc [in] offset of ivet
   *  @param ivet2 [in,out] second vector
   *  @param m2_inc [in] offset of ivet2
   *  @param ivet3 [in,out] third vector
   *  @param m3_inc [in] offset of ivet3
   *  @param minc [in] increment of the three vectors
   *  @param mat [in] cosines of the rotations
   *  @param m [in] offset of mat
   *  @param mat2 [in] sines of the rotations
   *  @param m3 [in] offset of mat2
   *  @param m4 [in] increment of mat and mat2
   */
  public void ApplyRotation(int n, ref double[] ivet, int m_inc, ref double[] ivet2, int m2_inc, ref double[] ivet3, int m3_inc, int minc, double[] mat, int m, double[] mat2, int m3, int m4)
  {
    // Indices always start at element 1 of each array. A negative minc or m4 is not remapped to
    // the far end as in AddScaledProduct.
    int mia;
    double h, h2;
    int mvet = 0;
    mvet = 0;
    mia = 0;
    h = 0.0;
    h2 = 0.0;
    double h3 = 0.0;
    double u0, u1, u2;
    double x0, y0, x1, y1, t1;
    x0 = 0.0;
    y0 = 0.0;
    x1 = 0.0;
    y1 = 0.0;
    t1 = 0.0;
    int aleinc = -1 + m_inc;
    int aleinc2 = -1 + m2_inc;
    int aleinc3 = -1 + m3_inc;
    int aosuinc = -1 + m;
    int oW2 = -1 + m3;
    mia = 1;
    mvet = 1;
    for (int i = 1; i <= n; i++)
    {
      // All three values are read before any write, because each result mixes all three originals.
      u0 = ivet[mia + aleinc];
      u1 = ivet2[mia + aleinc2];
      u2 = ivet3[mia + aleinc3];
      h = mat[mvet + aosuinc];
      h2 = mat2[mvet + oW2];
      h3 = h2 * u2;
      t1 = h * u2;
      x0 = t1 - h2 * u0;
      y0 = t1 + h2 * u1;
      x1 = h * u0 + h3;
      y1 = h * u1 - h3;
      // With cosine 1 and sine 0 the three outputs equal u0, u1 and u2 unchanged.
      ivet[mia + aleinc] = h * x1 + h2 * y0;
      ivet2[mia + aleinc2] = h * y1 - h2 * x0;
      ivet3[mia + aleinc3] = h * y0 - h2 * x1;
      mia += minc;
      mvet += m4;
    }
    return;
  }
} // end of FaceData
