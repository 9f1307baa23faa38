/*
 * Lists the configurations of an ImportedCategoryConfigs in a grid and lets the user rename or
 * remove a single selected row. On Load the configurations are copied into a BindingList bound to
 * the grid. selectedConfig turns the cell selection into one config or null, and both the button
 * states and the button actions go through it. Rename edits the config object itself; remove drops
 * it from the owning collection and from the bound copy.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    public partial class ManageCategoryConfigsDialog : HeurekaForm
    {
        #region Private members

        /// <summary>
        /// Grid row n is element n of this list, which selectedConfig depends on; it stays null
        /// until Load runs.
        /// </summary>
        private BindingList<ICategoryConfig> _configList;

        #endregion

        #region Private members

        private readonly ImportedCategoryConfigs _configs;

        #endregion

        #region Construction

        public ManageCategoryConfigsDialog(ImportedCategoryConfigs configs)
        {
            InitializeComponent();

            _configs = configs;
        }

        /// <summary>
        /// The list is built and bound before updateButtonEnable, because selectedConfig indexes
        /// into it.
        /// </summary>
        private void ManageCategoryConfigsDialog_Load(object sender, EventArgs e)
        {
            _configList = new BindingList<ICategoryConfig>();
            foreach (var config in _configs.ConfigurationList)
            {
                _configList.Add(config);
            }

            loadData();
            updateButtonEnable();
        }

        private void loadData()
        {
            // Turned off before binding so no columns are generated from ICategoryConfig
            // properties; only designer columns show.
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.DataSource = _configList;
        }

        #endregion

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            updateButtonEnable();
        }

        private void updateButtonEnable()
        {
            var selectedConfig = this.selectedConfig();
            var enable = selectedConfig != null;
            _renameButton.Enabled = enable;
            _removeButton.Enabled = enable;
        }

        private void _renameButton_Click(object sender, EventArgs e)
        {
            var selectedConfig = this.selectedConfig();
            if (selectedConfig != null)
            {
                using var dlg = new TextInputDialog(Resources.ManageCategoryConfigsDialog_Rename_Title, Resources.ManageCategoryConfigsDialog_Rename_Text, selectedConfig.DisplayName, false, null);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The name is set on the shared config object, and Refresh repaints the grid
                    // so it appears.
                    selectedConfig.DisplayName = dlg.InputText;
                    dataGridView1.Refresh();
                }
            }
        }

        /// <summary>
        /// Cells in row 1 columns 0 and 2 give the set {1} and config 1; cells in rows 0 and 1
        /// reach two entries, stop the loop and give null.
        /// </summary>
        private ICategoryConfig selectedConfig()
        {
            var selectedIndexes = new HashSet<int>();
            if (dataGridView1.SelectedCells.Count > 0)
            {
                foreach (DataGridViewCell cell in dataGridView1.SelectedCells)
                {
                    selectedIndexes.Add(cell.RowIndex);
                    if (selectedIndexes.Count > 1)
                    {
                        break;
                    }
                }
            }

            if (selectedIndexes.Count != 1)
            {
                return null;
            }

            var index = selectedIndexes.First();
            var selectedConfig = _configList[index];
            return selectedConfig;
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            var selectedConfig = this.selectedConfig();
            if (selectedConfig != null)
            {
                var result = MessageBox.Show(String.Format(Resources.ManageCategoryConfigsDialog_Remove_Text, selectedConfig.DisplayName), Resources.ManageCategoryConfigsDialog_Remove_Title, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // Removing from both collections keeps the owner and the grid in step, since
                    // the grid shows a copy.
                    _configs.RemoveConfig(selectedConfig);
                    _configList.Remove(selectedConfig);
                }
            }            
        }
    }
}
