/*
 * Sends a file as an email attachment, either by opening a prepared message in the local Outlook
 * for the user to finish, or by sending it directly over SMTP with SSL through the Hotmail or
 * Gmail servers using the caller's login. The short overloads derive the subject from the
 * attachment's name, and the fuller ones do the same when the subject is blank. Recipient strings
 * are split on ';'. SendMailAsync stands apart: it sends a message the caller has already built,
 * to any server.
 */
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class MailHandler
    {
        const string HotmailSmtp = @"smtp.live.com";
        const string GMailSmtp = @"smtp.gmail.com";

        const int HotmailPort = 25;
        const int GMailPort = 587;

        /// <summary>
        /// Only the name changes, for example C:\out\report.gdb gives report.zip; the file itself
        /// is not zipped here.
        /// </summary>
        static string generateDefaultHeader(string filename)
        {
            return Path.GetFileNameWithoutExtension(filename) + ".zip";
        }

        /// <summary>
        /// Prepares the mail in outlook
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="attachment"></param>
        public static void sendMailThroughOutlook(string recipient, string attachment)
        {
            sendMailThroughOutlook(recipient, generateDefaultHeader(attachment), attachment);
        }

        public static void sendMailThroughOutlook(string recipient, string subject, string attachment)
        {
            // Creates an Outlook application object through COM interop and asks it for a new
            // empty mail item, so Outlook must be installed.
            var outlookMessage = (Microsoft.Office.Interop.Outlook.MailItem)
                (new Microsoft.Office.Interop.Outlook.Application())
                .CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            try
            {
                if (string.IsNullOrWhiteSpace(subject))
                {
                    subject = generateDefaultHeader(attachment);
                }

                outlookMessage.Subject = subject;
                if (!string.IsNullOrWhiteSpace(attachment))
                {
                    string displayName = Path.GetFileName(attachment);
                    // olByValue attaches a copy of the file, shown under its file name without the
                    // directory.
                    outlookMessage.Attachments.Add(attachment, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, 1, displayName);
                }

                if (!string.IsNullOrWhiteSpace(recipient))
                {
                    foreach (string item in recipient.Split(';'))
                    {
                        // Each trimmed part is added and then resolved against Outlook's address
                        // book.
                        outlookMessage.Recipients.Add(item.Trim()).Resolve();
                    }
                }

                // Display(true) shows the message modally, so this call blocks until the user
                // closes it, and nothing is sent automatically.
                outlookMessage.Display(true);
            }
            finally
            {
                // Clears the local reference whether or not an earlier step threw.
                outlookMessage = null;
            }
        }

        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="recipient"></param>
        /// <param name="attachment"></param>
        public static void sendMailThroughHotmail(string login, string password, string recipient, string attachment)
        {
            // Sends with an empty body.
            sendMailThroughHotmail(login, password, recipient, attachment, generateDefaultHeader(attachment), "");
        }

        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="recipient"></param>
        /// <param name="attachment"></param>
        /// <param name="subject"></param>
        public static void sendMailThroughHotmail(string login,
            string password,
            string recipient,
            string attachment,
            string subject,
            string body = "")
        {
            sendMailThroughExternal(login, password, recipient, attachment, subject, body, HotmailSmtp, HotmailPort);
        }

        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="recipient"></param>
        /// <param name="attachment"></param>
        public static void sendMailThroughGmail(string login, string password, string recipient, string attachment)
        {
            sendMailThroughGmail(login, password, recipient, attachment, generateDefaultHeader(attachment), "");
        }

        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="recipient"></param>
        /// <param name="attachment"></param>
        /// <param name="subject"></param>
        public static void sendMailThroughGmail(string login,
            string password,
            string recipient,
            string attachment,
            string subject,
            string body = "")
        {
            sendMailThroughExternal(login, password, recipient, attachment, subject, body, GMailSmtp, GMailPort);
        }

        private static void sendMailThroughExternal(string login,
            string password,
            string recipient,
            string attachment,
            string subject,
            string body,
            string server,
            int port)
        {
            using (MailMessage mail = new MailMessage())
            {
                // The login is used both as the sender address and, below, as the SMTP user name.
                mail.From = new MailAddress(login);
                // The recipient must not be null; empty parts left by a trailing ';' are
                // skipped.
                foreach (string item in recipient.Split(';'))
                {
                    if (!string.IsNullOrWhiteSpace(item)) mail.To.Add(item.Trim());
                }

                if (string.IsNullOrWhiteSpace(subject))
                {
                    subject = generateDefaultHeader(attachment);
                }
                mail.Subject = subject;
                // Attachment opens the file at this path, so it must exist and be readable;
                // disposing the message releases it.
                mail.Attachments.Add(new Attachment(attachment));
                mail.Body = body;
                // The body is read as HTML, so plain-text line breaks do not show as breaks.
                mail.IsBodyHtml = true;

                SmtpClient cli = new SmtpClient(server);
                cli.Port = port;
                cli.Credentials = new NetworkCredential(login, password);
                cli.EnableSsl = true;
                // Send blocks until the server accepts the message, or throws.
                cli.Send(mail);
            }
        }

        public static async Task SendMailAsync(string server,
            int port,
            bool ssl,
            string username,
            string password,
            MailMessage message)
        {
            // A new client is created per call and disposed after the send completes.
            using (var smtpClient = new SmtpClient(server, port)
            {
                EnableSsl = ssl,
                Credentials = new NetworkCredential(username, password),
                DeliveryMethod = SmtpDeliveryMethod.Network,
            })
            {
                // The message is not disposed here, so the caller keeps ownership of it.
                await smtpClient.SendMailAsync(message);
            }
        }
    }
}
