namespace PodosatControls
{
    /// <summary>Options of the licence that the settings pages check through Tools.OptionAvailable.</summary>
    public enum Options
    {
        AGENDA = 1,
        SHOEMODEL = 2,
        EVENTTYPE = 3
    }
}
