using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.DbHandling.UI
{
    partial class SqlExpressDownloadDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlExpressDownloadDialog));
            this._installButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this._statusLabel = new System.Windows.Forms.Label();
            this._infoLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _installButton
            // 
            resources.ApplyResources(this._installButton, "_installButton");
            this._installButton.Name = "_installButton";
            this._installButton.UseVisualStyleBackColor = true;
            this._installButton.Click += new System.EventHandler(this._installButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // _statusLabel
            // 
            resources.ApplyResources(this._statusLabel, "_statusLabel");
            this._statusLabel.Name = "_statusLabel";
            // 
            // _infoLabel
            // 
            resources.ApplyResources(this._infoLabel, "_infoLabel");
            this._infoLabel.Name = "_infoLabel";
            // 
            // SqlExpressDownloadDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._infoLabel);
            this.Controls.Add(this._statusLabel);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._installButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlExpressDownloadDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.VS2005;
            this.Load += new System.EventHandler(this.SqlExpressDownloadDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Button _installButton;
        private Button _cancelButton;
        private ProgressBar progressBar1;
        private Label _statusLabel;
        private Label _infoLabel;
    }
}
