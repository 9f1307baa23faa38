/*
 * Presents a species-by-period grid of adjustment factors for editing, bound to a list of helper
 * rows taken from the supplied settings, and writes the edits back on request. The grid's columns
 * come only from a private copy of the species-group list, so the add/remove species button
 * rebuilds the columns from that list. Row headers are renumbered after every row add or remove,
 * which makes each row's number its period index. InitializeData must run before any button is
 * used or GetAdjustmentSettings is called, because the data fields stay null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design",
        typeof (System.ComponentModel.Design.IDesigner))]
    public partial class AdjustmentFactorsSettingsUserControl : UserControl, IDataGridViewPaster
    {
        /// <summary>
        /// The same instance passed to InitializeData is changed in place and returned by
        /// GetAdjustmentSettings.
        /// </summary>
        private AdjustmentFactorsSettings _adjustmentSettings;
        private BindingList<AdjustmentFactorsSettingsHelper> _dataBindingList;
        /// <summary>
        /// A copy, so adding or removing species changes the settings only when
        /// GetAdjustmentSettings writes it back.
        /// </summary>
        private List<SpeciesGroupCode> _speciesGroupCodes;

        public AdjustmentFactorsSettingsUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The species list must be copied before loadData, because building the columns walks it;
        /// a UserDefaultValue outside the control's range (0 to 5000) makes the Value setter throw.
        /// </summary>
        public void InitializeData(AdjustmentFactorsSettings settings, string title)
        {
            Text = title;
            groupBox1.Text = title;

            _adjustmentSettings = settings;
            _speciesGroupCodes = new List<SpeciesGroupCode>(_adjustmentSettings.SpeciesGroupCodesList);

            _correctionFactorsDataGridView.TopLeftHeaderCell.Value = "Period";
            _correctionFactorsDataGridView.RowHeadersWidth = 60;

            _replacementValueNumericUpDown.Value = (decimal)_adjustmentSettings.UserDefaultValue;

            loadComboBox();
            loadData();
        }

        /// <summary>
        /// Unlike the add-row button, this adds the item without passing the species list or the
        /// replacement value to it.
        /// </summary>
        public void AddEmptyRow(DataGridView sender)
        {
            _dataBindingList.AddNew();
        }

        public AdjustmentFactorsSettings GetAdjustmentSettings()
        {
            // Stores the current rows, the current species order and the fill value into the
            // settings object and returns that same object.
            _adjustmentSettings.LoadFromBindingList(_dataBindingList, _speciesGroupCodes, (double)_replacementValueNumericUpDown.Value);
            return _adjustmentSettings;
        }

        #region Component Setup

        private void loadComboBox()
        {
            foreach (SpeciesGroupCode sgc in Enum.GetValues(typeof(SpeciesGroupCode)))
            {
                if(sgc == SpeciesGroupCode.Unknown) continue; // skip Unknown
                _speciesComboBox.Items.Add(sgc);
            }
            // Selecting the first entry keeps SelectedItem non-null for the cast in the add/remove
            // species handler.
            _speciesComboBox.SelectedIndex = 0;
        }

        private void loadData()
        {
            _dataBindingList = _adjustmentSettings.AsBindingList();
            bindData();
        }

        private void bindData()
        {
            _correctionFactorsDataGridView.DataGridViewPaster = this;

            // With automatic columns off, only species in the list get a column, each matched by
            // DataPropertyName to a helper property of the same name.
            _correctionFactorsDataGridView.AutoGenerateColumns = false;
            _correctionFactorsDataGridView.DataSource = _dataBindingList;
            // Mono's grid raises no RowsAdded for bound rows, and binds them again when it is shown.
            _correctionFactorsDataGridView.DataBindingComplete += (s, e) => assignRowHeaders(_correctionFactorsDataGridView);
            _dataBindingList.ListChanged += (s, e) => assignRowHeaders(_correctionFactorsDataGridView);
            addColumnsToDataGridView();
        }

        private void addColumnsToDataGridView()
        {
            // Rebuilding from scratch puts a newly added species into its sorted position instead
            // of appending it at the end.
            _correctionFactorsDataGridView.Columns.Clear();
            foreach (SpeciesGroupCode sgc in _speciesGroupCodes)
            {
                _correctionFactorsDataGridView.Columns.Add(new DataGridViewTextBoxColumn
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                    Name = sgc.ToString(),
                    DataPropertyName = sgc.ToString(),
                    HeaderText = ResourceEnumConverter.ConvertToString(sgc),
                    ReadOnly = false,
                });
            }
        }

        /// <summary>
        /// Numbers rows from 0. After row 1 of rows 0, 1, 2 is removed, the remaining rows are
        /// relabelled 0 and 1.
        /// </summary>
        private static void assignRowHeaders(DataGridView dgv)
        {
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                dgv.Rows[i].HeaderCell.Value = i.ToString();
            }
        }

        #endregion

        #region Event handling

        private void _correctionFactorsDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            assignRowHeaders((DataGridView)sender);
        }

        private void _correctionFactorsDataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            assignRowHeaders((DataGridView)sender);
        }

        private void _addRowButton_Click(object sender, EventArgs e)
        {
            _dataBindingList.Add(new AdjustmentFactorsSettingsHelper(_speciesGroupCodes, (double)_replacementValueNumericUpDown.Value));
        }

        private void _removeRowButton_Click(object sender, EventArgs e)
        {
            var selectedCells = _correctionFactorsDataGridView.SelectedCells;
            var selectedRows = new HashSet<int>();

            // Several selected cells in one row collapse into a single index in the set.
            foreach(DataGridViewCell cell in selectedCells) // find selected rows
            {
                selectedRows.Add(cell.RowIndex); // add to list of selected rows to be removed
            }

            if(selectedRows.Count > 0) // if there are selected rows
            {
                // Removing from the highest index down keeps the lower indexes valid: for rows {1,
                // 3}, removing 1 first would shift old row 3 to index 2.
                foreach (int row in selectedRows.OrderByDescending(x => x).ToArray()) // remove rows in decreasing order
                {
                    _dataBindingList.RemoveAt(row);
                }
            }
            else if (_dataBindingList.Count > 0) // if there are no selected rows and table is not empty
            {
                // remove last item in list
                _dataBindingList.RemoveAt(_dataBindingList.Count - 1);
            }
        }

        /// <summary>
        /// Toggles the chosen species: an existing one loses only its column, and its values stay
        /// in the helpers; a new one is sorted into the list, filled with the replacement value in
        /// every row, and then gets its column.
        /// </summary>
        private void _addRemoveSpeciesButton_Click(object sender, EventArgs e)
        {
            var sgc = (SpeciesGroupCode) _speciesComboBox.SelectedItem;

            if (_speciesGroupCodes.Contains(sgc))
            {
                _speciesGroupCodes.Remove(sgc);
                _correctionFactorsDataGridView.Columns.Remove(sgc.ToString());
            }
            else
            {
                _speciesGroupCodes.Add(sgc);
                _speciesGroupCodes.Sort();
                foreach (AdjustmentFactorsSettingsHelper er in _dataBindingList)
                {
                    // Reflection finds the helper property named after the code; if there is no
                    // such property, the null-conditional skips that row silently.
                    er.GetType().GetProperty(sgc.ToString())?.SetValue(er, (double)_replacementValueNumericUpDown.Value, null);
                }
                addColumnsToDataGridView();
            }
        }

        /// <summary>
        /// An empty handler stops the grid from showing its default error dialog when a cell value
        /// cannot be converted.
        /// </summary>
        private void _dataGridView_dataError(object sender, DataGridViewDataErrorEventArgs e) { }
        #endregion
    }
}
