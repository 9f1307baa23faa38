/*
 * Lets the user pick, for every forest domain in a template, a category assignment method and, for
 * the FromFile method, one of the project's imported category configurations. Rows are editable
 * copies of the domain settings; the template itself is not changed here, and the caller reads the
 * choices through DomainData after the dialog closes. The import and manage buttons open other
 * dialogs and then rebuild the configuration list, which also clears row choices whose
 * configuration no longer exists. The configuration cell is editable only for FromFile, and
 * choosing Default clears it.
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

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    public partial class CategoryAssignmentOverviewDialog : HeurekaForm
    {
        private ForestDomainTemplate _template;
        private BindingList<GridContainer> _gridList;
        /// <summary>
        /// Configurations currently offered, kept so the preview can find the config object for a
        /// row's ConfigGuid.
        /// </summary>
        private BindingList<ICategoryConfig> _configs;

        public CategoryAssignmentOverviewDialog(ForestDomainTemplate template)
        {
            // InitializeComponent must run first because loadGrid configures the designer-created
            // columns.
            InitializeComponent();

            _template = template;
            loadGrid();
        }

        public IList<Tuple<Guid, CategoryAssignmentMethod, Guid?>> DomainData
        {
            // One tuple per row in template order; a null third item means no configuration is
            // selected.
            get { return _gridList.Select(gc => new Tuple<Guid, CategoryAssignmentMethod, Guid?>(gc.ForestDomainGuid, gc.AssignmentMethod, gc.ConfigGuid)).ToList(); }
        }

        private void loadGrid()
        {
            // Only the designer columns are shown; they bind to GridContainer through their
            // DataPropertyName strings, so renaming those properties breaks the binding.
            dataGridView1.AutoGenerateColumns = false;

            _gridList = new BindingList<GridContainer>();
            foreach (var domain in _template.ForestDomains)
            {
                var gc = new GridContainer(domain.Id, domain.Name, domain.CategoryAssignmentMethod, domain.ControlCategoryConfigurationGuid);
                _gridList.Add(gc);
            }

            // Runs before the grid is bound, so stale configuration Guids are already cleared when
            // the combo column first shows them.
            loadImportedConfigs();

            dataGridView1.DataSource = _gridList;

            assignmentMethodColumn.DisplayMember = "Name";
            assignmentMethodColumn.ValueMember = "Value";
            assignmentMethodColumn.DataSource = NameValuePair.FromEnumType(typeof(CategoryAssignmentMethod), "");

            ComboBoxWidthHelper.FixWidth(assignmentMethodColumn);
            ComboBoxWidthHelper.FixWidth(importedConfigurationColumn);

            // Rows exist only after DataSource is set, so cell enabling has to follow the binding.
            foreach (DataGridViewRow row in dataGridView1.Rows)
                updateRowEnable(row);
        }

        private void loadImportedConfigs()
        {
            _configs = new BindingList<ICategoryConfig>();

            var importConfigs = projectImportedConfigs();
            // When the project has no imported configurations, _configs stays empty and the column
            // keeps its previous list.
            if (importConfigs != null)
            {
                // Save all configs and clear current selections when
                // the config is no longer availible.

                foreach (var domain in _gridList)
                {
                    // Example: a row saved with a Guid that was deleted from the project now gets
                    // null, which the empty first list entry displays.
                    if (domain.ConfigGuid != null && importConfigs.ConfigurationList.All(c => c.Guid != domain.ConfigGuid.Value))
                        domain.ConfigGuid = null;
                }

                var nvp = new BindingList<NameValuePair>();
                // This empty entry with a null value lets a row show and select no configuration.
                nvp.Add(new NameValuePair(string.Empty, null));

                // Create config name-value pair list.
                foreach (var config in importConfigs.ConfigurationList)
                {
                    _configs.Add(config);
                    nvp.Add(new NameValuePair(config.DisplayName, config.Guid));
                }

                importedConfigurationColumn.DataSource = null;
                
                importedConfigurationColumn.DisplayMember = "Name";
                importedConfigurationColumn.ValueMember = "Value";
                importedConfigurationColumn.DataSource = nvp;
            }
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var grid = sender as DataGridView;
            if (grid != null)
            {
                // Reacts only to method changes on data rows; a negative row index means the
                // header.
                if (e.ColumnIndex == assignmentMethodColumn.Index && e.RowIndex >= 0)
                {
                    var row = grid.Rows[e.RowIndex];
                    updateRowEnable(row);

                    var method = (CategoryAssignmentMethod)row.Cells[assignmentMethodColumn.Index].Value;
                    // Switching to Default drops the configuration; other methods that are not
                    // FromFile keep it, but the cell is locked.
                    if (method == CategoryAssignmentMethod.Default)
                        _gridList[e.RowIndex].ConfigGuid = null;
                }
            }
            
        }

        private void updateRowEnable(DataGridViewRow row)
        {
            var method = (CategoryAssignmentMethod)row.Cells[assignmentMethodColumn.Index].Value;

            var icell = row.Cells[importedConfigurationColumn.Index];

            setCellEnabled(icell, method == CategoryAssignmentMethod.FromFile);
        }

        private void setCellEnabled(DataGridViewCell cell, bool enabled)
        {
            // Enabled cells get the window background and become editable; disabled ones turn
            // light gray and read-only.
            cell.Style.BackColor = enabled ? SystemColors.Window : cell.Style.BackColor = Color.LightGray;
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

        private void _importButton_Click(object sender, EventArgs e)
        {
            using (var dlg = new ImportCategoryConfigurationDialog())
                dlg.ShowDialog(this);

            // Reloads whatever the import dialog's result, so newly imported configurations appear
            // in the combo list.
            loadImportedConfigs();
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if(e.ColumnIndex == previewButtonColumn.Index && e.RowIndex >= 0)
            {

                var gridContainer = _gridList[e.RowIndex];

                if(gridContainer.AssignmentMethod != CategoryAssignmentMethod.FromFile)
                    MessageBox.Show(Properties.Resources.CategoryAssignmentOverviewDialog_IncorrectAssignmentMethod, Properties.Resources.CategoryAssignmentOverviewDialog_Preview_unavailable, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else if (!gridContainer.ConfigGuid.HasValue)
                    MessageBox.Show(Properties.Resources.CategoryAssignmentOverviewDialog_No_configuration, Properties.Resources.CategoryAssignmentOverviewDialog_Preview_unavailable, MessageBoxButtons.OK, MessageBoxIcon.Information);

                var forestDomain = _template.ForestDomains.FirstOrDefault(d => d.Id == gridContainer.ForestDomainGuid);

                // A null ConfigGuid matches no config, so config stays null and no preview opens;
                // both the domain and the config must be found.
                var config = _configs.FirstOrDefault(c => c.Guid == gridContainer.ConfigGuid);

                if(gridContainer.AssignmentMethod == CategoryAssignmentMethod.FromFile && forestDomain != null && config != null)
                {
                    using (var previewDlg = new CategoryAssignmentPreviewDialog(_template, forestDomain, config))
                        previewDlg.ShowDialog(this);
                }
               
            }
        }

        private void _manageConfigurationsButton_Click(object sender, EventArgs e)
        {
            var iConfigs = projectImportedConfigs();
            if (iConfigs != null)
            {
                using (var dlg = new ManageCategoryConfigsDialog(iConfigs))
                    dlg.ShowDialog(this);

                // Reload so deleted configurations leave the list and rows that used them are
                // reset.
                loadImportedConfigs();
            }
        }

        private ImportedCategoryConfigs projectImportedConfigs()
        {
            // Callers treat a null result as no imported configurations.
            return _template.Project.GetItem<ImportedCategoryConfigs>();
        }

        /// <summary>
        /// The domain Guid and name are fixed; the method and config Guid are written by the bound
        /// combo columns.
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
    }
}
