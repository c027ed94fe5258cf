namespace PodosatAtelier
{
    /// <summary>The indexes of the workshop menu's entries (MainMenu), as MainControl.Navigate takes them.</summary>
    public static class ToolBarOption
    {
        /// <summary>The patient's orthesis list (btnOrthesisHistory).</summary>
        public const int List = 0;
    }
}
