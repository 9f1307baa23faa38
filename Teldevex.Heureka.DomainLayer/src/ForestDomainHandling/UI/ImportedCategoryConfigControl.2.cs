/*
 * Lets the user choose which imported category configuration a forest domain uses, via a bound
 * combo box, and stores the choice on the domain as ControlCategoryConfigurationGuid. loadComboBox
 * puts a blank Guid.Empty row ahead of the project's configurations, so configuration i sits at
 * combo index i + 1. A selection change writes the Guid to the domain, refreshes the preview
 * button and raises SelectedIndexChanged. After an import the list is rebuilt and the new entry
 * selected; preview opens a dialog for the chosen configuration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    public partial class ImportedCategoryConfigControl : UserControl
    {
        #region Private members

        /// <summary>
        /// The selection handler edits this domain in place, and the preview reads its Template and
        /// DomainNo.
        /// </summary>
        private readonly ForestDomain _domain;
        private IProject _project;

        #endregion

        #region Events

        public event EventHandler<EventArgs> SelectedIndexChanged;

        #endregion

        #region Construction

        public ImportedCategoryConfigControl(ForestDomain domain)
        {
            InitializeComponent();

            _domain = domain;
            // The active project is read only once, so later reloads and SelectedConfig keep using
            // this project.
            _project = Service<IProjectService>.Get().ActiveProject;
            loadComboBox();
        }

        private void ImportedCategoryConfigControl_Load(object sender, EventArgs e)
        {
            // Attaching here rather than before loadComboBox means the binding and restored
            // selection done in the constructor do not write back to the domain.
            _configurationComboBox.SelectedIndexChanged += _configurationComboBox_SelectedIndexChanged;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Row object for the combo box, whose property names match the DisplayMember and
        /// ValueMember strings set in loadComboBox.
        /// </summary>
        private class ConfigContainer
        {
            public Guid Guid { get; }
            public string DisplayName { get; }

            public ConfigContainer(Guid guid, string displayName)
            {
                Guid = guid;
                DisplayName = displayName;
            }
        }

        private void loadComboBox()
        {
            var item = _project.GetItem<ImportedCategoryConfigs>();
            // Without the project item the combo stays unbound and the preview button keeps its
            // earlier state.
            if (item == null)
            {
                MessageBox.Show(@"ImportedCategoryConfigs ProjectItem was not found in Project");
                return;
            }


            var l = new BindingList<ConfigContainer>();
            l.Add(new ConfigContainer(Guid.Empty, string.Empty));
            foreach (var config in item.ConfigurationList)
            {
                l.Add(new ConfigContainer(config.Guid, config.DisplayName));
            }
            
            _configurationComboBox.DisplayMember = "DisplayName";
            _configurationComboBox.ValueMember = "Guid";
            _configurationComboBox.DataSource = l;

            if (_domain.ControlCategoryConfigurationGuid.HasValue)
            {
                _configurationComboBox.SelectedValue = _domain.ControlCategoryConfigurationGuid.Value;
            }

            updatePreviewButtonStatus();
        }

        private void _configurationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Guid? n = null;
            if (_configurationComboBox.SelectedIndex >= 0)
            {
                // Every row carries a Guid, so the blank row stores Guid.Empty and only
                // SelectedIndex -1 stores null.
                n = (Guid) _configurationComboBox.SelectedValue;
            }

            _domain.ControlCategoryConfigurationGuid = n;
            updatePreviewButtonStatus();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Public Methods

        public ICategoryConfig SelectedConfig
        {
            get
            {
                // The blank row and no selection both return null; a config is fetched only for
                // real rows.
                if (_configurationComboBox.SelectedIndex >= 1)
                {
                    var configs = _project.GetItem<ImportedCategoryConfigs>();
                    if (configs != null)
                    {
                        var guid = (Guid)_configurationComboBox.SelectedValue;
                        var res = configs.GetConfig(guid);
                        return res;
                    }
                }

                return null;
            }
        }
        #endregion

        private void _importButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new ImportCategoryConfigurationDialog())
            {
                dialog.ShowDialog(this);
                if (dialog.LastImportedIndex >= 0)
                {
                    loadComboBox();
                    // The +1 skips the blank row: LastImportedIndex 0 selects combo index 1, the
                    // first real configuration.
                    _configurationComboBox.SelectedIndex = dialog.LastImportedIndex + 1;
                }
            }
        }

        private void _previewButton_Click(object sender, EventArgs e)
        {
            var selectedConfig = SelectedConfig;
            if (selectedConfig != null)
            {
                // The preview gets the template's own ForestDomains entry that matches by
                // DomainNo, not _domain itself, and nothing opens without a match.
                var forestDomain =_domain.Template.ForestDomains.FirstOrDefault(d => d.DomainNo == _domain.DomainNo);
                if (forestDomain != null)
                {
                    using (var dialog = new CategoryAssignmentPreviewDialog(_domain.Template, forestDomain, selectedConfig))
                    {
                        dialog.ShowDialog(this);
                    }
                }
            }
        }

        private void updatePreviewButtonStatus()
        {
            // Off for the blank row, with no selection, or when the project item is missing.
            _previewButton.Enabled = SelectedConfig != null;
        }
    }
}
