using Crownwood.DotNetMagic.Common;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    partial class CategoryAssignmentOverviewDialog
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryAssignmentOverviewDialog));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.forestDomainColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.assignmentMethodColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.importedConfigurationColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.previewButtonColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this._manageConfigurationsButton = new System.Windows.Forms.Button();
            this._importButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.forestDomainColumn,
            this.assignmentMethodColumn,
            this.importedConfigurationColumn,
            this.previewButtonColumn});
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            // 
            // forestDomainColumn
            // 
            this.forestDomainColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.forestDomainColumn.DataPropertyName = "ForestDomainName";
            resources.ApplyResources(this.forestDomainColumn, "forestDomainColumn");
            this.forestDomainColumn.Name = "forestDomainColumn";
            this.forestDomainColumn.ReadOnly = true;
            // 
            // assignmentMethodColumn
            // 
            this.assignmentMethodColumn.DataPropertyName = "AssignmentMethod";
            this.assignmentMethodColumn.FillWeight = 160F;
            resources.ApplyResources(this.assignmentMethodColumn, "assignmentMethodColumn");
            this.assignmentMethodColumn.Name = "assignmentMethodColumn";
            // 
            // importedConfigurationColumn
            // 
            this.importedConfigurationColumn.DataPropertyName = "ConfigGuid";
            this.importedConfigurationColumn.FillWeight = 130F;
            resources.ApplyResources(this.importedConfigurationColumn, "importedConfigurationColumn");
            this.importedConfigurationColumn.Name = "importedConfigurationColumn";
            // 
            // previewButtonColumn
            // 
            this.previewButtonColumn.FillWeight = 75F;
            resources.ApplyResources(this.previewButtonColumn, "previewButtonColumn");
            this.previewButtonColumn.Name = "previewButtonColumn";
            this.previewButtonColumn.Text = "Preview";
            this.previewButtonColumn.UseColumnTextForButtonValue = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this._manageConfigurationsButton);
            this.panel1.Controls.Add(this._importButton);
            this.panel1.Controls.Add(this._okButton);
            this.panel1.Controls.Add(this._cancelButton);
            this.panel1.Name = "panel1";
            // 
            // _manageConfigurationsButton
            // 
            resources.ApplyResources(this._manageConfigurationsButton, "_manageConfigurationsButton");
            this._manageConfigurationsButton.Name = "_manageConfigurationsButton";
            this._manageConfigurationsButton.UseVisualStyleBackColor = true;
            this._manageConfigurationsButton.Click += new System.EventHandler(this._manageConfigurationsButton_Click);
            // 
            // _importButton
            // 
            resources.ApplyResources(this._importButton, "_importButton");
            this._importButton.Name = "_importButton";
            this._importButton.UseVisualStyleBackColor = true;
            this._importButton.Click += new System.EventHandler(this._importButton_Click);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // CategoryAssignmentOverviewDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.Name = "CategoryAssignmentOverviewDialog";
            this.Style = VisualStyle.IDE2005;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _importButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn forestDomainColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn assignmentMethodColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn importedConfigurationColumn;
        private System.Windows.Forms.DataGridViewButtonColumn previewButtonColumn;
        private System.Windows.Forms.Button _manageConfigurationsButton;
    }
}
