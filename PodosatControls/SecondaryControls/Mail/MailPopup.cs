/*
 * Mail window for one file: the constructor builds the form in code, with the subject preset to
 * the file's name, and the send button passes the typed fields and the attachment path to
 * MailHelper.Send. A successful send sets DialogResult to true and cancel sets it to false. A
 * failure is logged and the window stays open for another try.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PodosatControls.Helpers;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Mail
{
    /// <summary>
    /// Sends a file by mail: the user gives the address, subject and text. The mail server is named by the
    /// settings SmtpServer, SmtpPort, SmtpUser, SmtpPassword and MailFrom of the program's .config (appSettings).
    /// </summary>
    public class MailPopup : Window
    {
        /// <summary>
        /// Full path of the file to attach; only its file name is shown, and it is used as the
        /// default subject.
        /// </summary>
        private readonly string attachmentPath;
        private readonly TextBox txtTo = new TextBox { Name = "txtTo", Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox txtSubject = new TextBox { Name = "txtSubject", Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox txtBody = new TextBox { Name = "txtBody", Height = 150, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 5) };

        public MailPopup(string attachmentPath)
        {
            this.attachmentPath = attachmentPath;
            Title = Tools.ProductName;
            Width = 450;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Path.GetFileName keeps the part after the last separator, so C:\docs\report.pdf
            // gives report.pdf as the subject.
            txtSubject.Text = Path.GetFileName(attachmentPath);

            Button btnSend = new Button { Name = "btnSend", Content = "Envoyer", MinWidth = 80, Margin = new Thickness(0, 0, 5, 0) };
            Button btnCancel = new Button { Name = "btnCancel", Content = "Annuler", MinWidth = 80 };
            btnSend.Click += BtnSend_Click;
            btnCancel.Click += (s, e) => DialogResult = false;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnSend);
            buttons.Children.Add(btnCancel);

            StackPanel root = new StackPanel { Name = "Layoutroot", Margin = new Thickness(10) };
            root.Children.Add(new TextBlock { Name = "tbTo", Text = "À" });
            root.Children.Add(txtTo);
            root.Children.Add(new TextBlock { Name = "tbSubject", Text = "Objet" });
            root.Children.Add(txtSubject);
            root.Children.Add(txtBody);
            root.Children.Add(new TextBlock { Text = Path.GetFileName(attachmentPath), FontStyle = FontStyles.Italic, Margin = new Thickness(0, 0, 0, 5) });
            root.Children.Add(buttons);
            Content = root;
            // Called last, once every named element (tbTo, tbSubject, btnSend, btnCancel and the
            // boxes) is already under root.
            MultiLanguageHelper.InitialiseUserInterface(root, "MailPopup");
        }

        private void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only address, such as three spaces, sends nothing; the box's
            // border takes the active brush to point at it.
            if (string.IsNullOrWhiteSpace(txtTo.Text))
            {
                txtTo.BorderBrush = Tools.BorderActiveBrush;
                return;
            }
            try
            {
                MailHelper.Send(txtTo.Text, txtSubject.Text, txtBody.Text, attachmentPath);
                // Setting DialogResult closes a window opened with ShowDialog and returns true to
                // its caller.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // On failure DialogResult stays unset, so the window and its fields remain for a
                // retry.
                LogManager.ParseError(ex, "MailPopup");
            }
        }
    }
}
