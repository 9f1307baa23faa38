using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class PeriodAggregateControl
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeriodAggregateControl));
            conditionPanel = new System.Windows.Forms.Panel();
            _conditionsGroupBox = new System.Windows.Forms.GroupBox();
            panel1 = new System.Windows.Forms.Panel();
            _onlyProductiveAreaCheckBox = new System.Windows.Forms.CheckBox();
            _conditionPropertyContainerControl = new ConditionPropertyContainerControl();
            _weightVariablePanel = new System.Windows.Forms.Panel();
            _selectWeightVariableControl = new SelectVariableControl();
            _weightVariableCheckBox = new System.Windows.Forms.CheckBox();
            _aliasPanel = new System.Windows.Forms.Panel();
            _aliasTextBox = new System.Windows.Forms.TextBox();
            _aliasLabel = new System.Windows.Forms.Label();
            _decimalPanel = new System.Windows.Forms.Panel();
            _numberOfDecimalsBox = new System.Windows.Forms.NumericUpDown();
            _decimalLabel = new System.Windows.Forms.Label();
            _selectVariableControl = new SelectVariableControl();
            _areaPanel = new System.Windows.Forms.Panel();
            _areaComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            _aggregateComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            conditionPanel.SuspendLayout();
            _conditionsGroupBox.SuspendLayout();
            panel1.SuspendLayout();
            _weightVariablePanel.SuspendLayout();
            _aliasPanel.SuspendLayout();
            _decimalPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_numberOfDecimalsBox).BeginInit();
            _areaPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_areaComboBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_aggregateComboBox).BeginInit();
            SuspendLayout();
            // 
            // conditionPanel
            // 
            conditionPanel.Controls.Add(_conditionsGroupBox);
            conditionPanel.Controls.Add(_weightVariablePanel);
            conditionPanel.Controls.Add(_aliasPanel);
            conditionPanel.Controls.Add(_decimalPanel);
            conditionPanel.Controls.Add(_selectVariableControl);
            conditionPanel.Controls.Add(_areaPanel);
            resources.ApplyResources(conditionPanel, "conditionPanel");
            conditionPanel.Name = "conditionPanel";
            // 
            // _conditionsGroupBox
            // 
            _conditionsGroupBox.Controls.Add(panel1);
            _conditionsGroupBox.Controls.Add(_conditionPropertyContainerControl);
            resources.ApplyResources(_conditionsGroupBox, "_conditionsGroupBox");
            _conditionsGroupBox.Name = "_conditionsGroupBox";
            _conditionsGroupBox.TabStop = false;
            // 
            // panel1
            // 
            panel1.Controls.Add(_onlyProductiveAreaCheckBox);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _onlyProductiveAreaCheckBox
            // 
            resources.ApplyResources(_onlyProductiveAreaCheckBox, "_onlyProductiveAreaCheckBox");
            _onlyProductiveAreaCheckBox.Name = "_onlyProductiveAreaCheckBox";
            _onlyProductiveAreaCheckBox.UseVisualStyleBackColor = true;
            // 
            // _conditionPropertyContainerControl
            // 
            resources.ApplyResources(_conditionPropertyContainerControl, "_conditionPropertyContainerControl");
            _conditionPropertyContainerControl.Name = "_conditionPropertyContainerControl";
            // 
            // _weightVariablePanel
            // 
            _weightVariablePanel.Controls.Add(_selectWeightVariableControl);
            _weightVariablePanel.Controls.Add(_weightVariableCheckBox);
            resources.ApplyResources(_weightVariablePanel, "_weightVariablePanel");
            _weightVariablePanel.Name = "_weightVariablePanel";
            // 
            // _selectWeightVariableControl
            // 
            resources.ApplyResources(_selectWeightVariableControl, "_selectWeightVariableControl");
            _selectWeightVariableControl.Name = "_selectWeightVariableControl";
            _selectWeightVariableControl.Variable = null;
            _selectWeightVariableControl.VariableText = "Weight variable";
            // 
            // _weightVariableCheckBox
            // 
            resources.ApplyResources(_weightVariableCheckBox, "_weightVariableCheckBox");
            _weightVariableCheckBox.Name = "_weightVariableCheckBox";
            toolTip1.SetToolTip(_weightVariableCheckBox, resources.GetString("_weightVariableCheckBox.ToolTip"));
            _weightVariableCheckBox.UseVisualStyleBackColor = true;
            _weightVariableCheckBox.CheckedChanged += new System.EventHandler(_weightVariableCheckBox_CheckedChanged);
            // 
            // _aliasPanel
            // 
            _aliasPanel.Controls.Add(_aliasTextBox);
            _aliasPanel.Controls.Add(_aliasLabel);
            resources.ApplyResources(_aliasPanel, "_aliasPanel");
            _aliasPanel.Name = "_aliasPanel";
            // 
            // _aliasTextBox
            // 
            resources.ApplyResources(_aliasTextBox, "_aliasTextBox");
            _aliasTextBox.Name = "_aliasTextBox";
            // 
            // _aliasLabel
            // 
            resources.ApplyResources(_aliasLabel, "_aliasLabel");
            _aliasLabel.Name = "_aliasLabel";
            // 
            // _decimalPanel
            // 
            _decimalPanel.Controls.Add(_numberOfDecimalsBox);
            _decimalPanel.Controls.Add(_decimalLabel);
            resources.ApplyResources(_decimalPanel, "_decimalPanel");
            _decimalPanel.Name = "_decimalPanel";
            // 
            // _numberOfDecimalsBox
            // 
            resources.ApplyResources(_numberOfDecimalsBox, "_numberOfDecimalsBox");
            _numberOfDecimalsBox.Maximum = new decimal(new int[] { 12, 0, 0, 0 });
            _numberOfDecimalsBox.Name = "_numberOfDecimalsBox";
            _numberOfDecimalsBox.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // _decimalLabel
            // 
            resources.ApplyResources(_decimalLabel, "_decimalLabel");
            _decimalLabel.Name = "_decimalLabel";
            // 
            // _selectVariableControl
            // 
            _selectVariableControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(_selectVariableControl, "_selectVariableControl");
            _selectVariableControl.Name = "_selectVariableControl";
            _selectVariableControl.ShowOnlyGeneratedResults = false;
            _selectVariableControl.Variable = null;
            _selectVariableControl.VariableText = "Variable";
            // 
            // _areaPanel
            // 
            _areaPanel.Controls.Add(_areaComboBox);
            _areaPanel.Controls.Add(label4);
            _areaPanel.Controls.Add(label5);
            _areaPanel.Controls.Add(_aggregateComboBox);
            resources.ApplyResources(_areaPanel, "_areaPanel");
            _areaPanel.Name = "_areaPanel";
            // 
            // _areaComboBox
            // 
            resources.ApplyResources(_areaComboBox, "_areaComboBox");
            _areaComboBox.EnumType = null;
            _areaComboBox.MultipleSelect = false;
            _areaComboBox.Name = "_areaComboBox";
            _areaComboBox.ResourceManager = null;
            _areaComboBox.SelectedIndex = -1;
            _areaComboBox.SelectedValue = null;
            _areaComboBox.SelectedValues = null;
            _areaComboBox.Subset = null;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            toolTip1.SetToolTip(label4, resources.GetString("label4.ToolTip"));
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // _aggregateComboBox
            // 
            resources.ApplyResources(_aggregateComboBox, "_aggregateComboBox");
            _aggregateComboBox.EnumType = null;
            _aggregateComboBox.MultipleSelect = false;
            _aggregateComboBox.Name = "_aggregateComboBox";
            _aggregateComboBox.ResourceManager = null;
            _aggregateComboBox.SelectedIndex = -1;
            _aggregateComboBox.SelectedValue = null;
            _aggregateComboBox.SelectedValues = null;
            _aggregateComboBox.Subset = null;
            _aggregateComboBox.SelectedIndexChanged += aggregateComboBox_SelectedIndexChanged;
            // 
            // PeriodAggregateControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(conditionPanel);
            Name = "PeriodAggregateControl";
            Load += PeriodAggregateControl_Load;

            conditionPanel.ResumeLayout(false);
            _conditionsGroupBox.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            _weightVariablePanel.ResumeLayout(false);
            _weightVariablePanel.PerformLayout();
            _aliasPanel.ResumeLayout(false);
            _aliasPanel.PerformLayout();
            _decimalPanel.ResumeLayout(false);
            _decimalPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)_numberOfDecimalsBox).EndInit();
            _areaPanel.ResumeLayout(false);
            _areaPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)_areaComboBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)_aggregateComboBox).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private Panel conditionPanel;
        private Label label4;
        private Label label5;
        private EnumComboBox _areaComboBox;
        private Panel _areaPanel;
        private EnumComboBox _aggregateComboBox;
        private GroupBox _conditionsGroupBox;
        SelectVariableControl _selectVariableControl;
        SelectVariableControl _selectWeightVariableControl;
        private Panel _weightVariablePanel;
        private System.Windows.Forms.CheckBox _weightVariableCheckBox;
        private Panel _aliasPanel;
        private System.Windows.Forms.TextBox _aliasTextBox;
        private System.Windows.Forms.Label _aliasLabel;
        private System.Windows.Forms.ToolTip toolTip1;
        private CheckBox _onlyProductiveAreaCheckBox;
        private Panel panel1;
        ConditionPropertyContainerControl _conditionPropertyContainerControl;
        private Panel _decimalPanel;
        private System.Windows.Forms.Label _decimalLabel;
        private NumericUpDown _numberOfDecimalsBox;
    }
}
