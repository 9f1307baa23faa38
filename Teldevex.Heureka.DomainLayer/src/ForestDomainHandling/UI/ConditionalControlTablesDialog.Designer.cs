namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    partial class ConditionalControlTablesDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalControlTablesDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this._viewAssignmentsButton = new System.Windows.Forms.Button();
            this._tabControl = new System.Windows.Forms.TabControl();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._addTableToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._removeTableToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._editTableToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this._viewAssignmentsButton);
            this.panel1.Controls.Add(this._cancelButton);
            this.panel1.Controls.Add(this._okButton);
            this.panel1.Name = "panel1";
            // 
            // _viewAssignmentsButton
            // 
            resources.ApplyResources(this._viewAssignmentsButton, "_viewAssignmentsButton");
            this._viewAssignmentsButton.Name = "_viewAssignmentsButton";
            this._viewAssignmentsButton.UseVisualStyleBackColor = true;
            this._viewAssignmentsButton.Click += new System.EventHandler(this.viewAssignmentsButton_Click);
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addTableToolStripButton,
            this._removeTableToolStripButton,
            this._editTableToolStripButton,
            this.toolStripSeparator1,
            this._helpToolStripButton});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // _addTableToolStripButton
            // 
            resources.ApplyResources(this._addTableToolStripButton, "_addTableToolStripButton");
            this._addTableToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.element_add;
            this._addTableToolStripButton.Name = "_addTableToolStripButton";
            this._addTableToolStripButton.Click += new System.EventHandler(this.addTableToolStripButton_Click);
            // 
            // _removeTableToolStripButton
            // 
            resources.ApplyResources(this._removeTableToolStripButton, "_removeTableToolStripButton");
            this._removeTableToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.element_delete;
            this._removeTableToolStripButton.Name = "_removeTableToolStripButton";
            this._removeTableToolStripButton.Click += new System.EventHandler(this.removeTableToolStripButton_Click);
            // 
            // _editTableToolStripButton
            // 
            resources.ApplyResources(this._editTableToolStripButton, "_editTableToolStripButton");
            this._editTableToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.element_edit;
            this._editTableToolStripButton.Name = "_editTableToolStripButton";
            this._editTableToolStripButton.Click += new System.EventHandler(this.editTableToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // _helpToolStripButton
            // 
            resources.ApplyResources(this._helpToolStripButton, "_helpToolStripButton");
            this._helpToolStripButton.Name = "_helpToolStripButton";
            this._helpToolStripButton.Click += new System.EventHandler(this.helpToolStripButton_Click);
            // 
            // ConditionalControlTablesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Name = "ConditionalControlTablesDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.panel1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.Button _viewAssignmentsButton;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _addTableToolStripButton;
        private System.Windows.Forms.ToolStripButton _removeTableToolStripButton;
        private System.Windows.Forms.ToolStripButton _editTableToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _helpToolStripButton;
    }
}
