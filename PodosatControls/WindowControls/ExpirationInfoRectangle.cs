using System.Windows.Controls;

namespace PodosatControls.WindowControls
{
    /// <summary>The notice of a feature that the licence held does not include (the version's message).</summary>
    public class ExpirationInfoRectangle : Border
    {
        public ExpirationInfoRectangle()
        {
            Padding = new System.Windows.Thickness(10);
            BorderThickness = new System.Windows.Thickness(1);
            BorderBrush = Tools.BorderInactiveBrush;
            Child = new TextBlock { Text = Tools.VersionMessage, TextWrapping = System.Windows.TextWrapping.Wrap, MaxWidth = 300 };
        }
    }
}
