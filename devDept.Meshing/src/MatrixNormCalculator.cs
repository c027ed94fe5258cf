/// <summary>
/// Computes one of four norms over the part of a dense column-major matrix that uplo selects,
/// either the trapezoid on and above the diagonal or the one on and below it. The norm, triangle
/// and unit-diagonal choices each come from the first letter of a string. The branches give the
/// largest absolute entry, the largest column sum of absolute values, the largest row sum (built up
/// in work), or scale * sqrt(sum) from a pair carried column by column through
/// ModelBuilder.AccumulateSquares. With a unit diagonal, the diagonal entries are never read and
/// count as 1.
/// </summary>
internal sealed class MatrixNormCalculator {
    private ModelBuilder builder;
    private MeshData meshData;
    public MatrixNormCalculator(ModelBuilder builder, MeshData meshData) {
        this.builder = builder;
        this.meshData = meshData;
    }
    public MatrixNormCalculator() {
        ModelBuilder modelBuilder = new ModelBuilder();
        MeshData data = new MeshData();
        builder = modelBuilder;
        meshData = data;
    }
    /// <summary>
    /// Returns 0 when rowCount or columnCount is 0, and also when norm matches none of the tested
    /// letters. Each string is cut to its first character, and an empty string makes Substring
    /// throw.
    /// </summary>
    public double ComputeMatrixNorm(string norm, string uplo, string diag, int rowCount, int columnCount, double[] a, int aOffset, int lda, ref double[] work, int workOffset) {
        int row, col;
        double value, sum;
        int aBase, workBase;
        double scale;
        bool unitDiagonal = false;
        row = 0;
        col = 0;
        scale = 0d;
        sum = 0d;
        value = 0d;
        // aBase lets the loops use 1-based (row, col), so a[row + col * lda + aBase] is a[aOffset
        // + (row - 1) + (col - 1) * lda]. Example: aOffset 0, lda 5, row 2, col 3 gives 2 + 15 - 6
        // = 11.
        aBase = -1 - lda + aOffset;
        workBase = -1 + workOffset;
        norm = norm.Substring(0, 1);
        uplo = uplo.Substring(0, 1);
        diag = diag.Substring(0, 1);
        if (System.Math.Min(rowCount, columnCount) == 0) {
            value = 0d;
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301124))) {
            // With a unit diagonal, value starts at 1 for the implied ones, and only off-diagonal
            // rows are scanned: 1 to col - 1 when uplo matches, col + 1 to rowCount otherwise.
            if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                value = 1d;
                if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                    for (col = 1; col <= columnCount; col++) {
                        // Min(rowCount, col - 1) keeps the scan inside the matrix when columnCount
                        // exceeds rowCount.
                        for (row = 1; row <= System.Math.Min(rowCount, col - 1); row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                } else {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = col + 1; row <= rowCount; row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                }
            } else {
                value = 0d;
                if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col); row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                } else {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = col; row <= rowCount; row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                }
            }
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301233)) || norm == ResourceStrings.Lookup(1472302154)) {
            value = 0d;
            // Column sums: with a unit diagonal, each sum starts at 1 and skips the diagonal
            // entry, and value keeps the largest sum. Example: a column holding 2 and -3 above its
            // unit diagonal sums to 1 + 2 + 3 = 6.
            unitDiagonal = meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065));
            if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                for (col = 1; col <= columnCount; col++) {
                    // A column past the last row has no diagonal entry, so it takes the else
                    // branch and sums its min(rowCount, col) rows starting from 0.
                    if (unitDiagonal && col <= rowCount) {
                        sum = 1d;
                        for (row = 1; row <= col - 1; row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    } else {
                        sum = 0d;
                        for (row = 1; row <= System.Math.Min(rowCount, col); row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                    value = System.Math.Max(value, sum);
                }
            } else {
                for (col = 1; col <= columnCount; col++) {
                    if (unitDiagonal) {
                        sum = 1d;
                        for (row = col + 1; row <= rowCount; row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    } else {
                        sum = 0d;
                        for (row = col; row <= rowCount; row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                    value = System.Math.Max(value, sum);
                }
            }
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301097))) {
            if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                    // Row sums: work[workBase + row] collects row row, so work needs rowCount
                    // entries from workOffset, and their maximum is taken after the loops.
                    for (row = 1; row <= rowCount; row++) {
                        work[row + workBase] = 1d;
                    }
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col - 1); row++) {
                            work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                } else {
                    for (row = 1; row <= rowCount; row++) {
                        work[row + workBase] = 0d;
                    }
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col); row++) {
                            work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                }
            } else if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                // Only rows up to columnCount have a diagonal entry, so those start at 1 and the
                // rows after them start at 0.
                for (row = 1; row <= columnCount; row++) {
                    work[row + workBase] = 1d;
                }
                for (row = columnCount + 1; row <= rowCount; row++) {
                    work[row + workBase] = 0d;
                }
                for (col = 1; col <= columnCount; col++) {
                    for (row = col + 1; row <= rowCount; row++) {
                        work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                    }
                }
            } else {
                for (row = 1; row <= rowCount; row++) {
                    work[row + workBase] = 0d;
                }
                for (col = 1; col <= columnCount; col++) {
                    for (row = col; row <= rowCount; row++) {
                        work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                    }
                }
            }
            value = 0d;
            for (row = 1; row <= rowCount; row++) {
                value = System.Math.Max(value, work[row + workBase]);
            }
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301202)) || meshData.SameLetter(norm, ResourceStrings.Lookup(1472301226))) {
            if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                    // The pair starts at (1, min(rowCount, columnCount)), which as scale *
                    // sqrt(sum) stands for that many diagonal ones. Column 1 is skipped because it
                    // has nothing above its diagonal.
                    scale = 1d;
                    sum = System.Math.Min(rowCount, columnCount);
                    for (col = 2; col <= columnCount; col++) {
                        builder.AccumulateSquares(System.Math.Min(rowCount, col - 1), a, 1 + col * lda + aBase, 1, ref scale, ref sum);
                    }
                } else {
                    // Starting at (0, 1) makes scale * sqrt(sum) equal 0 before any column is
                    // added.
                    scale = 0d;
                    sum = 1d;
                    for (col = 1; col <= columnCount; col++) {
                        builder.AccumulateSquares(System.Math.Min(rowCount, col), a, 1 + col * lda + aBase, 1, ref scale, ref sum);
                    }
                }
            } else if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                scale = 1d;
                sum = System.Math.Min(rowCount, columnCount);
                for (col = 1; col <= columnCount; col++) {
                    // Each column passes rowCount - col entries, starting just below its diagonal.
                    // For col = rowCount the count is 0, and Min keeps the start index at the
                    // diagonal.
                    builder.AccumulateSquares(rowCount - col, a, System.Math.Min(rowCount, col + 1) + col * lda + aBase, 1, ref scale, ref sum);
                }
            } else {
                scale = 0d;
                sum = 1d;
                for (col = 1; col <= columnCount; col++) {
                    // Each column starts at its diagonal entry and passes rowCount - col + 1
                    // entries down to the last row.
                    builder.AccumulateSquares(rowCount - col + 1, a, col + col * lda + aBase, 1, ref scale, ref sum);
                }
            }
            value = scale * System.Math.Sqrt(sum);
        }
        return value;
    }
}
