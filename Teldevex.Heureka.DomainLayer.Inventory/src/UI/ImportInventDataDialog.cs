/*
 * Lets the user pick an inventory data file and, when the inventory has no stratification, a RUTDR
 * file, then imports them into the forest database while a progress form is shown. The Load
 * handler hides the RUTDR controls when they are not needed. The OK handler runs validate, then
 * builds the nested import operation around the forest database of the active project's analysis
 * area and hands it to a ProgressForm. After the form closes, it reads the operation's Success,
 * LastErrors and LastException to choose a success message, an importer error dialog or an
 * exception dialog.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    public partial class ImportInventDataDialog : HeurekaForm
    {
        private readonly Inventory _inventory;
        private IInventoryService _service;

        /// <summary>
        /// True when the inventory's StratificationGuid is Guid.Empty. Load, validate and the OK
        /// handler all test it, so a RUTDR path is only shown, checked and passed on in that case.
        /// </summary>
        public bool RequiresRutdr
        {
            get { return _inventory.StratificationGuid == Guid.Empty; }
        }

        public ImportInventDataDialog(Inventory inventory, IInventoryService service)
        {
            InitializeComponent();
            _inventory = inventory;
            _service = service;
        }

        private void ImportInventDataDialog_Load(object sender, EventArgs e)
        {
            // Hiding happens once at load. Later code tests RequiresRutdr again instead of control
            // visibility, so text in the hidden box is never validated or used.
            if (!RequiresRutdr)
            {
                // in this case we dont need an rutdr file
                label2.Visible = false;
                _rutdrFileTextBox.Visible = false;
                _rutdrFileBrowseButton.Visible = false;
            }

        } 

        private void _inventoryFileBrowseButton_Click(object sender, EventArgs e)
        {
            if (_inventory == null)
            {
                return;
            }
            // CheckFileExists only guards the picked name at browse time. validate checks
            // File.Exists again when OK is clicked.
            OpenFileDialog fdialog = new OpenFileDialog();
            fdialog.Filter = Properties.Resources.ImportInventDataDialog_Browse_Filter;
            fdialog.CheckFileExists = true;
            fdialog.Multiselect = false;
            if (fdialog.ShowDialog(this) == DialogResult.OK)
            {
                _inventoryFileTextBox.Text = fdialog.FileName;
            }
        }

        private void _rutdrFileBrowseButton_Click(object sender, EventArgs e)
        {
            if (_inventory == null)
            {
                return;
            }
            OpenFileDialog fdialog = new OpenFileDialog();
            fdialog.Filter = Properties.Resources.ImportInventDataDialog_Rutdr_Browse_Filter;
            fdialog.CheckFileExists = true;
            fdialog.Multiselect = false;
            if (fdialog.ShowDialog(this) == DialogResult.OK)
            {
                _rutdrFileTextBox.Text = fdialog.FileName;
            }
        }


        /// <summary>
        /// Returns true when every required path is filled in and exists. res records any failure.
        /// Each field has its error icon either set or cleared, so an icon from an earlier click
        /// goes away once the field is fixed. Both fields are checked even when the first fails.
        /// For example, an empty inventory path and a missing RUTDR file give two icons and a
        /// result of false.
        /// </summary>
        private bool validate()
        {
            bool res = false;

            if (string.IsNullOrWhiteSpace(_inventoryFileTextBox.Text))
            {
                errorProvider1.SetError(_inventoryFileTextBox, "No inventory file selected");
                res = true;
            }
            else if (!File.Exists(_inventoryFileTextBox.Text))
            {
                errorProvider1.SetError(_inventoryFileTextBox, "Inventory file not found");
                res = true;
            }
            else
            {
                errorProvider1.SetError(_inventoryFileTextBox, null);
            }

            if (RequiresRutdr)
            {
                if (string.IsNullOrWhiteSpace(_rutdrFileTextBox.Text))
                {
                    errorProvider1.SetError(_rutdrFileTextBox, "No RUTDR file selected");
                    res = true;
                }
                else if (!File.Exists(_rutdrFileTextBox.Text))
                {
                    errorProvider1.SetError(_rutdrFileTextBox, "RUTDR file not found");
                    res = true;
                }
                else
                {
                    errorProvider1.SetError(_rutdrFileTextBox, null);
                }
            }

            return !res;
        }

        /// <summary>
        /// Runs the import for the progress form and keeps its outcome in properties that the OK
        /// handler reads after the form closes. Its two big steps are reading the files and writing
        /// to the database.
        /// </summary>
        class InventoryImportLongRunningOperationHandler : LongRunningOperationBase
        {
            string _inventoryFile, _rutdrFile;
            DBInfo _db;
            IInventoryService _inventoryManager;
            public InventoryImportLongRunningOperationHandler(DBInfo forestDb, string file,string rutdrFile, IInventoryService invManager)
            {
                _inventoryFile = file;
                _rutdrFile = rutdrFile;
                _db = forestDb;
                _inventoryManager = invManager;
            }

            public override int NumberOfBigSteps
            {
                get { return 2; }
            }

            public int NumTreatmentUnitsImported { get; private set; }
            public bool Success { get; private set; }

            public BaseLayer.Utilities.ErrorSummary LastErrors { get; private set; }
            public Exception LastException { get; private set; }

            /// <summary>
            /// All state is reset first, so results from an earlier run never remain. Each run ends
            /// with exactly one outcome: Success true, LastErrors set, or LastException set.
            /// Exceptions are caught and stored rather than rethrown.
            /// </summary>
            public override void DoWork()
            {
                // initialize state

                Success = false;
                LastErrors = null;
                LastException = null;
                NumTreatmentUnitsImported = 0;
                try
                {
                    InventDataImporter imp = new InventDataImporter(_db);
                    imp.ImportStarted += (object o, EventArgs<int> e) => { OnStatusChanged("Reading inventory data", e.Argument); };
                    imp.ProgressChanged += (object o, EventArgs e) => { OnProgressChanged(); };
                    // The target GUID and its stands come from the service's SelectedInventory,
                    // not from the dialog's own inventory field.
                    imp.Import(_inventoryFile, _rutdrFile, _inventoryManager.SelectedInventory.InventoryGuid, _inventoryManager.SelectedInventory.Stands);
                    // With importer errors it returns before the inventory state is changed or
                    // saved.
                    if (imp.ImportErrors.HasErrors)
                    {
                        LastErrors = imp.ImportErrors;
                        return;
                    }
                    // save it
                    OnStatusChanged("Writing imported data to database", 1);
                    // The state moves to ReadyForCalibration only after an import without errors,
                    // and it is saved straight away.
                    _inventoryManager.SelectedInventory.State = InventoryState.ReadyForCalibration;
                    _inventoryManager.SelectedInventory.Save();

                    NumTreatmentUnitsImported = imp.NumTreatmentUnitsImported;
                    // done
                    Success = true;
                    return;
                }
                catch (Exception ex)
                {
                    LastException = ex;
                    return;
                }
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            if (!validate())
            {
                return;
            }

            // show progress
            var task = new InventoryImportLongRunningOperationHandler(getForestDb(), _inventoryFileTextBox.Text, RequiresRutdr ? _rutdrFileTextBox.Text : null, _service);
            // Disposed here: an owned form left to the finalizer fails there under Mono.
            using (ProgressForm pf = new ProgressForm(task))
            {
                pf.ShowDialog(this);
            }
            // The branches follow the outcomes set in DoWork. If none of them holds, no message is
            // shown.
            if (task.Success)
            {
                _inventory.ResetInitializedStatus();
                MessageBox.Show(task.NumTreatmentUnitsImported.ToString() + " stands imported",
                    "Import completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                
            }
            else if (task.LastErrors != null && task.LastErrors.HasErrors)
            {
                ImporterErrorDialog eDlg = new ImporterErrorDialog(task.LastErrors);
                eDlg.ShowDialog(this);
            }
            else if (task.LastException != null)
            {
                ErrorDialog eDlg = new ErrorDialog(task.LastException, true);
                eDlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Throws HeurekaConfigurationErrorException when there is no analysis area, no forest
        /// database, or the provider is Unknown. It is called while the operation is built, so that
        /// exception leaves the OK handler before any progress form appears.
        /// </summary>
        private DBInfo getForestDb()
        {
            AnalysisArea aa = (AnalysisArea)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(AnalysisArea));
            if (aa == null || aa.ForestDb == null || aa.ForestDb.Provider == DbProvider.Unknown)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
            return aa.ForestDb;
        }
    }
}
