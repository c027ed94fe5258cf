using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Visio
{
    /// <summary>
    /// The tool bar of the Visio screen: one button a tool. A click makes its tool the active one
    /// (ActiveToolType), marks it and raises MenuClick.
    /// </summary>
    public class VisioMainMenu : UserControl
    {
        public enum ToolType
        {
            MainTool,
            RubberTool,
            LoupeTool,
            LineTool,
            RectTool,
            ColorsTool,
            FontTool
        }

        public delegate void MenuClickEventHandler(object sender);

        public event MenuClickEventHandler MenuClick;

        public ToolType ActiveToolType { get; private set; } = ToolType.MainTool;

        private readonly StackPanel menu = new StackPanel();

        public VisioMainMenu()
        {
            AddButton(ToolType.MainTool, "Stylo");
            AddButton(ToolType.RubberTool, "Gomme");
            AddButton(ToolType.LoupeTool, "Loupe");
            AddButton(ToolType.LineTool, "Ligne");
            AddButton(ToolType.RectTool, "Rect.");
            AddButton(ToolType.ColorsTool, "Couleur");
            AddButton(ToolType.FontTool, "Police");
            Content = menu;
            ShowActive();
        }

        private void AddButton(ToolType tool, string caption)
        {
            Button button = new Button { Content = caption, Tag = tool, Height = 50, Margin = new Thickness(2), FontSize = 10 };
            button.Click += (s, e) =>
            {
                ActiveToolType = tool;
                ShowActive();
                MenuClick?.Invoke(this);
            };
            menu.Children.Add(button);
        }

        private void ShowActive()
        {
            foreach (Button button in menu.Children)
            {
                button.Background = (ToolType)button.Tag == ActiveToolType ? Tools.BorderActiveBrush : Brushes.Transparent;
            }
        }
    }
}
