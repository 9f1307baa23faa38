/*
 * Hosts the fields for a new project: a name, a folder and, when the forest and result services
 * opt in, a forest and a result database. Load lays out the controls and fills in a generated
 * name, the recent folders and a short database list. The first time a database drop-down opens,
 * that list is replaced with all recent databases, which are loaded off the UI thread. The host
 * calls ValidateInput, which shows a message and returns false at the first bad field. It then
 * calls CreateProject, which builds the project at Filename, creates a local forest database with
 * an optional data import, and attaches the chosen databases.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public partial class NewProjectControl : UserControl
    {
        private Project _project;
        /// <summary>
        /// _showTarget and _showSource are set once in Load and read by ValidateInput and
        /// CreateProject, so both methods rely on Load having run.
        /// </summary>
        private bool _showTarget;
        private bool _showSource;

        /// <summary>
        /// Upper limit on the project name length, applied while typing and again in Filename.
        /// </summary>
        private const int MaxProjectNameLength = 60;
        /// <summary>
        /// When set, the control is in save-as mode: the title changes and both database fields
        /// stay hidden.
        /// </summary>
        private Project _existingProject;
        /// <summary>
        /// Each flag makes the full recent-database load happen only on the first opening of its
        /// drop-down.
        /// </summary>
        private bool _recentForestDbsLoaded;
        private bool _recentTargetDbsLoaded;

        public NewProjectControl()
        {
            InitializeComponent();
        }

        public Project ExistingProject
        {
            get { return _existingProject; }
            set { _existingProject = value; }
        }

        /// <summary>
        /// Returns a new instance on every read, so callers may change its DbType without affecting
        /// other entries. An empty connection string with IsDatabaseCreated false marks the entry
        /// that CreateProject turns into a new SQLite file inside the project folder.
        /// </summary>
        private static DBInfo DefaultSqlDbInfo
        {
            get
            {
                return new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite, string.Empty)
                           {IsDatabaseCreated = false};
            }
        }

        private void NewProjectControl_Load(object sender, EventArgs e)
        {
            SuspendLayout();

            // Right-aligns each browse button 5 pixels from the control's edge, then stretches its
            // combo box to stop 5 pixels before the button. With Width 400, a 30-pixel button and
            // a combo at X 100, the button moves to X 365 and the combo gets 400 - 100 - 35 - 5 =
            // 260 pixels, ending at 360.
            Point pt1 = new Point(Width - browseLocationButton.Width - 5, browseLocationButton.Location.Y);
            Point pt2 = new Point(Width - browseForestDbButton.Width - 5, browseForestDbButton.Location.Y);
            Point pt3 = new Point(Width - browseResultDbButton.Width - 5, browseResultDbButton.Location.Y);
            browseLocationButton.Location = pt1;
            browseForestDbButton.Location = pt2;
            browseResultDbButton.Location = pt3;

            locationComboBox.Width = Width - locationComboBox.Location.X - (Width - browseLocationButton.Location.X) - 5;
            forestDbComboBox.Width = Width - forestDbComboBox.Location.X - (Width - browseForestDbButton.Location.X) - 5;
            resultDbComboBox.Width = Width - resultDbComboBox.Location.X - (Width - browseResultDbButton.Location.X) - 5;
            nameTextBox.Width = locationComboBox.Width;

            ResumeLayout();

            // The first recent directory seeds both the generated name and the default location.
            string[] recentDirs = ProjectFileManager.GetRecentDirectories();
            nameTextBox.Text = ProjectFileManager.GenerateProjectName(recentDirs[0], "Project");
            foreach (string recentDir in recentDirs)
            {
                locationComboBox.Items.Add(recentDir);
            }

            locationComboBox.Text = recentDirs[0];
            toolTip1.SetToolTip(locationComboBox, locationComboBox.Text);

            if (_existingProject != null)
            {
                Text = "Save project as";
            }

            // The service lookups below are skipped in the designer, where only the layout and
            // directory filling above run.
            if (DesignMode)
            {
                return;
            }

            // The forest field is shown only for a brand-new project, and only when the forest
            // service asks to be included.
            _showSource = _existingProject == null && Service<IForestService>.Get().IncludeInNewProjects;
            if (_showSource)
            {
                DBInfo defaultDbInfo = DefaultSqlDbInfo;
                defaultDbInfo.DbType = DatabaseType.ForestDb;

                // Until the drop-down is opened, the list holds only the new-local-database entry
                // and, if there is one, the most recent forest database, with the default entry
                // selected.
                forestDbComboBox.Items.Add(defaultDbInfo);
                DBInfo firstRecentForestDb = ProjectFileManager.GetFirstRecentForestDatabase();
                if (firstRecentForestDb != null)
                {
                    forestDbComboBox.Items.Add(firstRecentForestDb);
                }
                if (forestDbComboBox.Items.Count > 0)
                {
                    forestDbComboBox.SelectedIndex = 0;
                }
            }
            // A hidden field keeps an empty combo box, so CreateProject finds no selection for it.
            forestDbComboBox.Visible = _showSource;
            forestLabel.Visible = _showSource;
            browseForestDbButton.Visible = _showSource;

            // Same rule as the forest field, driven by the result service.
            _showTarget = _existingProject == null && Service<IResultService>.Get().IncludeInNewProjects;
            if (_showTarget)
            {
                DBInfo defaultDbInfo = DefaultSqlDbInfo;
                defaultDbInfo.DbType = DatabaseType.ResultDb;

                resultDbComboBox.Items.Add(defaultDbInfo);
                DBInfo firstRecentTargetDb = ProjectFileManager.GetFirstRecentTargetDatabase();
                if (firstRecentTargetDb != null)
                {
                    resultDbComboBox.Items.Add(firstRecentTargetDb);
                }
                if (resultDbComboBox.Items.Count > 0)
                {
                    resultDbComboBox.SelectedIndex = 0;
                }
            }
            resultDbComboBox.Visible = _showTarget;
            resultLabel.Visible = _showTarget;
            browseResultDbButton.Visible = _showTarget;
        }
        /// <summary>
        /// Runs once per control. It clears the list and rebuilds it as a fresh default entry
        /// followed by every recent forest database, so the entry picked during Load is replaced
        /// and the selection returns to the default. The recent list is read on a thread-pool
        /// thread, and the items are added after the await.
        /// </summary>
        private async Task loadRecentForestDbsIntoCombo()
        {
            if (!_recentForestDbsLoaded)
            {
                // Set before the load starts, so opening the drop-down again while it runs does
                // not start a second load. If the load throws, the flag is cleared again and the
                // next drop-down tries again.
                _recentForestDbsLoaded = true;
                forestDbComboBox.Items.Clear();
                DBInfo defaultDbInfo = DefaultSqlDbInfo;
                defaultDbInfo.DbType = DatabaseType.ForestDb;
                List<DBInfo> _loadedItems = new List<DBInfo>()
                {
                    defaultDbInfo
                };
                try
                {
                    await Task.Run(() =>
                    {
                        _loadedItems.AddRange(ProjectFileManager.GetRecentForestDatabases());
                        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    });
                }
                catch
                {
                    _recentForestDbsLoaded = false;
                    throw;
                }
                foreach (DBInfo item in _loadedItems)
                {
                    forestDbComboBox.Items.Add(item);
                }

                if (forestDbComboBox.Items.Count > 0)
                {
                    forestDbComboBox.SelectedIndex = 0;
                }
                //force the dropdown to refresh
                forestDbComboBox.DroppedDown = false;
                // The drop-down was already open when its items changed; closing it and reopening
                // after a short pause shows the rebuilt list.
                await Task.Delay(100);
                forestDbComboBox.DroppedDown = true;
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

        }

        /// <summary>
        /// Same steps as the forest loader, applied to the result list and the recent target
        /// databases.
        /// </summary>
        private async Task loadRecentTargetDbsIntoCombo()
        {

            if (!_recentTargetDbsLoaded)
            {
                _recentTargetDbsLoaded = true;
                resultDbComboBox.Items.Clear();
                List<DBInfo> _loadedItems = new List<DBInfo>()
                {
                    DefaultSqlDbInfo
                };
                try
                {
                    await Task.Run(() =>
                    {
                        _loadedItems.AddRange(ProjectFileManager.GetRecentTargetDatabases());
                        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    });
                }
                catch
                {
                    _recentTargetDbsLoaded = false;
                    throw;
                }

                foreach (DBInfo item in _loadedItems)
                {
                    resultDbComboBox.Items.Add(item);
                }
                if (resultDbComboBox.Items.Count > 0)
                {
                    resultDbComboBox.SelectedIndex = 0;
                }
                //force the dropdown to refresh
                resultDbComboBox.DroppedDown = false;
                await Task.Delay(100);
                resultDbComboBox.DroppedDown = true;
                Cursor.Current = System.Windows.Forms.Cursors.Default;

            }
        }


        private void locationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // If a folder named after the current project already exists in the chosen location, a
            // new name is generated for that location so the default does not point at an existing
            // folder.
            if (Directory.Exists(Path.Combine(locationComboBox.Text, nameTextBox.Text)))
            {
                nameTextBox.Text = ProjectFileManager.GenerateProjectName(locationComboBox.Text, "Project");
            }
            toolTip1.SetToolTip(locationComboBox, locationComboBox.Text);
        }

        private void browseForestDbButton_Click(object sender, EventArgs e)
        {
            SelectDbDialog dialog = new SelectDbDialog();
            dialog.Write = true;
            // The forest dialog passes false as the first required-tables argument, while the
            // result dialog passes true. The current selection, if any, preloads the dialog's
            // provider and connection string.
            dialog.SetRequiredTables(false, ForestManager.RequiredTables);
            dialog.DatabaseType = DatabaseType.ForestDb;

            DBInfo selectedItem = forestDbComboBox.SelectedItem as DBInfo;
            if (selectedItem != null)
            {
                dialog.ConnectionProvider = selectedItem.Provider;
                dialog.ConnectionString = selectedItem.ConnectionString;
            }

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                DBInfo newDbInfo = dialog.DbInfo;
                // Contains compares entries with DBInfo's equality, so a database already in the
                // list is selected again rather than added twice.
                if (!forestDbComboBox.Items.Contains(newDbInfo))
                {
                    forestDbComboBox.Items.Add(newDbInfo);
                }
                forestDbComboBox.SelectedItem = newDbInfo;
            }
            dialog.Dispose();
        }

        private void browseResultDbButton_Click(object sender, EventArgs e)
        {
            SelectDbDialog dialog = new SelectDbDialog();
            dialog.Write = true;
            dialog.SetRequiredTables(true, SimulationManager.RequiredTables);
            dialog.DatabaseType = DatabaseType.ResultDb;

            DBInfo selectedItem = resultDbComboBox.SelectedItem as DBInfo;
            if (selectedItem != null)
            {
                dialog.ConnectionProvider = selectedItem.Provider;
                dialog.ConnectionString = selectedItem.ConnectionString;
            }

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                DBInfo newDbInfo = dialog.DbInfo;
                if (!resultDbComboBox.Items.Contains(newDbInfo))
                {
                    resultDbComboBox.Items.Add(newDbInfo);
                }
                resultDbComboBox.SelectedItem = newDbInfo;
            }
            dialog.Dispose();
        }

        private void browseLocationButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            // Browsing starts at the current location text; if the dialog is cancelled, the
            // location is left unchanged.
            dialog.SelectedPath = locationComboBox.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                locationComboBox.Text = dialog.SelectedPath;
            }
        }

        private void forestDbComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(forestDbComboBox, forestDbComboBox.Text);
        }

        private void resultDbComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(resultDbComboBox, resultDbComboBox.Text);
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Assigning Text moves the caret, so its position is saved and put back. For example,
            // typing a 61st character truncates the name back to 60 characters, and the saved
            // caret position is then restored.
            int selectionStart = nameTextBox.SelectionStart;

            nameTextBox.Text = nameTextBox.Text.Truncate(MaxProjectNameLength);

            nameTextBox.SelectionStart = selectionStart;
        }
        /// <summary>
        /// An async void handler; after the first opening, the awaited loader returns at once.
        /// </summary>
        private async void forestDbComboBox_DropDown(object sender, EventArgs e)
        {
            await loadRecentForestDbsIntoCombo();
        }


        private async void resultDbComboBox_DropDown(object sender, EventArgs e)
        {
            await loadRecentTargetDbsIntoCombo();
        }

        /// <summary>
        /// The checks run in this order and stop at the first failure after showing its message:
        /// the name as a file name, the location as a path, the combined project file path, no
        /// other project in the target folder, and then a selected database for each field that is
        /// shown. Hidden database fields are never required.
        /// </summary>
        public bool ValidateInput()
        {
            string reason;
            if (!ProjectFileManager.ValidateProjectNameAsFileName(nameTextBox.Text, out reason))
            {
                MessageBox.Show(this, string.Format("Projectname is not valid.\r\nReason: {0}\r\n\r\nProject name is used for building a file path and must therefore follow the criterias of a valid filename", reason),
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (!PathValidator.IsPathValid(locationComboBox.Text, out reason))
            {
                MessageBox.Show(this, reason, Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return false;
            }
            // The combined path is checked on its own, because a valid name and a valid folder can
            // still form an invalid file path.
            string fullPath = ProjectFileManager.BuildProjectFilename(locationComboBox.Text, nameTextBox.Text);
            if (!PathValidator.IsFilepathValid(fullPath, out reason))
            {
                MessageBox.Show(this, reason, Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return false;
            }
            if (!ProjectFileManager.ValidateProjectLocation(fullPath))
            {
                MessageBox.Show(this, "The project cannot be created since another project already exists in the folder " + new FileInfo(fullPath).DirectoryName,
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (_showSource && forestDbComboBox.SelectedIndex == -1)
            {
                MessageBox.Show(this, "Forest database has to be selected", Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return false;
            }

            if (_showTarget && resultDbComboBox.SelectedIndex == -1)
            {
                MessageBox.Show(this, "Result database has to be selected", Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Truncates again, so the path never uses more than MaxProjectNameLength characters of the
        /// name.
        /// </summary>
        public string Filename { get { return ProjectFileManager.BuildProjectFilename(locationComboBox.Text, nameTextBox.Text.Truncate(MaxProjectNameLength)); } }

        /// <summary>
        /// Does no validation of its own; it builds the new project at Filename and keeps it in
        /// _project.
        /// </summary>
        public Project CreateProject()
        {
            IProjectService projectService = Service<IProjectService>.Get();
            _project = (Project)projectService.NewProject(Filename);

            DBInfo selectedForestDb = forestDbComboBox.SelectedItem as DBInfo;
            // Only a SQLite entry that is not yet created gets a new file; any other entry is
            // attached as selected.
            if (selectedForestDb != null && selectedForestDb.Provider == DbProvider.SQLite && !selectedForestDb.IsDatabaseCreated)
            {
                // The file goes into a Databases subfolder of the project directory and is named
                // after the enum member with a db extension. CreateDirectory does nothing if the
                // folder already exists.
                string filepath = Path.Combine(_project.Directory, "Databases",
                                                           Path.ChangeExtension(DatabaseType.ForestDb.ToString(), "db"));
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));

                using (ForestDbContext dbContext = ForestDbContextFactory.CreateSqliteContext(filepath))
                {
                    dbContext.CreateDatabase();
                    selectedForestDb.ConnectionString = DbConnectionStringBuilder.Sqlite(filepath);
                    // The import runs before the entry is marked as created. If it returns false,
                    // an ApplicationException leaves IsDatabaseCreated false, and no project is
                    // returned.
                    if (!importForestDbData(selectedForestDb).Result)
                    {
                        throw new ApplicationException();
                    }
                    selectedForestDb.IsDatabaseCreated = true;
                }
            }
            DBInfo selectedTargetDb = resultDbComboBox.SelectedItem as DBInfo;
            if (selectedTargetDb != null && selectedTargetDb.Provider == DbProvider.SQLite && !selectedTargetDb.IsDatabaseCreated)
            {
                // For the result database, only the folder and the connection string are prepared;
                // no schema is created here, and IsDatabaseCreated stays false.
                string filepath = Path.Combine(_project.Directory, "Databases", Path.ChangeExtension(DatabaseType.ResultDb.ToString(), "db"));
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                selectedTargetDb.ConnectionString = DbConnectionStringBuilder.Sqlite(filepath);
            }

            // Databases are attached only for the fields that were shown, so in save-as mode the
            // project keeps whatever NewProject gave it.
            if (_showSource)
            {
                _project.GetItem<AnalysisArea>().ForestDb = (DBInfo)forestDbComboBox.SelectedItem;
            }
            if (_showTarget)
            {
                _project.GetItem<ResultConfiguration>().TargetDb = (DBInfo)resultDbComboBox.SelectedItem;
            }
            return _project;
        }


        private async Task<bool> importForestDbData(DBInfo forestDb)
        {
            // Any dialog result other than Yes returns false before anything is imported;
            // otherwise the dialog's IncludeDemoData choice is passed to the importer.
            CreateForestDBTinyDialog dlg = new CreateForestDBTinyDialog();
            var importResult = dlg.ShowDialog();
            if (importResult != DialogResult.Yes)
            {
                return false;
            }
            bool includeDemoData = dlg.IncludeDemoData;

            try
            {
                // The finally block restores the cursor even if the import throws; on a normal
                // return, the import result's IsSuccess is returned.
                Cursor = Cursors.WaitCursor;
                var result = await DatabaseDataImporter.ImportData(forestDb, includeDemoData);

                return result.IsSuccess;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
