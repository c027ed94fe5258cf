// Stand-in for TX Text Control's TXTextControl.WPF.RibbonPermissionsTab: a ribbon tab listing the users known to the document.
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace TXTextControl.WPF
{
    public class RibbonPermissionsTab : RibbonTab
    {
        private readonly RibbonComboBox users = new RibbonComboBox();
        private string[] registeredUserNames = new string[0];

        public RibbonPermissionsTab()
        {
            RibbonGroup group = new RibbonGroup();
            group.Items.Add(users);
            Items.Add(group);
        }

        public string[] RegisteredUserNames
        {
            get { return registeredUserNames; }
            set
            {
                registeredUserNames = value ?? new string[0];
                RibbonGallery gallery = new RibbonGallery();
                RibbonGalleryCategory category = new RibbonGalleryCategory { ItemsSource = registeredUserNames };
                gallery.Items.Add(category);
                users.Items.Clear();
                users.Items.Add(gallery);
            }
        }
    }
}
