using System.Windows.Controls;
using MenuItem = PodosatControls.SecondaryControls.Examinations.MenuItem;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>
    /// The left menu of the patient's file in a consultation: general information, anamnesis, other
    /// information, medical team, documents. A click makes the entry the active one and raises MenuClick with it.
    /// </summary>
    public class AnamnezLeftMenu : UserControl
    {
        public delegate void MenuClickHandler(object sender);

        public event MenuClickHandler MenuClick;

        private readonly StackPanel spItems = new StackPanel { Name = "spItems" };

        public AnamnezLeftMenu()
        {
            foreach (string name in new[] { "btnInfo", "btnAnamnez", "btnDivers", "btnMedicalTeam", "btnDocuments" })
            {
                MenuItem item = new MenuItem { Name = name, Content = name.Substring(3) };
                item.Click += Item_Click;
                spItems.Children.Add(item);
            }
            ((MenuItem)spItems.Children[0]).On = true;
            Content = spItems;
            Loaded += (s, e) => MultiLanguageHelper.InitialiseUserInterface(spItems, "AnamnezLeftMenu");
        }

        private void Item_Click(object sender)
        {
            foreach (MenuItem item in spItems.Children)
            {
                item.On = item == sender;
            }
            MenuClick?.Invoke(sender);
        }
    }
}
