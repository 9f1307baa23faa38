/*
 * Shows a message box whose answer can be remembered. When the user ticks the check box, the
 * clicked button's DialogResult is saved as an integer under the caller's settings key in the
 * "DontShowAgainConfiguration" store. Later calls with the same key return that saved result
 * without showing anything. Show builds the box, whose constructor sets the buttons, text and
 * size, and then calls ShowDialogOrGetLastValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public sealed class DontShowAgainInfoBox : HeurekaForm
    {
        ConfigurationStore _config;
        /// <summary>
        /// Key under which the remembered answer is stored; callers that share a key share the
        /// answer.
        /// </summary>
        String _settingsKey;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _button1;
        private System.Windows.Forms.Button _button2;
        private System.Windows.Forms.CheckBox _dontShowAgainCheckBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label _text;

        public static DialogResult Show(String text, String caption, String settingsKey, DontShowAgainButtons buttons, IWin32Window owner = null)
        {
            using (DontShowAgainInfoBox box = new DontShowAgainInfoBox(text, caption, settingsKey, buttons))
                return box.ShowDialogOrGetLastValue(owner);
        }

        private DontShowAgainInfoBox(String text, String caption, String settingsKey, DontShowAgainButtons buttons)
        {
            InitializeComponent();

            _config = Configuration.Instance.GetStore("DontShowAgainConfiguration");
            _settingsKey = settingsKey;
            initButtons(buttons);

            this.Text = caption;
            _text.Text = text;

            // Sizing must come after the text is set, because it measures the auto-sized label.
            sizeDialog(buttons);
        }

        private void sizeDialog(DontShowAgainButtons buttons)
        {
            // Autosize _text to get it to fit
            _text.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _text.AutoSize = true;
            // Wraps the text at 400 pixels wide while letting it grow downwards, so the measured
            // label decides the form's size.
            _text.MaximumSize = new Size(400, Int32.MaxValue);

            Int32 width = buttons == DontShowAgainButtons.OK ? 223 : 293;
            // For example, with OK only and a label 300 wide and 40 high: Width = max(223, 377) =
            // 377 and Height = 40 + 112 = 152.
            Width = Math.Max(width, _text.Width + 77); 
            Height = _text.Height + 112;

            // Anchoring and a fixed size are restored, so the label follows later resizing instead
            // of measuring itself again.
            _text.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            _text.AutoSize = false;
            _text.MaximumSize = new Size(Int32.MaxValue, Int32.MaxValue);
        }

        public DialogResult ShowDialogOrGetLastValue(IWin32Window owner = null)
        {
            Int32 val = _config.GetInt32(_settingsKey, -1);
            // -1 is returned when nothing is stored; any stored value, including 0, is returned as
            // the result without showing the dialog.
            if (val >= 0)
                return (DialogResult)val;

            return owner == null
                ? ShowDialog()
                : ShowDialog(owner);
        }

        private void initButtons(DontShowAgainButtons buttons)
        {
            switch (buttons)
            {
                case DontShowAgainButtons.OK:
                    _button1.Text = Resource1.DontShowAgainInfoBox_OK;
                    _button1.DialogResult = DialogResult.OK;
                    _button2.Visible = false;
                    break;
                case DontShowAgainButtons.OKCancel:
                    _button1.Text = Resource1.DontShowAgainInfoBox_OK;
                    _button1.DialogResult = DialogResult.OK;
                    _button2.Text = Resource1.DontShowAgainInfoBox_Cancel;
                    _button2.DialogResult = DialogResult.Cancel;
                    break;
                case DontShowAgainButtons.YesNo:
                    // For YesNo the first button answers No and the second Yes. An enum value not
                    // listed here leaves both buttons as the designer made them.
                    _button1.Text = Resource1.DontShowAgainInfoBox_No;
                    _button1.DialogResult = DialogResult.No;
                    _button2.Text = Resource1.DontShowAgainInfoBox_Yes;
                    _button2.DialogResult = DialogResult.Yes;
                    break;
            }
        }

        private void _button_Click(object sender, EventArgs e)
        {
            if (!(sender is Button)) return;

            if (_dontShowAgainCheckBox.Checked)
            {
                // By the time Click runs, the clicked button has already set the form's
                // DialogResult, so this stores the chosen answer.
                _config.SetInt32(_settingsKey, (Int32)DialogResult);
                _config.Save();
            }

            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DontShowAgainInfoBox));
            this._button1 = new System.Windows.Forms.Button();
            this._button2 = new System.Windows.Forms.Button();
            this._dontShowAgainCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._text = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // _button1
            // 
            resources.ApplyResources(this._button1, "_button1");
            this._button1.Name = "_button1";
            this._button1.UseVisualStyleBackColor = true;
            this._button1.Click += new System.EventHandler(this._button_Click);
            // 
            // _button2
            // 
            resources.ApplyResources(this._button2, "_button2");
            this._button2.Name = "_button2";
            this._button2.UseVisualStyleBackColor = true;
            this._button2.Click += new System.EventHandler(this._button_Click);
            // 
            // _dontShowAgainCheckBox
            // 
            resources.ApplyResources(this._dontShowAgainCheckBox, "_dontShowAgainCheckBox");
            this._dontShowAgainCheckBox.Name = "_dontShowAgainCheckBox";
            this._dontShowAgainCheckBox.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this._dontShowAgainCheckBox);
            this.panel1.Controls.Add(this._button2);
            this.panel1.Controls.Add(this._button1);
            this.panel1.Name = "panel1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // _text
            // 
            resources.ApplyResources(this._text, "_text");
            this._text.Name = "_text";
            // 
            // DontShowAgainInfoBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._text);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DontShowAgainInfoBox";
            this.Style = VisualStyle.Plain;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
