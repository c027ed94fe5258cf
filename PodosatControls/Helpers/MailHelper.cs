using System.Configuration;
using System.Net;
using System.Net.Mail;

namespace PodosatControls.Helpers
{
    /// <summary>
    /// Sends mail through the mail server of the program's .config (appSettings SmtpServer, SmtpPort, 25 where
    /// not given, SmtpUser, SmtpPassword, MailFrom).
    /// </summary>
    public static class MailHelper
    {
        /// <summary>Sends the mail, with the file at attachmentPath where one is given. Where SmtpUser is set, it logs on
        /// to the server with SmtpUser and SmtpPassword, over SSL if ssl.</summary>
        public static void Send(string to, string subject, string body, string attachmentPath = null, bool ssl = true)
        {
            var settings = ConfigurationManager.AppSettings;
            using (MailMessage message = new MailMessage(settings["MailFrom"], to, subject, body))
            using (SmtpClient client = new SmtpClient(settings["SmtpServer"], int.TryParse(settings["SmtpPort"], out int port) ? port : 25))
            {
                if (attachmentPath != null)
                {
                    message.Attachments.Add(new Attachment(attachmentPath));
                }
                if (!string.IsNullOrEmpty(settings["SmtpUser"]))
                {
                    client.EnableSsl = ssl;
                    client.Credentials = new NetworkCredential(settings["SmtpUser"], settings["SmtpPassword"]);
                }
                client.Send(message);
            }
        }
    }
}
