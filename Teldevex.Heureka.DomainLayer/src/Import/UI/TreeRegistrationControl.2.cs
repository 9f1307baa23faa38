/*
 * Builds the plot registration layout: area and treatment unit selectors, site and
 * treatment-history tabs, and a tree grid with a copy/paste menu, all wired to the class's event
 * handlers.
 */
using DotSpatial.Projections;
using DotSpatial.Projections.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static Teldevex.Heureka.DomainLayer.Import.NFI.Functions;
using static Teldevex.Heureka.DomainLayer.Functions.HelperFunctions;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    /// <summary>
    /// User control for handling tree registrations.
    /// </summary>
    public partial class TreeRegistrationControl : UserControl
    {
        /// <summary>
        /// Only the NFI maturity radio is hooked, but it shares a panel with SKS, so its
        /// CheckedChanged fires on either choice.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeRegistrationControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBoxTrees = new System.Windows.Forms.GroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.SpeciesCodeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.TypeCodeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._treeOriginColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._breededColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DiameterColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HeightColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StemsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AgeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GPSEastColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GPSNorthColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._saveButton = new System.Windows.Forms.Button();
            this._clearButton = new System.Windows.Forms.Button();
            this.belongingGroupBox = new System.Windows.Forms.GroupBox();
            this._copyTreatmentUnitButton = new System.Windows.Forms.Button();
            this._renameTreatmentUnitButton = new System.Windows.Forms.Button();
            this._createAreaNodeButton = new System.Windows.Forms.Button();
            this._areaNodeComboBox = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this._deleteTreatmentUnitButton = new System.Windows.Forms.Button();
            this._createTreatmentUnitButton = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this._treatmentUnitComboBox = new System.Windows.Forms.ComboBox();
            this._simulateTreeListButton = new System.Windows.Forms.Button();
            this._nrOfSimulatedTreesLabel = new System.Windows.Forms.Label();
            this.numberOfTreesLbl = new System.Windows.Forms.Label();
            this._correctionFactorsButton = new System.Windows.Forms.Button();
            this._copyButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._splitCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this._checkSISButton = new System.Windows.Forms.Button();
            this._soilDepthEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._slopeDirectionEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._slopeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._maturityClassEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._ageTypeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._gpsNorthNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._gpsEastNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._meanAgeNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._areaNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._siteIndexNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._latitudeNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._sihNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this._maturityClassTypeNFI = new System.Windows.Forms.RadioButton();
            this._maturityClassTypeSKS = new System.Windows.Forms.RadioButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._siteVariablesTabPage = new System.Windows.Forms.TabPage();
            this._inventoryDatePicker = new System.Windows.Forms.DateTimePicker();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label27 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this._countyEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._siteIndexSpeciesEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._groundwaterCodeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._soilMoistCodeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._groundlayerCodeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._vegetationTypeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._climateCodeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._textureCodeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._plotTypeEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this.label21 = new System.Windows.Forms.Label();
            this.radioButtonBreastHeight = new System.Windows.Forms.RadioButton();
            this.radioButtonTotal = new System.Windows.Forms.RadioButton();
            this.label18 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this._altitudeNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this._plotDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this._ditchCheckBox = new System.Windows.Forms.CheckBox();
            this._peatCheckBox = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this._treatmentHistoryTabPage = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._fertilized5RadioButton = new System.Windows.Forms.RadioButton();
            this._fertilized0RadioButton = new System.Windows.Forms.RadioButton();
            this._notFertilizedRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBoxThinning = new System.Windows.Forms.GroupBox();
            this._thinning5RadioButton = new System.Windows.Forms.RadioButton();
            this._thinning0RadioButton = new System.Windows.Forms.RadioButton();
            this._noThinningRadioButton = new System.Windows.Forms.RadioButton();
            this._plotComboBox = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this._deletePlotButton = new System.Windows.Forms.Button();
            this._samplePlotNotificationLabel = new System.Windows.Forms.Label();
            this.groupBoxPlot = new System.Windows.Forms.GroupBox();
            this._helpButton = new System.Windows.Forms.Button();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bottomButtonPanel = new System.Windows.Forms.Panel();
            this.groupBoxTrees.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.belongingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._soilDepthEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._slopeDirectionEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._slopeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maturityClassEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._ageTypeEnumComboBox)).BeginInit();
            this.tabControl1.SuspendLayout();
            this._siteVariablesTabPage.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._countyEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._siteIndexSpeciesEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._groundwaterCodeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._soilMoistCodeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._groundlayerCodeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._vegetationTypeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._climateCodeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._textureCodeEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._plotTypeEnumComboBox)).BeginInit();
            this._treatmentHistoryTabPage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxThinning.SuspendLayout();
            this.groupBoxPlot.SuspendLayout();
            this.bottomButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxTrees
            // 
            this.groupBoxTrees.Controls.Add(this.dataGridView1);
            resources.ApplyResources(this.groupBoxTrees, "groupBoxTrees");
            this.groupBoxTrees.Name = "groupBoxTrees";
            this.groupBoxTrees.TabStop = false;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SpeciesCodeColumn,// DataGridViewComboBoxColumn
            this.TypeCodeColumn, 
            this._treeOriginColumn, 
            this._breededColumn, 
            this.DiameterColumn,
            this.HeightColumn,
            this.StemsColumn,
            this.AgeColumn, 
            this.GPSEastColumn,
            this.GPSNorthColumn});
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView1_DefaultValuesNeeded);
            // 
            // SpeciesCodeColumn
            // 
            resources.ApplyResources(this.SpeciesCodeColumn, "SpeciesCodeColumn");
            this.SpeciesCodeColumn.Name = "SpeciesCodeColumn";
            this.SpeciesCodeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // TypeCodeColumn
            // 
            resources.ApplyResources(this.TypeCodeColumn, "TypeCodeColumn");
            this.TypeCodeColumn.Name = "TypeCodeColumn";
            this.TypeCodeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // _treeOriginColumn
            // 
            resources.ApplyResources(this._treeOriginColumn, "_treeOriginColumn");
            this._treeOriginColumn.Name = "_treeOriginColumn";
            // 
            // _breededColumn
            // 
            resources.ApplyResources(this._breededColumn, "_breededColumn");
            this._breededColumn.Name = "_breededColumn";
            // 
            // DiameterColumn
            // 
            dataGridViewCellStyle4.NullValue = null;
            this.DiameterColumn.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(this.DiameterColumn, "DiameterColumn");
            this.DiameterColumn.Name = "DiameterColumn";
            // 
            // HeightColumn
            // 
            resources.ApplyResources(this.HeightColumn, "HeightColumn");
            this.HeightColumn.Name = "HeightColumn";
            // 
            // StemsColumn
            // 
            resources.ApplyResources(this.StemsColumn, "StemsColumn");
            this.StemsColumn.Name = "StemsColumn";
            // 
            // AgeColumn
            // 
            resources.ApplyResources(this.AgeColumn, "AgeColumn");
            this.AgeColumn.Name = "AgeColumn";
            // 
            // GPSEastColumn
            // 
            resources.ApplyResources(this.GPSEastColumn, "GPSEastColumn");
            this.GPSEastColumn.Name = "GPSEastColumn";
            // 
            // GPSNorthColumn
            // 
            resources.ApplyResources(this.GPSNorthColumn, "GPSNorthColumn");
            this.GPSNorthColumn.Name = "GPSNorthColumn";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.copyAllToolStripMenuItem,
            this.pasteToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // copyToolStripMenuItem
            // 
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // copyAllToolStripMenuItem
            // 
            this.copyAllToolStripMenuItem.Name = "copyAllToolStripMenuItem";
            resources.ApplyResources(this.copyAllToolStripMenuItem, "copyAllToolStripMenuItem");
            this.copyAllToolStripMenuItem.Click += new System.EventHandler(this.copyAllToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // _saveButton
            // 
            resources.ApplyResources(this._saveButton, "_saveButton");
            this._saveButton.Name = "_saveButton";
            this._saveButton.UseVisualStyleBackColor = true;
            this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
            // 
            // _clearButton
            // 
            resources.ApplyResources(this._clearButton, "_clearButton");
            this._clearButton.Name = "_clearButton";
            this._clearButton.UseVisualStyleBackColor = true;
            this._clearButton.Click += new System.EventHandler(this._clearButton_Click);
            // 
            // belongingGroupBox
            // 
            this.belongingGroupBox.Controls.Add(this._copyTreatmentUnitButton);
            this.belongingGroupBox.Controls.Add(this._renameTreatmentUnitButton);
            this.belongingGroupBox.Controls.Add(this._createAreaNodeButton);
            this.belongingGroupBox.Controls.Add(this._areaNodeComboBox);
            this.belongingGroupBox.Controls.Add(this.label20);
            this.belongingGroupBox.Controls.Add(this._deleteTreatmentUnitButton);
            this.belongingGroupBox.Controls.Add(this._createTreatmentUnitButton);
            this.belongingGroupBox.Controls.Add(this.label17);
            this.belongingGroupBox.Controls.Add(this._treatmentUnitComboBox);
            resources.ApplyResources(this.belongingGroupBox, "belongingGroupBox");
            this.belongingGroupBox.Name = "belongingGroupBox";
            this.belongingGroupBox.TabStop = false;
            // 
            // _copyTreatmentUnitButton
            // 
            resources.ApplyResources(this._copyTreatmentUnitButton, "_copyTreatmentUnitButton");
            this._copyTreatmentUnitButton.Name = "_copyTreatmentUnitButton";
            this._copyTreatmentUnitButton.UseVisualStyleBackColor = true;
            this._copyTreatmentUnitButton.Click += new System.EventHandler(this._copyTreatmentUnitButton_Click);
            // 
            // _renameTreatmentUnitButton
            // 
            resources.ApplyResources(this._renameTreatmentUnitButton, "_renameTreatmentUnitButton");
            this._renameTreatmentUnitButton.Name = "_renameTreatmentUnitButton";
            this._renameTreatmentUnitButton.UseVisualStyleBackColor = true;
            this._renameTreatmentUnitButton.Click += new System.EventHandler(this._renameTreatmentUnitButton_Click);
            // 
            // _createAreaNodeButton
            // 
            resources.ApplyResources(this._createAreaNodeButton, "_createAreaNodeButton");
            this._createAreaNodeButton.Name = "_createAreaNodeButton";
            this._createAreaNodeButton.UseVisualStyleBackColor = true;
            this._createAreaNodeButton.Click += new System.EventHandler(this._createAreaNodeButton_Click);
            // 
            // _areaNodeComboBox
            // 
            this._areaNodeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._areaNodeComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._areaNodeComboBox, "_areaNodeComboBox");
            this._areaNodeComboBox.Name = "_areaNodeComboBox";
            this._areaNodeComboBox.SelectedValueChanged += new System.EventHandler(this._areaNodeComboBox_SelectedValueChanged);
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // _deleteTreatmentUnitButton
            // 
            resources.ApplyResources(this._deleteTreatmentUnitButton, "_deleteTreatmentUnitButton");
            this._deleteTreatmentUnitButton.Name = "_deleteTreatmentUnitButton";
            this._deleteTreatmentUnitButton.UseVisualStyleBackColor = true;
            this._deleteTreatmentUnitButton.Click += new System.EventHandler(this._deleteTreatmentUnitButton_Click);
            // 
            // _createTreatmentUnitButton
            // 
            resources.ApplyResources(this._createTreatmentUnitButton, "_createTreatmentUnitButton");
            this._createTreatmentUnitButton.Name = "_createTreatmentUnitButton";
            this._createTreatmentUnitButton.UseVisualStyleBackColor = true;
            this._createTreatmentUnitButton.Click += new System.EventHandler(this._createTreatmentUnitButton_Click);
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // _treatmentUnitComboBox
            // 
            this._treatmentUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._treatmentUnitComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._treatmentUnitComboBox, "_treatmentUnitComboBox");
            this._treatmentUnitComboBox.Name = "_treatmentUnitComboBox";
            this._treatmentUnitComboBox.SelectedValueChanged += new System.EventHandler(this._treatmentUnitComboBox_SelectedValueChanged);
            // 
            // _simulateTreeListButton
            // 
            resources.ApplyResources(this._simulateTreeListButton, "_simulateTreeListButton");
            this._simulateTreeListButton.Name = "_simulateTreeListButton";
            this._simulateTreeListButton.UseVisualStyleBackColor = true;
            this._simulateTreeListButton.Click += new System.EventHandler(this._simulateTreeListButton_Click);
            // 
            // _nrOfSimulatedTreesLabel
            // 
            resources.ApplyResources(this._nrOfSimulatedTreesLabel, "_nrOfSimulatedTreesLabel");
            this._nrOfSimulatedTreesLabel.Name = "_nrOfSimulatedTreesLabel";
            // 
            // numberOfTreesLbl
            // 
            resources.ApplyResources(this.numberOfTreesLbl, "numberOfTreesLbl");
            this.numberOfTreesLbl.Name = "numberOfTreesLbl";
            // 
            // _correctionFactorsButton
            // 
            resources.ApplyResources(this._correctionFactorsButton, "_correctionFactorsButton");
            this._correctionFactorsButton.Name = "_correctionFactorsButton";
            this._correctionFactorsButton.UseVisualStyleBackColor = true;
            this._correctionFactorsButton.Click += new System.EventHandler(this._correctionFactorsButton_Click);
            // 
            // _copyButton
            // 
            resources.ApplyResources(this._copyButton, "_copyButton");
            this._copyButton.Name = "_copyButton";
            this._copyButton.UseVisualStyleBackColor = true;
            this._copyButton.Click += new System.EventHandler(this._copyButton_Click);
            // 
            // _splitCheckBox
            // 
            resources.ApplyResources(this._splitCheckBox, "_splitCheckBox");
            this._splitCheckBox.Name = "_splitCheckBox";
            this.toolTip1.SetToolTip(this._splitCheckBox, resources.GetString("_splitCheckBox.ToolTip"));
            this._splitCheckBox.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.toolTip1.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.toolTip1.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            this.toolTip1.SetToolTip(this.label23, resources.GetString("label23.ToolTip"));
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            this.toolTip1.SetToolTip(this.label22, resources.GetString("label22.ToolTip"));
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            this.toolTip1.SetToolTip(this.label19, resources.GetString("label19.ToolTip"));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            this.toolTip1.SetToolTip(this.label25, resources.GetString("label25.ToolTip"));
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.toolTip1.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
            // 
            // _checkSISButton
            // 
            this._checkSISButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.CheckGrammarHS;
            resources.ApplyResources(this._checkSISButton, "_checkSISButton");
            this._checkSISButton.Name = "_checkSISButton";
            this.toolTip1.SetToolTip(this._checkSISButton, resources.GetString("_checkSISButton.ToolTip"));
            this._checkSISButton.UseVisualStyleBackColor = true;
            this._checkSISButton.Click += new System.EventHandler(this._checkSISButton_Click);
            // 
            // _soilDepthEnumComboBox
            // 
            this._soilDepthEnumComboBox.EnumType = null;
            resources.ApplyResources(this._soilDepthEnumComboBox, "_soilDepthEnumComboBox");
            this._soilDepthEnumComboBox.MultipleSelect = false;
            this._soilDepthEnumComboBox.Name = "_soilDepthEnumComboBox";
            this._soilDepthEnumComboBox.ResourceManager = null;
            this._soilDepthEnumComboBox.SelectedIndex = -1;
            this._soilDepthEnumComboBox.SelectedValue = null;
            this._soilDepthEnumComboBox.SelectedValues = null;
            this._soilDepthEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            this.toolTip1.SetToolTip(this._soilDepthEnumComboBox, resources.GetString("_soilDepthEnumComboBox.ToolTip"));
            // 
            // _slopeDirectionEnumComboBox
            // 
            this._slopeDirectionEnumComboBox.EnumType = null;
            resources.ApplyResources(this._slopeDirectionEnumComboBox, "_slopeDirectionEnumComboBox");
            this._slopeDirectionEnumComboBox.MultipleSelect = false;
            this._slopeDirectionEnumComboBox.Name = "_slopeDirectionEnumComboBox";
            this._slopeDirectionEnumComboBox.ResourceManager = null;
            this._slopeDirectionEnumComboBox.SelectedIndex = -1;
            this._slopeDirectionEnumComboBox.SelectedValue = null;
            this._slopeDirectionEnumComboBox.SelectedValues = null;
            this._slopeDirectionEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            this.toolTip1.SetToolTip(this._slopeDirectionEnumComboBox, resources.GetString("_slopeDirectionEnumComboBox.ToolTip"));
            // 
            // _slopeEnumComboBox
            // 
            this._slopeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._slopeEnumComboBox, "_slopeEnumComboBox");
            this._slopeEnumComboBox.MultipleSelect = false;
            this._slopeEnumComboBox.Name = "_slopeEnumComboBox";
            this._slopeEnumComboBox.ResourceManager = null;
            this._slopeEnumComboBox.SelectedIndex = -1;
            this._slopeEnumComboBox.SelectedValue = null;
            this._slopeEnumComboBox.SelectedValues = null;
            this._slopeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            this.toolTip1.SetToolTip(this._slopeEnumComboBox, resources.GetString("_slopeEnumComboBox.ToolTip"));
            // 
            // _maturityClassEnumComboBox
            // 
            this._maturityClassEnumComboBox.EnumType = null;
            resources.ApplyResources(this._maturityClassEnumComboBox, "_maturityClassEnumComboBox");
            this._maturityClassEnumComboBox.MultipleSelect = false;
            this._maturityClassEnumComboBox.Name = "_maturityClassEnumComboBox";
            this._maturityClassEnumComboBox.ResourceManager = null;
            this._maturityClassEnumComboBox.SelectedIndex = -1;
            this._maturityClassEnumComboBox.SelectedValue = null;
            this._maturityClassEnumComboBox.SelectedValues = null;
            this._maturityClassEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            this.toolTip1.SetToolTip(this._maturityClassEnumComboBox, resources.GetString("_maturityClassEnumComboBox.ToolTip"));
            // 
            // _ageTypeEnumComboBox
            // 
            this._ageTypeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._ageTypeEnumComboBox, "_ageTypeEnumComboBox");
            this._ageTypeEnumComboBox.MultipleSelect = false;
            this._ageTypeEnumComboBox.Name = "_ageTypeEnumComboBox";
            this._ageTypeEnumComboBox.ResourceManager = null;
            this._ageTypeEnumComboBox.SelectedIndex = -1;
            this._ageTypeEnumComboBox.SelectedValue = null;
            this._ageTypeEnumComboBox.SelectedValues = null;
            this._ageTypeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            this.toolTip1.SetToolTip(this._ageTypeEnumComboBox, resources.GetString("_ageTypeEnumComboBox.ToolTip"));
            // 
            // _gpsNorthNumEdit
            // 
            this._gpsNorthNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._gpsNorthNumEdit, "_gpsNorthNumEdit");
            this._gpsNorthNumEdit.Name = "_gpsNorthNumEdit";
            this.toolTip1.SetToolTip(this._gpsNorthNumEdit, resources.GetString("_gpsNorthNumEdit.ToolTip"));
            this._gpsNorthNumEdit.Validating += new System.ComponentModel.CancelEventHandler(this._gpsNorthNumEdit_Validating);
            // 
            // _gpsEastNumEdit
            // 
            this._gpsEastNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._gpsEastNumEdit, "_gpsEastNumEdit");
            this._gpsEastNumEdit.Name = "_gpsEastNumEdit";
            this.toolTip1.SetToolTip(this._gpsEastNumEdit, resources.GetString("_gpsEastNumEdit.ToolTip"));
            this._gpsEastNumEdit.Validating += new System.ComponentModel.CancelEventHandler(this._gpsEastNumEdit_Validating);
            // 
            // _meanAgeNumEdit
            // 
            this._meanAgeNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._meanAgeNumEdit, "_meanAgeNumEdit");
            this._meanAgeNumEdit.Name = "_meanAgeNumEdit";
            this.toolTip1.SetToolTip(this._meanAgeNumEdit, resources.GetString("_meanAgeNumEdit.ToolTip"));
            // 
            // _areaNumEdit
            // 
            this._areaNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._areaNumEdit, "_areaNumEdit");
            this._areaNumEdit.Name = "_areaNumEdit";
            this.toolTip1.SetToolTip(this._areaNumEdit, resources.GetString("_areaNumEdit.ToolTip"));
            // 
            // _siteIndexNumEdit
            // 
            this._siteIndexNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._siteIndexNumEdit, "_siteIndexNumEdit");
            this._siteIndexNumEdit.Name = "_siteIndexNumEdit";
            this.toolTip1.SetToolTip(this._siteIndexNumEdit, resources.GetString("_siteIndexNumEdit.ToolTip"));
            // 
            // _latitudeNumEdit
            // 
            this._latitudeNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._latitudeNumEdit, "_latitudeNumEdit");
            this._latitudeNumEdit.Name = "_latitudeNumEdit";
            this.toolTip1.SetToolTip(this._latitudeNumEdit, resources.GetString("_latitudeNumEdit.ToolTip"));
            // 
            // _sihNumEdit
            // 
            this._sihNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._sihNumEdit, "_sihNumEdit");
            this._sihNumEdit.Name = "_sihNumEdit";
            this.toolTip1.SetToolTip(this._sihNumEdit, resources.GetString("_sihNumEdit.ToolTip"));
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            this.toolTip1.SetToolTip(this.label28, resources.GetString("label28.ToolTip"));
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            this.toolTip1.SetToolTip(this.label29, resources.GetString("label29.ToolTip"));
            // 
            // _maturityClassTypeNFI
            // 
            resources.ApplyResources(this._maturityClassTypeNFI, "_maturityClassTypeNFI");
            this._maturityClassTypeNFI.Name = "_maturityClassTypeNFI";
            this.toolTip1.SetToolTip(this._maturityClassTypeNFI, resources.GetString("_maturityClassTypeNFI.ToolTip"));
            this._maturityClassTypeNFI.UseVisualStyleBackColor = true;
            this._maturityClassTypeNFI.CheckedChanged += new System.EventHandler(this._maturityClassTypeSKS_CheckedChanged);
            // 
            // _maturityClassTypeSKS
            // 
            resources.ApplyResources(this._maturityClassTypeSKS, "_maturityClassTypeSKS");
            this._maturityClassTypeSKS.Checked = true;
            this._maturityClassTypeSKS.Name = "_maturityClassTypeSKS";
            this._maturityClassTypeSKS.TabStop = true;
            this.toolTip1.SetToolTip(this._maturityClassTypeSKS, resources.GetString("_maturityClassTypeSKS.ToolTip"));
            this._maturityClassTypeSKS.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this._siteVariablesTabPage);
            this.tabControl1.Controls.Add(this._treatmentHistoryTabPage);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // _siteVariablesTabPage
            // 
            this._siteVariablesTabPage.Controls.Add(this._inventoryDatePicker);
            this._siteVariablesTabPage.Controls.Add(this.panel1);
            this._siteVariablesTabPage.Controls.Add(this.label29);
            this._siteVariablesTabPage.Controls.Add(this.label28);
            this._siteVariablesTabPage.Controls.Add(this._sihNumEdit);
            this._siteVariablesTabPage.Controls.Add(this._soilDepthEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this.label27);
            this._siteVariablesTabPage.Controls.Add(this._slopeDirectionEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this.label26);
            this._siteVariablesTabPage.Controls.Add(this._slopeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this.label24);
            this._siteVariablesTabPage.Controls.Add(this._checkSISButton);
            this._siteVariablesTabPage.Controls.Add(this._maturityClassEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this.label25);
            this._siteVariablesTabPage.Controls.Add(this._countyEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._siteIndexSpeciesEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._groundwaterCodeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._soilMoistCodeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._groundlayerCodeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._vegetationTypeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._climateCodeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._ageTypeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._textureCodeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._plotTypeEnumComboBox);
            this._siteVariablesTabPage.Controls.Add(this._gpsNorthNumEdit);
            this._siteVariablesTabPage.Controls.Add(this.label23);
            this._siteVariablesTabPage.Controls.Add(this._gpsEastNumEdit);
            this._siteVariablesTabPage.Controls.Add(this.label22);
            this._siteVariablesTabPage.Controls.Add(this.label21);
            this._siteVariablesTabPage.Controls.Add(this.radioButtonBreastHeight);
            this._siteVariablesTabPage.Controls.Add(this.radioButtonTotal);
            this._siteVariablesTabPage.Controls.Add(this._meanAgeNumEdit);
            this._siteVariablesTabPage.Controls.Add(this.label18);
            this._siteVariablesTabPage.Controls.Add(this.label10);
            this._siteVariablesTabPage.Controls.Add(this._areaNumEdit);
            this._siteVariablesTabPage.Controls.Add(this.label19);
            this._siteVariablesTabPage.Controls.Add(this._siteIndexNumEdit);
            this._siteVariablesTabPage.Controls.Add(this._altitudeNumEdit);
            this._siteVariablesTabPage.Controls.Add(this._latitudeNumEdit);
            this._siteVariablesTabPage.Controls.Add(this.label16);
            this._siteVariablesTabPage.Controls.Add(this.label15);
            this._siteVariablesTabPage.Controls.Add(this.label14);
            this._siteVariablesTabPage.Controls.Add(this.label1);
            this._siteVariablesTabPage.Controls.Add(this.label12);
            this._siteVariablesTabPage.Controls.Add(this._plotDescriptionTextBox);
            this._siteVariablesTabPage.Controls.Add(this.label11);
            this._siteVariablesTabPage.Controls.Add(this.label9);
            this._siteVariablesTabPage.Controls.Add(this.label8);
            this._siteVariablesTabPage.Controls.Add(this.label7);
            this._siteVariablesTabPage.Controls.Add(this.label6);
            this._siteVariablesTabPage.Controls.Add(this._ditchCheckBox);
            this._siteVariablesTabPage.Controls.Add(this._splitCheckBox);
            this._siteVariablesTabPage.Controls.Add(this._peatCheckBox);
            this._siteVariablesTabPage.Controls.Add(this.label5);
            this._siteVariablesTabPage.Controls.Add(this.label4);
            this._siteVariablesTabPage.Controls.Add(this.label3);
            this._siteVariablesTabPage.Controls.Add(this.label2);
            resources.ApplyResources(this._siteVariablesTabPage, "_siteVariablesTabPage");
            this._siteVariablesTabPage.Name = "_siteVariablesTabPage";
            this._siteVariablesTabPage.UseVisualStyleBackColor = true;
            // 
            // _inventoryDatePicker
            // 
            resources.ApplyResources(this._inventoryDatePicker, "_inventoryDatePicker");
            this._inventoryDatePicker.Name = "_inventoryDatePicker";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._maturityClassTypeNFI);
            this.panel1.Controls.Add(this._maturityClassTypeSKS);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // _countyEnumComboBox
            // 
            this._countyEnumComboBox.EnumType = null;
            resources.ApplyResources(this._countyEnumComboBox, "_countyEnumComboBox");
            this._countyEnumComboBox.MultipleSelect = false;
            this._countyEnumComboBox.Name = "_countyEnumComboBox";
            this._countyEnumComboBox.ResourceManager = null;
            this._countyEnumComboBox.SelectedIndex = -1;
            this._countyEnumComboBox.SelectedValue = null;
            this._countyEnumComboBox.SelectedValues = null;
            this._countyEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _siteIndexSpeciesEnumComboBox
            // 
            this._siteIndexSpeciesEnumComboBox.EnumType = null;
            resources.ApplyResources(this._siteIndexSpeciesEnumComboBox, "_siteIndexSpeciesEnumComboBox");
            this._siteIndexSpeciesEnumComboBox.MultipleSelect = false;
            this._siteIndexSpeciesEnumComboBox.Name = "_siteIndexSpeciesEnumComboBox";
            this._siteIndexSpeciesEnumComboBox.ResourceManager = null;
            this._siteIndexSpeciesEnumComboBox.SelectedIndex = -1;
            this._siteIndexSpeciesEnumComboBox.SelectedValue = null;
            this._siteIndexSpeciesEnumComboBox.SelectedValues = null;
            this._siteIndexSpeciesEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _groundwaterCodeEnumComboBox
            // 
            this._groundwaterCodeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._groundwaterCodeEnumComboBox, "_groundwaterCodeEnumComboBox");
            this._groundwaterCodeEnumComboBox.MultipleSelect = false;
            this._groundwaterCodeEnumComboBox.Name = "_groundwaterCodeEnumComboBox";
            this._groundwaterCodeEnumComboBox.ResourceManager = null;
            this._groundwaterCodeEnumComboBox.SelectedIndex = -1;
            this._groundwaterCodeEnumComboBox.SelectedValue = null;
            this._groundwaterCodeEnumComboBox.SelectedValues = null;
            this._groundwaterCodeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _soilMoistCodeEnumComboBox
            // 
            this._soilMoistCodeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._soilMoistCodeEnumComboBox, "_soilMoistCodeEnumComboBox");
            this._soilMoistCodeEnumComboBox.MultipleSelect = false;
            this._soilMoistCodeEnumComboBox.Name = "_soilMoistCodeEnumComboBox";
            this._soilMoistCodeEnumComboBox.ResourceManager = null;
            this._soilMoistCodeEnumComboBox.SelectedIndex = -1;
            this._soilMoistCodeEnumComboBox.SelectedValue = null;
            this._soilMoistCodeEnumComboBox.SelectedValues = null;
            this._soilMoistCodeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _groundlayerCodeEnumComboBox
            // 
            this._groundlayerCodeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._groundlayerCodeEnumComboBox, "_groundlayerCodeEnumComboBox");
            this._groundlayerCodeEnumComboBox.MultipleSelect = false;
            this._groundlayerCodeEnumComboBox.Name = "_groundlayerCodeEnumComboBox";
            this._groundlayerCodeEnumComboBox.ResourceManager = null;
            this._groundlayerCodeEnumComboBox.SelectedIndex = -1;
            this._groundlayerCodeEnumComboBox.SelectedValue = null;
            this._groundlayerCodeEnumComboBox.SelectedValues = null;
            this._groundlayerCodeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _vegetationTypeEnumComboBox
            // 
            this._vegetationTypeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._vegetationTypeEnumComboBox, "_vegetationTypeEnumComboBox");
            this._vegetationTypeEnumComboBox.MultipleSelect = false;
            this._vegetationTypeEnumComboBox.Name = "_vegetationTypeEnumComboBox";
            this._vegetationTypeEnumComboBox.ResourceManager = null;
            this._vegetationTypeEnumComboBox.SelectedIndex = -1;
            this._vegetationTypeEnumComboBox.SelectedValue = null;
            this._vegetationTypeEnumComboBox.SelectedValues = null;
            this._vegetationTypeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _climateCodeEnumComboBox
            // 
            this._climateCodeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._climateCodeEnumComboBox, "_climateCodeEnumComboBox");
            this._climateCodeEnumComboBox.MultipleSelect = false;
            this._climateCodeEnumComboBox.Name = "_climateCodeEnumComboBox";
            this._climateCodeEnumComboBox.ResourceManager = null;
            this._climateCodeEnumComboBox.SelectedIndex = -1;
            this._climateCodeEnumComboBox.SelectedValue = null;
            this._climateCodeEnumComboBox.SelectedValues = null;
            this._climateCodeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // _textureCodeEnumComboBox
            // 
            this._textureCodeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._textureCodeEnumComboBox, "_textureCodeEnumComboBox");
            this._textureCodeEnumComboBox.MultipleSelect = false;
            this._textureCodeEnumComboBox.Name = "_textureCodeEnumComboBox";
            this._textureCodeEnumComboBox.ResourceManager = null;
            this._textureCodeEnumComboBox.SelectedIndex = -1;
            this._textureCodeEnumComboBox.SelectedValue = null;
            this._textureCodeEnumComboBox.SelectedValues = null;
            this._textureCodeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            this._textureCodeEnumComboBox.SelectedIndexChanged += new System.EventHandler(this._textureCodeEnumComboBox_SelectedIndexChanged);
            // 
            // _plotTypeEnumComboBox
            // 
            this._plotTypeEnumComboBox.EnumType = null;
            resources.ApplyResources(this._plotTypeEnumComboBox, "_plotTypeEnumComboBox");
            this._plotTypeEnumComboBox.MultipleSelect = false;
            this._plotTypeEnumComboBox.Name = "_plotTypeEnumComboBox";
            this._plotTypeEnumComboBox.ResourceManager = null;
            this._plotTypeEnumComboBox.SelectedIndex = -1;
            this._plotTypeEnumComboBox.SelectedValue = null;
            this._plotTypeEnumComboBox.SelectedValues = null;
            this._plotTypeEnumComboBox.Subset = (System.Collections.Generic.IList<object>)null;
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // radioButtonBreastHeight
            // 
            resources.ApplyResources(this.radioButtonBreastHeight, "radioButtonBreastHeight");
            this.radioButtonBreastHeight.Name = "radioButtonBreastHeight";
            this.radioButtonBreastHeight.TabStop = true;
            this.radioButtonBreastHeight.UseVisualStyleBackColor = true;
            // 
            // radioButtonTotal
            // 
            resources.ApplyResources(this.radioButtonTotal, "radioButtonTotal");
            this.radioButtonTotal.Name = "radioButtonTotal";
            this.radioButtonTotal.TabStop = true;
            this.radioButtonTotal.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // _altitudeNumEdit
            // 
            this._altitudeNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.NumPositive;
            resources.ApplyResources(this._altitudeNumEdit, "_altitudeNumEdit");
            this._altitudeNumEdit.Name = "_altitudeNumEdit";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // _plotDescriptionTextBox
            // 
            resources.ApplyResources(this._plotDescriptionTextBox, "_plotDescriptionTextBox");
            this._plotDescriptionTextBox.Name = "_plotDescriptionTextBox";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _ditchCheckBox
            // 
            resources.ApplyResources(this._ditchCheckBox, "_ditchCheckBox");
            this._ditchCheckBox.Name = "_ditchCheckBox";
            this._ditchCheckBox.UseVisualStyleBackColor = true;
            // 
            // _peatCheckBox
            // 
            resources.ApplyResources(this._peatCheckBox, "_peatCheckBox");
            this._peatCheckBox.Name = "_peatCheckBox";
            this._peatCheckBox.UseVisualStyleBackColor = true;
            this._peatCheckBox.CheckedChanged += new System.EventHandler(this._peatCheckBox_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _treatmentHistoryTabPage
            // 
            this._treatmentHistoryTabPage.Controls.Add(this.groupBox1);
            this._treatmentHistoryTabPage.Controls.Add(this.groupBoxThinning);
            resources.ApplyResources(this._treatmentHistoryTabPage, "_treatmentHistoryTabPage");
            this._treatmentHistoryTabPage.Name = "_treatmentHistoryTabPage";
            this._treatmentHistoryTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._fertilized5RadioButton);
            this.groupBox1.Controls.Add(this._fertilized0RadioButton);
            this.groupBox1.Controls.Add(this._notFertilizedRadioButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _fertilized5RadioButton
            // 
            resources.ApplyResources(this._fertilized5RadioButton, "_fertilized5RadioButton");
            this._fertilized5RadioButton.Name = "_fertilized5RadioButton";
            this._fertilized5RadioButton.UseVisualStyleBackColor = true;
            // 
            // _fertilized0RadioButton
            // 
            resources.ApplyResources(this._fertilized0RadioButton, "_fertilized0RadioButton");
            this._fertilized0RadioButton.Name = "_fertilized0RadioButton";
            this._fertilized0RadioButton.UseVisualStyleBackColor = true;
            // 
            // _notFertilizedRadioButton
            // 
            resources.ApplyResources(this._notFertilizedRadioButton, "_notFertilizedRadioButton");
            this._notFertilizedRadioButton.Checked = true;
            this._notFertilizedRadioButton.Name = "_notFertilizedRadioButton";
            this._notFertilizedRadioButton.TabStop = true;
            this._notFertilizedRadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBoxThinning
            // 
            this.groupBoxThinning.Controls.Add(this._thinning5RadioButton);
            this.groupBoxThinning.Controls.Add(this._thinning0RadioButton);
            this.groupBoxThinning.Controls.Add(this._noThinningRadioButton);
            resources.ApplyResources(this.groupBoxThinning, "groupBoxThinning");
            this.groupBoxThinning.Name = "groupBoxThinning";
            this.groupBoxThinning.TabStop = false;
            // 
            // _thinning5RadioButton
            // 
            resources.ApplyResources(this._thinning5RadioButton, "_thinning5RadioButton");
            this._thinning5RadioButton.Name = "_thinning5RadioButton";
            this._thinning5RadioButton.UseVisualStyleBackColor = true;
            // 
            // _thinning0RadioButton
            // 
            resources.ApplyResources(this._thinning0RadioButton, "_thinning0RadioButton");
            this._thinning0RadioButton.Name = "_thinning0RadioButton";
            this._thinning0RadioButton.UseVisualStyleBackColor = true;
            // 
            // _noThinningRadioButton
            // 
            resources.ApplyResources(this._noThinningRadioButton, "_noThinningRadioButton");
            this._noThinningRadioButton.Checked = true;
            this._noThinningRadioButton.Name = "_noThinningRadioButton";
            this._noThinningRadioButton.TabStop = true;
            this._noThinningRadioButton.UseVisualStyleBackColor = true;
            // 
            // _plotComboBox
            // 
            this._plotComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._plotComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._plotComboBox, "_plotComboBox");
            this._plotComboBox.Name = "_plotComboBox";
            this._plotComboBox.SelectedValueChanged += new System.EventHandler(this._plotComboBox_SelectedValueChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // _deletePlotButton
            // 
            resources.ApplyResources(this._deletePlotButton, "_deletePlotButton");
            this._deletePlotButton.Name = "_deletePlotButton";
            this._deletePlotButton.UseVisualStyleBackColor = true;
            this._deletePlotButton.Click += new System.EventHandler(this._deletePlotButton_Click);
            // 
            // _samplePlotNotificationLabel
            // 
            resources.ApplyResources(this._samplePlotNotificationLabel, "_samplePlotNotificationLabel");
            this._samplePlotNotificationLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this._samplePlotNotificationLabel.Name = "_samplePlotNotificationLabel";
            // 
            // groupBoxPlot
            // 
            this.groupBoxPlot.Controls.Add(this._samplePlotNotificationLabel);
            this.groupBoxPlot.Controls.Add(this.tabControl1);
            this.groupBoxPlot.Controls.Add(this._deletePlotButton);
            this.groupBoxPlot.Controls.Add(this.label13);
            this.groupBoxPlot.Controls.Add(this._plotComboBox);
            resources.ApplyResources(this.groupBoxPlot, "groupBoxPlot");
            this.groupBoxPlot.Name = "groupBoxPlot";
            this.groupBoxPlot.TabStop = false;
            // 
            // _helpButton
            // 
            resources.ApplyResources(this._helpButton, "_helpButton");
            this._helpButton.ForeColor = System.Drawing.SystemColors.Control;
            this._helpButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.help;
            this._helpButton.Name = "_helpButton";
            this._helpButton.UseVisualStyleBackColor = true;
            this._helpButton.Click += new System.EventHandler(this._helpButton_Click);
            // 
            // dataGridViewComboBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn1, "dataGridViewComboBoxColumn1");
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            this.dataGridViewComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewComboBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn2, "dataGridViewComboBoxColumn2");
            this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
            this.dataGridViewComboBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewCellStyle5.NullValue = null;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // dataGridViewTextBoxColumn3
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // dataGridViewTextBoxColumn4
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            // 
            // dataGridViewTextBoxColumn5
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn5, "dataGridViewTextBoxColumn5");
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            // 
            // dataGridViewTextBoxColumn6
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            // 
            // bottomButtonPanel
            // 
            this.bottomButtonPanel.Controls.Add(this._copyButton);
            this.bottomButtonPanel.Controls.Add(this._simulateTreeListButton);
            this.bottomButtonPanel.Controls.Add(this._clearButton);
            this.bottomButtonPanel.Controls.Add(this._saveButton);
            this.bottomButtonPanel.Controls.Add(this._nrOfSimulatedTreesLabel);
            this.bottomButtonPanel.Controls.Add(this.numberOfTreesLbl);
            resources.ApplyResources(this.bottomButtonPanel, "bottomButtonPanel");
            this.bottomButtonPanel.Name = "bottomButtonPanel";
            // 
            // TreeRegistrationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.belongingGroupBox);
            this.Controls.Add(this._helpButton);
            this.Controls.Add(this.groupBoxPlot);
            this.Controls.Add(this._correctionFactorsButton);
            this.Controls.Add(this.groupBoxTrees);
            this.Controls.Add(this.bottomButtonPanel);
            this.Name = "TreeRegistrationControl";
            this.Load += new System.EventHandler(this.TreeRegistrationControl_Load);
            this.groupBoxTrees.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.belongingGroupBox.ResumeLayout(false);
            this.belongingGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._soilDepthEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._slopeDirectionEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._slopeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maturityClassEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._ageTypeEnumComboBox)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this._siteVariablesTabPage.ResumeLayout(false);
            this._siteVariablesTabPage.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._countyEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._siteIndexSpeciesEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._groundwaterCodeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._soilMoistCodeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._groundlayerCodeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._vegetationTypeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._climateCodeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._textureCodeEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._plotTypeEnumComboBox)).EndInit();
            this._treatmentHistoryTabPage.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxThinning.ResumeLayout(false);
            this.groupBoxThinning.PerformLayout();
            this.groupBoxPlot.ResumeLayout(false);
            this.groupBoxPlot.PerformLayout();
            this.bottomButtonPanel.ResumeLayout(false);
            this.bottomButtonPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
