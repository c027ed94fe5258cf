namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>Modules of the licence that screens check through OptionAvailable.</summary>
        public enum ModuleNumber
        {
            GestionListes
        }

        /// <summary>The format of an amount of money.</summary>
        public static string MoneyFormat = "{0:0.00} €";
    }
}
