// Outlook automation (Microsoft.Office.Interop.Outlook), a plain stand-in: Outlook is a host
// program reached through COM, and neither is here. Creating the application throws COMException
// "class not registered", as it does where Outlook is not installed; the mail wizard's other
// providers (SMTP) do not need it. Only the members the callers use.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlAttachmentType { olByValue = 1 }

    public class Application
    {
        public Application() => throw new COMException("Outlook is not available: class not registered.", unchecked((int)0x80040154));

        public object CreateItem(OlItemType itemType) => throw new COMException("Outlook is not available.");
    }

    public interface MailItem
    {
        string Subject { get; set; }
        Attachments Attachments { get; }
        Recipients Recipients { get; }
        void Display(object modal);
    }

    public interface Attachments
    {
        object Add(object source, object type, object position, object displayName);
    }

    public interface Recipients
    {
        Recipient Add(string name);
    }

    public interface Recipient
    {
        bool Resolve();
    }
}
