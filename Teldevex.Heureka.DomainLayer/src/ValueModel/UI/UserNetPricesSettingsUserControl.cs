/*
 * Shows net prices in a grid whose rows are the helper objects of a binding list and whose columns
 * are the chosen species groups. InitializeData must be called once before use: it copies the
 * species list, subscribes to the settings' update request, fills the species picker and binds the
 * grid. Edits, pastes and row removals act on the binding list, and the species button toggles a
 * column in the local species list. Both GetUserNetPricesSettings and the update request write
 * these two lists back into the settings object.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class UserNetPricesSettingsUserControl : UserControl, IDataGridViewPaster
    {
        private UserNetPricesSettings _userNetPricesSettings;
        private BindingList<UserNetPricesSettingsHelper> _dataBindingList;
        private List<SpeciesGroupCode> _speciesGroupCodes;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaNumericEditingDataGridView _userNetPricesDataGridView;
        private System.Windows.Forms.Label _speciesLabel;
        private System.Windows.Forms.ComboBox _speciesComboBox;
        private System.Windows.Forms.Button _addRemoveSpeciesButton;

        public UserNetPricesSettingsUserControl()
        {
            InitializeComponent();
        }

        public void InitializeData(UserNetPricesSettings settings)
        {
            this._userNetPricesSettings = settings;
            // A private copy, so adding or removing species columns changes only this list until
            // it is written back.
            _speciesGroupCodes = new List<SpeciesGroupCode>(_userNetPricesSettings.SpeciesGroupCodesList);
            _userNetPricesDataGridView.TopLeftHeaderCell.Value = "Product";
            _userNetPricesDataGridView.RowHeadersWidth = 80;
            // When the settings ask for fresh data, the current grid contents are written into
            // them.
            _userNetPricesSettings.RequestDataUpdateEvent += OnUpdateRequest;

            loadComboBox();
            loadData();
        }

        private void OnUpdateRequest(object sender, EventArgs e)
        {
            _userNetPricesSettings.LoadFromBindingList(_dataBindingList, _speciesGroupCodes);
        }

        /// <summary>
        /// Called by the grid through IDataGridViewPaster when a paste needs more rows; the new
        /// helper shows up as a grid row through the binding.
        /// </summary>
        public void AddEmptyRow(DataGridView sender)
        {
            _dataBindingList.AddNew();
        }

        /// <summary>
        /// Writes into and returns the same settings object that was given to InitializeData.
        /// </summary>
        public UserNetPricesSettings GetUserNetPricesSettings()
        {
            _userNetPricesSettings.LoadFromBindingList(_dataBindingList, _speciesGroupCodes);
            return _userNetPricesSettings;
        }

        private void loadComboBox()
        {
            foreach (var species in Enum.GetValues(typeof(SpeciesGroupCode)))
            {
                if ((SpeciesGroupCode)species != SpeciesGroupCode.Unknown)
                {
                    _speciesComboBox.Items.Add(species);
                }
            }
            // Preselects the first species so SelectedItem holds a value before the first button
            // click.
            _speciesComboBox.SelectedIndex = 0;

        }

        private void loadData()
        {
            _dataBindingList = _userNetPricesSettings.AsBindingList();
            bindData();
        }

        private void bindData()
        {
            // Lets the grid call AddEmptyRow on paste; with AutoGenerateColumns off, only the
            // species columns built below are shown.
            _userNetPricesDataGridView.DataGridViewPaster = this;
            _userNetPricesDataGridView.AutoGenerateColumns = false;
            _userNetPricesDataGridView.DataSource = _dataBindingList;

            addColumnsToDataGridView();
        }

        /// <summary>
        /// Rebuilds every column from _speciesGroupCodes in list order; each column binds to the
        /// helper property of the same name, with Unknown mapped to a property and header called
        /// Default.
        /// </summary>
        private void addColumnsToDataGridView()
        {
            _userNetPricesDataGridView.Columns.Clear();
            foreach (var spec in _speciesGroupCodes)
            {
                string header = spec.ToString();
                header = header == "Unknown" ? "Default" : header;
                _userNetPricesDataGridView.Columns.Add(new DataGridViewTextBoxColumn()
                    {
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                        Name = header,
                        DataPropertyName = header,
                        HeaderText = header,
                        ReadOnly = false
                    });
            }
        }

        /// <summary>
        /// Labels rows by position: row i gets the i-th name that Enum.GetNames returns for
        /// ProductType, so after a removal the remaining rows take the labels of their new
        /// positions.
        /// </summary>
        private static void assignRowHeaders(DataGridView dgv)
        {
            var names = Enum.GetNames<ProductType>();
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                dgv.Rows[i].HeaderCell.Value = i < names.Length ? names[i] : null;
            }
        }

        private void _userNetPricesDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            assignRowHeaders((DataGridView)sender);
        }

        private void _userNetPricesDataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            assignRowHeaders((DataGridView)sender);
        }

        private void _addRowButton_Click(object sender, EventArgs e)
        {
        }

        private void _removeRowButton_Click(object sender, EventArgs e)
        {
            var removeCells = _userNetPricesDataGridView.SelectedCells;
            // A set, so that several selected cells in one row remove that row only once.
            HashSet<int> removeRows = new HashSet<int>();
            foreach(var cell in removeCells)
            {
                removeRows.Add(((DataGridViewCell)cell).RowIndex);
            }
            if (removeRows.Count > 0)
            {
                // Removing from the highest index down keeps the lower indices valid; with rows 1
                // and 3 selected, row 3 goes first, then row 1.
                foreach (var ind in removeRows.OrderByDescending(x => x).ToArray())
                {
                    _dataBindingList.RemoveAt(ind);
                }
            }
            else if (_dataBindingList.Count > 0)
            {
                // With no cell selected, the last row is removed, and an empty list is left as it
                // is.
                _dataBindingList.RemoveAt(_dataBindingList.Count - 1);
            }
           
        }

        private void _addRemoveSpeciesButton_Click(object sender, EventArgs e)
        {
            SpeciesGroupCode spec = (SpeciesGroupCode)_speciesComboBox.SelectedItem;
            // Toggles the species: one already shown is removed, otherwise it is added. Its column
            // name equals spec.ToString() because Unknown is never offered in the combo box and so
            // never needs the Default name.
            if (_speciesGroupCodes.Contains(spec))
            {
                _speciesGroupCodes.Remove(spec);
                _userNetPricesDataGridView.Columns.Remove(spec.ToString());
            }
            else
            {
                _speciesGroupCodes.Add(spec);
                // Sorting by enum value puts the new column in line with the others when the
                // columns are rebuilt.
                _speciesGroupCodes.Sort();
                foreach (var helper in _dataBindingList)
                {
                    // Seeds each row's new species with the default for that row's product type,
                    // using reflection on a property named after the species; a helper without
                    // such a property is skipped.
                    helper.GetType().GetProperty(spec.ToString())?.SetValue(helper, _userNetPricesSettings.GetDefaultValue(helper.ProductType));
                }
                addColumnsToDataGridView();
            }


        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && _userNetPricesSettings != null)
            {
                _userNetPricesSettings.RequestDataUpdateEvent -= OnUpdateRequest;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserNetPricesSettingsUserControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._addRemoveSpeciesButton = new System.Windows.Forms.Button();
            this._speciesLabel = new System.Windows.Forms.Label();
            this._speciesComboBox = new System.Windows.Forms.ComboBox();
            this._userNetPricesDataGridView = new Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaNumericEditingDataGridView();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._userNetPricesDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._addRemoveSpeciesButton);
            this.groupBox1.Controls.Add(this._speciesLabel);
            this.groupBox1.Controls.Add(this._speciesComboBox);
            this.groupBox1.Controls.Add(this._userNetPricesDataGridView);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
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
            // _userNetPricesDataGridView
            // 
            this._userNetPricesDataGridView.AddAutomaticallyOnPaste = true;
            this._userNetPricesDataGridView.AllowUserToAddRows = false;
            this._userNetPricesDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(this._userNetPricesDataGridView, "_userNetPricesDataGridView");
            this._userNetPricesDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this._userNetPricesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._userNetPricesDataGridView.DataGridViewPaster = null;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._userNetPricesDataGridView.DefaultCellStyle = dataGridViewCellStyle1;
            this._userNetPricesDataGridView.Name = "_userNetPricesDataGridView";
            this._userNetPricesDataGridView.NumEditType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            this._userNetPricesDataGridView.AllowNegativeNumbers = true;
            this._userNetPricesDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this._userNetPricesDataGridView_RowsAdded);
            this._userNetPricesDataGridView.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this._userNetPricesDataGridView_RowsRemoved);
            // 
            // UserNetPricesSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "UserNetPricesSettingsUserControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._userNetPricesDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

    }

}
