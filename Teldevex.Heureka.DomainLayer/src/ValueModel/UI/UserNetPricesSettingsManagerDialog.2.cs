/*
 * A modal dialog for editing user net price settings on a clone of the manager it is given. The
 * constructor fills the embedded settings control from the passed-in manager's settings. Ok stores
 * the control's settings on the clone and closes with DialogResult.OK. Cancel closes without
 * touching the clone. Callers read the result through UserNetPricesSettingsManager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Docking;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class UserNetPricesSettingsManagerDialog : HeurekaForm
    {
        private System.Windows.Forms.Button _acceptButton;
        private System.Windows.Forms.Button _cancelButton;

        /// <summary>
        /// Clone made in the constructor. Only this copy receives the settings on Ok, and it is
        /// what the public property exposes.
        /// </summary>
        private readonly UserNetPricesSettingsManager _manager;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private UserNetPricesSettingsUserControl _netPricesSettings;
        private System.Windows.Forms.Panel _buttonPanel;
        
        public UserNetPricesSettingsManagerDialog(UserNetPricesSettingsManager manager)
        {          
            _manager = manager.Clone();                        
            InitializeComponent();
            Text = "User Specified Net Prices";
            // Must come after InitializeComponent, because that is where _netPricesSettings is
            // created.
            _netPricesSettings.InitializeData(manager.UserNetPricesSettings);
        }

        public UserNetPricesSettingsManager UserNetPricesSettingsManager => _manager;

        private void _okButton_Click(object sender, System.EventArgs e)
        {            
            // GetUserNetPricesSettings first writes the grid into the settings object the control
            // was given, then returns that object.
            _manager.UserNetPricesSettings = _netPricesSettings.GetUserNetPricesSettings();            
            DialogResult = DialogResult.OK;
            Close();
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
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

        /// <summary>
        /// The settings control fills everything above a 48-pixel bottom panel, with Cancel and Ok
        /// anchored to its bottom-right corner.
        /// </summary>
        private void InitializeComponent()
        {
            _acceptButton = new System.Windows.Forms.Button();
            _cancelButton = new System.Windows.Forms.Button();
            _netPricesSettings = new UserNetPricesSettingsUserControl();
            _buttonPanel = new System.Windows.Forms.Panel();
            _buttonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _acceptButton
            // 
            _acceptButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _acceptButton.Location = new System.Drawing.Point(403, 13);
            _acceptButton.Name = "_acceptButton";
            _acceptButton.Size = new System.Drawing.Size(75, 23);
            _acceptButton.TabIndex = 1;
            _acceptButton.Text = "Ok";
            _acceptButton.UseVisualStyleBackColor = true;
            _acceptButton.Click += new System.EventHandler(_okButton_Click);
            // 
            // _cancelButton
            // 
            _cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _cancelButton.Location = new System.Drawing.Point(322, 13);
            _cancelButton.Name = "_cancelButton";
            _cancelButton.Size = new System.Drawing.Size(75, 23);
            _cancelButton.TabIndex = 2;
            _cancelButton.Text = "Cancel";
            _cancelButton.UseVisualStyleBackColor = true;
            _cancelButton.Click += new System.EventHandler(_cancelButton_Click);
            // 
            // _netPricesSettings
            // 
            _netPricesSettings.Dock = DockStyle.Fill;
            _netPricesSettings.Location = new System.Drawing.Point(0, 0);
            _netPricesSettings.Margin = new Padding(4);
            _netPricesSettings.Name = "_netPricesSettings";
            _netPricesSettings.Size = new System.Drawing.Size(490, 476);
            _netPricesSettings.TabIndex = 3;
            // 
            // _buttonPanel
            // 
            _buttonPanel.Controls.Add(_cancelButton);
            _buttonPanel.Controls.Add(_acceptButton);
            _buttonPanel.Dock = DockStyle.Bottom;
            _buttonPanel.Location = new System.Drawing.Point(0, 476);
            _buttonPanel.Name = "_buttonPanel";
            _buttonPanel.Size = new System.Drawing.Size(490, 48);
            _buttonPanel.TabIndex = 4;
            // 
            // UserNetPricesSettingsManagerDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(490, 524);
            Controls.Add(_netPricesSettings);
            Controls.Add(_buttonPanel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UserNetPricesSettingsManagerDialog";
            Style = VisualStyle.IDE2005;
            Text = "UserNetPricesSettingsManagerDialog";
            _buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
