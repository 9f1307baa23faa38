/*
 * A message box whose two buttons carry the caller's own texts ("Upgrade", "Do not upgrade"). The
 * first button answers OK and the second Cancel, as does closing the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class HeurekaMessageBox : HeurekaForm
    {
        private PictureBox _pictureBox;
        private Label _text;
        private Button _okButton;
        private Button _cancelButton;

        public HeurekaMessageBox(string text, string caption, string okButtonText, string cancelButtonText, MessageBoxIcon icon, bool topMost = true)
        {
            InitializeComponent();

            Text = caption;
            _text.Text = text;
            _okButton.Text = okButtonText;
            _cancelButton.Text = cancelButtonText;
            // iconOf gives null for MessageBoxIcon.None, and the null-conditional call then leaves
            // the picture box empty.
            _pictureBox.Image = iconOf(icon)?.ToBitmap();
            TopMost = topMost;

            // The label wraps at 400 pixels; the form grows to hold it and the buttons, which
            // grow to hold their texts.
            _text.MaximumSize = new Size(400, 0);
            // A zero height lets the label's preferred size take as many lines as wrapping at 400
            // pixels needs.
            Size textSize = _text.GetPreferredSize(new Size(400, 0));
            // Buttons stay at least 75 pixels wide and widen only for longer texts.
            _okButton.Width = Math.Max(75, _okButton.GetPreferredSize(Size.Empty).Width);
            _cancelButton.Width = Math.Max(75, _cancelButton.GetPreferredSize(Size.Empty).Width);
            // The width fits both buttons plus 30 for margins and the gap, or the text plus 70 for
            // its 56-pixel left offset and a right margin. The height keeps at least the 32-pixel
            // icon row. For example, two 75-pixel buttons and a 200x15 text give 270 by 102.
            ClientSize = new Size(Math.Max(_okButton.Width + _cancelButton.Width + 30, textSize.Width + 70), Math.Max(textSize.Height, 32) + 70);
            // Buttons are placed from the final ClientSize, 12 pixels in from the right and bottom
            // edges, with the OK button 6 pixels left of Cancel.
            _cancelButton.Location = new Point(ClientSize.Width - _cancelButton.Width - 12, ClientSize.Height - _cancelButton.Height - 12);
            _okButton.Location = new Point(_cancelButton.Left - _okButton.Width - 6, _cancelButton.Top);
        }

        private static Icon iconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }

        private void InitializeComponent()
        {
            this._pictureBox = new PictureBox();
            this._text = new Label();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // _pictureBox
            // 
            this._pictureBox.Location = new Point(12, 12);
            this._pictureBox.Size = new Size(32, 32);
            this._pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this._pictureBox.TabStop = false;
            // 
            // _text
            // 
            this._text.AutoSize = true;
            this._text.Location = new Point(56, 14);
            this._text.Name = "_text";
            // 
            // _okButton
            // 
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Size = new Size(75, 23);
            this._okButton.Name = "_okButton";
            this._okButton.TabIndex = 0;
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Size = new Size(75, 23);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.TabIndex = 1;
            // 
            // HeurekaMessageBox
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(300, 110);
            this.Controls.Add(this._pictureBox);
            this.Controls.Add(this._text);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HeurekaMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
