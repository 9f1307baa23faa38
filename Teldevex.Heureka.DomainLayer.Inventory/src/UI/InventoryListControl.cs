/*
 * Shows the inventories held by an inventory service in a read-only, single-row grid and keeps the
 * grid's selected row and the service's selected inventory in step in both directions. On load,
 * when the service is registered, the control subscribes to its list and selection events and
 * fills the grid. A list change, the refresh button or a property change on any listed inventory
 * rebinds the grid. A row picked in the grid is written to the service, and a selection made in
 * the service moves the grid's row; a flag and a temporary unsubscription keep each direction from
 * echoing back. Handlers raised on another thread are re-run on the UI thread through Invoke.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;

#endregion

namespace Teldevex.Heureka.DomainLayer.Inventory.UI {
    public partial class InventoryListControl : UserControl {
        #region constructor code

        public InventoryListControl() { InitializeComponent(); }

        #endregion

        #region properties and fields

        /// <summary>
        /// Stays null when the service is not loaded at Load time; Dispose checks for that before
        /// unsubscribing.
        /// </summary>
        private IInventoryService _inventoryService;
        /// <summary>
        /// True only while the grid's selection is being written to the service, so the
        /// SelectedInventoryChanged that this write raises is ignored.
        /// </summary>
        private bool _userChangedInventory;
        /// <summary>
        /// The last grid data error shown, so one exception reported for many cells opens a single
        /// dialog.
        /// </summary>
        private Exception _lastException;
        /// <summary>
        /// The list bound to the grid, kept so the PropertyChanged handlers on its items can be
        /// removed before it is replaced.
        /// </summary>
        private IList<Inventory> _inventories;

        #endregion

        #region methods

        /// <summary>
        /// Service and item events are detached before reloading, so an event raised while the list
        /// is fetched or reselected cannot re-enter this method or the selection code.
        /// </summary>
        private void loadInventories() {
            try {
                if (_inventories != null) {
                    foreach (var inv in _inventories) {
                        inv.PropertyChanged -= inventory_PropertyChanged;
                    }
                }

                _inventoryService.InventoriesChanged -= _inventoryService_InventoriesChanged;
                _inventoryService.SelectedInventoryChanged -= _inventoryService_SelectedInventoryChanged;

                // Without this the grid would add a column of its own for every public property of
                // the bound items.
                _dataGridView1.AutoGenerateColumns = false;
                _inventories = _inventoryService.ListInventories();
                _dataGridView1.Columns[DescriptionColumn.Index].DataPropertyName = "Description";
                _dataGridView1.Columns[SampleDesignColumn.Index].DataPropertyName = "StratificationDescription";
                _dataGridView1.Columns[StatusColumn.Index].DataPropertyName = "StateDescription";
                _dataGridView1.Columns[ModifiedByColumn.Index].DataPropertyName = "ModifiedBy";
                _dataGridView1.Columns[ModifiedDateColumn.Index].DataPropertyName = "ModifiedDate";
                // Bound once the columns name their properties: Mono's grid fills a bound row's cells only then.
                _dataGridView1.DataSource = _inventories;

                _dataGridView1.Columns[DescriptionColumn.Index].Width = 200;
                _dataGridView1.Columns[SampleDesignColumn.Index].Width = 200;
                _dataGridView1.Columns[StatusColumn.Index].Width = 200;
                _dataGridView1.Columns[ModifiedByColumn.Index].Width = 200;
                _dataGridView1.Columns[ModifiedDateColumn.Index].Width = 200;

                // Selects the row matching the service's current selection in the freshly bound
                // grid.
                SelectInventory();
            } catch (DbException ee) {
                // Only database errors are handled here; any other exception propagates to the
                // caller. The finally block still restores the subscriptions in both cases.
                _dataGridView1.DataSource = null;
                new ErrorDialog(ee, true).ShowDialog();
            } finally {
                _inventoryService.InventoriesChanged += _inventoryService_InventoriesChanged;
                _inventoryService.SelectedInventoryChanged += _inventoryService_SelectedInventoryChanged;

                // If ListInventories threw, this is still the earlier list, so its items are
                // subscribed again rather than left without handlers.
                if (_inventories != null) {
                    foreach (var inv in _inventories) {
                        inv.PropertyChanged += inventory_PropertyChanged;
                    }
                }
            }
        }

        private void inventory_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (InvokeRequired) {
                // Runs the same handler again on the UI thread, so the grid is only touched from
                // there.
                Invoke(new PropertyChangedEventHandler(inventory_PropertyChanged), new[] {sender, e});
                return;
            }

            // Resetting DataSource makes the grid rebind and redraw with the changed values. The
            // rebind selects no row and then the first, so the inventory selected before is
            // selected again.
            var selected = _inventoryService.SelectedInventory;
            _dataGridView1.DataSource = null;
            _dataGridView1.DataSource = _inventories;
            if (selected != null)
                _inventoryService.SelectedInventory = selected;
        }

        #endregion

        #region event handler code

        /// <summary>
        /// Nothing is subscribed or loaded when the service is not registered.
        /// </summary>
        private void InventoryListControl_Load(object sender, EventArgs e) {
            if (ServiceManager.Instance.IsServiceLoaded<IInventoryService>()) {
                _inventoryService = Service<IInventoryService>.Get();
                _inventoryService.InventoriesChanged += _inventoryService_InventoriesChanged;
                _inventoryService.SelectedInventoryChanged += _inventoryService_SelectedInventoryChanged;

                loadInventories();
            }
        }

        private void _inventoryService_SelectedInventoryChanged(object sender, EventArgs e) {
            //if we are selecting, don't update
            if (_userChangedInventory) {
                return;
            }

            if (InvokeRequired) {
                Invoke(new EventHandler(_inventoryService_SelectedInventoryChanged), new[] {sender, e});
                return;
            }

            try {
                // Detached so that rows selected here are not written back to the service as if
                // the user had picked them.
                _dataGridView1.SelectionChanged -= _dataGridView1_SelectionChanged;

                SelectInventory();
            } finally {
                _dataGridView1.SelectionChanged += _dataGridView1_SelectionChanged;
            }
        }

        private void SelectInventory() {
            // Rows are matched on InventoryGuid rather than by reference, so an inventory object
            // taken from an earlier list still finds its row after a reload.
            var inventoryGuid = _inventoryService.SelectedInventory == null
                                    ? Guid.Empty : _inventoryService.SelectedInventory.InventoryGuid;
            foreach (DataGridViewRow row in _dataGridView1.Rows) {
                var rowInventory = (Inventory)row.DataBoundItem;
                if (rowInventory.InventoryGuid == inventoryGuid) {
                    row.Selected = true;
                }
            }
        }

        private void _inventoryService_InventoriesChanged(object sender, EventArgs e) {
            if (InvokeRequired) {
                Invoke(new EventHandler(_inventoryService_InventoriesChanged), new[] {sender, e});
                return;
            }

            loadInventories();
        }

        private void _dataGridView1_SelectionChanged(object sender, EventArgs e) {
            try {
                _userChangedInventory = true;
                // Writes the first selected row's inventory to the service, or null when no row is
                // selected. The flag is cleared in finally, so it never stays set if the setter
                // throws.
                _inventoryService.SelectedInventory = _dataGridView1.SelectedRows.Count > 0
                                                          ? (Inventory)_dataGridView1.SelectedRows[0].DataBoundItem
                                                          : null;
            } finally {
                _userChangedInventory = false;
            }
        }

        private void _dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            // For example, a single exception raised for five cells opens one dialog, while a
            // different exception opens a new one.
            if (e.Exception != _lastException) {
                _lastException = e.Exception;
                new ErrorDialog(e.Exception, true).ShowDialog();
            }
        }

        private void refreshToolStripButton_Click(object sender, EventArgs e) {
            try {
                // Any exception from loadInventories, not only a database error, ends up in a
                // dialog here, and the cursor is always restored.
                Cursor = Cursors.WaitCursor;
                loadInventories();
            } catch (Exception ee) {
                new ErrorDialog(ee, true).ShowDialog();
            } finally {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Cleanup

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Unsubscribing stops the service from calling into this control after disposal, and
            // the grid (which raises SelectionChanged as it is disposed) from calling the service.
            if(_inventoryService != null) {
                _dataGridView1.SelectionChanged -= _dataGridView1_SelectionChanged;
                _inventoryService.InventoriesChanged -= _inventoryService_InventoriesChanged;
                _inventoryService.SelectedInventoryChanged -= _inventoryService_SelectedInventoryChanged;
                // Cleared so that a second call to Dispose skips the unsubscription.
                _inventoryService = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
