/*
 * Modal dialog that asks for one line of text: the caption, a prompt above the box, the text to
 * start from, and OK/Cancel. Unless empty text is allowed, OK is enabled only while the box holds
 * more than white space. A KeyPress handler (InputHelper's KeyPress_ensureInteger, say) limits
 * what may be typed. The answer is InputText after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class TextInputDialog : HeurekaForm
    {
        private readonly TextBox _textBox;
        private readonly Button _okButton;
        private readonly bool _allowEmpty;

        public TextInputDialog(string caption, string text) : this(caption, text, string.Empty, false, null)
        {
        }

        public TextInputDialog(string caption, string text, KeyPressEventHandler keyPress) : this(caption, text, string.Empty, false, keyPress)
        {
        }

        public TextInputDialog(string caption, string text, string inputText, bool allowEmpty, KeyPressEventHandler keyPress)
        {
            _allowEmpty = allowEmpty;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            var label = new Label { Text = text, Location = new Point(12, 12), Size = new Size(336, 20), AutoEllipsis = true };
            _textBox = new TextBox { Text = inputText ?? string.Empty, Location = new Point(12, 36), Size = new Size(336, 20) };
            if (keyPress != null)
                _textBox.KeyPress += keyPress;
            _textBox.TextChanged += (sender, e) => updateOkButton();
            _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 72), Size = new Size(75, 25) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 72), Size = new Size(75, 25) };
            Controls.AddRange(new Control[] { label, _textBox, _okButton, cancelButton });
            AcceptButton = _okButton;
            CancelButton = cancelButton;
            updateOkButton();
        }

        /// <summary>
        /// The text in the box.
        /// </summary>
        public string InputText => _textBox.Text;

        private void updateOkButton()
        {
            _okButton.Enabled = _allowEmpty || !string.IsNullOrWhiteSpace(_textBox.Text);
        }
    }
}
