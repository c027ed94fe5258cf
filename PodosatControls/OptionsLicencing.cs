namespace PodosatControls
{
    /// <summary>Options of the licence that the workshop checks through Tools.OptionAvailable (28: production by the manufacturer).</summary>
    public enum OptionsLicencing
    {
        Classic_Insole_Option = 24,
        MonoBlock_Option = 25,
        Shell_Option = 26,
        Thermo_Option = 27,
        Torravex_Option = 28
    }
}
