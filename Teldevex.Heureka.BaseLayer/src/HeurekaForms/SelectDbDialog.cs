/*
 * Lets the user pick and validate a database connection through an embedded configuration panel
 * and, for a forest database that does not exist yet, offers to create it. Callers set the
 * connection type, connection string and database type before showing the dialog, and the Load
 * handler passes them to the panel; after that, the getters read the panel's current values. The
 * OK handler first asks the panel whether the connection is valid, then checks whether the
 * database exists and whether the user may create it. Creation unpacks a compressed data set,
 * adjusts some tables and runs the structure script, each step shown in a progress form.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Types;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Properties;
using Teldevex.Heureka.BaseLayer.Utilities;

#endregion

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    /// <summary>
    /// Dialog for selecting and validating a database connection.
    /// </summary>
    public class SelectDbDialog : HeurekaForm
    {
        #region Private constants

        /// <summary>
        /// Resolved inside the folder from getScriptFolder. The SQL file is read as plain text, and
        /// one of the two gzip files is handed to Decompresser depending on whether demo data is
        /// wanted.
        /// </summary>
        private const string StructureFileName = "ForestDBStructure.sql";
        private const string DefaultDataFileName = "ForestDBDefaultData.gzip";
        private const string SampleDataFileName = "ForestDBSampleData.gzip";

        #endregion Private constants

        #region Private fields

        /// <summary>
        /// These three fields hold the values given through the property setters until Load passes
        /// them to the panel, so setting them after the form has loaded has no effect on the panel.
        /// </summary>
        private DBType _connectionType;
        private string _connectionString;
        private HeurekaDBType _databaseType;

        private Button btnOk;
        private Button btnCancel;
        private DbConfigurationPanel dbConfigurationPanel1;

        private Panel panel1;
        private System.ComponentModel.Container components;
        private StatusStrip _statusStrip;
        private ToolStripProgressBar _progressBar;

        #endregion Private fields

        #region Public Constructors

        public SelectDbDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The panel starts in read mode until the caller sets Write to true.
            Write = false;

            // With NotSpecified, btnOk_Click skips the existence check and the offer to create a
            // database.
            _databaseType = HeurekaDBType.NotSpecified;

            HelpButtonClicked += helpButton_Click;
            // The panel's events may be raised off the UI thread, which is why both handlers
            // marshal through BeginInvoke.
            dbConfigurationPanel1.DatabaseStatusChanged += toggleOkButton;
            dbConfigurationPanel1.ValidationProgressChanged += onProgressChanged;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Sets database access mode to read/write or read only.
        /// </summary>
        /// <value>
        /// true if read/write (default), false if read only.
        /// </value>
        public bool Write
        {
            // Reads the mode back from the panel rather than from a field, so it always matches
            // what the panel is using.
            get { return dbConfigurationPanel1.DbConfigurationMode == DbConfigurationMode.Write; }
            set
            {
                dbConfigurationPanel1.DbConfigurationMode = value
                    ? DbConfigurationMode.Write
                    : DbConfigurationMode.Read;
            }
        }

        /// <summary>
        /// Sets the connection type
        /// </summary>
        /// <value>The type of the connection.</value>
        public DBType ConnectionType
        {
            // Returns what the panel currently holds, so a value set here is not read back until
            // Load has applied it.
            get { return dbConfigurationPanel1.ConnectionType; }
            set { _connectionType = value; }
        }

        public string ConnectionString
        {
            get { return dbConfigurationPanel1.ConnectionString; }
            set { _connectionString = value; }
        }

        public HeurekaDBType DatabaseType
        {
            get { return dbConfigurationPanel1.DatabaseType; }
            set { _databaseType = value; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Passes the arguments straight to the panel, which uses them when it judges whether the
        /// selected database is usable.
        /// </summary>
        public void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            dbConfigurationPanel1.SetRequiredTables(canBeEmpty, requiredTables);
        }

        #endregion Public Methods

        #region Private EventHandlers

        private void DBConfigurationForm_Load(object sender, EventArgs e)
        {
            // Applies the staged values only when the form loads, so callers must set the
            // properties before showing the dialog.
            dbConfigurationPanel1.SetConnection(_connectionType, _connectionString, _databaseType);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            //Check if connection is valid or editable
            if (!dbConfigurationPanel1.ConnectionIsValid())
            {
                // Setting DialogResult to None below keeps the dialog open so the user can correct
                // the connection.
                var problem = dbConfigurationPanel1.LastDbValidationError;
                MessageBox.Show(this,
                    string.Format(Resource1.SelectDbDialog_msg_InvalidConnection, Environment.NewLine, problem),
                    Resource1.SelectDbDialog_dlgTitle_InvalidConnection, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.None;
                return;
            }
            //Check if db exists. If db does not exist, ask user to create a new one.
            if (_databaseType == HeurekaDBType.ForestDatabase)
            {
                // Check if db is there
                var dbExists = checkDBExists();
                //Database does not exist. Ask user to create new one (if permissions)
                if (!dbExists)
                {
                    //Check permissions to create new db
                    var permission = checkPermissionToCreateDB();
                    // The create-database path runs only when _databaseType, the value staged by
                    // the caller, is ForestDatabase, not the panel's current DatabaseType.
                    if (permission)
                    {
                        // Open dialog for creation of Forest value db
                        bool resultat = openCreateDatabaseDialog();
                        if (!resultat)
                        {
                            // When creation is declined or fails, the method returns without
                            // setting DialogResult, leaving the dialog open.
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, Resource1.SelectDbDialog_msgDbDoesNotExists,
                            Resource1.SelectDbDialog_dlgTitle_OpenDbFailed, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        DialogResult = DialogResult.None;
                        return;
                    }
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Check if the database exists
        /// </summary>
        /// <returns>true if the database exists</returns>
        private bool checkDBExists()
        {
            return dbConfigurationPanel1.DbExists();
        }

        /// <summary>
        /// Check if the user has permissions to create a database on the selected server.
        /// </summary>
        /// <returns>true if user has permission</returns>
        private bool checkPermissionToCreateDB()
        {
            return dbConfigurationPanel1.CanCreateDb();
        }

        /// <summary>
        /// Open the dialog to create the Forest value database.
        /// </summary>
        /// <returns>true if the database was created</returns>
        private bool openCreateDatabaseDialog()
        {
            using (var createDB = new CreateForestDBTinyDialog())
            {
                // The && short-circuits, so createDatabase runs only when the user answers Yes in
                // the small dialog.
                return (createDB.ShowDialog() == DialogResult.Yes)
                    && (createDatabase(createDB.IncludeDemoData));
            }
        }

        /// <summary>
        /// Returns true only when both the decompression and the creation progress forms finish
        /// with OK. Cancel from either form shows an aborted message, and Abort shows the captured
        /// exception or a generic error. Each such case returns false. The finally block restores
        /// the cursor even when reading the script file throws.
        /// </summary>
        private bool createDatabase(bool includeDemoData)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                var scriptFolderPath = getScriptFolder();
                string dbStructureScript;
                using (var scriptReader = new StreamReader(Path.Combine(scriptFolderPath, StructureFileName)))
                {
                    dbStructureScript = scriptReader.ReadToEnd();
                }
                // The sample file is used when demo data is wanted, otherwise the default file.
                var dataSetFileName = string.Empty;
                if (includeDemoData)
                {
                    dataSetFileName = Path.Combine(scriptFolderPath, SampleDataFileName);
                }
                else
                {
                    dataSetFileName = Path.Combine(scriptFolderPath, DefaultDataFileName);
                }
                // Holds the last error reported by either progress form, so an error from the
                // creation step replaces one from decompression.
                Exception error = null;
                var decompresser = new Decompresser(dataSetFileName);
                DialogResult result;
                using (var progress = new ProgressForm(decompresser))
                {
                    result = progress.ShowDialog();
                    if (progress.Error != null)
                    {
                        error = progress.Error;
                    }
                }

                // The creation step runs only if decompression returned OK. Otherwise result keeps
                // the decompression outcome, which is checked below.
                if (result == DialogResult.OK)
                {
                    var data = decompresser.DataSet;
                    // The names are copied with ToList first because removing entries from
                    // data.Tables while enumerating it directly would invalidate the enumeration.
                    // Every table whose name starts with "InitialState" is dropped before
                    // creation.
                    data.Tables
                        .Cast<DataTable>()
                        .Select(table => table.TableName)
                        .ToList()
                        .Where(tableName => tableName.StartsWith("InitialState"))
                        .ForEach(tableName => data.Tables.Remove(tableName));
                    if (data.Tables.Contains("GIS_Polygon_New"))
                    {
                        fillDbGeometryColumn(data.Tables["GIS_Polygon_New"]);
                    }
                    using (var progress = new ProgressForm(new DatabaseCreator(dbConfigurationPanel1.SelectedDb, dbStructureScript, data)))
                    {
                        result = progress.ShowDialog();
                        if (progress.Error != null)
                        {
                            error = progress.Error;
                        }
                    }
                }

                // Cancel from either progress form ends up here, because result holds the outcome
                // of the last form shown.
                if (result == DialogResult.Cancel)
                {
                    MessageBox.Show(this, Resource1.CreateForestDatabaseControl_msgOperationAbortedByUser,
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                if (result == DialogResult.Abort)
                {
                    if (error != null)
                    {
                        using (var errorDialog = new ErrorDialog(error, true))
                        {
                            errorDialog.ShowDialog();
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, Resource1.CreateForestDatabaseControl_msgCouldNotCreateDb_UnknownError,
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
                // Any result other than Cancel or Abort is treated as success.
                MessageBox.Show(this, Resource1.CreateForestDatabaseControl_msgDbCreated, Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return true;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// For each row, the SRID comes from the existing Shape geometry. The shape is then rebuilt
        /// from the well-known text in ShapeString using that SRID, so the coordinates come from
        /// the text and the SRID from the old value. Each row must have a SqlGeometry in Shape and
        /// a string in ShapeString, or the casts throw. The helper column is removed afterwards so
        /// it is not passed to DatabaseCreator.
        /// </summary>
        private void fillDbGeometryColumn(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                var srid = (int)((SqlGeometry)row["Shape"]).STSrid;
                SqlGeometry geom = SqlGeometry.STGeomFromText(new SqlChars(new SqlString((string)row["ShapeString"])), srid);
                row["Shape"] = geom;
            }
            table.Columns.Remove("ShapeString");
        }

        /// <summary>
        /// Enables the OK button when the selected database is valid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toggleOkButton(object sender, EventArgs e)
        {
            // Checks InvokeRequired so that, when the panel raises the event from another thread,
            // the button is updated on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { btnOk.Enabled = dbConfigurationPanel1.DatabaseIsValid; }));
                return;
            }
            btnOk.Enabled = dbConfigurationPanel1.DatabaseIsValid;
        }

        /// <summary>
        /// Reports the progress of the database validation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onProgressChanged(object sender, int e)
        {
            // Uses the same marshalling as toggleOkButton, since validation progress may be
            // reported from a background thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { updateProgressBar(e); }));
                return;
            }
            updateProgressBar(e);
        }

        /// <summary>
        /// Updates the displayed progress by showing the statusbar when necesary and
        /// update the progressbar with correct value.
        /// </summary>
        /// <param name="value"></param>
        private void updateProgressBar(int value)
        {
            // The strip is shown only while the value is strictly between Minimum and Maximum.
            // With a range of 0 to 100, a value of 0 or 100 hides it and 50 shows it, so it
            // disappears both before validation starts and once it completes.
            _progressBar.Value = value;
            //Hide progress-bar when not in use
            _statusStrip.Visible = _progressBar.Value != _progressBar.Maximum
                && _progressBar.Value != _progressBar.Minimum;
        }

        /// <summary>
        /// Event handler for cancel buttons click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // btnCancel also has DialogResult.Cancel set in InitializeComponent, so the form would
            // close even without this explicit Close.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resource1.SelectDbDialog_helpPage);
        }

        #endregion Private EventHandlers

        #region Private Helper Methods

        /// <summary>
        /// Scripts are expected in a "ForestDB" subfolder of the application's startup folder. An
        /// InvalidOperationException while building the path is turned into a
        /// HeurekaConfigurationErrorException with a message for the user.
        /// </summary>
        private string getScriptFolder()
        {
            try
            {
                return Path.Combine(Application.StartupPath, "ForestDB");
            }
            catch (InvalidOperationException)
            {
                throw new HeurekaConfigurationErrorException("Information on path to scriptfiles not found. Database cannot be created from this application.");
            }
        }

        #endregion Private Helper Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer's component container when called with disposing set to true, then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, loads their layout from the form's resources and wires the OK,
        /// Cancel and Load handlers. Layout is suspended while controls are added and resumed at
        /// the end.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Generated code")]
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDbDialog));
            btnOk = new Button();
            btnCancel = new Button();
            dbConfigurationPanel1 = new DbConfigurationPanel();
            panel1 = new Panel();
            _statusStrip = new StatusStrip();
            _progressBar = new ToolStripProgressBar();
            panel1.SuspendLayout();
            _statusStrip.SuspendLayout();
            SuspendLayout();
            //
            // btnOk
            //
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            btnOk.Click += btnOk_Click;
            //
            // btnCancel
            //
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.Click += btnCancel_Click;
            //
            // dbConfigurationPanel1
            //
            resources.ApplyResources(dbConfigurationPanel1, "dbConfigurationPanel1");
            dbConfigurationPanel1.Name = "dbConfigurationPanel1";
            //
            // panel1
            //
            panel1.Controls.Add(_statusStrip);
            panel1.Controls.Add(btnOk);
            panel1.Controls.Add(btnCancel);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            //
            // _statusStrip
            //
            resources.ApplyResources(_statusStrip, "_statusStrip");
            _statusStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            _statusStrip.Items.AddRange(new ToolStripItem[] { _progressBar });
            _statusStrip.Name = "_statusStrip";
            _statusStrip.RenderMode = ToolStripRenderMode.Professional;
            _statusStrip.SizingGrip = false;
            //
            // _progressBar
            //
            _progressBar.Margin = new Padding(3);
            _progressBar.Name = "_progressBar";
            resources.ApplyResources(_progressBar, "_progressBar");
            //
            // SelectDbDialog
            //
            AcceptButton = btnOk;
            resources.ApplyResources(this, "$this");
            CancelButton = btnCancel;
            Controls.Add(panel1);
            Controls.Add(dbConfigurationPanel1);
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectDbDialog";
            Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
            Load += DBConfigurationForm_Load;
            panel1.ResumeLayout(false);
            _statusStrip.ResumeLayout(false);
            _statusStrip.PerformLayout();
            ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code
    }
}
