using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI
{
    partial class AdjustmentFactorsSettingsUserControl
    {
        private IContainer components;
        private GroupBox groupBox1;
        private HeurekaNumericEditingDataGridView _correctionFactorsDataGridView;
        private Button _removeRowButton;
        private Button _addRowButton;
        private Label _speciesLabel;
        private ComboBox _speciesComboBox;
        private Button _addRemoveSpeciesButton;
        private Label _replacementValueLabel;
        private NumericUpDown _replacementValueNumericUpDown;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof (AdjustmentFactorsSettingsUserControl));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();

            #region Control initialization

            groupBox1 = new GroupBox();
            _replacementValueLabel = new Label();
            _replacementValueNumericUpDown = new NumericUpDown();
            _addRemoveSpeciesButton = new Button();
            _speciesLabel = new Label();
            _speciesComboBox = new ComboBox();
            _removeRowButton = new Button();
            _addRowButton = new Button();
            _correctionFactorsDataGridView = new HeurekaNumericEditingDataGridView();

            #endregion
            #region Suspend Layout for WinForms component (groupBox)
            groupBox1.SuspendLayout();
            #endregion
            #region Begin Init

            ((ISupportInitialize)(_replacementValueNumericUpDown)).BeginInit();
            ((ISupportInitialize)(_correctionFactorsDataGridView)).BeginInit();
            this.SuspendLayout();

            #endregion
            #region Control setup

            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(_replacementValueLabel);
            groupBox1.Controls.Add(_replacementValueNumericUpDown);
            groupBox1.Controls.Add(_addRemoveSpeciesButton);
            groupBox1.Controls.Add(_speciesLabel);
            groupBox1.Controls.Add(_speciesComboBox);
            groupBox1.Controls.Add(_removeRowButton);
            groupBox1.Controls.Add(_addRowButton);
            groupBox1.Controls.Add(_correctionFactorsDataGridView);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;

            //
            // _replacementValueLabel
            // 
            resources.ApplyResources(_replacementValueLabel, "_replacementValueLabel");
            _replacementValueLabel.Name = "_replacementValueLabel";
            // 
            // _replacementValueNumericUpDown
            // 
            resources.ApplyResources(_replacementValueNumericUpDown, "_replacementValueNumericUpDown");
            _replacementValueNumericUpDown.DecimalPlaces = 1;
            _replacementValueNumericUpDown.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            _replacementValueNumericUpDown.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            _replacementValueNumericUpDown.Name = "_replacementValueNumericUpDown";
            // 
            // _addRemoveSpeciesButton
            // 
            resources.ApplyResources(_addRemoveSpeciesButton, "_addRemoveSpeciesButton");
            _addRemoveSpeciesButton.Name = "_addRemoveSpeciesButton";
            _addRemoveSpeciesButton.UseVisualStyleBackColor = true;
            _addRemoveSpeciesButton.Click += _addRemoveSpeciesButton_Click;
            // 
            // _speciesLabel
            // 
            resources.ApplyResources(_speciesLabel, "_speciesLabel");
            _speciesLabel.Name = "_speciesLabel";
            // 
            // _speciesComboBox
            // 
            resources.ApplyResources(_speciesComboBox, "_speciesComboBox");
            _speciesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _speciesComboBox.FormattingEnabled = true;
            _speciesComboBox.Name = "_speciesComboBox";
            // 
            // _removeRowButton
            // 
            resources.ApplyResources(_removeRowButton, "_removeRowButton");
            _removeRowButton.Name = "_removeRowButton";
            _removeRowButton.UseVisualStyleBackColor = true;
            _removeRowButton.Click += _removeRowButton_Click;
            // 
            // _addRowButton
            // 
            resources.ApplyResources(_addRowButton, "_addRowButton");
            _addRowButton.Name = "_addRowButton";
            _addRowButton.UseVisualStyleBackColor = true;
            _addRowButton.Click += _addRowButton_Click;
            // 
            // _correctionFactorsDataGridView
            // 
            _correctionFactorsDataGridView.AddAutomaticallyOnPaste = true;
            _correctionFactorsDataGridView.AllowUserToAddRows = false;
            _correctionFactorsDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(_correctionFactorsDataGridView, "_correctionFactorsDataGridView");
            _correctionFactorsDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            _correctionFactorsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _correctionFactorsDataGridView.DataGridViewPaster = null;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (0));
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            _correctionFactorsDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            _correctionFactorsDataGridView.Name = "_correctionFactorsDataGridView";
            _correctionFactorsDataGridView.NumEditType = NumEditType.Double;
            _correctionFactorsDataGridView.DataError += _dataGridView_dataError;
            _correctionFactorsDataGridView.RowsAdded += _correctionFactorsDataGridView_RowsAdded;
            _correctionFactorsDataGridView.RowsRemoved += _correctionFactorsDataGridView_RowsRemoved;
            #endregion

            #region Control resources
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(groupBox1);
            this.Name = "AdjustmentFactorsSettingsUserControl";
            #endregion
            #region Resume layout for WinForms component (groupbox)
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            #endregion
            #region End init
            ((ISupportInitialize)(_replacementValueNumericUpDown)).EndInit();
            ((ISupportInitialize)(_correctionFactorsDataGridView)).EndInit();
            this.ResumeLayout(false);
            #endregion
        }
    }
}
