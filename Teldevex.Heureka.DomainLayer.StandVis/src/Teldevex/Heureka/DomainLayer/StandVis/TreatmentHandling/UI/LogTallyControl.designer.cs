using System.Windows.Forms;
using System.ComponentModel;
using System;
namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    partial class LogTallyControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogTallyControl));
            this._pricelistComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._volumeRadioButton = new System.Windows.Forms.RadioButton();
            this._amountRadioButton = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this._diameterClassMinValue = new System.Windows.Forms.NumericUpDown();
            this._diameterClassMinValueCheckBox = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this._diameterClassWidth = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this._lengthClassMinValue = new System.Windows.Forms.NumericUpDown();
            this._lengthClassWidth = new System.Windows.Forms.NumericUpDown();
            this._lengthClassMinValueCheckBox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._finalFellingToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._thinningToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._selectionFellingToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._timberTabPage = new System.Windows.Forms.TabPage();
            this._pulpwoodTabPage = new System.Windows.Forms.TabPage();
            this._fuelWoodTabPage = new System.Windows.Forms.TabPage();
            this._vrakTabPage = new System.Windows.Forms.TabPage();
            this._totalTabPage = new System.Windows.Forms.TabPage();
            this._statusLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._diameterClassMinValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diameterClassWidth)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lengthClassMinValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._lengthClassWidth)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pricelistComboBox
            // 
            this._pricelistComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._pricelistComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._pricelistComboBox, "_pricelistComboBox");
            this._pricelistComboBox.Name = "_pricelistComboBox";
            this._pricelistComboBox.SelectedIndexChanged += new System.EventHandler(this._pricelistComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _volumeRadioButton
            // 
            resources.ApplyResources(this._volumeRadioButton, "_volumeRadioButton");
            this._volumeRadioButton.Name = "_volumeRadioButton";
            this._volumeRadioButton.TabStop = true;
            this._volumeRadioButton.UseVisualStyleBackColor = true;
            this._volumeRadioButton.CheckedChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // _amountRadioButton
            // 
            resources.ApplyResources(this._amountRadioButton, "_amountRadioButton");
            this._amountRadioButton.Name = "_amountRadioButton";
            this._amountRadioButton.TabStop = true;
            this._amountRadioButton.UseVisualStyleBackColor = true;
            this._amountRadioButton.CheckedChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this._pricelistComboBox);
            this.panel1.Controls.Add(this._volumeRadioButton);
            this.panel1.Controls.Add(this._amountRadioButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBox2
            //  
            this.groupBox2.Controls.Add(label5);
            this.groupBox2.Controls.Add(this._diameterClassMinValue);
            this.groupBox2.Controls.Add(this._diameterClassMinValueCheckBox);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this._diameterClassWidth);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _diameterClassMinValue
            // 
            resources.ApplyResources(this._diameterClassMinValue, "_diameterClassMinValue");
            this._diameterClassMinValue.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this._diameterClassMinValue.Name = "_diameterClassMinValue";
            this._diameterClassMinValue.ValueChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // _diameterClassMinValueCheckBox
            // 
            resources.ApplyResources(this._diameterClassMinValueCheckBox, "_diameterClassMinValueCheckBox");
            this._diameterClassMinValueCheckBox.Checked = true;
            this._diameterClassMinValueCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._diameterClassMinValueCheckBox.Name = "_diameterClassMinValueCheckBox";
            this._diameterClassMinValueCheckBox.UseVisualStyleBackColor = true;
            this._diameterClassMinValueCheckBox.CheckedChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _diameterClassWidth
            // 
            resources.ApplyResources(this._diameterClassWidth, "_diameterClassWidth");
            this._diameterClassWidth.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this._diameterClassWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._diameterClassWidth.Name = "_diameterClassWidth";
            this._diameterClassWidth.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._diameterClassWidth.ValueChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._lengthClassMinValue);
            this.groupBox1.Controls.Add(this._lengthClassWidth);
            this.groupBox1.Controls.Add(this._lengthClassMinValueCheckBox);
            this.groupBox1.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _lengthClassMinValue
            // 
            resources.ApplyResources(this._lengthClassMinValue, "_lengthClassMinValue");
            this._lengthClassMinValue.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this._lengthClassMinValue.Name = "_lengthClassMinValue";
            this._lengthClassMinValue.ValueChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // _lengthClassWidth
            // 
            resources.ApplyResources(this._lengthClassWidth, "_lengthClassWidth");
            this._lengthClassWidth.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this._lengthClassWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._lengthClassWidth.Name = "_lengthClassWidth";
            this._lengthClassWidth.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._lengthClassWidth.ValueChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // _lengthClassMinValueCheckBox
            // 
            resources.ApplyResources(this._lengthClassMinValueCheckBox, "_lengthClassMinValueCheckBox");
            this._lengthClassMinValueCheckBox.Checked = true;
            this._lengthClassMinValueCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._lengthClassMinValueCheckBox.Name = "_lengthClassMinValueCheckBox";
            this._lengthClassMinValueCheckBox.UseVisualStyleBackColor = true;
            this._lengthClassMinValueCheckBox.CheckedChanged += new System.EventHandler(this.onSettingsChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._finalFellingToolStripButton,
            this._thinningToolStripButton,
            this._selectionFellingToolStripButton});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // _finalFellingToolStripButton
            // 
            this._finalFellingToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._finalFellingToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.ClearCut;
            resources.ApplyResources(this._finalFellingToolStripButton, "_finalFellingToolStripButton");
            this._finalFellingToolStripButton.Name = "_finalFellingToolStripButton";
            this._finalFellingToolStripButton.Click += new System.EventHandler(this._finalFellingToolStripButton_Click);
            // 
            // _thinningToolStripButton
            // 
            this._thinningToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._thinningToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.Thin;
            resources.ApplyResources(this._thinningToolStripButton, "_thinningToolStripButton");
            this._thinningToolStripButton.Name = "_thinningToolStripButton";
            this._thinningToolStripButton.Click += new System.EventHandler(this._thinningToolStripButton_Click);
            // 
            // _selectionFellingToolStripButton
            // 
            this._selectionFellingToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._selectionFellingToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.SelectionFelling;
            resources.ApplyResources(this._selectionFellingToolStripButton, "_selectionFellingToolStripButton");
            this._selectionFellingToolStripButton.Name = "_selectionFellingToolStripButton";
            this._selectionFellingToolStripButton.Click += new System.EventHandler(this._selectionFellingToolStripButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this._timberTabPage);
            this.tabControl1.Controls.Add(this._pulpwoodTabPage);
            this.tabControl1.Controls.Add(this._fuelWoodTabPage);
            this.tabControl1.Controls.Add(this._vrakTabPage);
            this.tabControl1.Controls.Add(this._totalTabPage);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // _timberTabPage
            // 
            resources.ApplyResources(this._timberTabPage, "_timberTabPage");
            this._timberTabPage.Name = "_timberTabPage";
            this._timberTabPage.UseVisualStyleBackColor = true;
            // 
            // _pulpwoodTabPage
            // 
            resources.ApplyResources(this._pulpwoodTabPage, "_pulpwoodTabPage");
            this._pulpwoodTabPage.Name = "_pulpwoodTabPage";
            this._pulpwoodTabPage.UseVisualStyleBackColor = true;
            // 
            // _fuelWoodTabPage
            // 
            resources.ApplyResources(this._fuelWoodTabPage, "_fuelWoodTabPage");
            this._fuelWoodTabPage.Name = "_fuelWoodTabPage";
            this._fuelWoodTabPage.UseVisualStyleBackColor = true;
            // 
            // _vrakTabPage
            // 
            resources.ApplyResources(this._vrakTabPage, "_vrakTabPage");
            this._vrakTabPage.Name = "_vrakTabPage";
            this._vrakTabPage.UseVisualStyleBackColor = true;
            // 
            // _totalTabPage
            // 
            resources.ApplyResources(this._totalTabPage, "_totalTabPage");
            this._totalTabPage.Name = "_totalTabPage";
            this._totalTabPage.UseVisualStyleBackColor = true;
            // 
            // _statusLabel
            // 
            resources.ApplyResources(this._statusLabel, "_statusLabel");
            this._statusLabel.Name = "_statusLabel";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._statusLabel);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // LogTallyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "LogTallyControl";
            this.Load += new System.EventHandler(this.LogTallyControl_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._diameterClassMinValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diameterClassWidth)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lengthClassMinValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._lengthClassWidth)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ComboBox _pricelistComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton _volumeRadioButton;
        private System.Windows.Forms.RadioButton _amountRadioButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage _timberTabPage;
        private System.Windows.Forms.TabPage _pulpwoodTabPage;
        private System.Windows.Forms.TabPage _totalTabPage;
        private System.Windows.Forms.Label _statusLabel;
        private NumericUpDown _lengthClassWidth;
        private Label label2;
        private Panel panel2;
        private NumericUpDown _diameterClassWidth;
        private ToolStrip toolStrip1;
        private ToolStripButton _finalFellingToolStripButton;
        private ToolStripButton _thinningToolStripButton;
        private ToolStripButton _selectionFellingToolStripButton;
        private GroupBox groupBox2;
        private Label label5;
        private NumericUpDown _diameterClassMinValue;
        private CheckBox _diameterClassMinValueCheckBox;
        private Label label6;
        private GroupBox groupBox1;
        private NumericUpDown _lengthClassMinValue;
        private CheckBox _lengthClassMinValueCheckBox;
        private Label label4;
        private TabPage _vrakTabPage;
        private TabPage _fuelWoodTabPage;
    }
}
