namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    partial class ModelManagerControl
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModelManagerControl));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.modelExplorerControl = new ModelExplorerControl();
            this.modelsGroupBox = new System.Windows.Forms.GroupBox();
            this._modelsTreeView = new System.Windows.Forms.TreeView();
            this.modelsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._createModelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._newFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._openWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._openFileExplorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.modelsToolStrip = new System.Windows.Forms.ToolStrip();
            this._viewToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._refreshButton = new System.Windows.Forms.ToolStripButton();
            this._newFolderButton = new System.Windows.Forms.ToolStripButton();
            this._copyModelButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._expandButton = new System.Windows.Forms.ToolStripButton();
            this._collapseButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._modelWizardButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.modelsGroupBox.SuspendLayout();
            this.modelsContextMenuStrip.SuspendLayout();
            this.modelsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.modelExplorerControl);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.modelsGroupBox);
            // 
            // modelExplorerControl
            // 
            this.modelExplorerControl.AllowDrop = true;
            resources.ApplyResources(this.modelExplorerControl, "modelExplorerControl");
            this.modelExplorerControl.Name = "modelExplorerControl";
            // 
            // modelsGroupBox
            // 
            this.modelsGroupBox.Controls.Add(this._modelsTreeView);
            this.modelsGroupBox.Controls.Add(this.modelsToolStrip);
            resources.ApplyResources(this.modelsGroupBox, "modelsGroupBox");
            this.modelsGroupBox.Name = "modelsGroupBox";
            this.modelsGroupBox.TabStop = false;
            // 
            // _modelsTreeView
            // 
            this._modelsTreeView.AllowDrop = true;
            this._modelsTreeView.ContextMenuStrip = this.modelsContextMenuStrip;
            resources.ApplyResources(this._modelsTreeView, "_modelsTreeView");
            this._modelsTreeView.HideSelection = false;
            this._modelsTreeView.Name = "_modelsTreeView";
            this._modelsTreeView.StateImageList = this.imageList1;
            this._modelsTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.modelsTreeView_AfterLabelEdit);
            this._modelsTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.modelsTreeView_ItemDrag);
            this._modelsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.modelsTreeView_AfterSelect);
            this._modelsTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.modelsTreeView_DragDrop);
            this._modelsTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.modelsTreeView_DragEnter);
            this._modelsTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.modelsTreeView_DragOver);
            this._modelsTreeView.DoubleClick += new System.EventHandler(this.modelsTreeView_DoubleClick);
            // 
            // modelsContextMenuStrip
            // 
            this.modelsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._viewToolStripMenuItem,
            this._refreshToolStripMenuItem,
            this.toolStripSeparator2,
            this._createModelToolStripMenuItem,
            this._newFolderToolStripMenuItem,
            this._deleteToolStripMenuItem,
            this._copyToolStripMenuItem,
            this._renameToolStripMenuItem,
            this.toolStripSeparator3,
            this._openWizardToolStripMenuItem,
            this._openFileExplorerToolStripMenuItem});
            this.modelsContextMenuStrip.Name = "modelManagerControlContextMenuStrip";
            resources.ApplyResources(this.modelsContextMenuStrip, "modelsContextMenuStrip");
            // 
            // _viewToolStripMenuItem
            // 
            this._viewToolStripMenuItem.Image = Properties.Resources.data_view;
            this._viewToolStripMenuItem.Name = "_viewToolStripMenuItem";
            resources.ApplyResources(this._viewToolStripMenuItem, "_viewToolStripMenuItem");
            this._viewToolStripMenuItem.Click += new System.EventHandler(this.viewToolStripButton_Click);
            // 
            // _refreshToolStripMenuItem
            // 
            this._refreshToolStripMenuItem.Image = Properties.Resources.refresh2;
            this._refreshToolStripMenuItem.Name = "_refreshToolStripMenuItem";
            resources.ApplyResources(this._refreshToolStripMenuItem, "_refreshToolStripMenuItem");
            this._refreshToolStripMenuItem.Click += new System.EventHandler(this._refreshButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _createModelToolStripMenuItem
            // 
            this._createModelToolStripMenuItem.Name = "_createModelToolStripMenuItem";
            resources.ApplyResources(this._createModelToolStripMenuItem, "_createModelToolStripMenuItem");
            this._createModelToolStripMenuItem.Click += new System.EventHandler(this._createModelToolStripMenuItem_Click);
            // 
            // _newFolderToolStripMenuItem
            // 
            resources.ApplyResources(this._newFolderToolStripMenuItem, "_newFolderToolStripMenuItem");
            this._newFolderToolStripMenuItem.Name = "_newFolderToolStripMenuItem";
            this._newFolderToolStripMenuItem.Click += new System.EventHandler(this._newFolderToolStripMenuItem_Click);
            // 
            // _deleteToolStripMenuItem
            // 
            this._deleteToolStripMenuItem.Image = Properties.Resources.DeleteHS;
            this._deleteToolStripMenuItem.Name = "_deleteToolStripMenuItem";
            resources.ApplyResources(this._deleteToolStripMenuItem, "_deleteToolStripMenuItem");
            this._deleteToolStripMenuItem.Click += new System.EventHandler(this._deleteToolStripMenuItem_Click);
            // 
            // _copyToolStripMenuItem
            // 
            this._copyToolStripMenuItem.Name = "_copyToolStripMenuItem";
            resources.ApplyResources(this._copyToolStripMenuItem, "_copyToolStripMenuItem");
            this._copyToolStripMenuItem.Click += new System.EventHandler(this._copyToolStripMenuItem_Click);
            // 
            // _renameToolStripMenuItem
            // 
            this._renameToolStripMenuItem.Name = "_renameToolStripMenuItem";
            resources.ApplyResources(this._renameToolStripMenuItem, "_renameToolStripMenuItem");
            this._renameToolStripMenuItem.Click += new System.EventHandler(this._renameToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // _openWizardToolStripMenuItem
            // 
            this._openWizardToolStripMenuItem.Name = "_openWizardToolStripMenuItem";
            resources.ApplyResources(this._openWizardToolStripMenuItem, "_openWizardToolStripMenuItem");
            this._openWizardToolStripMenuItem.Click += new System.EventHandler(this._openWizardToolStripMenuItem_Click);
            // 
            // _openFileExplorerToolStripMenuItem
            // 
            this._openFileExplorerToolStripMenuItem.Name = "_openFileExplorerToolStripMenuItem";
            resources.ApplyResources(this._openFileExplorerToolStripMenuItem, "_openFileExplorerToolStripMenuItem");
            this._openFileExplorerToolStripMenuItem.Click += new System.EventHandler(this._openFileExplorerToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "folder.ico");
            this.imageList1.Images.SetKeyName(1, "gears.png");
            this.imageList1.Images.SetKeyName(2, "warning-sign.png");
            // 
            // modelsToolStrip
            // 
            this.modelsToolStrip.BackColor = System.Drawing.Color.Transparent;
            this.modelsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._viewToolStripButton,
            this._deleteToolStripButton,
            this._refreshButton,
            this._newFolderButton,
            this._copyModelButton,
            this.toolStripSeparator1,
            this._expandButton,
            this._collapseButton,
            this.toolStripSeparator4,
            this._modelWizardButton,
            this.toolStripSeparator5});
            this.modelsToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.modelsToolStrip, "modelsToolStrip");
            this.modelsToolStrip.Name = "modelsToolStrip";
            // 
            // _viewToolStripButton
            // 
            this._viewToolStripButton.Image = Properties.Resources.data_view;
            resources.ApplyResources(this._viewToolStripButton, "_viewToolStripButton");
            this._viewToolStripButton.Name = "_viewToolStripButton";
            this._viewToolStripButton.Tag = "";
            this._viewToolStripButton.Click += new System.EventHandler(this.viewToolStripButton_Click);
            // 
            // _deleteToolStripButton
            // 
            this._deleteToolStripButton.Image = Properties.Resources.DeleteHS;
            resources.ApplyResources(this._deleteToolStripButton, "_deleteToolStripButton");
            this._deleteToolStripButton.Name = "_deleteToolStripButton";
            this._deleteToolStripButton.Tag = "";
            this._deleteToolStripButton.Click += new System.EventHandler(this.deleteToolStripButton_Click);
            // 
            // _refreshButton
            // 
            this._refreshButton.Image = Properties.Resources.refresh2;
            resources.ApplyResources(this._refreshButton, "_refreshButton");
            this._refreshButton.Name = "_refreshButton";
            this._refreshButton.Click += new System.EventHandler(this._refreshButton_Click);
            // 
            // _newFolderButton
            // 
            resources.ApplyResources(this._newFolderButton, "_newFolderButton");
            this._newFolderButton.Name = "_newFolderButton";
            this._newFolderButton.Click += new System.EventHandler(this.newFolderButton_Click);
            // 
            // _copyModelButton
            // 
            this._copyModelButton.Image = Properties.Resources.CopyHS;
            resources.ApplyResources(this._copyModelButton, "_copyModelButton");
            this._copyModelButton.Name = "_copyModelButton";
            this._copyModelButton.Click += new System.EventHandler(this._copyModelButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _expandButton
            // 
            this._expandButton.Image = Properties.Resources.collapse;
            resources.ApplyResources(this._expandButton, "_expandButton");
            this._expandButton.Name = "_expandButton";
            this._expandButton.Click += new System.EventHandler(this.expandButton_Click);
            // 
            // _collapseButton
            // 
            this._collapseButton.Image = Properties.Resources.collapse;
            resources.ApplyResources(this._collapseButton, "_collapseButton");
            this._collapseButton.Name = "_collapseButton";
            this._collapseButton.Click += new System.EventHandler(this.collapseButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // _modelWizardButton
            // 
            this._modelWizardButton.Image = Properties.Resources.wizard;
            resources.ApplyResources(this._modelWizardButton, "_modelWizardButton");
            this._modelWizardButton.Name = "_modelWizardButton";
            this._modelWizardButton.Click += new System.EventHandler(this._modelWizardButton_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // ModelManagerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "ModelManagerControl";
            this.Load += new System.EventHandler(this.modelManagerControl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.modelsGroupBox.ResumeLayout(false);
            this.modelsGroupBox.PerformLayout();
            this.modelsContextMenuStrip.ResumeLayout(false);
            this.modelsToolStrip.ResumeLayout(false);
            this.modelsToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox modelsGroupBox;
        private System.Windows.Forms.TreeView _modelsTreeView;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStrip modelsToolStrip;
        private System.Windows.Forms.ToolStripButton _deleteToolStripButton;
        private System.Windows.Forms.ToolStripButton _viewToolStripButton;
        private System.Windows.Forms.ToolStripButton _refreshButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _expandButton;
        private System.Windows.Forms.ToolStripButton _newFolderButton;
        private System.Windows.Forms.ToolStripButton _collapseButton;
        private ModelExplorerControl modelExplorerControl;
        private System.Windows.Forms.ContextMenuStrip modelsContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _refreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem _createModelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _newFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _renameToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem _openWizardToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton _copyModelButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton _modelWizardButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem _openFileExplorerToolStripMenuItem;
    }
}
