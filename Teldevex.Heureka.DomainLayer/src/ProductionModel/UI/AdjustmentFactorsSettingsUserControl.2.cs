/*
 * Edits one set of adjustment factors as a grid with one row per period and one column per species
 * group. InitializeData must be called before anything else. It stores the settings, copies their
 * species group list, fills the species combo box and binds the grid to a binding list built from
 * the settings. Buttons add and remove rows or species columns, and newly created cells take the
 * replacement value. GetAdjustmentSettings loads the binding list, species list and replacement
 * value back into the same settings object. As the grid's IDataGridViewPaster, the control
 * supplies empty rows through AddEmptyRow.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI {
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public partial class AdjustmentFactorsSettingsUserControl : UserControl, IDataGridViewPaster {
        /// <summary>
        /// This is the same object that GetAdjustmentSettings loads the edits into and returns.
        /// </summary>
        private AdjustmentFactorsSettings _adjustmentSettings;
        private BindingList<AdjustmentFactorsSettingsHelper> _dataBindingList;
        /// <summary>
        /// A working copy of the settings' list, so adding or removing columns does not touch that
        /// list. It is handed over in GetAdjustmentSettings.
        /// </summary>
        private List<SpeciesGroupCode> _speciesGroupCodes;

        public AdjustmentFactorsSettingsUserControl() {
            InitializeComponent();
        }

        public void InitializeData(AdjustmentFactorsSettings settings, string title) {
            Text = title;
            groupBox1.Text = title;
            _adjustmentSettings = settings;
            _speciesGroupCodes = new List<SpeciesGroupCode>(_adjustmentSettings.SpeciesGroupCodesList);
            _correctionFactorsDataGridView.TopLeftHeaderCell.Value = "Period";
            _correctionFactorsDataGridView.RowHeadersWidth = 60;
            // The up-down has a minimum of 0 and a maximum of 5000. A stored default outside that
            // range makes this setter throw ArgumentOutOfRangeException.
            _replacementValueNumericUpDown.Value = (decimal) _adjustmentSettings.UserDefaultValue;

            loadComboBox();
            loadData();
        }

        public void AddEmptyRow(DataGridView sender) {
            _dataBindingList.AddNew();
        }

        public AdjustmentFactorsSettings GetAdjustmentSettings() {
            _adjustmentSettings.LoadFromBindingList(_dataBindingList, _speciesGroupCodes,
                (double) _replacementValueNumericUpDown.Value);
            return _adjustmentSettings;
        }

        private void loadComboBox() {
            // Every species group except ALL is offered, in enum order, and the first is
            // preselected.
            foreach (SpeciesGroupCode code in System.Enum.GetValues(typeof(SpeciesGroupCode))) {
                if (code != SpeciesGroupCode.ALL) {
                    _speciesComboBox.Items.Add(code);
                }
            }

            _speciesComboBox.SelectedIndex = 0;
        }

        private void loadData() {
            _dataBindingList = _adjustmentSettings.AsBindingList();
            bindData();
        }

        private void bindData() {
            _correctionFactorsDataGridView.DataGridViewPaster = this;
            // AutoGenerateColumns is turned off before the data source is set, so the grid builds
            // no columns from the helper properties. The only columns are one per code, each bound
            // by name to the helper property with that code's name.
            _correctionFactorsDataGridView.AutoGenerateColumns = false;
            _correctionFactorsDataGridView.DataSource = _dataBindingList;
            addColumnsToDataGridView();
        }

        private void addColumnsToDataGridView() {
            _correctionFactorsDataGridView.Columns.Clear();
            foreach (var code in _speciesGroupCodes) {
                _correctionFactorsDataGridView.Columns.Add(new DataGridViewTextBoxColumn {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                    Name = code.ToString(),
                    DataPropertyName = code.ToString(),
                    HeaderText = ResourceEnumConverter.ConvertToString(code),
                    ReadOnly = false
                });
            }
        }

        private static void assignRowHeaders(DataGridView dgv) {
            for (int i = 0; i < dgv.Rows.Count; i++) {
                // Period labels are row positions starting at 0, and every row is relabelled after
                // each add or remove. For example, deleting the middle row of 0, 1, 2 leaves rows
                // labelled 0 and 1.
                dgv.Rows[i].HeaderCell.Value = i.ToString();
            }
        }

        #region default interface methods

        private void _correctionFactorsDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e) {
            assignRowHeaders((DataGridView) sender);
        }

        private void _correctionFactorsDataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e) {
            assignRowHeaders((DataGridView) sender);
        }


        private void _addRowButton_Click(object sender, System.EventArgs e) {
            _dataBindingList.Add(new AdjustmentFactorsSettingsHelper(_speciesGroupCodes,
                (double) _replacementValueNumericUpDown.Value));
        }

        private void _removeRowButton_Click(object sender, System.EventArgs e) {
            var selectedCells = _correctionFactorsDataGridView.SelectedCells;
            // The set collapses several selected cells in one row into a single row index.
            var selectedRowIndeces = new HashSet<int>();
            foreach (DataGridViewCell cell in selectedCells) {
                selectedRowIndeces.Add(cell.RowIndex);
            }

            if (selectedRowIndeces.Count > 0) {
                // Removing from the highest index down keeps the lower indices valid. With rows 1
                // and 3 selected, removing 1 first would shift the old row 3 to index 2.
                foreach (var index in selectedRowIndeces.OrderByDescending(x => x).ToArray()) {
                    _dataBindingList.RemoveAt(index);
                }
            } else {
                // With no cell selected, the last row goes, and an empty list is left as it is.
                if (_dataBindingList.Count > 0) {
                    _dataBindingList.RemoveAt(_dataBindingList.Count - 1);
                }
            }
        }

        private void _addRemoveSpeciesButton_Click(object sender, System.EventArgs e) {
            var speciesGroupCode = (SpeciesGroupCode) _speciesComboBox.SelectedItem;
            if (_speciesGroupCodes.Contains(speciesGroupCode)) {
                _speciesGroupCodes.Remove(speciesGroupCode);
                // Removing a species drops only its column; the other columns need no rebuild.
                _correctionFactorsDataGridView.Columns.Remove(speciesGroupCode.ToString());
            } else {
                _speciesGroupCodes.Add(speciesGroupCode);
                // Sorting by enum value fixes the column order when addColumnsToDataGridView
                // rebuilds the columns.
                _speciesGroupCodes.Sort();
                foreach (var helper in _dataBindingList) {
                    // Each existing row gets the replacement value in the property named after the
                    // new code, found by reflection. A helper without such a property is skipped
                    // by the null-conditional call.
                    helper.GetType().GetProperty(speciesGroupCode.ToString())?.SetValue(helper,
                        (double) _replacementValueNumericUpDown.Value, null);
                }

                addColumnsToDataGridView();
            }
            
        }

        private void _dataGridView_dataError(object sender, DataGridViewDataErrorEventArgs e) {
        }

        #endregion
    }
}
