/*
 * Provides the tree list import as a page of the new-project wizard, made of a panel with plot and
 * tree file boxes and a site index check box. SetProject builds that panel and keeps the project,
 * so it has to run before Control, IsValid or Import. IsValid checks only that both files exist.
 * Import first saves a new root Area row to the analysis area's forest database. It then passes
 * that area's GUID, the two paths and the check box state to TreeListImporterDialog.Import, and
 * any error text it gets back is shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.Import.TreeList.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Offers the tree list import as a page of the new-project wizard: the plot and tree files go
    /// under a new root area named after the plot file (TreeListImporterDialog.Import).
    /// </summary>
    public class NewProjectTreeListImporter : IForestImporter
    {
        /// <summary>
        /// This stays null until SetProject runs, and so does each text box and the check box.
        /// </summary>
        private Panel _control;
        private TextBox _plotFileTextBox;
        private TextBox _treeFileTextBox;
        private CheckBox _calculatedSISCheckBox;
        private IProject _project;

        public Control Control
        {
            get { return _control; }
        }

        /// <summary>
        /// Must be called before Control, IsValid or Import, since it creates the control they use.
        /// </summary>
        public void SetProject(IProject project)
        {
            _project = project;
            // Every SetProject call builds new controls and a new panel, so Control has to be read
            // again after it.
            _plotFileTextBox = new TextBox { Location = new Point(90, 12), Size = new Size(240, 20) };
            _treeFileTextBox = new TextBox { Location = new Point(90, 40), Size = new Size(240, 20) };
            _calculatedSISCheckBox = new CheckBox { Location = new Point(12, 68), Size = new Size(360, 20), Text = "Calculate site index from the site" };
            Button plotBrowse = new Button { Location = new Point(336, 11), Size = new Size(36, 22), Text = "..." };
            Button treeBrowse = new Button { Location = new Point(336, 39), Size = new Size(36, 22), Text = "..." };
            // The lambdas call browse, which writes the chosen path into the box they name.
            plotBrowse.Click += (s, e) => browse(_plotFileTextBox);
            treeBrowse.Click += (s, e) => browse(_treeFileTextBox);
            _control = new Panel { Size = new Size(384, 100) };
            _control.Controls.AddRange(new Control[]
            {
                new Label { Location = new Point(12, 15), AutoSize = true, Text = "Plot file" }, _plotFileTextBox, plotBrowse,
                new Label { Location = new Point(12, 43), AutoSize = true, Text = "Tree file" }, _treeFileTextBox, treeBrowse,
                _calculatedSISCheckBox
            });
        }

        public string Name
        {
            get { return "Tree list"; }
        }

        public bool IsValid()
        {
            // Only whether the files exist is checked here; their contents are read later, in
            // Import.
            if (File.Exists(_plotFileTextBox.Text) && File.Exists(_treeFileTextBox.Text))
                return true;
            MessageBox.Show(_control, "Select a plot file and a tree file.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>
        /// The new root area is written first; file errors are shown and leave it without stands.
        /// </summary>
        public bool Import()
        {
            // Both the new area row and the tree list import use this database.
            DBInfo dbInfo = _project.GetItem<AnalysisArea>().ForestDb;
            dsForest ds = new dsForest();
            dsForest.AreaRow area = ds.Area.NewAreaRow();
            area.AreaGUID = Guid.NewGuid();
            // The area is named after the plot file without its folder or extension, so
            // "C:\data\plots.csv" gives "plots".
            area.Description = Path.GetFileNameWithoutExtension(_plotFileTextBox.Text);
            area.IsRoot = true;
            area.HasInventoryYears = false;
            area.ImportSource = (int)ImportSourceType.TreeListFile;
            area.SamplingType = (int)CommonForestModels.SamplingType.Stand;
            area.CreatedBy = Environment.UserName;
            area.CreatedDate = DateTime.Now;
            ds.Area.AddAreaRow(area);
            using (DBBase db = DBFactory.GetDB(dbInfo))
            {
                db.Open();
                // "WHERE 1=0" selects no rows, so the adapter only learns the Area table's layout,
                // and Update inserts the one Added row. This has to happen before the import
                // below, which is given the new area's GUID.
                db.BuildDbAdapter("SELECT * FROM Area WHERE 1=0").Update(ds, "Area");
                db.Close();
            }

            string errors = TreeListImporterDialog.Import(dbInfo, area.AreaGUID, _plotFileTextBox.Text, _treeFileTextBox.Text, _calculatedSISCheckBox.Checked, null);
            // An empty error string shows no message, yet the method still returns false, because
            // only null counts as success.
            if (!string.IsNullOrEmpty(errors))
                MessageBox.Show(_control, errors, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return errors == null;
        }

        private void browse(TextBox target)
        {
            // The filter lists .txt and .csv files first, with "All files" as the second choice.
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Text files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*" })
            {
                // If the dialog is cancelled, the text box keeps its previous path.
                if (dialog.ShowDialog(_control) == DialogResult.OK)
                    target.Text = dialog.FileName;
            }
        }
    }
}
