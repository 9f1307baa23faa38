namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class InitialStateContainerControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InitialStateContainerControl));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.overviewTabPage = new System.Windows.Forms.TabPage();
            this.mapTabPage = new System.Windows.Forms.TabPage();
            this.detailsTabPage = new System.Windows.Forms.TabPage();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.calculateInitialStateToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._addGraphButton = new System.Windows.Forms.ToolStripButton();
            this.selectColumnsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._showDiagramTreeButton = new System.Windows.Forms.ToolStripButton();
            this._configureAgeClassButton = new System.Windows.Forms.ToolStripButton();
            this._configureSIClassButton = new System.Windows.Forms.ToolStripButton();
            this.helpButton = new System.Windows.Forms.ToolStripButton();
            this._forestDomainComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tabControl1);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.overviewTabPage);
            this.tabControl1.Controls.Add(this.mapTabPage);
            this.tabControl1.Controls.Add(this.detailsTabPage);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // overviewTabPage
            // 
            resources.ApplyResources(this.overviewTabPage, "overviewTabPage");
            this.overviewTabPage.Name = "overviewTabPage";
            this.overviewTabPage.UseVisualStyleBackColor = true;
            // 
            // mapTabPage
            // 
            resources.ApplyResources(this.mapTabPage, "mapTabPage");
            this.mapTabPage.Name = "mapTabPage";
            this.mapTabPage.UseVisualStyleBackColor = true;
            // 
            // detailsTabPage
            // 
            resources.ApplyResources(this.detailsTabPage, "detailsTabPage");
            this.detailsTabPage.Name = "detailsTabPage";
            this.detailsTabPage.UseVisualStyleBackColor = true;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.calculateInitialStateToolStripButton,
            this._addGraphButton,
            this.selectColumnsToolStripButton,
            this._showDiagramTreeButton,
            this._configureAgeClassButton,
            this._configureSIClassButton,
            this.helpButton,
            this._forestDomainComboBox});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // calculateInitialStateToolStripButton
            // 
            this.calculateInitialStateToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.refresh2;
            resources.ApplyResources(this.calculateInitialStateToolStripButton, "calculateInitialStateToolStripButton");
            this.calculateInitialStateToolStripButton.Name = "calculateInitialStateToolStripButton";
            this.calculateInitialStateToolStripButton.Click += new System.EventHandler(this.calculateInitialStateToolStripButton_Click);
            // 
            // _addGraphButton
            // 
            this._addGraphButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.add2;
            resources.ApplyResources(this._addGraphButton, "_addGraphButton");
            this._addGraphButton.Name = "_addGraphButton";
            this._addGraphButton.Click += new System.EventHandler(this._addGraphButton_Click);
            // 
            // selectColumnsToolStripButton
            // 
            this.selectColumnsToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.table_preferences;
            resources.ApplyResources(this.selectColumnsToolStripButton, "selectColumnsToolStripButton");
            this.selectColumnsToolStripButton.Name = "selectColumnsToolStripButton";
            this.selectColumnsToolStripButton.Click += new System.EventHandler(this.selectColumnsToolStripButton_Click);
            // 
            // _showDiagramTreeButton
            // 
            this._showDiagramTreeButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.Graph;
            resources.ApplyResources(this._showDiagramTreeButton, "_showDiagramTreeButton");
            this._showDiagramTreeButton.Name = "_showDiagramTreeButton";
            this._showDiagramTreeButton.Click += new System.EventHandler(this._showDiagramTreeButton_Click);
            // 
            // _configureAgeClassButton
            // 
            this._configureAgeClassButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.age_class;
            resources.ApplyResources(this._configureAgeClassButton, "_configureAgeClassButton");
            this._configureAgeClassButton.Name = "_configureAgeClassButton";
            this._configureAgeClassButton.Click += new System.EventHandler(this._configureAgeClassButton_Click);
            // 
            // _configureSIClassButton
            // 
            this._configureSIClassButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.si_class;
            resources.ApplyResources(this._configureSIClassButton, "_configureSIClassButton");
            this._configureSIClassButton.Name = "_configureSIClassButton";
            this._configureSIClassButton.Click += new System.EventHandler(this._configureSIClassButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.helpButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.help;
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // _forestDomainComboBox
            // 
            this._forestDomainComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._forestDomainComboBox.Name = "_forestDomainComboBox";
            resources.ApplyResources(this._forestDomainComboBox, "_forestDomainComboBox");
            this._forestDomainComboBox.DropDownClosed += new System.EventHandler(this._forestDomainComboBox_DropDownClosed);
            // 
            // InitialStateContainerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "InitialStateContainerControl";
            this.Load += new System.EventHandler(this.InitialStateContainerControl_Load);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton calculateInitialStateToolStripButton;
        private System.Windows.Forms.ToolStripButton selectColumnsToolStripButton;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage overviewTabPage;
        private System.Windows.Forms.TabPage mapTabPage;
        private System.Windows.Forms.TabPage detailsTabPage;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripButton _addGraphButton;
        private System.Windows.Forms.ToolStripButton _showDiagramTreeButton;
        private System.Windows.Forms.ToolStripButton _configureAgeClassButton;
        private System.Windows.Forms.ToolStripButton _configureSIClassButton;
        private System.Windows.Forms.ToolStripButton helpButton;
        private System.Windows.Forms.ToolStripComboBox _forestDomainComboBox;
    }
}
