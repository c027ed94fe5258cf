namespace P7DataCenter.Enums
{
    /// <summary>Options of the licence that screens check through Tools.OptionAvailable.</summary>
    public enum ConfigurationOptions
    {
        OP_ACTIVATE_STATISTICS
    }
}
