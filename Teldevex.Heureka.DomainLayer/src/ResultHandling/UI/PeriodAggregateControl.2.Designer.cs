namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class PeriodAggregateControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeriodAggregateControl));
            this.conditionPanel = new System.Windows.Forms.Panel();
            this._conditionsGroupBox = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this._onlyProductiveAreaCheckBox = new System.Windows.Forms.CheckBox();
            this._conditionPropertyContainerControl = new ConditionPropertyContainerControl();
            this._weightVariablePanel = new System.Windows.Forms.Panel();
            this._selectWeightVariableControl = new SelectVariableControl();
            this._weightVariableCheckBox = new System.Windows.Forms.CheckBox();
            this._aliasPanel = new System.Windows.Forms.Panel();
            this._aliasTextBox = new System.Windows.Forms.TextBox();
            this._aliasLabel = new System.Windows.Forms.Label();
            this._decimalPanel = new System.Windows.Forms.Panel();
            this._numberOfDecimalsBox = new System.Windows.Forms.NumericUpDown();
            this._decimalLabel = new System.Windows.Forms.Label();
            this._selectVariableControl = new SelectVariableControl();
            this._areaPanel = new System.Windows.Forms.Panel();
            this._areaComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._aggregateComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.conditionPanel.SuspendLayout();
            this._conditionsGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this._weightVariablePanel.SuspendLayout();
            this._aliasPanel.SuspendLayout();
            this._decimalPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numberOfDecimalsBox)).BeginInit();
            this._areaPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._areaComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._aggregateComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // conditionPanel
            // 
            this.conditionPanel.Controls.Add(this._conditionsGroupBox);
            this.conditionPanel.Controls.Add(this._weightVariablePanel);
            this.conditionPanel.Controls.Add(this._aliasPanel);
            this.conditionPanel.Controls.Add(this._decimalPanel);
            this.conditionPanel.Controls.Add(this._selectVariableControl);
            this.conditionPanel.Controls.Add(this._areaPanel);
            resources.ApplyResources(this.conditionPanel, "conditionPanel");
            this.conditionPanel.Name = "conditionPanel";
            // 
            // _conditionsGroupBox
            // 
            this._conditionsGroupBox.Controls.Add(this.panel1);
            this._conditionsGroupBox.Controls.Add(this._conditionPropertyContainerControl);
            resources.ApplyResources(this._conditionsGroupBox, "_conditionsGroupBox");
            this._conditionsGroupBox.Name = "_conditionsGroupBox";
            this._conditionsGroupBox.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._onlyProductiveAreaCheckBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _onlyProductiveAreaCheckBox
            // 
            resources.ApplyResources(this._onlyProductiveAreaCheckBox, "_onlyProductiveAreaCheckBox");
            this._onlyProductiveAreaCheckBox.Name = "_onlyProductiveAreaCheckBox";
            this._onlyProductiveAreaCheckBox.UseVisualStyleBackColor = true;
            // 
            // _conditionPropertyContainerControl
            // 
            resources.ApplyResources(this._conditionPropertyContainerControl, "_conditionPropertyContainerControl");
            this._conditionPropertyContainerControl.Name = "_conditionPropertyContainerControl";
            // 
            // _weightVariablePanel
            // 
            this._weightVariablePanel.Controls.Add(this._selectWeightVariableControl);
            this._weightVariablePanel.Controls.Add(this._weightVariableCheckBox);
            resources.ApplyResources(this._weightVariablePanel, "_weightVariablePanel");
            this._weightVariablePanel.Name = "_weightVariablePanel";
            // 
            // _selectWeightVariableControl
            // 
            resources.ApplyResources(this._selectWeightVariableControl, "_selectWeightVariableControl");
            this._selectWeightVariableControl.Name = "_selectWeightVariableControl";
            this._selectWeightVariableControl.Variable = null;
            this._selectWeightVariableControl.VariableText = "Weight variable";
            // 
            // _weightVariableCheckBox
            // 
            resources.ApplyResources(this._weightVariableCheckBox, "_weightVariableCheckBox");
            this._weightVariableCheckBox.Name = "_weightVariableCheckBox";
            this.toolTip1.SetToolTip(this._weightVariableCheckBox, resources.GetString("_weightVariableCheckBox.ToolTip"));
            this._weightVariableCheckBox.UseVisualStyleBackColor = true;
            this._weightVariableCheckBox.CheckedChanged += new System.EventHandler(this._weightVariableCheckBox_CheckedChanged);
            // 
            // _aliasPanel
            // 
            this._aliasPanel.Controls.Add(this._aliasTextBox);
            this._aliasPanel.Controls.Add(this._aliasLabel);
            resources.ApplyResources(this._aliasPanel, "_aliasPanel");
            this._aliasPanel.Name = "_aliasPanel";
            // 
            // _aliasTextBox
            // 
            resources.ApplyResources(this._aliasTextBox, "_aliasTextBox");
            this._aliasTextBox.Name = "_aliasTextBox";
            // 
            // _aliasLabel
            // 
            resources.ApplyResources(this._aliasLabel, "_aliasLabel");
            this._aliasLabel.Name = "_aliasLabel";
            // 
            // _decimalPanel
            // 
            this._decimalPanel.Controls.Add(this._numberOfDecimalsBox);
            this._decimalPanel.Controls.Add(this._decimalLabel);
            resources.ApplyResources(this._decimalPanel, "_decimalPanel");
            this._decimalPanel.Name = "_decimalPanel";
            // 
            // _numberOfDecimalsBox
            // 
            resources.ApplyResources(this._numberOfDecimalsBox, "_numberOfDecimalsBox");
            this._numberOfDecimalsBox.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this._numberOfDecimalsBox.Name = "_numberOfDecimalsBox";
            this._numberOfDecimalsBox.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // _decimalLabel
            // 
            resources.ApplyResources(this._decimalLabel, "_decimalLabel");
            this._decimalLabel.Name = "_decimalLabel";
            // 
            // _selectVariableControl
            // 
            this._selectVariableControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._selectVariableControl, "_selectVariableControl");
            this._selectVariableControl.Name = "_selectVariableControl";
            this._selectVariableControl.ShowOnlyGeneratedResults = false;
            this._selectVariableControl.Variable = null;
            this._selectVariableControl.VariableText = "Variable";
            // 
            // _areaPanel
            // 
            this._areaPanel.Controls.Add(this._areaComboBox);
            this._areaPanel.Controls.Add(this.label4);
            this._areaPanel.Controls.Add(this.label5);
            this._areaPanel.Controls.Add(this._aggregateComboBox);
            resources.ApplyResources(this._areaPanel, "_areaPanel");
            this._areaPanel.Name = "_areaPanel";
            // 
            // _areaComboBox
            // 
            resources.ApplyResources(this._areaComboBox, "_areaComboBox");
            this._areaComboBox.EnumType = null;
            this._areaComboBox.MultipleSelect = false;
            this._areaComboBox.Name = "_areaComboBox";
            this._areaComboBox.ResourceManager = null;
            this._areaComboBox.SelectedIndex = -1;
            this._areaComboBox.SelectedValue = null;
            this._areaComboBox.SelectedValues = null;
            this._areaComboBox.Subset = null;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.toolTip1.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _aggregateComboBox
            // 
            resources.ApplyResources(this._aggregateComboBox, "_aggregateComboBox");
            this._aggregateComboBox.EnumType = null;
            this._aggregateComboBox.MultipleSelect = false;
            this._aggregateComboBox.Name = "_aggregateComboBox";
            this._aggregateComboBox.ResourceManager = null;
            this._aggregateComboBox.SelectedIndex = -1;
            this._aggregateComboBox.SelectedValue = null;
            this._aggregateComboBox.SelectedValues = null;
            this._aggregateComboBox.Subset = null;
            this._aggregateComboBox.SelectedIndexChanged += new System.EventHandler(this.aggregateComboBox_SelectedIndexChanged);
            // 
            // PeriodAggregateControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.conditionPanel);
            this.Name = "PeriodAggregateControl";
            this.Load += new System.EventHandler(this.PeriodAggregateControl_Load);
            this.conditionPanel.ResumeLayout(false);
            this._conditionsGroupBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this._weightVariablePanel.ResumeLayout(false);
            this._weightVariablePanel.PerformLayout();
            this._aliasPanel.ResumeLayout(false);
            this._aliasPanel.PerformLayout();
            this._decimalPanel.ResumeLayout(false);
            this._decimalPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numberOfDecimalsBox)).EndInit();
            this._areaPanel.ResumeLayout(false);
            this._areaPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._areaComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._aggregateComboBox)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel conditionPanel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox _areaComboBox;
        private System.Windows.Forms.Panel _areaPanel;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox _aggregateComboBox;
        private System.Windows.Forms.GroupBox _conditionsGroupBox;
        private SelectVariableControl _selectVariableControl;
        private SelectVariableControl _selectWeightVariableControl;
        private System.Windows.Forms.Panel _weightVariablePanel;
        private System.Windows.Forms.CheckBox _weightVariableCheckBox;
        private System.Windows.Forms.Panel _aliasPanel;
        private System.Windows.Forms.TextBox _aliasTextBox;
        private System.Windows.Forms.Label _aliasLabel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox _onlyProductiveAreaCheckBox;
        private System.Windows.Forms.Panel panel1;
        private ConditionPropertyContainerControl _conditionPropertyContainerControl;
        private System.Windows.Forms.Panel _decimalPanel;
        private System.Windows.Forms.Label _decimalLabel;
        private System.Windows.Forms.NumericUpDown _numberOfDecimalsBox;
    }
}
