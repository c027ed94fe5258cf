/*
 * Holds a count plus three uint vectors and one double vector used as working storage. Reset and
 * ResetHard each zero the count and empty all four vectors, through clear and clear_hard
 * respectively.
 */
using devDept.Meshing;

internal sealed class MeshWorkspace
{
    public uint ElementCount;
    public dense1D_uint Indices = new dense1D_uint();

    public dense1D_uint Ranks = new dense1D_uint();

    public dense1D_uint Scratch = new dense1D_uint();

    public dense1D Values = new dense1D();



    public MeshWorkspace()
    {
    }



    public dense1D_uint GetIndices()
    {
        return Indices;
    }

    public dense1D_uint GetRanks()
    {
        return Ranks;
    }

    public dense1D GetValues()
    {
        return Values;
    }

    public void Reset()
    {
        this.ElementCount = 0U;
        Indices.clear();
        Ranks.clear();
        Scratch.clear();
        Values.clear();
    }

    public void ResetHard()
    {
        this.ElementCount = 0U;
        Indices.clear_hard();
        Ranks.clear_hard();
        Scratch.clear_hard();
        Values.clear_hard();
    }

    public void AddIndex(uint index)
    {
        // Appends to Indices only; ElementCount is not changed here.
        uint value = index;
        Indices.push_back(value);
    }

    public void CopyIndices(uint first, uint last, dense1D_uint source)
    {
        ArrayAlgorithms.AppendRangeToDense1D(first, last, source, Indices.begin(), Indices);
    }
}
