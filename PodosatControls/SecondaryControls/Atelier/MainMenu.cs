using System.Linq;
using System.Windows.Controls;
using MenuItem = PodosatControls.SecondaryControls.Examinations.MenuItem;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// The workshop's left menu: the patient's orthesis list (btnOrthesisHistory) and a new pair (btnEquipement).
    /// A click (or ClickButton) marks the entry and raises MenuClick with it.
    /// </summary>
    public class MainMenu : UserControl
    {
        public delegate void MenuClickHandler(object sender);

        public event MenuClickHandler MenuClick;

        private readonly StackPanel panel = new StackPanel();

        public MainMenu()
        {
            AddItem("btnOrthesisHistory", "orthesis-history");
            AddItem("btnEquipement", "new-pair");
            Content = panel;
        }

        private void AddItem(string name, string captionCode)
        {
            MenuItem item = new MenuItem { Name = name, Content = MultiLanguageHelper.GetCaption(Tools.CaptionList, "workshop-menu", captionCode) };
            item.Click += sender => Activate((MenuItem)sender);
            panel.Children.Add(item);
        }

        private void Activate(MenuItem item)
        {
            foreach (MenuItem other in panel.Children.OfType<MenuItem>())
                other.On = other == item;
            MenuClick?.Invoke(item);
        }

        /// <summary>Clicks the entry of the name, as the user would.</summary>
        public void ClickButton(string name)
        {
            MenuItem item = panel.Children.OfType<MenuItem>().FirstOrDefault(ro => ro.Name == name);
            if (item != null) Activate(item);
        }

        public MenuItem GetMenuItemByIndex(int index)
        {
            return (MenuItem)panel.Children[index];
        }
    }
}
