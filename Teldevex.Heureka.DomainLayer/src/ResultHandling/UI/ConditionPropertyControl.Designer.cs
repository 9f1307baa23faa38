namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class ConditionPropertyControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionPropertyControl));
            this._conditionVariableComboBox = new System.Windows.Forms.ComboBox();
            this._maxNumericUpDown = new System.Windows.Forms.TextBox();
            this._minNumericUpDown = new System.Windows.Forms.TextBox();
            this._minMaxSeparatorLabel = new System.Windows.Forms.Label();
            this._stringTextBox = new System.Windows.Forms.TextBox();
            this._viewDefinitionButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._expressionTypeComboBox = new System.Windows.Forms.ComboBox();
            this._propertyModifierControl = new Teldevex.Heureka.BaseLayer.HeurekaForms.PropertyModifierControl();
            this._boolComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.BoolComboBox();
            this._conditionEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._operatorComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._textAndComboBoxControl = new Teldevex.Heureka.BaseLayer.HeurekaForms.TextAndComboBoxControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._conditionEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._operatorComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._textAndComboBoxControl.EnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // _conditionVariableComboBox
            // 
            resources.ApplyResources(this._conditionVariableComboBox, "_conditionVariableComboBox");
            this._conditionVariableComboBox.FormattingEnabled = true;
            this._conditionVariableComboBox.Name = "_conditionVariableComboBox";
            this._conditionVariableComboBox.SelectedIndexChanged += new System.EventHandler(this.conditionVariableComboBox_SelectedIndexChanged);
            this._conditionVariableComboBox.Validating += new System.ComponentModel.CancelEventHandler(this._conditionVariableComboBox_Validating);
            // 
            // _maxNumericUpDown
            // 
            resources.ApplyResources(this._maxNumericUpDown, "_maxNumericUpDown");
            this._maxNumericUpDown.Name = "_maxNumericUpDown";
            // 
            // _minNumericUpDown
            // 
            resources.ApplyResources(this._minNumericUpDown, "_minNumericUpDown");
            this._minNumericUpDown.Name = "_minNumericUpDown";
            // 
            // _minMaxSeparatorLabel
            // 
            resources.ApplyResources(this._minMaxSeparatorLabel, "_minMaxSeparatorLabel");
            this._minMaxSeparatorLabel.Name = "_minMaxSeparatorLabel";
            // 
            // _stringTextBox
            // 
            resources.ApplyResources(this._stringTextBox, "_stringTextBox");
            this._stringTextBox.Name = "_stringTextBox";
            // 
            // _viewDefinitionButton
            // 
            resources.ApplyResources(this._viewDefinitionButton, "_viewDefinitionButton");
            this._viewDefinitionButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
            this._viewDefinitionButton.Name = "_viewDefinitionButton";
            this.toolTip1.SetToolTip(this._viewDefinitionButton, resources.GetString("_viewDefinitionButton.ToolTip"));
            this._viewDefinitionButton.UseVisualStyleBackColor = true;
            this._viewDefinitionButton.Click += new System.EventHandler(this._viewDefinitionButton_Click);
            // 
            // _expressionTypeComboBox
            // 
            resources.ApplyResources(this._expressionTypeComboBox, "_expressionTypeComboBox");
            this._expressionTypeComboBox.FormattingEnabled = true;
            this._expressionTypeComboBox.Name = "_expressionTypeComboBox";
            // 
            // _propertyModifierControl
            // 
            resources.ApplyResources(this._propertyModifierControl, "_propertyModifierControl");
            this._propertyModifierControl.ModifierTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Anchor")));
            this._propertyModifierControl.ModifierTextBox.Location = ((System.Drawing.Point)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Location")));
            this._propertyModifierControl.ModifierTextBox.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Margin")));
            this._propertyModifierControl.ModifierTextBox.Name = "_modifierTextBox";
            this._propertyModifierControl.ModifierTextBox.Size = ((System.Drawing.Size)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Size")));
            this._propertyModifierControl.ModifierTextBox.TabIndex = ((int)(resources.GetObject("_propertyModifierControl.ModifierTextBox.TabIndex")));
            this._propertyModifierControl.Name = "_propertyModifierControl";
            this._propertyModifierControl.OperandComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_propertyModifierControl.OperandComboBox.Anchor")));
            this._propertyModifierControl.OperandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._propertyModifierControl.OperandComboBox.FormattingEnabled = true;
            this._propertyModifierControl.OperandComboBox.Items.AddRange(new object[] {
            resources.GetString("_propertyModifierControl.OperandComboBox.Items"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items1"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items2"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items3"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items4"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items5"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items6"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items7"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items8"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items9"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items10"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items11"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items12"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items13"),
            resources.GetString("_propertyModifierControl.OperandComboBox.Items14")});
            this._propertyModifierControl.OperandComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_propertyModifierControl.OperandComboBox.Location")));
            this._propertyModifierControl.OperandComboBox.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("_propertyModifierControl.OperandComboBox.Margin")));
            this._propertyModifierControl.OperandComboBox.Name = "_operandComboBox";
            this._propertyModifierControl.OperandComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_propertyModifierControl.OperandComboBox.Size")));
            this._propertyModifierControl.OperandComboBox.TabIndex = ((int)(resources.GetObject("_propertyModifierControl.OperandComboBox.TabIndex")));
            this._propertyModifierControl.PropertyComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Anchor")));
            this._propertyModifierControl.PropertyComboBox.DisplayMember = "Name";
            this._propertyModifierControl.PropertyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._propertyModifierControl.PropertyComboBox.FormattingEnabled = true;
            this._propertyModifierControl.PropertyComboBox.Items.AddRange(new object[] {
            resources.GetString("_propertyModifierControl.PropertyComboBox.Items"),
            resources.GetString("_propertyModifierControl.PropertyComboBox.Items1"),
            resources.GetString("_propertyModifierControl.PropertyComboBox.Items2")});
            this._propertyModifierControl.PropertyComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Location")));
            this._propertyModifierControl.PropertyComboBox.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Margin")));
            this._propertyModifierControl.PropertyComboBox.Name = "_propertyComboBox";
            this._propertyModifierControl.PropertyComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Size")));
            this._propertyModifierControl.PropertyComboBox.TabIndex = ((int)(resources.GetObject("_propertyModifierControl.PropertyComboBox.TabIndex")));
            // 
            // _boolComboBox
            // 
            resources.ApplyResources(this._boolComboBox, "_boolComboBox");
            this._boolComboBox.Name = "_boolComboBox";
            // 
            // _conditionEnumComboBox
            // 
            resources.ApplyResources(this._conditionEnumComboBox, "_conditionEnumComboBox");
            this._conditionEnumComboBox.EnumType = null;
            this._conditionEnumComboBox.Name = "_conditionEnumComboBox";
            this._conditionEnumComboBox.ResourceManager = null;
            this._conditionEnumComboBox.SelectedIndex = -1;
            this._conditionEnumComboBox.SelectedValue = null;
            this._conditionEnumComboBox.SelectedValues = null;
            this._conditionEnumComboBox.Subset = null;
            // 
            // _operatorComboBox
            // 
            resources.ApplyResources(this._operatorComboBox, "_operatorComboBox");
            this._operatorComboBox.EnumType = null;
            this._operatorComboBox.MultipleSelect = false;
            this._operatorComboBox.Name = "_operatorComboBox";
            this._operatorComboBox.ResourceManager = null;
            this._operatorComboBox.SelectedIndex = -1;
            this._operatorComboBox.SelectedValue = null;
            this._operatorComboBox.SelectedValues = null;
            this._operatorComboBox.Subset = null;
            this._operatorComboBox.SelectedIndexChanged += new System.EventHandler(this.operatorComboBox_SelectedIndexChanged);
            // 
            // _textAndComboBoxControl
            // 
            resources.ApplyResources(this._textAndComboBoxControl, "_textAndComboBoxControl");
            this._textAndComboBoxControl.EnumComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Anchor")));
            this._textAndComboBoxControl.EnumComboBox.EnumType = null;
            this._textAndComboBoxControl.EnumComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Location")));
            this._textAndComboBoxControl.EnumComboBox.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Margin")));
            this._textAndComboBoxControl.EnumComboBox.Name = "_enumComboBox";
            this._textAndComboBoxControl.EnumComboBox.ResourceManager = null;
            this._textAndComboBoxControl.EnumComboBox.SelectedIndex = -1;
            this._textAndComboBoxControl.EnumComboBox.SelectedValue = null;
            this._textAndComboBoxControl.EnumComboBox.SelectedValues = null;
            this._textAndComboBoxControl.EnumComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Size")));
            this._textAndComboBoxControl.EnumComboBox.Subset = null;
            this._textAndComboBoxControl.EnumComboBox.TabIndex = ((int)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.TabIndex")));
            this._textAndComboBoxControl.Name = "_textAndComboBoxControl";
            this._textAndComboBoxControl.Load += new System.EventHandler(this._textAndComboBoxControl_Load);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.delete2;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // ConditionPropertyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this._textAndComboBoxControl);
            this.Controls.Add(this._propertyModifierControl);
            this.Controls.Add(this._expressionTypeComboBox);
            this.Controls.Add(this._viewDefinitionButton);
            this.Controls.Add(this._stringTextBox);
            this.Controls.Add(this._boolComboBox);
            this.Controls.Add(this._maxNumericUpDown);
            this.Controls.Add(this._minNumericUpDown);
            this.Controls.Add(this._minMaxSeparatorLabel);
            this.Controls.Add(this._conditionEnumComboBox);
            this.Controls.Add(this._conditionVariableComboBox);
            this.Controls.Add(this._operatorComboBox);
            this.Name = "ConditionPropertyControl";
            ((System.ComponentModel.ISupportInitialize)(this._conditionEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._operatorComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._textAndComboBoxControl.EnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox _conditionEnumComboBox;
        private System.Windows.Forms.ComboBox _conditionVariableComboBox;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox _operatorComboBox;
        private System.Windows.Forms.TextBox _maxNumericUpDown;
        private System.Windows.Forms.TextBox _minNumericUpDown;
        private System.Windows.Forms.Label _minMaxSeparatorLabel;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.BoolComboBox _boolComboBox;
        private System.Windows.Forms.TextBox _stringTextBox;
        private System.Windows.Forms.Button _viewDefinitionButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ComboBox _expressionTypeComboBox;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.PropertyModifierControl _propertyModifierControl;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.TextAndComboBoxControl _textAndComboBoxControl;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
