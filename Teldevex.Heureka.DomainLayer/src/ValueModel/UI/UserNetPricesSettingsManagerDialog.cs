/*
 * Shows a modal dialog that edits a cloned net-prices manager, with the embedded grid control
 * filled from the given manager's settings. OK pulls the grid contents back into the clone and
 * closes with DialogResult.OK. Cancel closes without writing anything, so the clone keeps the
 * settings it was cloned with. Callers read the result from UserNetPricesSettingsManager after
 * ShowDialog returns.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class UserNetPricesSettingsManagerDialog : Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaForm
    {
        private readonly UserNetPricesSettingsManager _manager;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private UserNetPricesSettingsUserControl _netPricesSettings;
        private System.Windows.Forms.Panel _panel;

        public UserNetPricesSettingsManagerDialog(UserNetPricesSettingsManager manager)
        {
            // The clone is what OK writes into and what the property returns, while the control
            // below is filled from the argument's settings.
            _manager = manager.Clone();
            InitializeComponent();
            // Runs after InitializeComponent so this title replaces the one the designer code
            // sets.
            this.DoInitializations();
            this._netPricesSettings.InitializeData(manager.UserNetPricesSettings);
        }
        public UserNetPricesSettingsManager UserNetPricesSettingsManager
        {
            get { return _manager; }
        }
        private void DoInitializations()
        {
            this.Text = "User Specified Net Prices";
        }

        private void _okButton_Click(object sender, System.EventArgs e)
        {
            _manager.UserNetPricesSettings = _netPricesSettings.GetUserNetPricesSettings();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._netPricesSettings = new Teldevex.Heureka.DomainLayer.ValueModel.UI.UserNetPricesSettingsUserControl();
            this._panel = new System.Windows.Forms.Panel();
            this._panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Location = new System.Drawing.Point(403, 13);
            this._okButton.Name = "_acceptButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.TabIndex = 1;
            this._okButton.Text = "Ok";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.Location = new System.Drawing.Point(322, 13);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.TabIndex = 2;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _netPricesSettings
            // 
            this._netPricesSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._netPricesSettings.Location = new System.Drawing.Point(0, 0);
            this._netPricesSettings.Margin = new System.Windows.Forms.Padding(4);
            this._netPricesSettings.Name = "_netPricesSettings";
            this._netPricesSettings.Size = new System.Drawing.Size(490, 476);
            this._netPricesSettings.TabIndex = 3;
            // 
            // _panel
            // 
            this._panel.Controls.Add(this._cancelButton);
            this._panel.Controls.Add(this._okButton);
            this._panel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._panel.Location = new System.Drawing.Point(0, 476);
            this._panel.Name = "_buttonPanel";
            this._panel.Size = new System.Drawing.Size(490, 48);
            this._panel.TabIndex = 4;
            // 
            // UserNetPricesSettingsManagerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(490, 524);
            this.Controls.Add(this._netPricesSettings);
            this.Controls.Add(this._panel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserNetPricesSettingsManagerDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.Text = "UserNetPricesSettingsManagerDialog";
            this._panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }



    }
}
