/*
 * Edits user net prices in a grid with one row per product, labelled with ProductType names, and
 * one column per species group code. InitializeData must run before anything else. It hooks the
 * settings object's RequestDataUpdateEvent, copies its species list, fills the species combo box
 * and binds the grid to a binding list taken from the settings. Edits stay in that binding list
 * and in the local species list until GetUserNetPricesSettings or an update request writes both
 * back into the same settings object. The buttons toggle species columns and delete rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utils;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonUtils;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public partial class UserNetPricesSettingsUserControl : UserControl, IDataGridViewPaster
    {
        /// <summary>
        /// The object passed to InitializeData. Writes go into it directly, and the control's event
        /// handler stays subscribed to it until the next InitializeData call or disposal.
        /// </summary>
        private UserNetPricesSettings _userNetPricesSettings;
        private BindingList<UserNetPricesSettingsHelper> _dataBindingList;
        /// <summary>
        /// A private copy of the species shown as columns, so toggling a species changes nothing in
        /// the settings until LoadFromBindingList receives this list.
        /// </summary>
        private List<SpeciesGroupCode> _speciesGroupCodes;

        public UserNetPricesSettingsUserControl()
        {
            InitializeComponent();
            // Unsubscribing stops the settings object from holding a reference to, and calling
            // into, a disposed control.
            Disposed += (s, e) =>
            {
                if (_userNetPricesSettings != null)
                {
                    _userNetPricesSettings.RequestDataUpdateEvent -= OnUpdateRequest;
                }
            };
        }
        public void InitializeData(UserNetPricesSettings settings)
        {
            // Unhooks the previously held settings object so that a second InitializeData call
            // leaves only one live subscription.
            if (_userNetPricesSettings != null)
            {
                _userNetPricesSettings.RequestDataUpdateEvent -= OnUpdateRequest;
            }
            _userNetPricesSettings = settings;
            _speciesGroupCodes = new List<SpeciesGroupCode>(_userNetPricesSettings.SpeciesGroupCodesList);

            _userNetPricesDataGridView.TopLeftHeaderCell.Value = "Product";
            _userNetPricesDataGridView.RowHeadersWidth = 80;
            _userNetPricesSettings.RequestDataUpdateEvent += OnUpdateRequest;
            loadComboBox();
            // Runs after _speciesGroupCodes is set, because building the columns reads that list.
            loadData();
        }

        private void OnUpdateRequest(object sender, EventArgs e)
        {
            _userNetPricesSettings.LoadFromBindingList(_dataBindingList,_speciesGroupCodes);
        }

        /// <summary>
        /// The grid calls this because bindData sets this control as its DataGridViewPaster. AddNew
        /// appends a helper row, which the grid then displays.
        /// </summary>
        public void AddEmptyRow(DataGridView sender)
        {
            _dataBindingList.AddNew();
        }

        public UserNetPricesSettings GetUserNetPricesSettings()
        {
            _userNetPricesSettings.LoadFromBindingList(_dataBindingList, _speciesGroupCodes);
            return _userNetPricesSettings;
        }

        /// <summary>
        /// Offers every SpeciesGroupCode except its default value and preselects the first entry.
        /// </summary>
        private void loadComboBox()
        {
            foreach (SpeciesGroupCode speciesGroupCode in Enum.GetValues(typeof(SpeciesGroupCode)))
            {
                if (speciesGroupCode != default(SpeciesGroupCode))
                {
                    _speciesComboBox.Items.Add(speciesGroupCode);
                }
            }

            _speciesComboBox.SelectedIndex = 0;
        }

        private void loadData()
        {            
            _dataBindingList = _userNetPricesSettings.AsBindingList();            
            bindData();
        }
                
        private void bindData()
        {
            _userNetPricesDataGridView.DataGridViewPaster = this;
            // With generation off, the only columns are the species columns built below, not every
            // public property of the helper rows.
            _userNetPricesDataGridView.AutoGenerateColumns = false;
            _userNetPricesDataGridView.DataSource = _dataBindingList;
            addColumnsToDataGridView();
        }

        private void addColumnsToDataGridView()
        {
            // Rebuilding from scratch keeps the columns in the order of _speciesGroupCodes, so
            // after the Sort in the add path a new species appears in its sorted position.
            _userNetPricesDataGridView.Columns.Clear();
            foreach (SpeciesGroupCode speciesGroupCode in _speciesGroupCodes)
            {
                string name = speciesGroupCode.ToString();
                // Unknown is shown as Default. Because DataPropertyName uses the same text, that
                // column binds to a helper property named Default.
                name = name == "Unknown" ? "Default" : name;
                _userNetPricesDataGridView.Columns.Add(new DataGridViewTextBoxColumn
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                    Name = name,
                    DataPropertyName = name,
                    HeaderText = name,
                    ReadOnly = false
                });
                
            }            
        }

        /// <summary>
        /// Row i is labelled with the i-th ProductType name. Rows beyond the names are left
        /// unlabelled.
        /// </summary>
        private static void assignRowHeaders(DataGridView dgv)
        {            
            string[] array = Enum.GetNames(typeof(ProductType));
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                dgv.Rows[i].HeaderCell.Value = i < array.Length ? array[i] : null;
            }
        }

        /// <summary>
        /// Headers depend only on position, so they are recomputed on every insert or delete. For
        /// example, removing row 0 moves the first product name onto the row that was row 1.
        /// </summary>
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
            // Do nothing. Taken care of in copying
        }


        private void _removeRowButton_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedCellCollection selectedCells = _userNetPricesDataGridView.SelectedCells;
            // A set, so a row with several selected cells is counted only once.
            HashSet<int> rowIndices = new HashSet<int>();
            foreach (DataGridViewCell selectedCell in selectedCells)
            {
                rowIndices.Add(selectedCell.RowIndex);
            }

            if (rowIndices.Count > 0)
            {
                // Remove highest row indices first so the indices don't change as we remove rows
                foreach (int rowIndex in rowIndices.OrderByDescending(x => x).ToArray())
                {
                    // Each removal from the bound list also removes the grid row, which raises
                    // RowsRemoved and relabels the rows. For example, with rows 1 and 3 selected,
                    // row 3 goes first, then row 1.
                    _dataBindingList.RemoveAt(rowIndex);
                }
            }
            else
            {
                // With nothing selected, the last row is dropped. An empty list is left as it is.
                if (_dataBindingList.Count > 0)
                {
                    _dataBindingList.RemoveAt(_dataBindingList.Count - 1);
                }
            }
        }

        private void _addRemoveSpeciesButton_Click(object sender, EventArgs e)
        {
            // The combo box is a drop-down list with index 0 preselected, so an item is selected
            // here.
            SpeciesGroupCode gC = (SpeciesGroupCode)_speciesComboBox.SelectedItem;

            // Toggles the species off, removing the column named after the code. The helper rows
            // keep their values for it, but later writes receive the shorter list.
            if (_speciesGroupCodes.Contains(gC))
            {
                _speciesGroupCodes.Remove(gC);
                _userNetPricesDataGridView.Columns.Remove(gC.ToString());
                return;
            }
            
            _speciesGroupCodes.Add(gC);
            _speciesGroupCodes.Sort();
            foreach (UserNetPricesSettingsHelper dataRow in _dataBindingList)
            {
                // This is a bit hacky, using reflections.
                PropertyInfo speciesProperty = dataRow.GetType().GetProperty(gC.ToString());
                // Seeds the new species for each existing row with the settings' default for that
                // row's product type. Rows whose helper type has no matching property are skipped
                // by the null check.
                speciesProperty?.SetValue(dataRow,
                    _userNetPricesSettings.GetDefaultValue(dataRow.ProductType));
            }
            
            addColumnsToDataGridView();
        }
    }
}
