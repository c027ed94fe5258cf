internal class ElementNode
{
    protected uint[] indices;

    public ElementNode()
    {
    }

    /// <summary>
    /// Returns the stored array itself. It stays null unless a derived class assigns it.
    /// </summary>
    public uint[] GetIndices()
    {
        return indices;
    }

    /// <summary>Number of boundaries (nodes of an edge, sides of a triangle, faces of a tetrahedron).</summary>
    public uint GetEdgeCount()
    {
        return (uint)indices.Length;
    }

    /// <summary>Shape quality of the element on the given points; 0 for a plain node list.</summary>
    public virtual double ComputeAngle(devDept.Meshing.dense2D points)
    {
        return 0.0;
    }
}
