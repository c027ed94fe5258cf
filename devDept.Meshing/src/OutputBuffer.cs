using System;
using devDept.Meshing;  // mesh

///////////////////////////////////////////////////////////////////////////
/// Basic linear algebra subroutines
/// 
/// @class OutputBuffer
///////////////////////////////////////////////////////////////////////////
internal sealed class OutputBuffer
{
  // Class members
  private MeshData meshData;    // required class
  private ErrorLogger logger;   // required pointer
  // Constructor
  public OutputBuffer(MeshData meshData1, ErrorLogger logger1)
  {
    this.meshData = meshData1;
    this.logger = logger1;
  }

  // Base constructor
  public OutputBuffer()
  {

    MeshData meshData1 = new MeshData();

    ErrorLogger logger1 = new ErrorLogger();		// Error handler

    this.meshData = meshData1;
    this.logger = logger1;
  }

  ///////////////////////////////////////////////////////////////////////////
  /// Performs the symmetric rank 2 operation  A := alpha*x*y' + alpha*y*x' + A
  /// 
  /// @param type [in] its first character selects the triangle of A that is updated
  /// @param size1 [in] order of the matrix A
  /// @param alpha [in] scalar factor
  /// @param xvet [in] vector x
  /// @param xOffset [in] offset of vector x
  /// @param incx [in] increment of vector x
  /// @param yvet [in] vector y
  /// @param yOffset [in] offset of vector y
  /// @param incy [in] increment of vector y
  /// @param mat [in,out] matrix A
  /// @param matOffset [in] offset of matrix A
  /// @param lmat [in] leading dimension of matrix A
  ///
  public void AddScaledProduct(string type, int size1, double alpha, double[] xvet, int xOffset, int incx, double[] yvet, int yOffset, int incy, ref double[] mat, int matOffset, int lmat)
  {
    // Updates only the triangle of A chosen by type; the other triangle is never touched.
    int ierr;
    int ix, iy, col;
    int kx = 0;
    int ky = 0;
    int jx = 0;
    int jy = 0;
    int j = 0;
    int i = 0;
    double t1 = 0.0;
    double x = 0.0;

    int xBase = -1 + xOffset;
    int yBase = -1 + yOffset;
    int matBase = -1 - lmat + matOffset;

    // Only the first character counts. An empty type makes Substring throw.
    type = type.Substring(0, 1);
    ierr = 0;
    // ierr is the position of the bad argument, counting type, size1, alpha, x, incx, y, incy, A,
    // lmat: 1, 2, 5, 7, 9.
    if (!(this.meshData.SameLetter(type, ResourceStrings.Lookup(1472301065)) || this.meshData.SameLetter(type, ResourceStrings.Lookup(1472301057))))
    {
      ierr = 1;
    }
    else if (size1 < 0)
    {
      ierr = 2;
    }
    else if (incx == 0)
    {
      ierr = 5;
    }
    else if (incy == 0)
    {
      ierr = 7;
    }
    else if (lmat < Math.Max(1, size1))
    {
      ierr = 9;
    }
    if (ierr != 0)
    {
      this.logger.Report(ResourceStrings.Lookup(1472299039), ierr);
      return;
    }
    // The quick return comes after validation, so bad arguments are still reported when size1 is 0
    // or alpha is 0.
    if (size1 == 0 || alpha == 0d)
    {
      return;
    }
    //!***************************************************************
    //!**** BEGIN EXECUTION
    //!***************************************************************
    if (!(incx == 1 && incy == 1))
    {
      if (incx > 0)
      {
        kx = 1;
      }
      else
      {
        // A negative increment starts from the far end. For example size1 = 4 and incx = -2 give
        // kx = 7, so x(1) is read at index 7.
        kx = 1 - (size1 - 1) * incx;
      }
      if (incy > 0)
      {
        ky = 1;
      }
      else
      {
        ky = 1 - (size1 - 1) * incy;
      }
      jx = kx;
      jy = ky;
    }
    // The upper branch returns; everything after it handles the lower triangle.
    if (this.meshData.SameLetter(type, ResourceStrings.Lookup(1472301065)))
    {
      if (incx == 1 && incy == 1)
      {
        //***************************************************************
        //**** UPPER TRIANGLE - UNIT INCREMENTS
        //***************************************************************
        for (j = 1; j <= size1; j++)
        {
          // A column whose x(j) and y(j) are both zero adds nothing, so it is skipped.
          if (xvet[j + xBase] != 0d || yvet[j + yBase] != 0d)
          {
            x = alpha * yvet[j + yBase];
            t1 = alpha * xvet[j + xBase];
            // mat[i + col] is element (i,j).
            col = j * lmat + matBase;
            for (i = 1; i <= j; i++)
            {
              mat[i + col] += xvet[i + xBase] * x + yvet[i + yBase] * t1;
            }
          }
        }
      }
      else
      {
        //***************************************************************
        //**** UPPER TRIANGLE - GENERAL INCREMENTS
        //***************************************************************
        for (j = 1; j <= size1; j++)
        {
          if (xvet[jx + xBase] != 0d || yvet[jy + yBase] != 0d)
          {
            x = alpha * yvet[jy + yBase];
            t1 = alpha * xvet[jx + xBase];
            // Upper rows run 1..j, so each column restarts at kx; the lower loops start at jx,
            // which is row j.
            ix = kx;
            iy = ky;
            col = j * lmat + matBase;
            for (i = 1; i <= j; i++)
            {
              mat[i + col] += xvet[ix + xBase] * x + yvet[iy + yBase] * t1;
              ix += incx;
              iy += incy;
            }
          }
          jx += incx;
          jy += incy;
        }
      }
      return;
    }
    //***************************************************************
    //**** LOWER TRIANGLE - UNIT INCREMENTS
    //***************************************************************
    if (incx == 1 && incy == 1)
    {
      for (j = 1; j <= size1; j++)
      {
        if (xvet[j + xBase] != 0d || yvet[j + yBase] != 0d)
        {
          x = alpha * yvet[j + yBase];
          t1 = alpha * xvet[j + xBase];
          col = j * lmat + matBase;
          for (i = j; i <= size1; i++)
          {
            mat[i + col] += xvet[i + xBase] * x + yvet[i + yBase] * t1;
          }
        }
      }
      return;
    }
    //***************************************************************
    //**** LOWER TRIANGLE - GENERAL INCREMENTS
    //***************************************************************
    for (j = 1; j <= size1; j++)
    {
      if (xvet[jx + xBase] != 0d || yvet[jy + yBase] != 0d)
      {
        x = alpha * yvet[jy + yBase];
        t1 = alpha * xvet[jx + xBase];
        ix = jx;
        iy = jy;
        col = j * lmat + matBase;
        for (i = j; i <= size1; i++)
        {
          mat[i + col] += xvet[ix + xBase] * x + yvet[iy + yBase] * t1;
          ix += incx;
          iy += incy;
        }
      }
      jx += incx;
      jy += incy;
    }
  }
} // end of OutputBuffer
