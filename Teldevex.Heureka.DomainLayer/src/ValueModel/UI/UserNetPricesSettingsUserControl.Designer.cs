using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public partial class UserNetPricesSettingsUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserNetPricesSettingsUserControl));
            System.Windows.Forms.DataGridViewCellStyle _userNetPricesDataGridViewDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            groupBox1 = new System.Windows.Forms.GroupBox();
            _addRemoveSpeciesButton = new Button();
            _speciesLabel = new Label();
            _speciesComboBox = new ComboBox();
            _userNetPricesDataGridView = new HeurekaNumericEditingDataGridView();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_userNetPricesDataGridView).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(_addRemoveSpeciesButton);
            groupBox1.Controls.Add(_speciesLabel);
            groupBox1.Controls.Add(_speciesComboBox);
            groupBox1.Controls.Add(_userNetPricesDataGridView);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // _addRemoveSpeciesButton
            // 
            resources.ApplyResources(_addRemoveSpeciesButton, "_addRemoveSpeciesButton");
            _addRemoveSpeciesButton.Name = "_addRemoveSpeciesButton";
            _addRemoveSpeciesButton.UseVisualStyleBackColor = true;
            _addRemoveSpeciesButton.Click += this._addRemoveSpeciesButton_Click;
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
            // _userNetPricesDataGridView
            // 
            _userNetPricesDataGridView.AddAutomaticallyOnPaste = true;
            _userNetPricesDataGridView.AllowUserToAddRows = false;
            _userNetPricesDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(_userNetPricesDataGridView, "_userNetPricesDataGridView");
            _userNetPricesDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            _userNetPricesDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _userNetPricesDataGridView.DataGridViewPaster = null;
            _userNetPricesDataGridViewDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _userNetPricesDataGridViewDefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            _userNetPricesDataGridViewDefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _userNetPricesDataGridViewDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            _userNetPricesDataGridViewDefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            _userNetPricesDataGridViewDefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            _userNetPricesDataGridViewDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            _userNetPricesDataGridView.DefaultCellStyle = _userNetPricesDataGridViewDefaultCellStyle;
            _userNetPricesDataGridView.Name = "_userNetPricesDataGridView";
            _userNetPricesDataGridView.NumEditType = NumEditType.Double;
            _userNetPricesDataGridView.AllowNegativeNumbers = true;
            _userNetPricesDataGridView.RowsAdded += this._userNetPricesDataGridView_RowsAdded;
            _userNetPricesDataGridView.RowsRemoved += this._userNetPricesDataGridView_RowsRemoved;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox1);
            Name = "UserNetPricesSettingsUserControl";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)_userNetPricesDataGridView).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private GroupBox groupBox1;
        private HeurekaNumericEditingDataGridView _userNetPricesDataGridView;
        private Label _speciesLabel;
        private ComboBox _speciesComboBox;
        private Button _addRemoveSpeciesButton;
    }
}
