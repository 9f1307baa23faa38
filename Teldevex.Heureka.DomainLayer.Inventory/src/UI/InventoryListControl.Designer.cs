namespace Teldevex.Heureka.DomainLayer.Inventory.UI {
    partial class InventoryListControl {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView _dataGridView1;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton refreshToolStripButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn DescriptionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SampleDesignColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ModifiedByColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ModifiedDateColumn;

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventoryListControl));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this._dataGridView1 = new System.Windows.Forms.DataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.refreshToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.DescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SampleDesignColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModifiedByColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModifiedDateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this._dataGridView1);
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Name = "toolStripContainer1";
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // _dataGridView1
            // 
            resources.ApplyResources(this._dataGridView1, "_dataGridView1");
            this._dataGridView1.AllowUserToAddRows = false;
            this._dataGridView1.AllowUserToDeleteRows = false;
            this._dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this._dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.DescriptionColumn,
                this.SampleDesignColumn,
                this.StatusColumn,
                this.ModifiedByColumn,
                this.ModifiedDateColumn});
            this._dataGridView1.GridColor = System.Drawing.SystemColors.Control;
            this._dataGridView1.MultiSelect = false;
            this._dataGridView1.Name = "_dataGridView1";
            this._dataGridView1.ReadOnly = true;
            this._dataGridView1.RowHeadersVisible = false;
            this._dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._dataGridView1_DataError);
            this._dataGridView1.SelectionChanged += new System.EventHandler(this._dataGridView1_SelectionChanged);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.refreshToolStripButton});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // refreshToolStripButton
            // 
            resources.ApplyResources(this.refreshToolStripButton, "refreshToolStripButton");
            this.refreshToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Inventory.Properties.Resources.refresh;
            this.refreshToolStripButton.Name = "refreshToolStripButton";
            this.refreshToolStripButton.Click += new System.EventHandler(this.refreshToolStripButton_Click);
            // 
            // DescriptionColumn
            // 
            this.DescriptionColumn.FillWeight = 88.45354F;
            resources.ApplyResources(this.DescriptionColumn, "DescriptionColumn");
            this.DescriptionColumn.Name = "DescriptionColumn";
            this.DescriptionColumn.ReadOnly = true;
            // 
            // SampleDesignColumn
            // 
            this.SampleDesignColumn.FillWeight = 113.9931F;
            resources.ApplyResources(this.SampleDesignColumn, "SampleDesignColumn");
            this.SampleDesignColumn.Name = "SampleDesignColumn";
            this.SampleDesignColumn.ReadOnly = true;
            // 
            // StatusColumn
            // 
            this.StatusColumn.FillWeight = 73.99653F;
            resources.ApplyResources(this.StatusColumn, "StatusColumn");
            this.StatusColumn.Name = "StatusColumn";
            this.StatusColumn.ReadOnly = true;
            // 
            // ModifiedByColumn
            // 
            this.ModifiedByColumn.FillWeight = 96.65334F;
            resources.ApplyResources(this.ModifiedByColumn, "ModifiedByColumn");
            this.ModifiedByColumn.Name = "ModifiedByColumn";
            this.ModifiedByColumn.ReadOnly = true;
            // 
            // ModifiedDateColumn
            // 
            this.ModifiedDateColumn.FillWeight = 126.9036F;
            resources.ApplyResources(this.ModifiedDateColumn, "ModifiedDateColumn");
            this.ModifiedDateColumn.Name = "ModifiedDateColumn";
            this.ModifiedDateColumn.ReadOnly = true;
            // 
            // InventoryListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "InventoryListControl";
            this.Load += new System.EventHandler(this.InventoryListControl_Load);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
