/*
 * Shows message boxes owned by the application's active form, so they open over it; the short
 * overload shows a plain OK box.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.Geoprocessing.UI.Helpers
{
    /// <summary>
    /// Shows a message over the application's active form.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text)
        {
            return Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // ActiveForm is null when no form of this application is active, and the box then
            // opens without an owner.
            Form owner = Form.ActiveForm;
            return owner != null
                ? MessageBox.Show(owner, text, caption, buttons, icon)
                : MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
