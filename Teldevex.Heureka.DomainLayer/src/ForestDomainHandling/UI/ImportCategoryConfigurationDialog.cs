/*
 * Lets the user pick a CSV file, parses it into a category configuration and adds it to the active
 * project's imported configurations. The import button is enabled only while the path names an
 * existing file. After a successful import, LastImportedIndex holds the new configuration's
 * position in the project's list so a caller can select it.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

public partial class ImportCategoryConfigurationDialog : HeurekaForm
{
    private IProject _project;
    /// <summary>
    /// -1 means nothing was imported, or the imported configuration was not found in the list.
    /// </summary>
    private int _lastImportIndex;

    public ImportCategoryConfigurationDialog()
    {
        InitializeComponent();
        _project = ServiceLocator.GetServiceManager().GetService<IProjectService>().ActiveProject;
        _lastImportIndex = -1;
    }

    public int LastImportedIndex => _lastImportIndex;

    private void _browseButton_Click(object sender, EventArgs e)
    {
        using OpenFileDialog ofd = new OpenFileDialog();
        ofd.Filter = "Csv files(*.csv)| *.csv|All files (*.*)|*.*";
        ofd.Multiselect = false;
        if (ofd.ShowDialog(this) == DialogResult.OK)
        {
            textBox1.Text = ofd.FileName;
        }
    }

    private void textBox1_TextChanged(object sender, EventArgs e)
    {
        _importButton.Enabled = File.Exists(textBox1.Text);
    }

    private void _closeButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void _importButton_Click(object sender, EventArgs e)
    {
        importFromFile(textBox1.Text);
    }

    private void importFromFile(string filename)
    {
        // Checked again because the file may disappear between enabling the button and the click.
        if (!File.Exists(filename))
            return;

        try
        {
            CategoryConfig config = CategoryConfig.ImportFromFile(filename);
            ImportedCategoryConfigs cc = _project.GetItem<ImportedCategoryConfigs>();
            if (cc == null)
            {
                throw new Exception("No category config in project items");
            }

            cc.AddConfig(config);
            var cfgList = cc.ConfigurationList;
            // The index is found by reference identity, so it is right wherever AddConfig placed
            // the configuration.
            _lastImportIndex = -1;
            for (int i = 0; i < cfgList.Count; i++)
            {
                if (ReferenceEquals(cfgList[i], config))
                {
                    _lastImportIndex = i;
                    break;
                }
            }

            MessageBox.Show("Import successful", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            // Any failure, such as a parse error or a missing project item, is shown in an error
            // dialog, and this dialog stays open.
            ErrorDialog ed = new ErrorDialog(ex, true);
            ed.ShowDialog(this);
        }
    }
}
