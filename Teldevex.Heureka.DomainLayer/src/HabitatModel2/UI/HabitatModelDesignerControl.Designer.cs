namespace Teldevex.Heureka.DomainLayer.HabitatModel2.UI
{
    partial class HabitatModelDesignerControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HabitatModelDesignerControl));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._numEditCellSize = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._labelCellSize = new System.Windows.Forms.Label();
            this._enumComboBoxHabitatModelType = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._labelName = new System.Windows.Forms.Label();
            this._textBoxName = new System.Windows.Forms.TextBox();
            this._labelModelType = new System.Windows.Forms.Label();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this._tabControlStandCriteriaHabitatScore = new System.Windows.Forms.TabControl();
            this._tabPageHabitatScore1 = new System.Windows.Forms.TabPage();
            this._conditionPropertyContainerControlHabitatScore1 = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToHabitatScore05ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.replaceHabitatScore05With1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._tabPageHabitatScore05 = new System.Windows.Forms.TabPage();
            this._conditionPropertyContainerControlHabitatScore05 = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl();
            this._tabPageInteriorEdge = new System.Windows.Forms.TabPage();
            this._labelInteriodEdgeDescription = new System.Windows.Forms.Label();
            this._checkBoxHandleMissingDataAsNoLand = new System.Windows.Forms.CheckBox();
            this._numEditFactor = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._labelDistanceUnit = new System.Windows.Forms.Label();
            this._labelReductionFactorInteriorEdge = new System.Windows.Forms.Label();
            this._labelDistance = new System.Windows.Forms.Label();
            this._textBoxDistance = new System.Windows.Forms.TextBox();
            this._conditionPropertyContainerControlInteriorEdge = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl();
            this._groupBoxNeighborhoodCriteria = new System.Windows.Forms.GroupBox();
            this._labelAreaUnit = new System.Windows.Forms.Label();
            this._textBoxRadius = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._numEditArea = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._textBoxMinimumAreaPercent = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._textBoxMinimumArea = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._labelMinumumAreaPercent = new System.Windows.Forms.Label();
            this._checkBoxUseNeighborhoodCriteria = new System.Windows.Forms.CheckBox();
            this._labelMinimumAreaUnits = new System.Windows.Forms.Label();
            this._labelRadiusUnit = new System.Windows.Forms.Label();
            this._labelMinimumArea = new System.Windows.Forms.Label();
            this._labelRadius = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._enumComboBoxHabitatModelType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this._tabControlStandCriteriaHabitatScore.SuspendLayout();
            this._tabPageHabitatScore1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this._tabPageHabitatScore05.SuspendLayout();
            this._tabPageInteriorEdge.SuspendLayout();
            this._groupBoxNeighborhoodCriteria.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._numEditCellSize);
            this.splitContainer1.Panel1.Controls.Add(this._labelCellSize);
            this.splitContainer1.Panel1.Controls.Add(this._enumComboBoxHabitatModelType);
            this.splitContainer1.Panel1.Controls.Add(this._labelName);
            this.splitContainer1.Panel1.Controls.Add(this._textBoxName);
            this.splitContainer1.Panel1.Controls.Add(this._labelModelType);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // _numEditCellSize
            // 
            this._numEditCellSize.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._numEditCellSize, "_numEditCellSize");
            this._numEditCellSize.Name = "_numEditCellSize";
            this._numEditCellSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._numEditCellSize_KeyPress);
            // 
            // _labelCellSize
            // 
            resources.ApplyResources(this._labelCellSize, "_labelCellSize");
            this._labelCellSize.Name = "_labelCellSize";
            // 
            // _enumComboBoxHabitatModelType
            // 
            this._enumComboBoxHabitatModelType.EnumType = null;
            resources.ApplyResources(this._enumComboBoxHabitatModelType, "_enumComboBoxHabitatModelType");
            this._enumComboBoxHabitatModelType.Name = "_enumComboBoxHabitatModelType";
            this._enumComboBoxHabitatModelType.ResourceManager = null;
            this._enumComboBoxHabitatModelType.SelectedIndex = -1;
            this._enumComboBoxHabitatModelType.SelectedValue = null;
            this._enumComboBoxHabitatModelType.SelectedValues = null;
            this._enumComboBoxHabitatModelType.Subset = null;
            // 
            // _labelName
            // 
            resources.ApplyResources(this._labelName, "_labelName");
            this._labelName.Name = "_labelName";
            // 
            // _textBoxName
            // 
            resources.ApplyResources(this._textBoxName, "_textBoxName");
            this._textBoxName.Name = "_textBoxName";
            this._textBoxName.TextChanged += new System.EventHandler(this._textBoxName_TextChanged);
            this._textBoxName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._textBoxName_KeyPress);
            // 
            // _labelModelType
            // 
            resources.ApplyResources(this._labelModelType, "_labelModelType");
            this._labelModelType.Name = "_labelModelType";
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this._tabControlStandCriteriaHabitatScore);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this._groupBoxNeighborhoodCriteria);
            // 
            // _tabControlStandCriteriaHabitatScore
            // 
            this._tabControlStandCriteriaHabitatScore.Controls.Add(this._tabPageHabitatScore1);
            this._tabControlStandCriteriaHabitatScore.Controls.Add(this._tabPageHabitatScore05);
            this._tabControlStandCriteriaHabitatScore.Controls.Add(this._tabPageInteriorEdge);
            resources.ApplyResources(this._tabControlStandCriteriaHabitatScore, "_tabControlStandCriteriaHabitatScore");
            this._tabControlStandCriteriaHabitatScore.Name = "_tabControlStandCriteriaHabitatScore";
            this._tabControlStandCriteriaHabitatScore.SelectedIndex = 0;
            // 
            // _tabPageHabitatScore1
            // 
            this._tabPageHabitatScore1.Controls.Add(this._conditionPropertyContainerControlHabitatScore1);
            resources.ApplyResources(this._tabPageHabitatScore1, "_tabPageHabitatScore1");
            this._tabPageHabitatScore1.Name = "_tabPageHabitatScore1";
            this._tabPageHabitatScore1.UseVisualStyleBackColor = true;
            // 
            // _conditionPropertyContainerControlHabitatScore1
            // 
            this._conditionPropertyContainerControlHabitatScore1.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this._conditionPropertyContainerControlHabitatScore1, "_conditionPropertyContainerControlHabitatScore1");
            this._conditionPropertyContainerControlHabitatScore1.Name = "_conditionPropertyContainerControlHabitatScore1";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToHabitatScore05ToolStripMenuItem,
            this.replaceHabitatScore05With1ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // copyToHabitatScore05ToolStripMenuItem
            // 
            resources.ApplyResources(this.copyToHabitatScore05ToolStripMenuItem, "copyToHabitatScore05ToolStripMenuItem");
            this.copyToHabitatScore05ToolStripMenuItem.Name = "copyToHabitatScore05ToolStripMenuItem";
            this.copyToHabitatScore05ToolStripMenuItem.Click += new System.EventHandler(this.copyToHabitatScore05ToolStripMenuItem_Click);
            // 
            // replaceHabitatScore05With1ToolStripMenuItem
            // 
            resources.ApplyResources(this.replaceHabitatScore05With1ToolStripMenuItem, "replaceHabitatScore05With1ToolStripMenuItem");
            this.replaceHabitatScore05With1ToolStripMenuItem.Name = "replaceHabitatScore05With1ToolStripMenuItem";
            this.replaceHabitatScore05With1ToolStripMenuItem.Click += new System.EventHandler(this.replaceHabitatScore05With1ToolStripMenuItem_Click);
            // 
            // _tabPageHabitatScore05
            // 
            this._tabPageHabitatScore05.Controls.Add(this._conditionPropertyContainerControlHabitatScore05);
            resources.ApplyResources(this._tabPageHabitatScore05, "_tabPageHabitatScore05");
            this._tabPageHabitatScore05.Name = "_tabPageHabitatScore05";
            this._tabPageHabitatScore05.UseVisualStyleBackColor = true;
            // 
            // _conditionPropertyContainerControlHabitatScore05
            // 
            resources.ApplyResources(this._conditionPropertyContainerControlHabitatScore05, "_conditionPropertyContainerControlHabitatScore05");
            this._conditionPropertyContainerControlHabitatScore05.Name = "_conditionPropertyContainerControlHabitatScore05";
            // 
            // _tabPageInteriorEdge
            // 
            this._tabPageInteriorEdge.BackColor = System.Drawing.Color.Transparent;
            this._tabPageInteriorEdge.Controls.Add(this._labelInteriodEdgeDescription);
            this._tabPageInteriorEdge.Controls.Add(this._checkBoxHandleMissingDataAsNoLand);
            this._tabPageInteriorEdge.Controls.Add(this._numEditFactor);
            this._tabPageInteriorEdge.Controls.Add(this._labelDistanceUnit);
            this._tabPageInteriorEdge.Controls.Add(this._labelReductionFactorInteriorEdge);
            this._tabPageInteriorEdge.Controls.Add(this._labelDistance);
            this._tabPageInteriorEdge.Controls.Add(this._textBoxDistance);
            this._tabPageInteriorEdge.Controls.Add(this._conditionPropertyContainerControlInteriorEdge);
            this._tabPageInteriorEdge.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this._tabPageInteriorEdge, "_tabPageInteriorEdge");
            this._tabPageInteriorEdge.Name = "_tabPageInteriorEdge";
            // 
            // _labelInteriodEdgeDescription
            // 
            resources.ApplyResources(this._labelInteriodEdgeDescription, "_labelInteriodEdgeDescription");
            this._labelInteriodEdgeDescription.Name = "_labelInteriodEdgeDescription";
            // 
            // _checkBoxHandleMissingDataAsNoLand
            // 
            resources.ApplyResources(this._checkBoxHandleMissingDataAsNoLand, "_checkBoxHandleMissingDataAsNoLand");
            this._checkBoxHandleMissingDataAsNoLand.ForeColor = System.Drawing.SystemColors.ControlText;
            this._checkBoxHandleMissingDataAsNoLand.Name = "_checkBoxHandleMissingDataAsNoLand";
            this.toolTip1.SetToolTip(this._checkBoxHandleMissingDataAsNoLand, resources.GetString("_checkBoxHandleMissingDataAsNoLand.ToolTip"));
            this._checkBoxHandleMissingDataAsNoLand.UseVisualStyleBackColor = true;
            // 
            // _numEditFactor
            // 
            this._numEditFactor.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Decimal;
            resources.ApplyResources(this._numEditFactor, "_numEditFactor");
            this._numEditFactor.Name = "_numEditFactor";
            this._numEditFactor.TextChanged += new System.EventHandler(this._numEditFactor_TextChanged);
            this._numEditFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._numEditFactor_KeyPress);
            // 
            // _labelDistanceUnit
            // 
            resources.ApplyResources(this._labelDistanceUnit, "_labelDistanceUnit");
            this._labelDistanceUnit.Name = "_labelDistanceUnit";
            // 
            // _labelReductionFactorInteriorEdge
            // 
            resources.ApplyResources(this._labelReductionFactorInteriorEdge, "_labelReductionFactorInteriorEdge");
            this._labelReductionFactorInteriorEdge.Name = "_labelReductionFactorInteriorEdge";
            // 
            // _labelDistance
            // 
            resources.ApplyResources(this._labelDistance, "_labelDistance");
            this._labelDistance.Name = "_labelDistance";
            // 
            // _textBoxDistance
            // 
            resources.ApplyResources(this._textBoxDistance, "_textBoxDistance");
            this._textBoxDistance.Name = "_textBoxDistance";
            // 
            // _conditionPropertyContainerControlInteriorEdge
            // 
            this._conditionPropertyContainerControlInteriorEdge.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this._conditionPropertyContainerControlInteriorEdge, "_conditionPropertyContainerControlInteriorEdge");
            this._conditionPropertyContainerControlInteriorEdge.Name = "_conditionPropertyContainerControlInteriorEdge";
            // 
            // _groupBoxNeighborhoodCriteria
            // 
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._labelAreaUnit);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._textBoxRadius);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._numEditArea);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._textBoxMinimumAreaPercent);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._textBoxMinimumArea);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._labelMinumumAreaPercent);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._checkBoxUseNeighborhoodCriteria);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._labelMinimumAreaUnits);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._labelRadiusUnit);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._labelMinimumArea);
            this._groupBoxNeighborhoodCriteria.Controls.Add(this._labelRadius);
            resources.ApplyResources(this._groupBoxNeighborhoodCriteria, "_groupBoxNeighborhoodCriteria");
            this._groupBoxNeighborhoodCriteria.Name = "_groupBoxNeighborhoodCriteria";
            this._groupBoxNeighborhoodCriteria.TabStop = false;
            // 
            // _labelAreaUnit
            // 
            resources.ApplyResources(this._labelAreaUnit, "_labelAreaUnit");
            this._labelAreaUnit.Name = "_labelAreaUnit";
            // 
            // _textBoxRadius
            // 
            this._textBoxRadius.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._textBoxRadius, "_textBoxRadius");
            this._textBoxRadius.Name = "_textBoxRadius";
            this._textBoxRadius.TextChanged += new System.EventHandler(this._textBoxRadius_TextChanged);
            this._textBoxRadius.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._textBoxRadius_KeyPress);
            // 
            // _numEditArea
            // 
            this._numEditArea.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._numEditArea, "_numEditArea");
            this._numEditArea.Name = "_numEditArea";
            this._numEditArea.TextChanged += new System.EventHandler(this._numEditArea_TextChanged);
            this._numEditArea.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._numEditArea_KeyPress);
            // 
            // _textBoxMinimumAreaPercent
            // 
            this._textBoxMinimumAreaPercent.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._textBoxMinimumAreaPercent, "_textBoxMinimumAreaPercent");
            this._textBoxMinimumAreaPercent.Name = "_textBoxMinimumAreaPercent";
            this._textBoxMinimumAreaPercent.TextChanged += new System.EventHandler(this._textBoxMinimumAreaPercent_TextChanged);
            this._textBoxMinimumAreaPercent.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._textBoxMinimumAreaPercent_KeyPress);
            // 
            // _textBoxMinimumArea
            // 
            this._textBoxMinimumArea.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._textBoxMinimumArea, "_textBoxMinimumArea");
            this._textBoxMinimumArea.Name = "_textBoxMinimumArea";
            this._textBoxMinimumArea.TextChanged += new System.EventHandler(this._textBoxMinimumArea_TextChanged);
            this._textBoxMinimumArea.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._textBoxMinimumArea_KeyPress);
            // 
            // _labelMinumumAreaPercent
            // 
            resources.ApplyResources(this._labelMinumumAreaPercent, "_labelMinumumAreaPercent");
            this._labelMinumumAreaPercent.Name = "_labelMinumumAreaPercent";
            // 
            // _checkBoxUseNeighborhoodCriteria
            // 
            resources.ApplyResources(this._checkBoxUseNeighborhoodCriteria, "_checkBoxUseNeighborhoodCriteria");
            this._checkBoxUseNeighborhoodCriteria.Checked = true;
            this._checkBoxUseNeighborhoodCriteria.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkBoxUseNeighborhoodCriteria.Name = "_checkBoxUseNeighborhoodCriteria";
            this.toolTip1.SetToolTip(this._checkBoxUseNeighborhoodCriteria, resources.GetString("_checkBoxUseNeighborhoodCriteria.ToolTip"));
            this._checkBoxUseNeighborhoodCriteria.UseVisualStyleBackColor = true;
            this._checkBoxUseNeighborhoodCriteria.CheckedChanged += new System.EventHandler(this._checkBoxUseNeighborhoodCriteria_CheckedChanged);
            // 
            // _labelMinimumAreaUnits
            // 
            resources.ApplyResources(this._labelMinimumAreaUnits, "_labelMinimumAreaUnits");
            this._labelMinimumAreaUnits.Name = "_labelMinimumAreaUnits";
            // 
            // _labelRadiusUnit
            // 
            resources.ApplyResources(this._labelRadiusUnit, "_labelRadiusUnit");
            this._labelRadiusUnit.Name = "_labelRadiusUnit";
            // 
            // _labelMinimumArea
            // 
            resources.ApplyResources(this._labelMinimumArea, "_labelMinimumArea");
            this._labelMinimumArea.Name = "_labelMinimumArea";
            this.toolTip1.SetToolTip(this._labelMinimumArea, resources.GetString("_labelMinimumArea.ToolTip"));
            // 
            // _labelRadius
            // 
            resources.ApplyResources(this._labelRadius, "_labelRadius");
            this._labelRadius.Name = "_labelRadius";
            this.toolTip1.SetToolTip(this._labelRadius, resources.GetString("_labelRadius.ToolTip"));
            // 
            // HabitatModelDesignerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "HabitatModelDesignerControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._enumComboBoxHabitatModelType)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this._tabControlStandCriteriaHabitatScore.ResumeLayout(false);
            this._tabPageHabitatScore1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this._tabPageHabitatScore05.ResumeLayout(false);
            this._tabPageInteriorEdge.ResumeLayout(false);
            this._tabPageInteriorEdge.PerformLayout();
            this._groupBoxNeighborhoodCriteria.ResumeLayout(false);
            this._groupBoxNeighborhoodCriteria.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label _labelModelType;
        public System.Windows.Forms.TextBox _textBoxName;
        private System.Windows.Forms.Label _labelName;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox _enumComboBoxHabitatModelType;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem copyToHabitatScore05ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem replaceHabitatScore05With1ToolStripMenuItem;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _numEditCellSize;
        private System.Windows.Forms.Label _labelCellSize;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TabControl _tabControlStandCriteriaHabitatScore;
        private System.Windows.Forms.TabPage _tabPageHabitatScore1;
        private Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl _conditionPropertyContainerControlHabitatScore1;
        private System.Windows.Forms.TabPage _tabPageHabitatScore05;
        private Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl _conditionPropertyContainerControlHabitatScore05;
        private System.Windows.Forms.TabPage _tabPageInteriorEdge;
        private System.Windows.Forms.Label _labelInteriodEdgeDescription;
        private System.Windows.Forms.CheckBox _checkBoxHandleMissingDataAsNoLand;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _numEditFactor;
        private System.Windows.Forms.Label _labelDistanceUnit;
        private Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl _conditionPropertyContainerControlInteriorEdge;
        private System.Windows.Forms.Label _labelReductionFactorInteriorEdge;
        private System.Windows.Forms.Label _labelDistance;
        private System.Windows.Forms.TextBox _textBoxDistance;
        private System.Windows.Forms.GroupBox _groupBoxNeighborhoodCriteria;
        private System.Windows.Forms.Label _labelAreaUnit;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _textBoxRadius;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _numEditArea;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _textBoxMinimumAreaPercent;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _textBoxMinimumArea;
        private System.Windows.Forms.Label _labelMinumumAreaPercent;
        private System.Windows.Forms.CheckBox _checkBoxUseNeighborhoodCriteria;
        private System.Windows.Forms.Label _labelMinimumAreaUnits;
        private System.Windows.Forms.Label _labelRadiusUnit;
        private System.Windows.Forms.Label _labelMinimumArea;
        private System.Windows.Forms.Label _labelRadius;
    }
}
