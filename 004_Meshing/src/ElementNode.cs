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
}
