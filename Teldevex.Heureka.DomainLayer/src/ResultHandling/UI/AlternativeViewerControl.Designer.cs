namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    using System;
    using System.Windows.Forms;

    partial class AlternativeViewerControl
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
            if (disposing)
            {
                Teldevex.Heureka.BaseLayer.AppSettings.AppSettingsManager.Settings<Teldevex.Heureka.BaseLayer.AppSettings.InterfaceSettings>().PropertyChanged -= InterfaceSettings_OnPropertyChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlternativeViewerControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.heurekaDataGridView1 = new Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaDataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._selectPropertiesToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._helpButton = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.heurekaDataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // heurekaDataGridView1
            // 
            this.heurekaDataGridView1.AllowUserToAddRows = false;
            this.heurekaDataGridView1.AllowUserToDeleteRows = false;
            this.heurekaDataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.heurekaDataGridView1, "heurekaDataGridView1");
            this.heurekaDataGridView1.Name = "heurekaDataGridView1";
            this.heurekaDataGridView1.ReadOnly = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._selectPropertiesToolStripButton,
            this.copyToolStripButton,
            this._helpButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // _selectPropertiesToolStripButton
            // 
            resources.ApplyResources(this._selectPropertiesToolStripButton, "_selectPropertiesToolStripButton");
            this._selectPropertiesToolStripButton.Image = Teldevex.Heureka.DomainLayer.Properties.Resources.table_preferences;
            this._selectPropertiesToolStripButton.Name = "_selectPropertiesToolStripButton";
            this._selectPropertiesToolStripButton.Click += new System.EventHandler(this._selectPropertiesToolStripButton_Click);
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.Image = Teldevex.Heureka.DomainLayer.Properties.Resources.Copy;
            resources.ApplyResources(this.copyToolStripButton, "copyToolStripButton");
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // _helpButton
            // 
            this._helpButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._helpButton.Image = Teldevex.Heureka.DomainLayer.Properties.Resources.help;
            resources.ApplyResources(this._helpButton, "_helpButton");
            this._helpButton.Name = "_helpButton";
            this._helpButton.Click += new System.EventHandler(this._helpButton_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showHelpToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // showHelpToolStripMenuItem
            // 
            this.showHelpToolStripMenuItem.Name = "showHelpToolStripMenuItem";
            resources.ApplyResources(this.showHelpToolStripMenuItem, "showHelpToolStripMenuItem");
            this.showHelpToolStripMenuItem.Click += new System.EventHandler(this.showHelpToolStripMenuItem_Click);
            // 
            // AlternativeViewerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.heurekaDataGridView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "AlternativeViewerControl";
            ((System.ComponentModel.ISupportInitialize)(this.heurekaDataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ToolTip toolTip1;
        private Heureka.BaseLayer.HeurekaForms.HeurekaDataGridView heurekaDataGridView1;
        private ToolStrip toolStrip1;
        private ToolStripButton _selectPropertiesToolStripButton;
        private ToolStripButton copyToolStripButton;
        private ToolStripButton _helpButton;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem showHelpToolStripMenuItem;
    }
}
