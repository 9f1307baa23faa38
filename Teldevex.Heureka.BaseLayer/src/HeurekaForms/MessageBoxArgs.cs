/*
 * The arguments of one MessageBox.Show, handed by a worker (an importer) to the form that shows it,
 * so the question is asked on the form's thread.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class MessageBoxArgs
    {
        public MessageBoxArgs(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton? defaultButton = null)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            Icon = icon;
            DefaultButton = defaultButton;
        }

        public string Text { get; }
        public string Title { get; }
        public MessageBoxButtons Buttons { get; }
        public MessageBoxIcon Icon { get; }

        /// <summary>
        /// Null leaves the default button to MessageBox.
        /// </summary>
        public MessageBoxDefaultButton? DefaultButton { get; }
    }
}
