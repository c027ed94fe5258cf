/// <summary>
/// Dense linear-algebra helpers for growing a matrix by one column and for multiply-accumulate
/// kernels of the form y += alpha times a matrix-vector product. The public entry points are thin
/// wrappers that funnel into three loops: a row loop for matrix_fixed, and a column loop or a
/// segment loop for dense2D. The wrappers return before any work when alpha is zero.
/// ApplySkewUpdate separately adds the cross-product matrix of a 3-vector to a 3x3 block.
/// </summary>
internal static class HouseholderOps {
    /// <summary>
    /// Appends column as a new last column. Its length must equal the current row count unless the
    /// matrix is empty. An empty column returns true and changes nothing. A length mismatch or a
    /// failed resize returns false.
    /// </summary>
    public static bool AppendColumn(double[] column, devDept.Meshing.dense2D matrix) {
        uint rowCount = (uint)column.Length;
        uint colCount = matrix.cols();
        bool ok = matrix.empty() || column.Length == matrix.rows();
        if (ok && rowCount > 0u) {
            // When the column capacity is used up, the capacity doubles with a floor of 4 (0 → 4,
            // 4 → 8, 8 → 16), so repeated appends reserve only occasionally.
            if (colCount == matrix.cols_capacity()) {
                matrix.reserve(rowCount, System.Math.Max(System.Convert.ToUInt32(4), 2u * colCount), 1u);
            }
            ok = matrix.resize(rowCount, colCount + 1u);
            if (ok) {
                // data_col gives the flat start index of the new column, which is the copy target
                // for its rowCount values.
                uint start = matrix.data_col(colCount);
                VectorKernels.copy_n(0u, column, start, matrix, rowCount);
            }
        }
        return ok;
    }
    /// <summary>
    /// Same as AppendColumn, for the uint matrix type.
    /// </summary>
    public static bool AppendColumnUint(uint[] column, devDept.Meshing.dense2D_uint matrix) {
        uint rowCount = (uint)column.Length;
        uint colCount = matrix.cols();
        bool ok = matrix.empty() || column.Length == matrix.rows();
        if (ok && rowCount > 0u) {
            if (colCount == matrix.cols_capacity()) {
                matrix.reserve(rowCount, System.Math.Max(System.Convert.ToUInt32(4), 2u * colCount), 1u);
            }
            ok = matrix.resize(rowCount, colCount + 1u);
            if (ok) {
                uint start = matrix.data_col(colCount);
                VectorKernels.copy_n(0u, column, start, matrix, rowCount);
            }
        }
        return ok;
    }
    /// <summary>
    /// Row form: y[row] += alpha · Σ_col M(row,col)·x[col], so x needs cols entries and y needs
    /// rows entries.
    /// </summary>
    public static void MultiplyAccumulateFixed(double alpha, devDept.Meshing.matrix_fixed matrix, double[] x, double[] y) {
        uint outIndex, row, col;
        double sum;
        uint inIndex;
        uint rows = matrix.rows();
        uint cols = matrix.cols();
        outIndex = 0u;
        row = 0u;
        while (row < rows) {
            sum = 0d;
            inIndex = 0u;
            col = 0u;
            while (col < cols) {
                double value = x[inIndex];
                sum += matrix.functorMethod(row, col) * value;
                col++;
                inIndex++;
            }
            y[outIndex] = y[outIndex] + alpha * sum;
            row++;
            outIndex++;
        }
    }
    public static void AccumulateFixedProduct(double alpha, devDept.Meshing.matrix_fixed matrix, double[] x, double[] y, int mode) {
        MultiplyAccumulateFixedChecked(alpha, matrix, x, y, mode);
    }
    public static void MultiplyAccumulateFixedChecked(double alpha, devDept.Meshing.matrix_fixed matrix, double[] x, double[] y, int mode) {
        // A zero alpha returns before x or y is read, so y stays exactly as it was even if x holds
        // NaN or infinity.
        if (alpha == 0d) {
            return;
        }
        MultiplyAccumulateFixed(alpha, matrix, x, y);
    }
    public static void MultiplyAccumulateDense(double alpha, devDept.Meshing.dense2D matrix, uint xStart, double[] x, uint yStart, devDept.Meshing.dense1D y, int mode) {
        MultiplyAccumulateBlocked(alpha, matrix, xStart, x, yStart, y, mode);
    }
    public static void MultiplyAccumulateDenseChecked(double alpha, devDept.Meshing.dense2D matrix, uint xStart, double[] x, uint yStart, devDept.Meshing.dense1D y, int mode) {
        MultiplyAccumulateDense(alpha, matrix, xStart, x, yStart, y, mode);
    }
    public static void AddScaledProduct(double alpha, devDept.Meshing.dense2D matrix, double[] x, devDept.Meshing.dense1D y, int mode) {
        if (alpha == 0d) {
            return;
        }
        // Matrices with at most 12 entries use the direct column loop; larger ones go through the
        // segment loop.
        if (matrix.entries() <= 12u) {
            MultiplyAccumulateColumns(alpha, matrix, 0u, x, y.begin(), y);
            return;
        }
        MultiplyAccumulateDenseChecked(alpha, matrix, 0u, x, y.begin(), y, mode);
    }
    public static void MultiplyAccumulateBlocked(double alpha, devDept.Meshing.dense2D matrix, uint xStart, double[] x, uint yStart, devDept.Meshing.dense1D y, int mode) {
        MultiplyAccumulateSegments(alpha, matrix, xStart, x, yStart, y, mode);
    }
    /// <summary>
    /// Column form: each column's dot product with x (starting at xStart) is scaled by alpha and
    /// added to y at yIndex + col, giving y += alpha·Mᵀ·x. Example: M = [[1,2],[3,4]], x = (1,1)
    /// and alpha 1 add 4 and 6.
    /// </summary>
    public static void MultiplyAccumulateColumns(double alpha, devDept.Meshing.dense2D matrix, uint xStart, double[] x, uint yIndex, devDept.Meshing.dense1D y) {
        uint col, row;
        double sum;
        uint xIndex;
        uint rows = matrix.rows();
        uint cols = matrix.cols();
        col = 0u;
        while (col < cols) {
            sum = 0d;
            xIndex = xStart;
            row = 0u;
            while (row < rows) {
                double entry = matrix.functorMethod(row, col);
                sum += entry * x[xIndex];
                row++;
                xIndex++;
            }
            y.insert(yIndex, y.getAt(yIndex) + alpha * sum);
            col++;
            yIndex++;
        }
    }
    public static void MultiplyDense(devDept.Meshing.dense2D matrix, double[] x, devDept.Meshing.dense1D y, int mode) {
        AddScaledProduct(1d, matrix, x, y, mode);
    }
    public static void MultiplyFixed(devDept.Meshing.matrix_fixed matrix, double[] x, double[] y, int mode) {
        MultiplyAccumulateFixedChecked(1d, matrix, x, y, mode);
    }
    public static void AccumulateFixedScaled(double alpha, devDept.Meshing.matrix_fixed matrix, double[] x, double[] y, int mode) {
        AccumulateFixedProduct(alpha, matrix, x, y, mode);
    }
    /// <summary>
    /// Adds the skew-symmetric matrix of v = (vx,vy,vz) to the six off-diagonal entries, so M·u
    /// afterwards equals the old M·u plus v × u. The diagonal is untouched, and both the matrix and
    /// the vector need at least three components.
    /// </summary>
    public static void ApplySkewUpdate(double[] vector, devDept.Meshing.matrix_fixed matrix) {
        double vz, vy, vx;
        double entry01 = matrix.functorMethod(0u, 1u);
        vz = vector[2];
        matrix.insertAt(0u, 1u, entry01 - vz);
        double entry10 = matrix.functorMethod(1u, 0u);
        matrix.insertAt(1u, 0u, entry10 + vz);
        double entry02 = matrix.functorMethod(0u, 2u);
        vy = vector[1];
        matrix.insertAt(0u, 2u, entry02 + vy);
        double entry20 = matrix.functorMethod(2u, 0u);
        matrix.insertAt(2u, 0u, entry20 - vy);
        double entry12 = matrix.functorMethod(1u, 2u);
        vx = vector[0];
        matrix.insertAt(1u, 2u, entry12 - vx);
        double entry21 = matrix.functorMethod(2u, 1u);
        matrix.insertAt(2u, 1u, entry21 + vx);
    }
    /// <summary>
    /// Each segment is reached by advancing seg_begin by its number. Its elements are dotted with x
    /// starting at xStart plus the segment's index_begin, and alpha times that dot is added to y at
    /// yStart plus the segment's index.
    /// </summary>
    public static void MultiplyAccumulateSegments(double alpha, devDept.Meshing.dense2D matrix, uint xStart, double[] x, uint yStart, devDept.Meshing.dense1D y, int mode) {
        uint segmentCount = matrix.segments();
        {
            devDept.Meshing.dense2D.segment_type segment;
            int index = 0;
            for (; index < (int)segmentCount; index++) {
                segment = matrix.seg_begin();
                segment.PlusAssign((uint)index);
                uint segmentIndex = segment.index();
                uint segmentStart = segment.index_begin();
                uint segmentSize = segment.size();
                double dot = VectorKernels.DotRange(segment.begin(), segment, xStart + segmentStart, x, segmentSize);
                y.insert(yStart + segmentIndex, y.getAt(yStart + segmentIndex) + alpha * dot);
            }
        }
    }
}
