/*
 * Mails a file as an attachment, either by opening a prefilled Outlook window for the user to send
 * or by sending directly over SMTP with SSL to one of two fixed hosts. A general async SMTP sender
 * is also provided. The short overloads derive the subject from the attachment name, and the long
 * ones do the same when the subject is blank. Both routes split recipients on ';'.
 * sendMailThroughExternal builds, sends and disposes its own message, while SendMailAsync leaves
 * the given message to its caller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Outlook;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public static class MailHandler
  {
    private const string HotmailSmtp = "smtp.live.com";
    private const string GMailSmtp = "smtp.gmail.com";
    private const int HotmailPort = 25;
    private const int GMailPort = 587;

    /// <summary>
    /// Example: "D:\out\plan.xml" gives "plan.zip".
    /// </summary>
    private static string generateDefaultHeader(string filename)
    {
      return Path.GetFileNameWithoutExtension(filename) + ".zip";
    }

    public static void sendMailThroughOutlook(string recipient, string attachment)
    {
      sendMailThroughOutlook(recipient, generateDefaultHeader(attachment), attachment);
    }

    /// <summary>
    /// Sends a mail through Outlook
    /// </summary>
    /// <param name="recipient">E-mail address</param>
    /// <param name="attachments">Path to zip-file</param>
    public static void sendMailThroughOutlook(string recipient, string subject, string attachment)
    {
      MailItem mailItem =
        (MailItem) new Microsoft.Office.Interop.Outlook.Application().CreateItem(OlItemType.olMailItem);

      // http://msdn.microsoft.com/en-us/library/bb206833(VS.80).aspx
      try
      {
        if (string.IsNullOrWhiteSpace(subject))
        {
          subject = generateDefaultHeader(attachment);
        }
        
        mailItem.Subject = subject;

        if (!string.IsNullOrWhiteSpace(attachment))
        {
          string attachmentName = Path.GetFileName(attachment);
          // Position 1 places the attachment at the start of the body, shown under the bare file
          // name.
          mailItem.Attachments.Add(attachment, OlAttachmentType.olByValue, 1, attachmentName);
        }


        if (!string.IsNullOrWhiteSpace(recipient))
        {
          string[] recipients = recipient.Split(';');
          foreach (string mail in recipients)
          {
            // Resolve's result is ignored, so a name Outlook cannot match still stays on the mail.
            mailItem.Recipients.Add(mail.Trim()).Resolve();
          }
        }

        // Display(true) is modal: the call returns only after the user closes the mail window.
        mailItem.Display(true);
      }
      finally
      {
        // Only the local reference is cleared; the COM object is not released here.
        mailItem = null;
      }
    }

    /// <summary>
    /// Sends a mail through Hotmail
    /// </summary>
    /// <param name="login">Senders E-mail-address</param>
    /// <param name="password">Senders password to login-address</param>
    /// <param name="recipient">E-mail address</param>
    /// <param name="attachments">Path to zip-file</param>
    public static void sendMailThroughHotmail(string login, string password, string recipient, string attachment)
    {
      sendMailThroughHotmail(login, password, recipient, attachment, generateDefaultHeader(attachment), "");
    }

    /// <summary>
    /// Sends a mail through Hotmail
    /// </summary>
    /// <param name="login">Senders E-mail-address</param>
    /// <param name="password">Senders password to login-address</param>
    /// <param name="recipient">E-mail address</param>
    /// <param name="attachments">Path to zip-file</param>
    public static void sendMailThroughHotmail(string login, string password, string recipient, string attachment, string subject, string body = "")
    {
      sendMailThroughExternal(login, password, recipient, attachment, subject, body, HotmailSmtp, HotmailPort);
    }

    public static void sendMailThroughGmail(string login, string password, string recipient, string attachment)
    {
      sendMailThroughGmail(login, password, recipient, attachment, generateDefaultHeader(attachment), "");
    }

    public static void sendMailThroughGmail(string login, string password, string recipient, string attachment, string subject, string body = "")
    {
      sendMailThroughExternal(login, password, recipient, attachment, subject, body, GMailSmtp, GMailPort);
    }

    /// <summary>
    /// The login serves both as the From address and as the SMTP user name.
    /// </summary>
    private static void sendMailThroughExternal(string login, string password, string recipient, string attachment, string subject, string body, string server, int port)
    {
      var message = new MailMessage();
      try
      {
        message.From = new MailAddress(login);

        // A null recipient throws here; empty parts, such as one left by a trailing ';', are
        // skipped.
        string[] recipients = recipient.Split(';');
        foreach (string mail in recipients)
        {
          if (!string.IsNullOrWhiteSpace(mail)) message.To.Add(mail.Trim());
        }

        if (string.IsNullOrWhiteSpace(subject))
        {
          subject = generateDefaultHeader(attachment);
        }

        message.Subject = subject;
        // An attachment is required: a null path or a file that cannot be opened throws before
        // anything is sent.
        message.Attachments.Add(new Attachment(attachment));
        message.Body = body;
        // The body is sent as HTML, so markup characters in plain text are read as markup.
        message.IsBodyHtml = true;
        
        //prepare client
        var smtp = new SmtpClient(server)
        {
          Port = port,
          Credentials = new NetworkCredential(login, password),
          EnableSsl = true,    
        };

        //send the mail
        smtp.Send(message);

      }
      finally
      {
        // Disposing the message also disposes its attachments and so releases the file, whether or
        // not sending succeeded.
        message.Dispose();
      }
    }

    public static async Task SendMailAsync(string server, int port, bool ssl, string username, string password, MailMessage message)
    {
      using var smtp = new SmtpClient(server, port)
      {
        EnableSsl = ssl,
        Credentials = new NetworkCredential(username, password),
        DeliveryMethod = SmtpDeliveryMethod.Network
      };

      // The client is disposed when the method ends after the send completes; the message itself
      // is not disposed.
      await smtp.SendMailAsync(message);
    }
  }
}
