namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    partial class SelectEncodingControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEncodingControl));
            this._okButton = new System.Windows.Forms.Button();
            this._defaultEncodingButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._buttonPanel = new System.Windows.Forms.Panel();
            this._encoderComboBox = new System.Windows.Forms.ComboBox();
            this._textLabel = new System.Windows.Forms.Label();
            this._labelPanel = new System.Windows.Forms.Panel();
            this._buttonPanel.SuspendLayout();
            this._labelPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // _okButton
            //
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            //
            // _defaultEncodingButton
            //
            resources.ApplyResources(this._defaultEncodingButton, "_defaultEncodingButton");
            this._defaultEncodingButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this._defaultEncodingButton.Name = "_defaultEncodingButton";
            this._defaultEncodingButton.UseVisualStyleBackColor = true;
            //
            // _cancelButton
            //
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            //
            // _buttonPanel
            //
            resources.ApplyResources(this._buttonPanel, "_buttonPanel");
            this._buttonPanel.BackColor = System.Drawing.SystemColors.Control;
            this._buttonPanel.Controls.Add(this._okButton);
            this._buttonPanel.Controls.Add(this._cancelButton);
            this._buttonPanel.Controls.Add(this._encoderComboBox);
            this._buttonPanel.Controls.Add(this._defaultEncodingButton);
            this._buttonPanel.Name = "_buttonPanel";
            //
            // _encoderComboBox
            //
            resources.ApplyResources(this._encoderComboBox, "_encoderComboBox");
            this._encoderComboBox.BackColor = System.Drawing.SystemColors.Window;
            this._encoderComboBox.FormattingEnabled = true;
            this._encoderComboBox.Name = "_encoderComboBox";
            this._encoderComboBox.SelectedIndexChanged += new System.EventHandler(this._encoderComboBox_SelectedIndexChanged);
            //
            // _textLabel
            //
            resources.ApplyResources(this._textLabel, "_textLabel");
            this._textLabel.Name = "_textLabel";
            //
            // _labelPanel
            //
            resources.ApplyResources(this._labelPanel, "_labelPanel");
            this._labelPanel.Controls.Add(this._textLabel);
            this._labelPanel.Name = "_labelPanel";
            //
            // SelectEncodingControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this._labelPanel);
            this.Controls.Add(this._buttonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectEncodingControl";
            this.ShowInTaskbar = false;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Silver;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.SelectEncodingControl_Load);
            this._buttonPanel.ResumeLayout(false);
            this._labelPanel.ResumeLayout(false);
            this._labelPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _defaultEncodingButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Panel _buttonPanel;
        private System.Windows.Forms.ComboBox _encoderComboBox;
        private System.Windows.Forms.Label _textLabel;
        private System.Windows.Forms.Panel _labelPanel;
    }
}
