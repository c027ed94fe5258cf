/*
 * Compare returns true when i's entry in Values is larger than j's, or the entries are equal and i
 * > j.
 */
using devDept.Meshing;

internal sealed class IndexComparer
{
  public readonly dense1D_uint Values;

  public IndexComparer(dense1D_uint prt_)
  {
    Values = prt_;
  }

  public bool Compare(uint i, uint j)

  {
    return (Values.getAt(i) > Values.getAt(j)) || ((Values.getAt(i) == Values.getAt(j)) && (i > j));
  }
  
}
