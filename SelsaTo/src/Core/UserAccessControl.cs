using System.Collections.ObjectModel;
using System.Linq;
using SelsaTo.Dialogs;
using TXTextControl.WPF;

namespace SelsaTo.Core
{
    /// <summary>The users known to the documents, and the one the editor works as (its user names).</summary>
    public class UserAccessControl
    {
        public class UserInfo
        {
            public string Name { get; set; }
        }

        private readonly TextControl textControl;

        public UserAccessControl(TextControl textControl)
        {
            this.textControl = textControl;
        }

        public ObservableCollection<UserInfo> KnownUsers { get; } = new ObservableCollection<UserInfo>();

        /// <summary>Asks which known user the document is edited as.</summary>
        public void ShowUserAccessDialog()
        {
            string name = InputDialog.Show(Resources.APP_MENU_TOOLTIP_TITLE, string.Join(", ", KnownUsers.Select(ro => ro.Name)), textControl.UserNames?.FirstOrDefault(), false);
            if (name == null) return;
            if (!KnownUsers.Any(ro => ro.Name == name)) KnownUsers.Add(new UserInfo { Name = name });
            textControl.UserNames = new[] { name };
        }

        /// <summary>Edits the list of known users, one name a line.</summary>
        public void ShowUserAdminDialog()
        {
            string names = InputDialog.Show(Resources.APP_MENU_TOOLTIP_TITLE, "", string.Join("\n", KnownUsers.Select(ro => ro.Name)), true);
            if (names == null) return;
            KnownUsers.Clear();
            foreach (string name in names.Split('\n').Select(ro => ro.Trim()).Where(ro => ro.Length > 0).Distinct())
                KnownUsers.Add(new UserInfo { Name = name });
        }
    }
}
