using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using MenuItem = PodosatControls.SecondaryControls.Examinations.MenuItem;

namespace PodosatControls.SecondaryControls.Pedicury
{
    /// <summary>
    /// The left menu of the pedicure module: its one entry, btnPedicury (labels lblPedicurieMenu); a click marks it
    /// active and raises MenuClick with the entry (a MenuItem) as sender.
    /// </summary>
    public class PedicuryMainMenu : UserControl
    {
        public delegate void MenuClickEventHandler(object sender);

        public event MenuClickEventHandler MenuClick;

        private readonly StackPanel panel = new StackPanel();

        public PedicuryMainMenu()
        {
            MenuItem item = new MenuItem { Name = "btnPedicury", Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lblPedicurieMenu") ?? "Pédicurie" };
            item.Click += Item_Click;
            panel.Children.Add(item);
            Content = panel;
        }

        /// <summary>Marks the entry of that name as made (its caption in italics).</summary>
        public void SemiActivateButton(string name)
        {
            foreach (MenuItem item in panel.Children)
            {
                if (item.Name == name) item.FontStyle = FontStyles.Italic;
            }
        }

        private void Item_Click(object sender)
        {
            foreach (MenuItem item in panel.Children) item.On = item == sender;
            MenuClick?.Invoke(sender);
        }
    }
}
