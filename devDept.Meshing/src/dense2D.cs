// Own code written for the missing container type dense2D: a column-major matrix of double that is
// also used as the flat dense1D of its entries.
namespace devDept.Meshing
{
    public class dense2D : dense1D
    {
        public dense2D() { }
        public dense2D(uint rows, uint cols) { ResizeMatrix(rows, cols, default(double)); }
        public dense2D(uint rows, uint cols, double fill) { ResizeMatrix(rows, cols, fill); }
        public dense2D(dense2D source) { CopyStorage(source); }

        public uint rows() => Rows();
        public uint cols() => Cols();
        public uint ld() => Rows();
        public uint cols_capacity() => ColsCapacity();
        public uint data_col(uint j) => j * Rows();
        public double functorMethod(uint i, uint j) => items[start + i + j * Rows()];
        public void insertAt(uint i, uint j, double value) => items[start + i + j * Rows()] = value;
        public double this[uint i, uint j] { get => items[start + i + j * Rows()]; set => items[start + i + j * Rows()] = value; }
        public segment_type seg(uint j) => new segment_type(this, j * Rows(), Rows());
        public segment_type seg_begin() => seg(0);
        public segment_type seg_end() => seg(Cols());
        public uint segments() => Cols();
        public uint entries() => size();
        public bool has_contiguous_storage() => true;

        public bool resize(uint rows, uint cols) => ResizeMatrix(rows, cols, default(double));
        public bool resize(uint rows, uint cols, double fill) => ResizeMatrix(rows, cols, fill);
        public bool reserve(uint rows, uint cols, uint keep) => ReserveMatrix(rows, cols);

        /// <summary>Appends cols columns taken from values.</summary>
        public bool __push_back(double[] values, uint cols) => PushColumns(values, 0, cols);

        /// <summary>Appends the columns of source, which must have as many rows.</summary>
        public bool push_back(dense2D source) => PushColumns(source);

        public dense1D as_vector() { var v = new dense1D(); v.copy(this); return v; }

        public void shallow_copy(dense2D source) => ShareStorage(source);

        /// <summary>
        /// Returns the block of rowCount rows and colCount columns at (row, col): a view that shares
        /// this storage when it spans whole columns, otherwise a copy.
        /// </summary>
        public dense2D sub_matrix(uint row, uint col, uint rowCount, uint colCount)
        {
            var m = new dense2D();
            if (row == 0 && rowCount == Rows())
            {
                MakeView(m, col * Rows(), rowCount * colCount, rowCount);
                return m;
            }
            m.resize(rowCount, colCount);
            for (uint j = 0; j < colCount; j++)
                for (uint i = 0; i < rowCount; i++)
                    m.items[i + j * rowCount] = items[start + row + i + (col + j) * Rows()];
            return m;
        }

        /// <summary>A view of one column: its entries from an offset of the matrix.</summary>
        public sealed class segment_type
        {
            public dense2D matrix;
            public uint offset;
            public uint length;

            public segment_type() { }
            public segment_type(dense2D matrix, uint offset, uint length) { this.matrix = matrix; this.offset = offset; this.length = length; }

            public uint begin() => offset;
            public uint end() => offset + length;
            public uint size() => length;
            public double this[uint i] { get => matrix.items[matrix.start + offset + i]; set => matrix.items[matrix.start + offset + i] = value; }
            public double this[int i] { get => matrix.items[matrix.start + offset + i]; set => matrix.items[matrix.start + offset + i] = value; }
            public void plusPlus() => offset += length;
            public void PlusAssign(uint n) => offset += n * length;
            public bool lessThan(segment_type other) => offset < other.offset;
            public uint index() => length == 0 ? 0 : offset / length;
            public uint index_begin() => offset;
            // The indexer counts from the segment's first entry; at_Index and insert_at take a
            // position in the whole matrix, such as begin() + k.
            public double at_Index(uint i) => matrix.items[matrix.start + i];
            public void insert_at(uint i, double value) => matrix.items[matrix.start + i] = value;
        }
    }
}
