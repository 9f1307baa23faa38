namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI {
    partial class AdjustmentFactorsSettingsManagerDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._basalAreaGrowthTabPage = new System.Windows.Forms.TabPage();
            this._basalArealGrowthSettings = new AdjustmentFactorsSettingsUserControl();
            this._heightGrowthTabPage = new System.Windows.Forms.TabPage();
            this._heightGrowthSettings = new AdjustmentFactorsSettingsUserControl();
            this._mortalityTabPage = new System.Windows.Forms.TabPage();
            this._mortalitySettings = new AdjustmentFactorsSettingsUserControl();
            this._acceptButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this._basalAreaGrowthTabPage.SuspendLayout();
            this._heightGrowthTabPage.SuspendLayout();
            this._mortalityTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this._basalAreaGrowthTabPage);
            this.tabControl1.Controls.Add(this._heightGrowthTabPage);
            this.tabControl1.Controls.Add(this._mortalityTabPage);
            this.tabControl1.Location = new System.Drawing.Point(2, 2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(468, 541);
            this.tabControl1.TabIndex = 0;
            // 
            // _basalAreaGrowthTabPage
            // 
            this._basalAreaGrowthTabPage.Controls.Add(this._basalArealGrowthSettings);
            this._basalAreaGrowthTabPage.Location = new System.Drawing.Point(4, 22);
            this._basalAreaGrowthTabPage.Name = "_basalAreaGrowthTabPage";
            this._basalAreaGrowthTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._basalAreaGrowthTabPage.Size = new System.Drawing.Size(460, 515);
            this._basalAreaGrowthTabPage.TabIndex = 0;
            this._basalAreaGrowthTabPage.Text = "Basal Area Growth";
            this._basalAreaGrowthTabPage.UseVisualStyleBackColor = true;
            // 
            // _basalArealGrowthSettings
            // 
            this._basalArealGrowthSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._basalArealGrowthSettings.Location = new System.Drawing.Point(3, 3);
            this._basalArealGrowthSettings.Margin = new System.Windows.Forms.Padding(4);
            this._basalArealGrowthSettings.Name = "_basalArealGrowthSettings";
            this._basalArealGrowthSettings.Size = new System.Drawing.Size(454, 509);
            this._basalArealGrowthSettings.TabIndex = 0;
            // 
            // _heightGrowthTabPage
            // 
            this._heightGrowthTabPage.Controls.Add(this._heightGrowthSettings);
            this._heightGrowthTabPage.Location = new System.Drawing.Point(4, 22);
            this._heightGrowthTabPage.Name = "_heightGrowthTabPage";
            this._heightGrowthTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._heightGrowthTabPage.Size = new System.Drawing.Size(460, 515);
            this._heightGrowthTabPage.TabIndex = 1;
            this._heightGrowthTabPage.Text = "Height Growth";
            this._heightGrowthTabPage.UseVisualStyleBackColor = true;
            // 
            // _heightGrowthSettings
            // 
            this._heightGrowthSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._heightGrowthSettings.Location = new System.Drawing.Point(3, 3);
            this._heightGrowthSettings.Margin = new System.Windows.Forms.Padding(4);
            this._heightGrowthSettings.Name = "_heightGrowthSettings";
            this._heightGrowthSettings.Size = new System.Drawing.Size(454, 509);
            this._heightGrowthSettings.TabIndex = 1;
            // 
            // _mortalityTabPage
            // 
            this._mortalityTabPage.Controls.Add(this._mortalitySettings);
            this._mortalityTabPage.Location = new System.Drawing.Point(4, 22);
            this._mortalityTabPage.Name = "_mortalityTabPage";
            this._mortalityTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._mortalityTabPage.Size = new System.Drawing.Size(460, 515);
            this._mortalityTabPage.TabIndex = 2;
            this._mortalityTabPage.Text = "Mortality";
            this._mortalityTabPage.UseVisualStyleBackColor = true;
            // 
            // _mortalitySettings
            // 
            this._mortalitySettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._mortalitySettings.Location = new System.Drawing.Point(3, 3);
            this._mortalitySettings.Margin = new System.Windows.Forms.Padding(4);
            this._mortalitySettings.Name = "_mortalitySettings";
            this._mortalitySettings.Size = new System.Drawing.Size(454, 509);
            this._mortalitySettings.TabIndex = 1;
            // 
            // _acceptButton
            // 
            this._acceptButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._acceptButton.Location = new System.Drawing.Point(299, 549);
            this._acceptButton.Name = "_acceptButton";
            this._acceptButton.Size = new System.Drawing.Size(75, 23);
            this._acceptButton.TabIndex = 1;
            this._acceptButton.Text = "Ok";
            this._acceptButton.UseVisualStyleBackColor = true;
            this._acceptButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.Location = new System.Drawing.Point(380, 549);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.TabIndex = 2;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // AdjustmentFactorsSettingsManagerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(467, 581);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._acceptButton);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdjustmentFactorsSettingsManagerDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.Text = "AdjustmentFactorsSettingsManagerDialog";
            this.tabControl1.ResumeLayout(false);
            this._basalAreaGrowthTabPage.ResumeLayout(false);
            this._heightGrowthTabPage.ResumeLayout(false);
            this._mortalityTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage _basalAreaGrowthTabPage;
        private System.Windows.Forms.TabPage _heightGrowthTabPage;
        private System.Windows.Forms.TabPage _mortalityTabPage;
        private System.Windows.Forms.Button _acceptButton;
        private System.Windows.Forms.Button _cancelButton;
        private AdjustmentFactorsSettingsUserControl _basalArealGrowthSettings;
        private AdjustmentFactorsSettingsUserControl _heightGrowthSettings;
        private AdjustmentFactorsSettingsUserControl _mortalitySettings;
    }
}
