namespace Teldevex.Heureka.Geoprocessing.UI.Helpers
{
    partial class FileListSelectControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileListSelectControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.includeFileCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.fileNameTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.isBlueTargetColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.featureType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bufferWidthCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.useFilterCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.filterButtonColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.addFileButton = new System.Windows.Forms.ToolStripButton();
            this.removeFileButton = new System.Windows.Forms.ToolStripButton();
            this.saveButton = new System.Windows.Forms.ToolStripButton();
            this.openButton = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.includeFileCheckBoxColumn,
            this.fileNameTextBoxColumn,
            this.isBlueTargetColumn,
            this.featureType,
            this.bufferWidthCol,
            this.useFilterCheckBoxColumn,
            this.filterButtonColumn});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseUp);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            // 
            // includeFileCheckBoxColumn
            // 
            this.includeFileCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.includeFileCheckBoxColumn, "includeFileCheckBoxColumn");
            this.includeFileCheckBoxColumn.Name = "includeFileCheckBoxColumn";
            // 
            // fileNameTextBoxColumn
            // 
            this.fileNameTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.fileNameTextBoxColumn, "fileNameTextBoxColumn");
            this.fileNameTextBoxColumn.Name = "fileNameTextBoxColumn";
            // 
            // isBlueTargetColumn
            // 
            resources.ApplyResources(this.isBlueTargetColumn, "isBlueTargetColumn");
            this.isBlueTargetColumn.Name = "isBlueTargetColumn";
            // 
            // featureType
            // 
            resources.ApplyResources(this.featureType, "featureType");
            this.featureType.Name = "featureType";
            this.featureType.ReadOnly = true;
            // 
            // bufferWidthCol
            // 
            dataGridViewCellStyle1.Format = "N0";
            this.bufferWidthCol.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.bufferWidthCol, "bufferWidthCol");
            this.bufferWidthCol.MaxInputLength = 6;
            this.bufferWidthCol.Name = "bufferWidthCol";
            // 
            // useFilterCheckBoxColumn
            // 
            resources.ApplyResources(this.useFilterCheckBoxColumn, "useFilterCheckBoxColumn");
            this.useFilterCheckBoxColumn.Name = "useFilterCheckBoxColumn";
            // 
            // filterButtonColumn
            // 
            resources.ApplyResources(this.filterButtonColumn, "filterButtonColumn");
            this.filterButtonColumn.Name = "filterButtonColumn";
            this.filterButtonColumn.Text = "Edit...";
            this.filterButtonColumn.UseColumnTextForButtonValue = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addFileButton,
            this.removeFileButton,
            this.saveButton,
            this.openButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // addFileButton
            // 
            this.addFileButton.Image = global::Teldevex.Heureka.Geoprocessing.UI.Properties.Resources.add2;
            resources.ApplyResources(this.addFileButton, "addFileButton");
            this.addFileButton.Name = "addFileButton";
            this.addFileButton.Click += new System.EventHandler(this.addFileButton_Click);
            // 
            // removeFileButton
            // 
            this.removeFileButton.Image = global::Teldevex.Heureka.Geoprocessing.UI.Properties.Resources.delete2;
            resources.ApplyResources(this.removeFileButton, "removeFileButton");
            this.removeFileButton.Name = "removeFileButton";
            this.removeFileButton.Click += new System.EventHandler(this.removeFileButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Image = global::Teldevex.Heureka.Geoprocessing.UI.Properties.Resources.Save;
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // openButton
            // 
            resources.ApplyResources(this.openButton, "openButton");
            this.openButton.Name = "openButton";
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            resources.ApplyResources(this.removeToolStripMenuItem, "removeToolStripMenuItem");
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeFileButton_Click);
            // 
            // FileListSelectControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FileListSelectControl";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton addFileButton;
        private System.Windows.Forms.ToolStripButton removeFileButton;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton saveButton;
        private System.Windows.Forms.ToolStripButton openButton;
        private System.Windows.Forms.DataGridViewCheckBoxColumn includeFileCheckBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fileNameTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn isBlueTargetColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn featureType;
        private System.Windows.Forms.DataGridViewTextBoxColumn bufferWidthCol;
        private System.Windows.Forms.DataGridViewCheckBoxColumn useFilterCheckBoxColumn;
        private System.Windows.Forms.DataGridViewButtonColumn filterButtonColumn;
        #endregion
    }
}
