// Own code written for the missing container type matrix_fixed_uint: a small column-major
// matrix of uint whose size is set when it is made.
namespace devDept.Meshing
{
    public class matrix_fixed_uint : dense2D_uint
    {
        public matrix_fixed_uint(uint rows, uint cols) : base(rows, cols) { }
        public matrix_fixed_uint(uint fill, uint rows, uint cols) : base(rows, cols, fill) { }
    }
}
