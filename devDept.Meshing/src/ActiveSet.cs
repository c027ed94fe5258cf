/// <summary>
/// Base index filter: IsIndexAllowed returns true for every index unless a derived class overrides
/// it.
/// </summary>
internal class ActiveSet
{
    public ActiveSet()
    {
    }
    public virtual bool IsIndexAllowed(uint index)
    {
        return true;
    }
}
