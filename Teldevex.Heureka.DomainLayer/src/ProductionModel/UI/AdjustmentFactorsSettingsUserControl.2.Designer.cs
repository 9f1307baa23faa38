using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI {
    partial class AdjustmentFactorsSettingsUserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustmentFactorsSettingsUserControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._replacementValueLabel = new System.Windows.Forms.Label();
            this._replacementValueNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._addRemoveSpeciesButton = new System.Windows.Forms.Button();
            this._speciesLabel = new System.Windows.Forms.Label();
            this._speciesComboBox = new System.Windows.Forms.ComboBox();
            this._removeRowButton = new System.Windows.Forms.Button();
            this._addRowButton = new System.Windows.Forms.Button();
            this._correctionFactorsDataGridView = new Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaNumericEditingDataGridView();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._replacementValueNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._correctionFactorsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._replacementValueLabel);
            this.groupBox1.Controls.Add(this._replacementValueNumericUpDown);
            this.groupBox1.Controls.Add(this._addRemoveSpeciesButton);
            this.groupBox1.Controls.Add(this._speciesLabel);
            this.groupBox1.Controls.Add(this._speciesComboBox);
            this.groupBox1.Controls.Add(this._removeRowButton);
            this.groupBox1.Controls.Add(this._addRowButton);
            this.groupBox1.Controls.Add(this._correctionFactorsDataGridView);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _replacementValueLabel
            // 
            resources.ApplyResources(this._replacementValueLabel, "_replacementValueLabel");
            this._replacementValueLabel.Name = "_replacementValueLabel";
            // 
            // _replacementValueNumericUpDown
            // 
            resources.ApplyResources(this._replacementValueNumericUpDown, "_replacementValueNumericUpDown");
            this._replacementValueNumericUpDown.DecimalPlaces = 1;
            this._replacementValueNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._replacementValueNumericUpDown.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this._replacementValueNumericUpDown.Name = "_replacementValueNumericUpDown";
            // 
            // _addRemoveSpeciesButton
            // 
            resources.ApplyResources(this._addRemoveSpeciesButton, "_addRemoveSpeciesButton");
            this._addRemoveSpeciesButton.Name = "_addRemoveSpeciesButton";
            this._addRemoveSpeciesButton.UseVisualStyleBackColor = true;
            this._addRemoveSpeciesButton.Click += new System.EventHandler(this._addRemoveSpeciesButton_Click);
            // 
            // _speciesLabel
            // 
            resources.ApplyResources(this._speciesLabel, "_speciesLabel");
            this._speciesLabel.Name = "_speciesLabel";
            // 
            // _speciesComboBox
            // 
            resources.ApplyResources(this._speciesComboBox, "_speciesComboBox");
            this._speciesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._speciesComboBox.FormattingEnabled = true;
            this._speciesComboBox.Name = "_speciesComboBox";
            // 
            // _removeRowButton
            // 
            resources.ApplyResources(this._removeRowButton, "_removeRowButton");
            this._removeRowButton.Name = "_removeRowButton";
            this._removeRowButton.UseVisualStyleBackColor = true;
            this._removeRowButton.Click += new System.EventHandler(this._removeRowButton_Click);
            // 
            // _addRowButton
            // 
            resources.ApplyResources(this._addRowButton, "_addRowButton");
            this._addRowButton.Name = "_addRowButton";
            this._addRowButton.UseVisualStyleBackColor = true;
            this._addRowButton.Click += new System.EventHandler(this._addRowButton_Click);
            // 
            // _correctionFactorsDataGridView
            // 
            this._correctionFactorsDataGridView.AddAutomaticallyOnPaste = true;
            this._correctionFactorsDataGridView.AllowUserToAddRows = false;
            this._correctionFactorsDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(this._correctionFactorsDataGridView, "_correctionFactorsDataGridView");
            this._correctionFactorsDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this._correctionFactorsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._correctionFactorsDataGridView.DataGridViewPaster = null;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._correctionFactorsDataGridView.DefaultCellStyle = dataGridViewCellStyle1;
            this._correctionFactorsDataGridView.Name = "_correctionFactorsDataGridView";
            this._correctionFactorsDataGridView.NumEditType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            this._correctionFactorsDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this._correctionFactorsDataGridView_RowsAdded);
            this._correctionFactorsDataGridView.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this._correctionFactorsDataGridView_RowsRemoved);
            this._correctionFactorsDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._dataGridView_dataError);
            // 
            // AdjustmentFactorsSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "AdjustmentFactorsSettingsUserControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._replacementValueNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._correctionFactorsDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaNumericEditingDataGridView _correctionFactorsDataGridView;
        private System.Windows.Forms.Button _removeRowButton;
        private System.Windows.Forms.Button _addRowButton;
        private System.Windows.Forms.Label _speciesLabel;
        private System.Windows.Forms.ComboBox _speciesComboBox;
        private System.Windows.Forms.Button _addRemoveSpeciesButton;
        private System.Windows.Forms.Label _replacementValueLabel;
        private System.Windows.Forms.NumericUpDown _replacementValueNumericUpDown;
    }
}
