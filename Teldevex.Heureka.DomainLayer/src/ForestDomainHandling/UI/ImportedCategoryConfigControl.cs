/*
 * Hosts a drop-down for choosing which imported category configuration a forest domain uses,
 * writing the choice straight into the domain's ControlCategoryConfigurationGuid and raising
 * SelectedIndexChanged. The list always begins with a blank entry, so combo index i + 1 maps to
 * configuration list index i. An import button opens the import dialog, reloads the list and
 * selects the new entry. A preview button, enabled only while a real configuration is selected,
 * shows the resulting assignments for the domain.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

public partial class ImportedCategoryConfigControl : UserControl
{
    private readonly ForestDomain _domain;
    private IProject _project;

    public event EventHandler<EventArgs> SelectedIndexChanged;

    public ImportedCategoryConfigControl(ForestDomain domain)
    {
        InitializeComponent();
        _domain = domain;
        _project = Service<IProjectService>.Get().ActiveProject;
        loadComboBox();
    }

    private void ImportedCategoryConfigControl_Load(object sender, EventArgs e)
    {
        // The handler is attached here, after the constructor has bound the list and restored the
        // saved selection, so those initial changes do not overwrite the domain's stored Guid.
        _configurationComboBox.SelectedIndexChanged += _configurationComboBox_SelectedIndexChanged;
    }

    private void loadComboBox()
    {
        ImportedCategoryConfigs categoryConfigs = _project.GetItem<ImportedCategoryConfigs>();
        if (categoryConfigs == null)
        {
            MessageBox.Show("ImportedCategoryConfigs ProjectItem was not found in Project");
            return;
        }

        BindingList<ConfigContainer> list = new BindingList<ConfigContainer>();
        // A blank entry with Guid.Empty stands for no configuration and shifts every real entry
        // down by one.
        list.Add(new ConfigContainer(Guid.Empty, string.Empty));
        foreach (ICategoryConfig conf in categoryConfigs.ConfigurationList)
        {
            list.Add(new ConfigContainer(conf.Guid, conf.DisplayName));
        }

        _configurationComboBox.DisplayMember = "DisplayName";
        _configurationComboBox.ValueMember = "Guid";
        _configurationComboBox.DataSource = list;

        if (_domain.ControlCategoryConfigurationGuid != null)
        {
            _configurationComboBox.SelectedValue = (Guid)_domain.ControlCategoryConfigurationGuid;
        }

        updatePreviewButtonStatus();

    }

    private void _configurationComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        Guid? guid = null;
        if (_configurationComboBox.SelectedIndex >= 0)
        {
            // Choosing the blank entry stores Guid.Empty; null is stored only when nothing is
            // selected.
            guid = (Guid)_configurationComboBox.SelectedValue;
        }
        
        _domain.ControlCategoryConfigurationGuid = guid;
        updatePreviewButtonStatus();
        SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
    }

    private void _importButton_Click(object sender, EventArgs e)
    {
        using ImportCategoryConfigurationDialog dialog = new ImportCategoryConfigurationDialog();
        dialog.ShowDialog(this);

        if (dialog.LastImportedIndex >= 0)
        {
            loadComboBox();
            // Example: a configuration imported at list index 2 sits at combo index 3 because of
            // the blank entry. Setting the index fires the handler, which saves that Guid on the
            // domain.
            _configurationComboBox.SelectedIndex = dialog.LastImportedIndex  + 1;
        }
    }

    private void _previewButton_Click(object sender, EventArgs e)
    {
        ICategoryConfig config = SelectedConfig;
        if (config != null)
        {
            // The domain is looked up again in its template by DomainNo, and no preview opens if
            // none matches.
            ForestDomain domain = _domain.Template.ForestDomains.FirstOrDefault(d => d.DomainNo == _domain.DomainNo);
            if (domain != null)
            {
                using CategoryAssignmentPreviewDialog dialog = new CategoryAssignmentPreviewDialog(_domain.Template, domain, config);
                dialog.ShowDialog(this);
            }
        }
    }

    public ICategoryConfig SelectedConfig
    {
        get {
            // Index 0 is the blank entry, so only index 1 and above resolve to a configuration,
            // which is looked up by Guid in the project.
            if (_configurationComboBox.SelectedIndex >= 1)
            {
                ImportedCategoryConfigs categoryConfigs = _project.GetItem<ImportedCategoryConfigs>();
                if (categoryConfigs != null)
                {
                    Guid guid = (Guid)_configurationComboBox.SelectedValue;
                    return categoryConfigs.GetConfig(guid);
                }
            }
            return null;
        }
    }

    private void updatePreviewButtonStatus()
    {
        _previewButton.Enabled = SelectedConfig != null;
    }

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
}
