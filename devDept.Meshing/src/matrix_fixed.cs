// Own code written for the missing container type matrix_fixed: a small column-major matrix of
// doubles whose size is set when it is made (a Jacobian, a set of candidate points).
namespace devDept.Meshing
{
    public class matrix_fixed : dense2D
    {
        public matrix_fixed(uint rows, uint cols) : base(rows, cols) { }
        public matrix_fixed(double fill, uint rows, uint cols) : base(rows, cols, fill) { }

        public double[] dat => items;

        public new segment_type seg(uint j) => new segment_type(this, j * rows(), rows());

        /// <summary>A view of one column: its entries from an offset of the matrix.</summary>
        public new sealed class segment_type
        {
            public matrix_fixed matrix;
            public uint offset;
            public uint length;

            public segment_type() { }
            public segment_type(matrix_fixed matrix, uint offset, uint length) { this.matrix = matrix; this.offset = offset; this.length = length; }

            public uint begin() => offset;
            public uint end() => offset + length;
            public uint size() => length;
            public double this[uint i] { get => matrix.items[matrix.start + offset + i]; set => matrix.items[matrix.start + offset + i] = value; }
            public double this[int i] { get => matrix.items[matrix.start + offset + i]; set => matrix.items[matrix.start + offset + i] = value; }
            public void plusPlus() => offset += length;
            // The indexer counts from the segment's first entry; at_Index and insert_at take a
            // position in the whole matrix, such as begin() + k.
            public double at_Index(uint i) => matrix.items[matrix.start + i];
            public void insert_at(uint i, double value) => matrix.items[matrix.start + i] = value;
        }
    }
}
