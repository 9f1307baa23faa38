/*
 * Lists each forest domain of the template in a grid, where the user picks a category assignment
 * method and, for the file-based method, one of the configurations imported into the project.
 * Edits land in GridContainer row objects rather than in the domains themselves, and DomainData
 * hands them back as tuples for the caller to apply. The configuration choices come from the
 * project's ImportedCategoryConfigs item and are rebuilt after the import or manage dialogs close.
 * A preview button per row opens a preview dialog for the row's domain and chosen configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    public partial class CategoryAssignmentOverviewDialog : HeurekaForm
    {
        private ForestDomainTemplate _template;

        /// <summary>
        /// One row of the grid, bound through the designer columns' DataPropertyName values;
        /// ForestDomainGuid has no column but keeps the row's identity for DomainData and the
        /// preview lookup.
        /// </summary>
        private class GridContainer
        {
            public Guid ForestDomainGuid { get; }

            public string ForestDomainName { get; }

            public CategoryAssignmentMethod AssignmentMethod { get; set; }

            public Guid? ConfigGuid { get; set; }

            public GridContainer(Guid forestDomainGuid, string forestDomainName, CategoryAssignmentMethod method, Guid? configGuid)
            {
                ForestDomainGuid = forestDomainGuid;
                ForestDomainName = forestDomainName;
                AssignmentMethod = method;
                ConfigGuid = configGuid;
            }
        }

        //Used to bind elements to the datagrid view
        private BindingList<GridContainer> _gridList;
        /// <summary>
        /// Holds the configurations behind the combo entries, minus the blank entry, so the preview
        /// can find an ICategoryConfig by its guid.
        /// </summary>
        private BindingList<ICategoryConfig> _configs;

        public CategoryAssignmentOverviewDialog(ForestDomainTemplate template)
        {
            InitializeComponent();
            // Must be set before loadGrid, which reads the template and its project.
            _template = template;
            loadGrid();
        }

        /// <summary>
        /// Builds a new list on every get, in the order of the template's ForestDomains.
        /// </summary>
        public IList<Tuple<Guid, CategoryAssignmentMethod, Guid?>> DomainData
        {
            get { return _gridList.Select(gc => new Tuple<Guid, CategoryAssignmentMethod, Guid?>(gc.ForestDomainGuid, gc.AssignmentMethod, gc.ConfigGuid)).ToList(); }
        }

        private void loadGrid()
        {
            // Only the designer's columns are shown; rows map onto them by DataPropertyName.
            dataGridView1.AutoGenerateColumns = false;

            _gridList = new BindingList<GridContainer>();
            foreach (var domain in _template.ForestDomains)
            {
                GridContainer gc = new GridContainer(domain.Id, domain.Name, domain.CategoryAssignmentMethod, domain.ControlCategoryConfigurationGuid);
                _gridList.Add(gc);
            }

            // Runs before binding so guids of configurations no longer imported are already
            // cleared when the grid first shows the rows.
            loadImportedConfigs();
            dataGridView1.DataSource = _gridList;
            assignmentMethodColumn.DisplayMember = "Name";
            assignmentMethodColumn.ValueMember = "Value";
            // Combo values are enum values, so a cell's Value casts straight back to
            // CategoryAssignmentMethod.
            assignmentMethodColumn.DataSource = NameValuePair.FromEnumType(typeof(CategoryAssignmentMethod), "");
            ComboBoxWidthHelper.FixWidth(assignmentMethodColumn);
            ComboBoxWidthHelper.FixWidth(importedConfigurationColumn);

            // Rows exist only once DataSource is set, so enabling has to follow binding.
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                updateRowEnable(row);
            }
        }

        /// <summary>
        /// If the project has no ImportedCategoryConfigs item, _configs stays empty and the
        /// column's list and the rows' guids are left as they were. Example: a row holding guid G,
        /// with G absent from ConfigurationList, gets ConfigGuid null.
        /// </summary>
        private void loadImportedConfigs()
        {
            _configs = new BindingList<ICategoryConfig>();
            var projectConfigContainer = projectImportedConfigs();
            if (projectConfigContainer != null)
            {
                //Clear references to configurations that are no longer imported in the project
                foreach (var domain in _gridList)
                {
                    if (domain.ConfigGuid != null && projectConfigContainer.ConfigurationList.All(c => c.Guid != domain.ConfigGuid.Value))
                    {
                        domain.ConfigGuid = null;
                    }
                }
                BindingList<NameValuePair> nameList = new BindingList<NameValuePair>();
                // Blank entry with a null value gives rows without a configuration a matching item
                // and lets the user clear a choice.
                nameList.Add(new NameValuePair(String.Empty, null));
                foreach (var config in projectConfigContainer.ConfigurationList)
                {
                    _configs.Add(config);
                    nameList.Add(new NameValuePair(config.DisplayName, config.Guid));
                }
                // The old list is detached before the members are reassigned and the new list
                // bound, so a reload swaps in the current configurations.
                importedConfigurationColumn.DataSource = null;
                importedConfigurationColumn.DisplayMember = "Name";
                importedConfigurationColumn.ValueMember = "Value";
                importedConfigurationColumn.DataSource = nameList;
            }
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;

            // Only edits to the method column in a real row matter here; other columns and header
            // cells are ignored.
            if (dataGridView != null && e.ColumnIndex == assignmentMethodColumn.Index && e.RowIndex >= 0)
            {
                var row = dataGridView.Rows[e.RowIndex];
                updateRowEnable(row);

                CategoryAssignmentMethod method = (CategoryAssignmentMethod)row.Cells[assignmentMethodColumn.Index].Value;
                if (method == CategoryAssignmentMethod.StatelessCategorizer)
                {
                    //Workaround for grid view not updating data source when stateless categorizer is selected
                    _gridList[e.RowIndex].ConfigGuid = null;
                }
            }
        }

        private void updateRowEnable(DataGridViewRow row)
        {
            // The configuration cell is editable only for FromFile; any other method greys it and
            // makes it read-only, keeping its value, except that StatelessCategorizer clears it
            // above.
            CategoryAssignmentMethod method = (CategoryAssignmentMethod)row.Cells[assignmentMethodColumn.Index].Value;
            DataGridViewCell cell = row.Cells[importedConfigurationColumn.Index];
            setCellEnabled(cell, method == CategoryAssignmentMethod.FromFile);
        }

        private void setCellEnabled(DataGridViewCell cell, bool enabled)
        {
            var style = cell.Style;
            // Enabled cells get the window colour, disabled ones light grey.
            style.BackColor = enabled ? SystemColors.Window : (cell.Style.BackColor = Color.LightGray);
            cell.ReadOnly = !enabled;
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The import dialog's result is not checked; configurations are reloaded either way, which
        /// also clears rows whose configuration is gone.
        /// </summary>
        private void _importButton_Click(object sender, EventArgs e)
        {
            var dialog = new ImportCategoryConfigurationDialog();
            dialog.ShowDialog(this);
            dialog.Dispose();
            loadImportedConfigs();
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Preview needs the FromFile method and a chosen configuration; each missing
            // precondition gets its own message.
            if (e.ColumnIndex == previewButtonColumn.Index && e.RowIndex >= 0)
            {
                GridContainer gc = _gridList[e.RowIndex];
                if (gc.AssignmentMethod != CategoryAssignmentMethod.FromFile)
                {
                    MessageBox.Show(Properties.Resources.CategoryAssignmentOverviewDialog_IncorrectAssignmentMethod, Properties.Resources.CategoryAssignmentOverviewDialog_Preview_unavailable, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                else if (!gc.ConfigGuid.HasValue)
                {
                    MessageBox.Show(Properties.Resources.CategoryAssignmentOverviewDialog_No_configuration, Properties.Resources.CategoryAssignmentOverviewDialog_Preview_unavailable, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // If the domain or the configuration cannot be found, nothing is shown.
                ForestDomain domain = _template.ForestDomains.FirstOrDefault(d => d.Id == gc.ForestDomainGuid);
                ICategoryConfig config = _configs.FirstOrDefault(c => c.Guid == gc.ConfigGuid);
                if (domain != null && config != null)
                {
                    var dialog = new CategoryAssignmentPreviewDialog(_template, domain, config);
                    dialog.ShowDialog(this);
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Only offered when the project has an imported-configs item; the list is reloaded
        /// afterwards so removed configurations drop out of the rows.
        /// </summary>
        private void _manageConfigurationsButton_Click(object sender, EventArgs e)
        {
            var loadedConfigs = projectImportedConfigs();
            if (loadedConfigs != null)
            {
                var manageDialog = new ManageCategoryConfigsDialog(loadedConfigs);
                manageDialog.ShowDialog(this);
                manageDialog.Dispose();
                loadImportedConfigs();
            }
        }

        /// <summary>
        /// Callers treat a null result as the project having no imported configurations.
        /// </summary>
        private ImportedCategoryConfigs projectImportedConfigs()
        {
            return _template.Project.GetItem<ImportedCategoryConfigs>();
        }
    }
}
