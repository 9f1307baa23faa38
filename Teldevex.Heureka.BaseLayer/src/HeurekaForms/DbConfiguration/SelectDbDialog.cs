/*
 * Hosts one configuration panel per database provider, each on its own tab, and forwards the
 * dialog's public properties to the panel on the selected tab. Changing tabs moves the status and
 * progress subscriptions to the new panel and refreshes the OK button. OK rechecks the connection,
 * and when a forest database is expected and the database is missing, offers to create it,
 * optionally with demo data, before closing. Status and progress events may arrive off the UI
 * thread, so they are marshalled back before any control is touched.
 */
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Utilities;
using Microsoft.Data.Sqlite;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    public class SelectDbDialog : HeurekaForm
    {
        /// <summary>
        /// Set only through the ConnectionString setter and used once, on Load, to seed the panel;
        /// the getter reads the panel instead, so a value set here is not read back until Load has
        /// applied it.
        /// </summary>
        private string _connectionString;
        private DatabaseType _databaseType;
        /// <summary>
        /// The panel on the selected tab; every forwarding member dereferences it, so it must be
        /// assigned before any of them run.
        /// </summary>
        private DbConfigurationPanel _dbConfigurationPanel;
        private Button btnOk;
        private Button btnCancel;
        private SqlServerConfigurationPanel _sqlServerConfigurationPanel;
        private PostgresConfigurationPanel _postgresConfigurationPanel;
        private SqliteConfigurationPanel _sqliteConfigurationPanel;
        private Panel panel1;
        private System.ComponentModel.Container components;
        private StatusStrip _statusStrip;
        private ToolStripProgressBar _progressBar;
        private TabControl _providerTabControl;
        private TabPage _sqlServerTabPage;
        private TabPage _postgresTabPage;
        private TabPage _sqliteTabPage;

        /// <summary>
        /// Order matters: InitializeComponent selects index 0 (the SQLite tab), the panel is then
        /// found, and only after that can Write and the event subscriptions dereference it.
        /// </summary>
        public SelectDbDialog()
        {
            InitializeComponent();

            getSelectedConfigurationPanel();
            subscribeEvents();

            _databaseType = DatabaseType.Unknown;
            // Puts the initial panel in ReadOnly mode; other panels keep their own mode, since
            // Write is stored per panel.
            Write = false;

            _providerTabControl.SelectedIndexChanged += onTabChanged;

            this.HelpButtonClicked += helpButton_Click;

        }

        private void getSelectedConfigurationPanel()
        {
            if (_providerTabControl.SelectedTab == null)
            {
                return;
            }

            // Each tab holds one DbConfigurationPanel; the dialog's expected database type is
            // pushed to it so every tab validates against the same type.
            _dbConfigurationPanel = _providerTabControl.SelectedTab.Controls.OfType<DbConfigurationPanel>().First()!;
            _dbConfigurationPanel.DatabaseType = _databaseType;
        }

        private void onTabChanged(object sender, EventArgs e)
        {
            // Detach from the old panel first, otherwise its events would keep toggling OK and
            // repeated tab changes would stack handlers.
            unsubscribeEvents();
            getSelectedConfigurationPanel();
            _dbConfigurationPanel.UpdatePanel();
            toggleOkButton(sender, e);
            subscribeEvents();
        }

        private void subscribeEvents()
        {
            _dbConfigurationPanel.DatabaseStatusChanged += toggleOkButton;
            _dbConfigurationPanel.ValidationProgressChanged += onProgressChanged;
        }

        private void unsubscribeEvents()
        {
            _dbConfigurationPanel.DatabaseStatusChanged -= toggleOkButton;
            _dbConfigurationPanel.ValidationProgressChanged -= onProgressChanged;
        }

        public bool Write
        {
            get => _dbConfigurationPanel.DbConfigurationMode == DbConfigurationMode.Write;
            set => _dbConfigurationPanel.DbConfigurationMode = value ? DbConfigurationMode.Write : DbConfigurationMode.Read;
        }
        /// <summary>
        /// Setting it selects the first tab whose panel reports the given provider; if none
        /// matches, nothing changes.
        /// </summary>
        public DbProvider ConnectionProvider
        {
            get { return _dbConfigurationPanel.ConnectionProvider; }
            set
            {
                for (int i = 0; i < _providerTabControl.TabPages.Count; i++)
                {
                    var panel = _providerTabControl.TabPages[i].Controls.OfType<DbConfigurationPanel>().First();
                    if (panel != null && panel.ConnectionProvider == value)
                    {
                        _providerTabControl.SelectTab(i);
                        // Called explicitly because SelectTab raises SelectedIndexChanged only
                        // when the index changes; a double call is harmless since each call
                        // unsubscribes before subscribing again.
                        onTabChanged(this, EventArgs.Empty);
                        return;
                    }
                }
            }
        }
        public string ConnectionString
        {
            get => _dbConfigurationPanel.ConnectionString;
            set => _connectionString = value;
        }

        public DBInfo DbInfo => _dbConfigurationPanel.SelectedDb;

        /// <summary>
        /// Kept on the dialog as well as the panel so getSelectedConfigurationPanel can reapply it
        /// after a tab change.
        /// </summary>
        public DatabaseType DatabaseType
        {
            get => _databaseType;
            set
            {
                _databaseType = value;
                _dbConfigurationPanel.DatabaseType = value;
            }
        }

        public void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            _dbConfigurationPanel.SetRequiredTables(canBeEmpty, requiredTables);
        }

        /// <summary>
        /// Runs when the form loads, after the caller has set ConnectionString and DatabaseType, so
        /// the panel receives both together.
        /// </summary>
        private void DBConfigurationForm_Load(object sender, EventArgs e)
        {
            _dbConfigurationPanel.SetConnection(_connectionString, _databaseType);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!_dbConfigurationPanel.ConnectionIsValid())
            {
                var errorMessage = _dbConfigurationPanel.LastDbValidationError;
                MessageBox.Show(this, string.Format(Resource1.SelectDbDialog_msg_InvalidConnection, Environment.NewLine, errorMessage), Resource1.SelectDbDialog_dlgTitle_InvalidConnection, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // DialogResult None keeps the dialog open even though OK is the AcceptButton.
                DialogResult = DialogResult.None;
                return;
            }

            // Chosen by the expected DatabaseType, not by the selected tab. A SQLite panel with
            // PlaceDbInProjectFolder set skips the existence check.
            if (_databaseType == DatabaseType.ForestDb)
            {
                var sqliteDialog = _dbConfigurationPanel as SqliteConfigurationPanel;

                if (sqliteDialog == null || !(sqliteDialog.PlaceDbInProjectFolder))
                {
                    if (!checkDBExists())
                    {
                        if (checkPermissionToCreateDB())
                        {
                            // If the user declines or creation fails, returning without setting
                            // DialogResult leaves the dialog open.
                            if (!openCreateDatabaseDialog())
                                return;
                        }
                        else
                        {
                            MessageBox.Show(this, Resource1.SelectDbDialog_msgDbDoesNotExists, Resource1.SelectDbDialog_dlgTitle_OpenDbFailed, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            DialogResult = DialogResult.None;
                            return;
                        }
                    }
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private bool checkDBExists()
        {
            return _dbConfigurationPanel.DbExists();
        }

        private bool checkPermissionToCreateDB()
        {
            return _dbConfigurationPanel.CanCreateDb();
        }

        /// <summary>
        /// Returns true only when the user confirmed with Yes and the creation result reports
        /// success.
        /// </summary>
        private bool openCreateDatabaseDialog()
        {
            using var createDialog = new CreateForestDBTinyDialog();
            if (createDialog.ShowDialog() != DialogResult.Yes)
            {
                return false;
            }
            
            try
            {
                Cursor = Cursors.WaitCursor;

                // Task.Run lets the awaits inside createDatabase resume on the thread pool rather
                // than on the UI thread, which is blocked here by .Result. An exception thrown
                // inside reaches this line wrapped in an AggregateException.
                var result = Task.Run(() => createDatabase(createDialog.IncludeDemoData)).Result;
                return result.IsSuccess;
            }
            catch (AggregateException e)
            {
                MessageBox.Show(this, e.InnerException.Message, Resource1.SelectDbDialog_dlgTitle_OpenDbFailed, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Creates the schema through a fresh context, then imports data for the same DBInfo and
        /// returns the importer's result unchanged.
        /// </summary>
        private async Task<Result<ForestDbContext, Exception>> createDatabase(bool includeDemoData)
        {
            ForestDbContext? db = null;
            try
            {
                db = _dbConfigurationPanel.SelectedDb.CreateForestContext();

                await db.CreateDatabaseAsync();
                return await DatabaseDataImporter.ImportData(_dbConfigurationPanel.SelectedDb, includeDemoData);
            }
            finally
            {
                // The context is disposed even when schema creation or the import throws.
                if (db != null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Validity events may be raised from a worker thread; BeginInvoke posts the update to the
        /// UI thread without waiting for it.
        /// </summary>
        private void toggleOkButton(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    btnOk.Enabled = _dbConfigurationPanel.DatabaseIsValid;
                }));
            }
            else
            {
                btnOk.Enabled = _dbConfigurationPanel.DatabaseIsValid;
            }
        }

        private void onProgressChanged(object sender, int e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    updateProgressBar(e);
                }));
            }
            else
            {
                updateProgressBar(e);
            }
        }

        /// <summary>
        /// The value must lie between Minimum and Maximum. The strip is visible only strictly
        /// between the two: with a range of 0 to 100, 0 and 100 hide it and 40 shows it.
        /// </summary>
        private void updateProgressBar(int value)
        {
            _progressBar.Value = value;
            _statusStrip.Visible = _progressBar.Value != _progressBar.Maximum && _progressBar.Value != _progressBar.Minimum;
            _progressBar.Visible = _statusStrip.Visible;
        }

        /// <summary>
        /// Also set through btnCancel.DialogResult and CancelButton, so Escape closes the dialog
        /// the same way.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void helpButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resource1.SelectDbDialog_helpPage);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so only the base disposal does any work
            // here.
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
        /// The SQLite tab is added first, making it index 0 and the panel the constructor picks up
        /// at start.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDbDialog));
            btnOk = new Button();
            btnCancel = new Button();
            _sqlServerConfigurationPanel = new SqlServerConfigurationPanel();
            _postgresConfigurationPanel = new PostgresConfigurationPanel();
            _sqliteConfigurationPanel = new SqliteConfigurationPanel();
            panel1 = new Panel();
            _statusStrip = new StatusStrip();
            _progressBar = new ToolStripProgressBar();
            _providerTabControl = new TabControl();
            _sqlServerTabPage = new TabPage();
            _postgresTabPage = new TabPage();
            _sqliteTabPage = new TabPage();
            panel1.SuspendLayout();
            _statusStrip.SuspendLayout();
            _providerTabControl.SuspendLayout();
            _sqlServerTabPage.SuspendLayout();
            _postgresTabPage.SuspendLayout();
            _sqliteTabPage.SuspendLayout();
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
            // _sqlServerConfigurationPanel
            // 
            _sqlServerConfigurationPanel.DatabaseType = DatabaseType.Unknown;
            resources.ApplyResources(_sqlServerConfigurationPanel, "_sqlServerConfigurationPanel");
            _sqlServerConfigurationPanel.Name = "_sqlServerConfigurationPanel";
            // 
            // _postgresConfigurationPanel
            // 
            _postgresConfigurationPanel.DatabaseType = DatabaseType.Unknown;
            resources.ApplyResources(_postgresConfigurationPanel, "_postgresConfigurationPanel");
            _postgresConfigurationPanel.Name = "_postgresConfigurationPanel";
            // 
            // _sqliteConfigurationPanel
            // 
            _sqliteConfigurationPanel.DatabaseType = DatabaseType.Unknown;
            resources.ApplyResources(_sqliteConfigurationPanel, "_sqliteConfigurationPanel");
            _sqliteConfigurationPanel.Name = "_sqliteConfigurationPanel";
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
            _statusStrip.ImageScalingSize = new Size(24, 24);
            _statusStrip.Items.AddRange(new ToolStripItem[] { _progressBar });
            _statusStrip.Name = "_statusStrip";
            _statusStrip.RenderMode = ToolStripRenderMode.System;
            _statusStrip.SizingGrip = false;
            // 
            // _progressBar
            // 
            _progressBar.Margin = new Padding(3);
            _progressBar.Name = "_progressBar";
            resources.ApplyResources(_progressBar, "_progressBar");
            // 
            // _providerTabControl
            // 
            _providerTabControl.Controls.Add(_sqliteTabPage);
            _providerTabControl.Controls.Add(_sqlServerTabPage);
            _providerTabControl.Controls.Add(_postgresTabPage);
            resources.ApplyResources(_providerTabControl, "_providerTabControl");
            _providerTabControl.Name = "_providerTabControl";
            _providerTabControl.SelectedIndex = 0;
            // 
            // _sqlServerTabPage
            // 
            _sqlServerTabPage.Controls.Add(_sqlServerConfigurationPanel);
            resources.ApplyResources(_sqlServerTabPage, "_sqlServerTabPage");
            _sqlServerTabPage.Name = "_sqlServerTabPage";
            _sqlServerTabPage.UseVisualStyleBackColor = true;
            // 
            // _postgresTabPage
            // 
            _postgresTabPage.Controls.Add(_postgresConfigurationPanel);
            resources.ApplyResources(_postgresTabPage, "_postgresTabPage");
            _postgresTabPage.Name = "_postgresTabPage";
            _postgresTabPage.UseVisualStyleBackColor = true;
            // 
            // _sqliteTabPage
            // 
            _sqliteTabPage.Controls.Add(_sqliteConfigurationPanel);
            resources.ApplyResources(_sqliteTabPage, "_sqliteTabPage");
            _sqliteTabPage.Name = "_sqliteTabPage";
            _sqliteTabPage.UseVisualStyleBackColor = true;
            // 
            // SelectDbDialog
            // 
            AcceptButton = btnOk;
            resources.ApplyResources(this, "$this");
            CancelButton = btnCancel;
            Controls.Add(_providerTabControl);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectDbDialog";
            Style = VisualStyle.IDE2005;
            Load += DBConfigurationForm_Load;
            panel1.ResumeLayout(false);
            _statusStrip.ResumeLayout(false);
            _statusStrip.PerformLayout();
            _providerTabControl.ResumeLayout(false);
            _sqlServerTabPage.ResumeLayout(false);
            _postgresTabPage.ResumeLayout(false);
            _sqliteTabPage.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
