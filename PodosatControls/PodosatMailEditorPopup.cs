/*
 * Builds a small dialog in code that prefills a mail to a patient and sends it with one attached
 * file. The constructor looks up the patient for the recipient, takes the subject and the shown
 * label from the attachment's file name, and lays out the fields and buttons. Send stops with a
 * message when appSettings names no SMTP server; otherwise it passes the three fields and the path
 * to MailHelper.Send. The dialog closes with a true result only after a send that threw nothing.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls.Helpers;
using PodosatLogManager;

namespace PodosatControls
{
    /// <summary>
    /// A mail to the patient with a letter attached: recipient (the patient's address), subject and text; sent through
    /// the mail server of the program's .config (SmtpServer, SmtpPort, SmtpUser, SmtpPassword, MailFrom).
    /// </summary>
    public class PodosatMailEditorPopup : Window
    {
        private readonly TextBox txtTo = new TextBox { Margin = new Thickness(0, 0, 0, 6) };
        private readonly TextBox txtSubject = new TextBox { Margin = new Thickness(0, 0, 0, 6) };
        private readonly TextBox txtBody = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 150, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly string attachmentPath;

        public PodosatMailEditorPopup(string patientID, string attachmentPath)
        {
            this.attachmentPath = attachmentPath;
            Title = Caption("MailEditor");
            Width = 520;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is set only when the main window exists and is loaded, because WPF rejects
            // an owner window that has not been shown; otherwise the dialog opens with no owner.
            if (Tools.MainWindow != null && Tools.MainWindow.IsLoaded) Owner = Tools.MainWindow;

            VPatient patient = PodosatDataProvider.GetVPatientByID(patientID, Tools.CurrentLanguage);
            // If no patient comes back, the ?. leaves the recipient empty for the user to type.
            txtTo.Text = patient?.Pati_MailAddress;
            // Example: an attachment named Letter_12.pdf gives the subject Letter_12.
            txtSubject.Text = Path.GetFileNameWithoutExtension(attachmentPath);

            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = Caption("MailTo") });
            panel.Children.Add(txtTo);
            panel.Children.Add(new TextBlock { Text = Caption("MailSubject") });
            panel.Children.Add(txtSubject);
            panel.Children.Add(txtBody);
            panel.Children.Add(new TextBlock { Text = Path.GetFileName(attachmentPath), Margin = new Thickness(0, 6, 0, 6), FontStyle = FontStyles.Italic });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            // IsDefault lets Enter trigger Send, and IsCancel lets Escape or Cancel close the
            // dialog with no result and no handler.
            Button send = new Button { Content = Caption("Send"), MinWidth = 80, Margin = new Thickness(0, 0, 6, 0), IsDefault = true };
            Button cancel = new Button { Content = Caption("Cancel"), MinWidth = 80, IsCancel = true };
            send.Click += Send_Click;
            buttons.Children.Add(send);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            Content = panel;
        }

        private static string Caption(string code)
        {
            return PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", code);
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            string server = ConfigurationManager.AppSettings["SmtpServer"];
            if (string.IsNullOrEmpty(server))
            {
                LogManager.TorravexMessageBox(Caption("NoMailServer"), Tools.ProductName);
                return;
            }
            try
            {
                MailHelper.Send(txtTo.Text, txtSubject.Text, txtBody.Text, attachmentPath, ssl: false);
                // Setting DialogResult closes the window, and that happens only once the send has
                // returned without an exception.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // The error is logged and the dialog stays open with its text kept, so the user
                // can try again.
                LogManager.ParseError(ex, "SendMail");
            }
        }
    }
}
