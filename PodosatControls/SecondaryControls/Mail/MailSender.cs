/*
 * Mail editor hosted inside another element rather than in a window: the address comes from the
 * patient (none for a null patient), the text is passed in, and no file is attached. Send checks
 * the address, calls the three-argument MailHelper.Send and then detaches the editor from its
 * host. Fermer detaches it without sending, and a send failure is logged while the editor stays.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls.Helpers;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Mail
{
    /// <summary>
    /// A mail to the patient, written beside the patient's file: recipient (the patient's address), subject
    /// and text. Sent through the mail server of the program's .config (SmtpServer, SmtpPort, SmtpUser,
    /// SmtpPassword, MailFrom); sending or closing takes the editor off its panel.
    /// </summary>
    public class MailSender : UserControl
    {
        private readonly TextBox txtTo = new TextBox { Name = "txtTo", Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox txtSubject = new TextBox { Name = "txtSubject", Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox txtBody = new TextBox { Name = "txtBody", MinHeight = 200, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 5) };

        public MailSender(VPatient patient, string body)
        {
            txtTo.Text = patient?.Pati_MailAddress;
            txtBody.Text = body;
            Button btnSend = new Button { Name = "btnSend", Content = "Envoyer", MinWidth = 80, Margin = new Thickness(0, 0, 5, 0) };
            Button btnClose = new Button { Name = "btnClose", Content = "Fermer", MinWidth = 80 };
            btnSend.Click += BtnSend_Click;
            btnClose.Click += (s, e) => Close();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnSend);
            buttons.Children.Add(btnClose);
            StackPanel root = new StackPanel { Name = "Layoutroot", Margin = new Thickness(10) };
            root.Children.Add(new TextBlock { Name = "tbTo", Text = "À" });
            root.Children.Add(txtTo);
            root.Children.Add(new TextBlock { Name = "tbSubject", Text = "Objet" });
            root.Children.Add(txtSubject);
            root.Children.Add(txtBody);
            root.Children.Add(buttons);
            Content = root;
            MultiLanguageHelper.InitialiseUserInterface(root, "MailSender");
        }

        /// <summary>
        /// Detaches this control from whatever holds it: a Panel loses it as a child, and a
        /// Decorator such as a Border or a ContentControl has its single slot cleared. Under any
        /// other parent, or with none, nothing happens.
        /// </summary>
        private void Close()
        {
            if (Parent is Panel panel) panel.Children.Remove(this);
            else if (Parent is Decorator decorator) decorator.Child = null;
            else if (Parent is ContentControl host) host.Content = null;
        }

        private void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            // A whitespace-only address stops the send and marks the box with the active border
            // brush.
            if (string.IsNullOrWhiteSpace(txtTo.Text))
            {
                txtTo.BorderBrush = Tools.BorderActiveBrush;
                return;
            }
            try
            {
                MailHelper.Send(txtTo.Text, txtSubject.Text, txtBody.Text);
                // Close runs only after Send returns, so an exception skips it and the typed mail
                // stays on screen.
                Close();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "MailSender");
            }
        }
    }
}
