/*
 * Collects an account number, an e-mail and a password for activation in a centred 300-pixel
 * column. It exposes them through read-only properties that read the controls when asked. OK only
 * raises Click. The handler reads the fields and can write into ErrorMessage, which shows in red
 * under the button.
 */
using System.Windows;
using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>The workshop's activation panel: the client account number, e-mail and password; OK raises Click.</summary>
    public class WorkshopActivator : UserControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        private readonly TextBox txtAccount = new TextBox();
        private readonly TextBox txtEmail = new TextBox();
        private readonly PasswordBox txtPassword = new PasswordBox();
        private readonly TextBlock tbError = new TextBlock { Foreground = System.Windows.Media.Brushes.Red };

        public string AccountNumber => txtAccount.Text;
        public string Email => txtEmail.Text;
        /// <summary>
        /// Read from the PasswordBox on each access. No field of this class keeps a copy of the
        /// text.
        /// </summary>
        public string Password => txtPassword.Password;
        public string ErrorMessage { get => tbError.Text; set => tbError.Text = value; }

        public WorkshopActivator()
        {
            Button btnOK = new Button { Content = "OK", Margin = new Thickness(0, 5, 0, 0) };
            // The sender passed to Click is this control, not the button, so handlers can cast it
            // to WorkshopActivator.
            btnOK.Click += (s, e) => Click?.Invoke(this);
            StackPanel panel = new StackPanel { Width = 300, VerticalAlignment = VerticalAlignment.Center };
            // The array order is the display order: each label sits above its input, and the error
            // line ends the column.
            foreach (UIElement element in new UIElement[] { new TextBlock { Text = "N° de compte" }, txtAccount, new TextBlock { Text = "E-mail" }, txtEmail, new TextBlock { Text = "Mot de passe" }, txtPassword, btnOK, tbError })
                panel.Children.Add(element);
            Background = System.Windows.Media.Brushes.White;
            Content = panel;
        }
    }
}
