using System;
using System.Collections.Generic;
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI {
    public partial class ParameterWizard {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterWizard));
            this.wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
            this.parameterTypePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.parameterNameTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.singleValueNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.areaTypeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this.heurekaAreaRadioButton = new System.Windows.Forms.RadioButton();
            this.formulaRadioButton = new System.Windows.Forms.RadioButton();
            this.singleValueRadioButton = new System.Windows.Forms.RadioButton();
            this.heurekaResultVariableRadioButton = new System.Windows.Forms.RadioButton();
            this.resultPropertyPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.resultControl1 = new Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.unitTextBox = new System.Windows.Forms.TextBox();
            this.defaultValueResultNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.numberOfDecimalsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.includeDefaultValueResultCheckBox = new System.Windows.Forms.CheckBox();
            this.includeNumberOfDecimalsCheckBox = new System.Windows.Forms.CheckBox();
            this.databaseColumnPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label3 = new System.Windows.Forms.Label();
            this.defaultValueNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.defaultValueCheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dataSourceTextBox = new System.Windows.Forms.TextBox();
            this.dataTypeTextBox = new System.Windows.Forms.TextBox();
            this.populationColumnComboBox = new System.Windows.Forms.ComboBox();
            this.formulaPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.setPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.definitionControl1 = new DefinitionControl();
            this.indexDomainControl1 = new IndexDomainControl();
            this.parameterTypePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.singleValueNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.areaTypeEnumComboBox)).BeginInit();
            this.resultPropertyPage.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.defaultValueResultNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numberOfDecimalsNumericUpDown)).BeginInit();
            this.databaseColumnPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.defaultValueNumericUpDown)).BeginInit();
            this.formulaPage.SuspendLayout();
            this.setPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.AssignDefaultButton = true;
            resources.ApplyResources(this.wizardControl1, "wizardControl1");
            // 
            // 
            // 
            this.wizardControl1.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl1.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl1.HeaderPanel.Dock")));
            this.wizardControl1.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl1.HeaderPanel.Location")));
            this.wizardControl1.HeaderPanel.Name = "_panelTop";
            this.wizardControl1.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl1.HeaderPanel.Size")));
            this.wizardControl1.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl1.HeaderPanel.TabIndex")));
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.Picture = global::Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties.Resources.TELDEVEX;
            this.wizardControl1.SelectedIndex = 3;
            this.wizardControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007;
            // 
            // 
            // 
            this.wizardControl1.TrailerPanel.BackColor = System.Drawing.SystemColors.Control;
            this.wizardControl1.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl1.TrailerPanel.Dock")));
            this.wizardControl1.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl1.TrailerPanel.Location")));
            this.wizardControl1.TrailerPanel.Name = "_panelBottom";
            this.wizardControl1.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl1.TrailerPanel.Size")));
            this.wizardControl1.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl1.TrailerPanel.TabIndex")));
            this.wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.parameterTypePage,
            this.resultPropertyPage,
            this.databaseColumnPage,
            this.formulaPage,
            this.setPage});
            this.wizardControl1.CancelClick += new System.EventHandler(this.wizardControl1_CancelClick);
            this.wizardControl1.Load += new System.EventHandler(this.wizardControl1_Load);
            // 
            // parameterTypePage
            // 
            resources.ApplyResources(this.parameterTypePage, "parameterTypePage");
            this.parameterTypePage.Controls.Add(this.parameterNameTextBox);
            this.parameterTypePage.Controls.Add(this.label5);
            this.parameterTypePage.Controls.Add(this.singleValueNumericUpDown);
            this.parameterTypePage.Controls.Add(this.areaTypeEnumComboBox);
            this.parameterTypePage.Controls.Add(this.heurekaAreaRadioButton);
            this.parameterTypePage.Controls.Add(this.formulaRadioButton);
            this.parameterTypePage.Controls.Add(this.singleValueRadioButton);
            this.parameterTypePage.Controls.Add(this.heurekaResultVariableRadioButton);
            this.parameterTypePage.FullPage = false;
            // 
            // 
            // 
            this.parameterTypePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.parameterTypePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.parameterTypePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.parameterTypePage.Name = "parameterTypePage";
            // 
            // 
            // 
            this.parameterTypePage.SelectBackColor = System.Drawing.Color.Empty;
            this.parameterTypePage.Selected = false;
            // 
            // 
            // 
            this.parameterTypePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.parameterTypePage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // parameterNameTextBox
            // 
            resources.ApplyResources(this.parameterNameTextBox, "parameterNameTextBox");
            this.parameterNameTextBox.Name = "parameterNameTextBox";
            this.parameterNameTextBox.TextChanged += new System.EventHandler(this.parameterNameTextBox_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // singleValueNumericUpDown
            // 
            resources.ApplyResources(this.singleValueNumericUpDown, "singleValueNumericUpDown");
            this.singleValueNumericUpDown.Maximum = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
            this.singleValueNumericUpDown.Minimum = new decimal(new int[] {
            100000000,
            0,
            0,
            -2147483648});
            this.singleValueNumericUpDown.Name = "singleValueNumericUpDown";
            this.singleValueNumericUpDown.ValueChanged += new System.EventHandler(this.singleValueNumericUpDown_ValueChanged);
            // 
            // areaTypeEnumComboBox
            // 
            resources.ApplyResources(this.areaTypeEnumComboBox, "areaTypeEnumComboBox");
            this.areaTypeEnumComboBox.EnumType = null;
            this.areaTypeEnumComboBox.Name = "areaTypeEnumComboBox";
            this.areaTypeEnumComboBox.ResourceManager = null;
            this.areaTypeEnumComboBox.SelectedIndex = -1;
            this.areaTypeEnumComboBox.SelectedValue = null;
            this.areaTypeEnumComboBox.SelectedValues = null;
            this.areaTypeEnumComboBox.Subset = null;
            // 
            // heurekaAreaRadioButton
            // 
            resources.ApplyResources(this.heurekaAreaRadioButton, "heurekaAreaRadioButton");
            this.heurekaAreaRadioButton.Name = "heurekaAreaRadioButton";
            this.heurekaAreaRadioButton.UseVisualStyleBackColor = true;
            this.heurekaAreaRadioButton.CheckedChanged += new System.EventHandler(this.heurekaAreaRadioButton_CheckedChanged);
            // 
            // formulaRadioButton
            // 
            resources.ApplyResources(this.formulaRadioButton, "formulaRadioButton");
            this.formulaRadioButton.Name = "formulaRadioButton";
            this.formulaRadioButton.UseVisualStyleBackColor = true;
            // 
            // singleValueRadioButton
            // 
            resources.ApplyResources(this.singleValueRadioButton, "singleValueRadioButton");
            this.singleValueRadioButton.Name = "singleValueRadioButton";
            this.singleValueRadioButton.UseVisualStyleBackColor = true;
            this.singleValueRadioButton.CheckedChanged += new System.EventHandler(this.singelValueRadioButton_CheckedChanged);
            // 
            // heurekaResultVariableRadioButton
            // 
            resources.ApplyResources(this.heurekaResultVariableRadioButton, "heurekaResultVariableRadioButton");
            this.heurekaResultVariableRadioButton.Checked = true;
            this.heurekaResultVariableRadioButton.Name = "heurekaResultVariableRadioButton";
            this.heurekaResultVariableRadioButton.TabStop = true;
            this.heurekaResultVariableRadioButton.UseVisualStyleBackColor = true;
            // 
            // resultPropertyPage
            // 
            resources.ApplyResources(this.resultPropertyPage, "resultPropertyPage");
            this.resultPropertyPage.Controls.Add(this.resultControl1);
            this.resultPropertyPage.Controls.Add(this.panel1);
            this.resultPropertyPage.FullPage = false;
            // 
            // 
            // 
            this.resultPropertyPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.resultPropertyPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.resultPropertyPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.resultPropertyPage.Name = "resultPropertyPage";
            // 
            // 
            // 
            this.resultPropertyPage.SelectBackColor = System.Drawing.Color.Empty;
            this.resultPropertyPage.Selected = false;
            // 
            // 
            // 
            this.resultPropertyPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.resultPropertyPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // resultControl1
            // 
            this.resultControl1.AbideMandatoryProperty = false;
            resources.ApplyResources(this.resultControl1, "resultControl1");
            this.resultControl1.MultipleSimulations = false;
            this.resultControl1.Name = "resultControl1";
            this.resultControl1.Properties = Teldevex.Heureka.DomainLayer.Forest.ResultCollection.AllowedProperties.TreatmentUnit;
            this.resultControl1.ShowOnlyGeneratedResults = false;
            this.resultControl1.Types = Teldevex.Heureka.DomainLayer.Forest.ResultCollection.AllowedTypes.Growing;
            this.resultControl1.SelectionChanged += new System.EventHandler(this.resultControl1_SelectionChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.unitTextBox);
            this.panel1.Controls.Add(this.defaultValueResultNumericUpDown);
            this.panel1.Controls.Add(this.numberOfDecimalsNumericUpDown);
            this.panel1.Controls.Add(this.includeDefaultValueResultCheckBox);
            this.panel1.Controls.Add(this.includeNumberOfDecimalsCheckBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // unitTextBox
            // 
            resources.ApplyResources(this.unitTextBox, "unitTextBox");
            this.unitTextBox.Name = "unitTextBox";
            this.unitTextBox.ReadOnly = true;
            // 
            // defaultValueResultNumericUpDown
            // 
            this.defaultValueResultNumericUpDown.DecimalPlaces = 1;
            resources.ApplyResources(this.defaultValueResultNumericUpDown, "defaultValueResultNumericUpDown");
            this.defaultValueResultNumericUpDown.Name = "defaultValueResultNumericUpDown";
            this.defaultValueResultNumericUpDown.ValueChanged += new System.EventHandler(this.defaultValueResultNumericUpDown_ValueChanged);
            // 
            // numberOfDecimalsNumericUpDown
            // 
            resources.ApplyResources(this.numberOfDecimalsNumericUpDown, "numberOfDecimalsNumericUpDown");
            this.numberOfDecimalsNumericUpDown.Name = "numberOfDecimalsNumericUpDown";
            this.numberOfDecimalsNumericUpDown.ValueChanged += new System.EventHandler(this.numberOfDecimalsNumericUpDown_ValueChanged);
            // 
            // includeDefaultValueResultCheckBox
            // 
            resources.ApplyResources(this.includeDefaultValueResultCheckBox, "includeDefaultValueResultCheckBox");
            this.includeDefaultValueResultCheckBox.Checked = true;
            this.includeDefaultValueResultCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.includeDefaultValueResultCheckBox.Name = "includeDefaultValueResultCheckBox";
            this.includeDefaultValueResultCheckBox.UseVisualStyleBackColor = true;
            this.includeDefaultValueResultCheckBox.CheckedChanged += new System.EventHandler(this.includeDefaultValueResultCheckBox_CheckedChanged);
            // 
            // includeNumberOfDecimalsCheckBox
            // 
            resources.ApplyResources(this.includeNumberOfDecimalsCheckBox, "includeNumberOfDecimalsCheckBox");
            this.includeNumberOfDecimalsCheckBox.Checked = true;
            this.includeNumberOfDecimalsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.includeNumberOfDecimalsCheckBox.Name = "includeNumberOfDecimalsCheckBox";
            this.includeNumberOfDecimalsCheckBox.UseVisualStyleBackColor = true;
            this.includeNumberOfDecimalsCheckBox.CheckedChanged += new System.EventHandler(this.includeNumberOfDecimalsCheckBox_CheckedChanged);
            // 
            // databaseColumnPage
            // 
            resources.ApplyResources(this.databaseColumnPage, "databaseColumnPage");
            this.databaseColumnPage.Controls.Add(this.label3);
            this.databaseColumnPage.Controls.Add(this.defaultValueNumericUpDown);
            this.databaseColumnPage.Controls.Add(this.defaultValueCheckBox);
            this.databaseColumnPage.Controls.Add(this.label2);
            this.databaseColumnPage.Controls.Add(this.label1);
            this.databaseColumnPage.Controls.Add(this.dataSourceTextBox);
            this.databaseColumnPage.Controls.Add(this.dataTypeTextBox);
            this.databaseColumnPage.Controls.Add(this.populationColumnComboBox);
            this.databaseColumnPage.FullPage = false;
            // 
            // 
            // 
            this.databaseColumnPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.databaseColumnPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.databaseColumnPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.databaseColumnPage.Name = "databaseColumnPage";
            // 
            // 
            // 
            this.databaseColumnPage.SelectBackColor = System.Drawing.Color.Empty;
            this.databaseColumnPage.Selected = false;
            // 
            // 
            // 
            this.databaseColumnPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.databaseColumnPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // defaultValueNumericUpDown
            // 
            this.defaultValueNumericUpDown.DecimalPlaces = 1;
            resources.ApplyResources(this.defaultValueNumericUpDown, "defaultValueNumericUpDown");
            this.defaultValueNumericUpDown.Name = "defaultValueNumericUpDown";
            this.defaultValueNumericUpDown.ValueChanged += new System.EventHandler(this.defaultValueNumericUpDown_ValueChanged);
            // 
            // defaultValueCheckBox
            // 
            resources.ApplyResources(this.defaultValueCheckBox, "defaultValueCheckBox");
            this.defaultValueCheckBox.Checked = true;
            this.defaultValueCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.defaultValueCheckBox.Name = "defaultValueCheckBox";
            this.defaultValueCheckBox.UseVisualStyleBackColor = true;
            this.defaultValueCheckBox.CheckedChanged += new System.EventHandler(this.defaultValueCheckBox_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataSourceTextBox
            // 
            resources.ApplyResources(this.dataSourceTextBox, "dataSourceTextBox");
            this.dataSourceTextBox.Name = "dataSourceTextBox";
            this.dataSourceTextBox.ReadOnly = true;
            // 
            // dataTypeTextBox
            // 
            resources.ApplyResources(this.dataTypeTextBox, "dataTypeTextBox");
            this.dataTypeTextBox.Name = "dataTypeTextBox";
            this.dataTypeTextBox.ReadOnly = true;
            // 
            // populationColumnComboBox
            // 
            resources.ApplyResources(this.populationColumnComboBox, "populationColumnComboBox");
            this.populationColumnComboBox.FormattingEnabled = true;
            this.populationColumnComboBox.Name = "populationColumnComboBox";
            this.populationColumnComboBox.SelectedIndexChanged += new System.EventHandler(this.comboColumns_SelectedIndexChanged);
            // 
            // formulaPage
            // 
            resources.ApplyResources(this.formulaPage, "formulaPage");
            this.formulaPage.Controls.Add(this.definitionControl1);
            this.formulaPage.FullPage = false;
            // 
            // 
            // 
            this.formulaPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.formulaPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.formulaPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.formulaPage.Name = "formulaPage";
            // 
            // 
            // 
            this.formulaPage.SelectBackColor = System.Drawing.Color.Empty;
            // 
            // 
            // 
            this.formulaPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.formulaPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // setPage
            // 
            this.setPage.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.setPage, "setPage");
            this.setPage.Controls.Add(this.indexDomainControl1);
            this.setPage.FullPage = false;
            // 
            // 
            // 
            this.setPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.setPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.setPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.setPage.Name = "setPage";
            // 
            // 
            // 
            this.setPage.SelectBackColor = System.Drawing.Color.Empty;
            this.setPage.Selected = false;
            // 
            // 
            // 
            this.setPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.setPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // definitionControl1
            // 
            this.definitionControl1.AllowDrop = true;
            resources.ApplyResources(this.definitionControl1, "definitionControl1");
            this.definitionControl1.Name = "definitionControl1";
            // 
            // indexDomainControl1
            // 
            resources.ApplyResources(this.indexDomainControl1, "indexDomainControl1");
            this.indexDomainControl1.Name = "indexDomainControl1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wizardControl1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParameterWizard";
            this.ShowInTaskbar = false;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007;
            this.Load += new System.EventHandler(this.ParameterWizard_Load);
            this.parameterTypePage.ResumeLayout(false);
            this.parameterTypePage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.singleValueNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.areaTypeEnumComboBox)).EndInit();
            this.resultPropertyPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.defaultValueResultNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numberOfDecimalsNumericUpDown)).EndInit();
            this.databaseColumnPage.ResumeLayout(false);
            this.databaseColumnPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.defaultValueNumericUpDown)).EndInit();
            this.formulaPage.ResumeLayout(false);
            this.setPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Crownwood.DotNetMagic.Controls.WizardControl wizardControl1;
        private Crownwood.DotNetMagic.Controls.WizardPage setPage;
        private Crownwood.DotNetMagic.Controls.WizardPage databaseColumnPage;
        private Crownwood.DotNetMagic.Controls.WizardPage formulaPage;
        private DefinitionControl definitionControl1;
        private Crownwood.DotNetMagic.Controls.WizardPage parameterTypePage;
        private Crownwood.DotNetMagic.Controls.WizardPage resultPropertyPage;
        private System.Windows.Forms.RadioButton heurekaAreaRadioButton;
        private System.Windows.Forms.RadioButton formulaRadioButton;
        private System.Windows.Forms.RadioButton singleValueRadioButton;
        private System.Windows.Forms.RadioButton heurekaResultVariableRadioButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown defaultValueNumericUpDown;
        private System.Windows.Forms.CheckBox defaultValueCheckBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox dataSourceTextBox;
        private System.Windows.Forms.TextBox dataTypeTextBox;
        private System.Windows.Forms.ComboBox populationColumnComboBox;
        private System.Windows.Forms.NumericUpDown singleValueNumericUpDown;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox areaTypeEnumComboBox;
        private IndexDomainControl indexDomainControl1;
        private Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl resultControl1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox unitTextBox;
        private System.Windows.Forms.NumericUpDown defaultValueResultNumericUpDown;
        private System.Windows.Forms.CheckBox includeDefaultValueResultCheckBox;
        private System.Windows.Forms.CheckBox includeNumberOfDecimalsCheckBox;
        private System.Windows.Forms.TextBox parameterNameTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.NumericUpDown numberOfDecimalsNumericUpDown;
    }
}
