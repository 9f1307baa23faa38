namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    partial class ManageCategoryConfigsDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageCategoryConfigsDialog));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this._filenameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._displayNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._numRowsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this._removeButton = new System.Windows.Forms.Button();
            this._renameButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._filenameColumn,
            this._displayNameColumn,
            this._numRowsColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // _filenameColumn
            // 
            this._filenameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._filenameColumn.DataPropertyName = "Filename";
            resources.ApplyResources(this._filenameColumn, "_filenameColumn");
            this._filenameColumn.Name = "_filenameColumn";
            this._filenameColumn.ReadOnly = true;
            // 
            // _displayNameColumn
            // 
            this._displayNameColumn.DataPropertyName = "DisplayName";
            this._displayNameColumn.FillWeight = 130F;
            resources.ApplyResources(this._displayNameColumn, "_displayNameColumn");
            this._displayNameColumn.Name = "_displayNameColumn";
            this._displayNameColumn.ReadOnly = true;
            // 
            // _numRowsColumn
            // 
            this._numRowsColumn.DataPropertyName = "NumRows";
            this._numRowsColumn.FillWeight = 60F;
            resources.ApplyResources(this._numRowsColumn, "_numRowsColumn");
            this._numRowsColumn.Name = "_numRowsColumn";
            this._numRowsColumn.ReadOnly = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this._removeButton);
            this.panel1.Controls.Add(this._renameButton);
            this.panel1.Controls.Add(this._closeButton);
            this.panel1.Name = "panel1";
            // 
            // _removeButton
            // 
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.delete2;
            this._removeButton.Name = "_removeButton";
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // _renameButton
            // 
            resources.ApplyResources(this._renameButton, "_renameButton");
            this._renameButton.Name = "_renameButton";
            this._renameButton.UseVisualStyleBackColor = true;
            this._renameButton.Click += new System.EventHandler(this._renameButton_Click);
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            // 
            // ManageCategoryConfigsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageCategoryConfigsDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.Load += new System.EventHandler(this.ManageCategoryConfigsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.Button _removeButton;
        private System.Windows.Forms.Button _renameButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn _filenameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _displayNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _numRowsColumn;
    }
}
