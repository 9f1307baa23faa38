/*
 * Localised captions for the Yes, No and Cancel buttons of the message boxes the program shows.
 * Set Yes, No and Cancel and call Register: from then on each message box that opens has those
 * buttons renamed; Unregister stops it. Message boxes are forms of their own under Mono, found
 * among the open forms while the modal loop of their thread is idle.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.GenericComponents
{
    public static class MessageBoxManager
    {
        public static string Yes = "Yes";
        public static string No = "No";
        public static string Cancel = "Cancel";

        private static bool _registered;

        /// <summary>
        /// A second Register is passed over.
        /// </summary>
        public static void Register()
        {
            if (_registered)
                return;
            _registered = true;
            Application.Idle += renameButtons;
        }

        /// <summary>
        /// Called whether or not Register was.
        /// </summary>
        public static void Unregister()
        {
            if (!_registered)
                return;
            _registered = false;
            Application.Idle -= renameButtons;
        }

        private static void renameButtons(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms)
            {
                // Only the message boxes of the thread that is idle.
                if (form.GetType().FullName != "System.Windows.Forms.MessageBox+MessageBoxForm" || form.InvokeRequired)
                    continue;
                foreach (Control control in form.Controls)
                {
                    if (control is Button button)
                        button.Text = caption(button.Text);
                }
            }
        }

        // Each button is named by its English caption; one already renamed keeps its caption.
        private static string caption(string text)
        {
            switch (text)
            {
                case "Yes": return Yes;
                case "No": return No;
                case "Cancel": return Cancel;
                default: return text;
            }
        }
    }
}
