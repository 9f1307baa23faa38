/*
 * Saves an inventory as analysis areas in the active project's forest database, either under the
 * root of an area picked in the tree control or under a new root area whose name is typed in. The
 * constructor copies that forest database into a fresh analysis area and shows it in the tree.
 * Load disables OK, and tree selections, name edits and the new-root checkbox then re-evaluate it
 * through enableOkButton. OK builds an InventoryImporter, asks for confirmation when treatment
 * units have errors or are unchecked, and runs the import in a ProgressForm. It then reports the
 * outcome and refreshes the tree and the caller.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    public partial class SaveAnalysisAreaForm : Form
    {    
        /// <summary>
        /// Inventory being saved; its State becomes Published only after a successfully finished
        /// import.
        /// </summary>
        private Inventory _inventory;
        /// <summary>
        /// New analysis area that only carries the active project's ForestDb; it feeds the tree and
        /// supplies the target database.
        /// </summary>
        private Teldevex.Heureka.DomainLayer.Forest.AnalysisArea _analysisArea;
        /// <summary>
        /// Optional callback run at the end of each OK click that gets past the prompts; null is
        /// allowed.
        /// </summary>
        private Action _refreshAreaDelegate;

        /// <summary>
        /// Expects the active project to hold an AnalysisArea item, because its ForestDb is read
        /// with no null check.
        /// </summary>
        public SaveAnalysisAreaForm(Inventory inventory, Action refreshAreaDelegate)
        {
            _inventory = inventory;
            _refreshAreaDelegate = refreshAreaDelegate;

            // Must run before projectAreaControl1 is used a few lines below.
            InitializeComponent();

            Teldevex.Heureka.DomainLayer.Forest.AnalysisArea aa = (AnalysisArea)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(Teldevex.Heureka.DomainLayer.Forest.AnalysisArea));            
            _analysisArea = new Teldevex.Heureka.DomainLayer.Forest.AnalysisArea { ForestDb=aa.ForestDb};
            projectAreaControl1.LoadAnalysisArea(_analysisArea);
        }

        private void SaveAnalysisAreaForm_Load(object sender, EventArgs e)
        {
            init();
            // Subscribed in Load after OK is disabled, so only later selections re-enable it;
            // Dispose removes this handler.
            projectAreaControl1.NodeSelected += new EventHandler(projectAreaControl1_NodeSelected);
        }

        void projectAreaControl1_NodeSelected(object sender, EventArgs e)
        {
            enableOkButton();
        }

        private void init()
        {
            // No input, so disable ok button.
            _okButton.Enabled = false;
        }

        private void _nameOfRootAreaTextBox_TextChanged(object sender, EventArgs e)
        {
            enableOkButton();
        }

        /// <summary>
        /// Switches the input mode: a new root disables the tree and enables the name box,
        /// otherwise the reverse; OK is re-checked because its rule depends on the mode.
        /// </summary>
        private void newRootAreaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_newRootAreaCheckBox.Checked)
            {
               projectAreaControl1.Enabled = false;
                _nameOfRootAreaTextBox.Enabled = true;        
            }
            else
            {
               projectAreaControl1.Enabled = true;
               _nameOfRootAreaTextBox.Enabled = false;
            }
            enableOkButton();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            try
            {
               this.Cursor = Cursors.WaitCursor;
              

                // The exception leaves the handler after the finally block has reset the cursor.
                if (_analysisArea == null || _analysisArea.ForestDb == null || _analysisArea.ForestDb.Provider == DbProvider.Unknown)
                {
                    throw new HeurekaConfigurationErrorException("Forest database not set");
                }

                Guid? root = null;

                // If not a new root area, find the root guid, else leave it null.
                if (!_newRootAreaCheckBox.Checked)
                {
                    Teldevex.Heureka.DomainLayer.Forest.Area selectedArea = projectAreaControl1.SelectedArea;
                    if (selectedArea == null)
                    {
                        MessageBox.Show("No area selected!", "Information", MessageBoxButtons.OK);
                        this.Cursor = Cursors.Default;
                        return;
                    }

                    // Find root area (top parent area).                    
                    Area topParent = selectedArea; 
                    while (topParent.Parent != null) topParent = topParent.Parent;
                    // Only the top parent's guid is passed, so picking a grandchild walks two
                    // Parent steps and saves under the same root as picking the root itself.
                    root = topParent.AreaGuid;
                }

                // The name text is passed in both modes; root stays null only when the new-root
                // box is checked.
                var inventoryImporter = new InventoryImporter(_analysisArea.ForestDb, root, _nameOfRootAreaTextBox.Text, _inventory, _useStrataCheckbox.Checked, _nameOfRutdrFile.Text);

                int numberOfTreatmentUnitsWithErrors = inventoryImporter.NumberOfTreatmentUnitsWithErrors;

                if (numberOfTreatmentUnitsWithErrors > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show($"There are {numberOfTreatmentUnitsWithErrors} treatment units with errors in this inventory. These will not be included when saving analysis area. Continue?", "Errors in data", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.OK)
                    {
                        // Declining returns without setting DialogResult, so the dialog stays open
                        // for another try.
                        return;
                    }                
                }

                // The error count is subtracted, so with 5 unchecked units and 2 with errors this
                // prompt reports 3.
                int numberOfUncheckedTreatmentUnits = inventoryImporter.NumberOfUncheckedTreatmentUnits - numberOfTreatmentUnitsWithErrors;
                if (numberOfUncheckedTreatmentUnits > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show($"There are {numberOfUncheckedTreatmentUnits} unchecked treatment units in this inventory. They will still be included in the analysis area. Continue?", "Unchecked treatment units" , MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                }

                // create form for running long running process (importer) with progressbar
                ProgressForm progressForm = new ProgressForm(inventoryImporter);
                progressForm.Text = global::MultiLang.ml.ml_string(118, "Saving analysis area");
                // Blocks until the importer ends or is aborted; the outcome is then read from
                // ImportReport.
                progressForm.ShowDialog();


                if (inventoryImporter.ImportReport.SuccessfullyFinished)
                {
                    InventoryImportReportDialog reportDialog = new InventoryImportReportDialog(inventoryImporter.ImportReport);
                    reportDialog.RemoveEmptyNodes();
                    reportDialog.ShowDialog();

                    // Publishing and saving the inventory happen only on the successful branch.
                    _inventory.State = InventoryState.Published;
                    _inventory.Save();
                }
                else if (inventoryImporter.ImportReport.UserAbort)
                {
                    System.Windows.Forms.MessageBox.Show("Operation aborted by user","Information", MessageBoxButtons.OK);
                }
                else
                {
                    // A failed import with no error captured by the progress form is reported as
                    // nothing imported.
                    if(progressForm.Error != null)
                    {
                        new ErrorDialog(progressForm.Error, true).ShowDialog();
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("No items where imported. Make sure that treatmentunits are 'Checked'", "Information" , MessageBoxButtons.OK);
                    }
                }

                // Reached for success, abort and failure alike, so the tree and caller refresh
                // after each completed attempt.
                projectAreaControl1.RefreshNodes(true);

                if (_refreshAreaDelegate != null)
                {
                    _refreshAreaDelegate();
                }

                // Closes the modal dialog with OK, whatever the import outcome was.
                DialogResult = DialogResult.OK;
            }
            finally
            {
               this.Cursor = Cursors.Default;
            }
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Rule for OK: in new-root mode the name must have non-whitespace text, otherwise an area
        /// must be selected in the tree.
        /// </summary>
        private void enableOkButton()
        {
            if (_newRootAreaCheckBox.Checked)
            {
                _okButton.Enabled = !string.IsNullOrWhiteSpace(_nameOfRootAreaTextBox.Text);
            }
            else
            {
                _okButton.Enabled = projectAreaControl1.SelectedArea != null;
            }
        }

        #region "Disposing"

        /// <summary>
        /// The NodeSelected handler is removed only when disposing and the designer container
        /// exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                projectAreaControl1.NodeSelected -= projectAreaControl1_NodeSelected;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
