/*
 * Lets the user choose where a SQLite database file lives: in the project folder, in a new file
 * picked with a save dialog, or in an existing file picked with an open dialog. The combo box is
 * filled from up to ten stored recent paths and writes them back when focus leaves the panel.
 * Every change to the combo text goes through onDbChanged, which copies the name into _dbConfig,
 * resets the status when the name or connection string changed, and starts background validation:
 * name rules first, then a file existence check. Status changes in _dbConfig refresh the status
 * label's tooltip on the UI thread and are forwarded as DatabaseStatusChanged. ConnectionIsValid
 * runs a full modal test through ConnectionTester.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using MultiLang;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    [CLSCompliant(false)]
    public sealed partial class SqliteConfigurationPanel : DbConfigurationPanel
    {
        /// <summary>
        /// Holds the chosen name, validation status, required tables and database type; its status
        /// setter raises an event only when the value actually changes.
        /// </summary>
        private readonly DbConfig _dbConfig = new();

        /// <summary>
        /// Keeps the raw string last passed to SetConnection, before it is parsed into the combo
        /// box.
        /// </summary>
        public string LastSqlConnectionString;
        /// <summary>
        /// Last connection string seen by onDbChanged; a difference from it resets the status to
        /// Unvalidated even when the name is unchanged.
        /// </summary>
        private string _oldConnectionString;
        /// <summary>
        /// True while parseConnectionString writes the combo text, so onDbChanged returns early
        /// instead of validating a half-applied value.
        /// </summary>
        private bool _changingConnectionString;

        /// <summary>
        /// Replaced on every validateConnectionAsync call, which first cancels and disposes the
        /// previous source.
        /// </summary>
        private CancellationTokenSource _cts;
        private StringValidatorPipeline _databaseValidator;

        public override event EventHandler DatabaseStatusChanged;
        public override event EventHandler<int> ValidationProgressChanged;

        #region Construction and initialization

        public SqliteConfigurationPanel()
        {
            // Validators are built first, before the designer creates controls.
            initializeValidators();

            InitializeComponent();

            // Runs before addListeners, so selecting the first recent entry does not call
            // onDbChanged, and _dbConfig.DatabaseName stays empty until the text next changes or
            // UpdatePanel is called.
            initializeDatabaseComboBox();

            addListeners();

            // This forwarding lambda is not part of removeListeners, so outside subscribers still
            // hear status changes while the combo box is being refilled.
            _dbConfig.DatabaseStatusChanged += (sender, e) => DatabaseStatusChanged?.Invoke(sender, e);
            // Typed characters are swallowed, so the text changes only through list selection, the
            // browse dialogs or SetConnection.
            _databaseComboBox.KeyPress += (_, e) => e.Handled = true;

            DbConfigurationMode = DbConfigurationMode.Read;

            // Passing this rather than a RadioButton takes the handler's first branch, disabling
            // the browse button and combo box to match the default checked project-folder option.
            _putDbInProjectFolderButton_CheckedChanged(this, EventArgs.Empty);
        }

        #endregion Construction and initialization

        #region Public interface

        [Description("Mode in which panel should be"),
         Category("Heureka"),
         DefaultValue(DbConfigurationMode.Read)]
        public override DbConfigurationMode DbConfigurationMode { get; set; }

        public override DbProvider ConnectionProvider => DbProvider.SQLite;

        public override DatabaseType DatabaseType
        {
            get => _dbConfig.DatabaseType;
            set => _dbConfig.DatabaseType = value;
        }

        /// <summary>
        /// Project folder gives a DBInfo with an empty connection string that is not yet created;
        /// otherwise a DBInfo is returned only when both the connection string and the name are
        /// non-empty, else null.
        /// </summary>
        public override DBInfo SelectedDb
        {
            get
            {
                if (PlaceDbInProjectFolder)
                {
                    return new DBInfo(DatabaseType, ConnectionProvider, String.Empty)
                    { IsDatabaseCreated = false };
                }

                if (!string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(_dbConfig.DatabaseName))
                {
                    // The first branch has already returned, so IsDatabaseCreated is always true
                    // here.
                    return new DBInfo(DatabaseType, ConnectionProvider, ConnectionString)
                    { IsDatabaseCreated = !PlaceDbInProjectFolder };
                }

                return null;
            }
        }

        public override string ConnectionString
        {
            get
            {
                // The project-folder choice yields a connection string with an empty DataSource,
                // so toggling the radio button changes the string that onDbChanged compares.
                if (_putDbInProjectFolderButton.Checked)
                {
                    return new SqliteConnectionStringBuilder
                    {
                        DataSource = string.Empty,
                    }.ConnectionString;
                }

                return buildConnectionString(_dbConfig.DatabaseName);
            }
        }

        public override string LastDbValidationError { get; protected set; }

        public override bool DatabaseIsValid
        {
            get
            {
                // ValidButNotFound counts as valid because a missing SQLite file can be created.
                bool databaseIsValid = _putDbInProjectFolderButton.Checked ||
                                       _dbConfig.DatabaseStatus is ConnectionStatus.Valid or ConnectionStatus.ValidButNotFound;

                return databaseIsValid;
            }
        }

        public bool PlaceDbInProjectFolder => _putDbInProjectFolderButton.Checked;

        #endregion Public interface

        #region Listeners management

        /// <summary>
        /// Must stay balanced with removeListeners; adding twice would make each combo change call
        /// onDbChanged twice.
        /// </summary>
        private void addListeners()
        {
            _databaseComboBox.SelectedIndexChanged += databaseComboBox_SelectedIndexChanged;
            _databaseComboBox.TextChanged += databaseComboBox_TextChanged;
            _dbConfig.DatabaseStatusChanged += databaseValidation_StatusChanged;
        }

        /// <summary>
        /// Used around programmatic combo changes so they do not re-enter onDbChanged.
        /// </summary>
        private void removeListeners()
        {
            _databaseComboBox.SelectedIndexChanged -= databaseComboBox_SelectedIndexChanged;
            _databaseComboBox.TextChanged -= databaseComboBox_TextChanged;
            _dbConfig.DatabaseStatusChanged -= databaseValidation_StatusChanged;
        }

        #endregion Listeners management

        #region Utilities

        private void initializeValidators()
        {
            // Each message is built lazily from the failing validator, so the length limit of 128
            // appears in its own error text.
            _databaseValidator = new StringValidatorPipeline().AddRange(
            [
                new NotEmptyValidator(_ => Resource1.DBConfigurationPanel_DataBaseNameMissingError),
                new MaxLengthValidator(128, self => $"{Resource1.DBConfigurationPanel_DataBaseNameOverflowError}{self.MaxLength}."),
                new KeyWordValidator(
                    keyWords:
                    [
                        "SELECT",
                        "INSERT",
                        "UPDATE",
                        "DELETE",
                        "CREATE",
                        "DROP",
                        "ALTER",
                        "TABLE",
                        "DATABASE"
                    ],
                    self => String.Format(Resource1.DbConfigurationPanel_NameKeywordError, self.ReservedWord))
            ]);
        }

        /// <summary>
        /// Reads slots 0 to 9 from the store, upper-cases them and skips empty ones; for example
        /// slots "a.db", "A.DB" and "" produce a single entry "A.DB", which is then selected.
        /// </summary>
        private void initializeDatabaseComboBox()
        {
            List<string> recentDatabases = [];

            for (int i = 0; i < 10; i++)
            {
                string databaseStr = GetDatabaseFromStore(i);
                databaseStr = databaseStr.ToUpper();

                if (databaseStr.Length > 0)
                {
                    recentDatabases.Add(databaseStr);
                }
            }

            recentDatabases.ForEach(server => { addToComboBox(_databaseComboBox, server); });

            if (_databaseComboBox.Items.Count > 0)
            {
                _databaseComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread through Task.Run, so updateDatabaseComboBox usually takes
        /// its BeginInvoke path; listeners are detached around the call and reattached even if it
        /// throws.
        /// </summary>
        private async Task updateDatabaseNameComboBoxAsync()
        {
            try
            {
                removeListeners();

                // The recent databases already listed are passed back, so the list keeps them and
                // the current name is selected when it is one of them.
                updateDatabaseComboBox(_databaseComboBox.Items.Cast<string>().ToList(), _dbConfig.DatabaseName);
            }
            finally
            {
                addListeners();
            }
        }

        private void updateDatabaseComboBox(IList<string> databases, string selectedDb)
        {
            // Combo box items may only be touched on the UI thread, so calls from other threads
            // are re-queued there.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => updateDatabaseComboBox(databases, selectedDb)));
                return;
            }

            // BeginUpdate and EndUpdate suppress repainting while the list is rebuilt.
            _databaseComboBox.BeginUpdate();
            _databaseComboBox.Items.Clear();

            databases.ForEach(db => addToComboBox(_databaseComboBox, db));

            // Items.Contains compares strings case-sensitively, unlike addToComboBox, so "C:\A.DB"
            // in the list does not match a selectedDb of "c:\a.db".
            if (_databaseComboBox.Items.Contains(selectedDb))
            {
                _databaseComboBox.SelectedItem = selectedDb;
            }

            _databaseComboBox.EndUpdate();
        }

        private static void adjustComboBoxDropDownWidth(ComboBox comboBox)
        {
            // The combo's own width is appended, so the drop-down is never narrower than the box
            // and Max still has a value when there are no items.
            comboBox.DropDownWidth = comboBox.Items
                .Cast<string>()
                .Select(s => TextRenderer.MeasureText(s, comboBox.Font).Width)
                .Append(comboBox.Width)
                .Max();
        }

        private static void addToComboBox(ComboBox comboBox, string db)
        {
            // Null or blank names and case-insensitive duplicates are ignored; the spelling added
            // first is the one kept.
            if (string.IsNullOrWhiteSpace(db) ||
                comboBox.Items
                    .Cast<string>()
                    .Any(s => s.Equals(db, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            comboBox.Items.Add(db);
        }

        #endregion Utilities

        #region DbConfigurationPanel implementation

        /// <summary>
        /// The connection string is parsed first, so the ConnectionString snapshot taken afterwards
        /// reflects the new name.
        /// </summary>
        public override void SetConnection(string connectionString)
        {
            LastSqlConnectionString = connectionString;
            parseConnectionString(connectionString);
            _oldConnectionString = this.ConnectionString;
        }

        public override void SetConnection(string connectionString, DatabaseType databaseType)
        {
            // The type is set before parsing, so it is already in place when SetConnection
            // triggers onDbChanged.
            _dbConfig.DatabaseType = databaseType;
            SetConnection(connectionString);
        }

        public override void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            _dbConfig.DbCanBeEmpty = canBeEmpty;
            // A params call with no tables passes an empty array, not null; only an explicit null
            // makes ConnectionTester use IsValid without a table list.
            _dbConfig.RequiredTables = requiredTables;
        }

        public override bool ConnectionIsValid()
        {
            // An already valid state, or the project-folder choice, returns at once without
            // showing the progress dialog.
            if (DatabaseIsValid)
            {
                return true;
            }

            // On a name rule failure, isSourceNameValid has already stored the message in
            // LastDbValidationError.
            if (!userInputIsValid())
            {
                return false;
            }

            var connectionTester = new ConnectionTester(ConnectionProvider, ConnectionString, DbConfigurationMode, _dbConfig.RequiredTables, _dbConfig.DbCanBeEmpty);
            ProgressForm progressForm = new(connectionTester);
            // The dialog is modal and runs connectionTester.DoWork; its results are read only
            // after the dialog closes.
            progressForm.ShowDialog();

            LastDbValidationError = connectionTester.LastConnectionValidatorError;
            // Setting the status raises _dbConfig's event, which refreshes the label through
            // databaseValidation_StatusChanged.
            _dbConfig.DatabaseStatus = connectionTester.DatabaseStatus ? ConnectionStatus.Valid : ConnectionStatus.Invalid;

            return _dbConfig.DatabaseStatus is ConnectionStatus.Valid;
        }

        public override bool CanCreateDb()
        {
            // SQLite databases are file-based, so they can always be created
            return true;
        }

        #endregion DbConfigurationPanel implementation
        
        #region Utilities

        private void parseConnectionString(string connectionString)
        {
            try
            {
                // Listeners are detached and the flag set before the combo text is written; the
                // finally block clears the flag before calling onDbChanged so that call is not
                // suppressed.
                removeListeners();
                _changingConnectionString = true;

                // An empty string leaves the combo text as it was, but the finally block still
                // runs onDbChanged on the current text.
                if (String.IsNullOrEmpty(connectionString))
                {
                    return;
                }

                // If the builder rejects the string, the exception propagates after the finally
                // block has restored the flag and listeners.
                var builder = new SqliteConnectionStringBuilder(connectionString);
                _databaseComboBox.Text = builder.DataSource;
            }
            finally
            {
                _changingConnectionString = false;
                onDbChanged();
                addListeners();
            }
        }

        private string buildConnectionString(string database)
        {
            return DbConnectionStringBuilder.Sqlite(database);
        }

        private bool userInputIsValid()
        {
            return isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator);
        }

        /// <summary>
        /// With suppressError set, LastDbValidationError keeps its previous value and only the
        /// result is returned.
        /// </summary>
        private bool isSourceNameValid(string name, StringValidatorPipeline validator,
            bool suppressError = false)
        {
            ValidationResult validationResult = validator.Validate(name);

            if (!suppressError)
            {
                LastDbValidationError = validationResult.ErrorMessage;
            }

            return validationResult.IsValid;
        }

        private async Task<IList<string>> readDatabasesAsync()
        {
            // The result is copied into a list so callers can remove entries from it.
            return (await GetValidator(ConnectionString).GetDatabases()).ToList();
        }

        private void removeInvalidDatabaseTypes(IList<string> databases)
        {
            // With no database type set, every name is kept.
            if (_dbConfig.DatabaseType == DatabaseType.Unknown)
            {
                return;
            }

            // The loop iterates over a copied array, so removing names from databases during the
            // loop does not disturb the enumeration.
            Parallel.ForEach(databases.ToArray(), dbName =>
            {
                string connectionString = buildConnectionString(dbName);

                bool isRequiredDbType;

                try
                {
                    var validator = GetValidator(connectionString.ToString());

                    // The async checks are waited on synchronously inside each parallel worker;
                    // Forest uses IsForestDb and any other type uses IsResultDb.
                    isRequiredDbType = DatabaseType == DatabaseType.ForestDb
                        ? validator.IsForestDb().GetAwaiter().GetResult()
                        : validator.IsResultDb().GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    // Any failure to open or inspect a file counts as the wrong type, so that name
                    // is removed.
                    isRequiredDbType = false;
                }

                if (!isRequiredDbType)
                {
                    // The list is not thread-safe, so removals from parallel workers are
                    // serialized on the list itself.
                    lock (databases)
                    {
                        databases.Remove(dbName);
                    }
                }
            });
        }

        public override void UpdatePanel()
        {
            onDbChanged();
        }

        private void onDbChanged()
        {
            if (_changingConnectionString)
            {
                return;
            }

            // A name change resets the status; the connection string comparison below also catches
            // changes that keep the same name.
            if (!string.Equals(_dbConfig.DatabaseName, _databaseComboBox.Text))
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;
            }

            _dbConfig.DatabaseName = _databaseComboBox.Text;

            var connectionStr = this.ConnectionString;

            if (connectionStr != _oldConnectionString)
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;
                _oldConnectionString = connectionStr;
            }

            // Fire-and-forget: a later call cancels the previous token, and the status setter's
            // change notifications drive the UI.
            _ = Task.Run(validateConnectionAsync);
        }

        private async Task validateConnectionAsync()
        {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            var oldCts = Interlocked.Exchange(ref _cts, cts);
            oldCts?.Cancel();
            oldCts?.Dispose();

            // The token only keeps queued work from starting; work already running is not
            // interrupted.
            await Task.Run(updateDatabaseNameComboBoxAsync, token);

            // Full validation runs only when the status still holds the enum's default value.
            if (_dbConfig.DatabaseStatus == default(ConnectionStatus))
            {
                await validateDatabaseInputAsync(token);
            }
        }

        private void reportValidationProgress(int percentage)
        {
            // Values are clamped before raising the event, so 130 is reported as 100 and -5 as 0.
            ValidationProgressChanged?.Invoke(this, Math.Clamp(percentage, min: 0, max: 100));
        }

        private async Task validateDatabaseInputAsync(CancellationToken token)
        {
            // The name rules run first, and a failure sets NameError without touching the file
            // system.
            if (!isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator))
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.NameError;
                return;
            }

            // A missing file gives ValidButNotFound, which DatabaseIsValid still accepts.
            _dbConfig.DatabaseStatus = (await Task.Run(DbExists, token))
                ? ConnectionStatus.Valid
                : ConnectionStatus.ValidButNotFound;
        }

        public void ClearDatabaseNames()
        {
            // Listeners stay attached, so clearing non-empty text raises TextChanged and runs
            // onDbChanged with an empty name.
            _databaseComboBox.Items.Clear();
            _databaseComboBox.SelectedIndex = -1;
            _databaseComboBox.Text = string.Empty;
        }

        private void updateStatusLabel(ConnectionStatus status, string nameErrorPrefix = null)
        {
            string message;

            var toolTip = _databaseIconToolTip;
            var label = _databaseStatusLabel;
            // The color is reset to dark red on every call, so only ValidButNotFound ends up
            // black.
            label.ForeColor = Color.FromArgb(0xC0, 0x00, 0x00);

            switch (status)
            {
                case ConnectionStatus.Valid:
                    message = Resource1.DbConfigurationPanel_DatabaseSuccessMessage;
                    break;
                case ConnectionStatus.Unvalidated:
                    message = Resource1.DbConfigurationPanel_DatabaseValidatingMessage;
                    break;
                case ConnectionStatus.Invalid:
                    // Sentences are split onto separate lines; "File locked. Retry later." becomes
                    // two lines.
                    message = LastDbValidationError.Replace(". ", $".{Environment.NewLine}");
                    break;
                case ConnectionStatus.NameError:
                    // The name error prefix sits on its own line above the validator message.
                    message = $"{nameErrorPrefix}{Environment.NewLine}{LastDbValidationError.Replace(". ", $".{Environment.NewLine}")}";
                    break;
                case ConnectionStatus.ValidButNotFound:
                    message = Resource1.DbConfigurationPanel_DatabaseNotFoundMessage;
                    label.ForeColor = Color.Black;
                    break;
                default:
                    message = null;
                    break;
            }

            // The message goes into the label's tooltip, not its text; a null message clears the
            // tooltip.
            toolTip.SetToolTip(label, message);
        }

        private void updateDatabaseStatus()
        {
            // Despite its name, this flag is also true for a default or Valid status, so the label
            // is shown only for other statuses outside project-folder mode.
            bool projectFolderIsUsed = _putDbInProjectFolderButton.Checked ||
                                       _dbConfig.DatabaseStatus is default(ConnectionStatus) or ConnectionStatus.Valid;

            if (projectFolderIsUsed)
            {
                _databaseStatusLabel.Visible = false;
            }
            else
            {
                _databaseStatusLabel.Visible = true;
            }

            var databaseName = _dbConfig.DatabaseName;
            var nameError = $"Name error: {databaseName}";

            // The tooltip is updated even while the label is hidden, so it is already current when
            // the label appears.
            updateStatusLabel(_dbConfig.DatabaseStatus, nameError);
        }

        /// <summary>
        /// Wired only to the project-folder button; it fires both when that button is checked and
        /// when choosing another option unchecks it.
        /// </summary>
        private async void _putDbInProjectFolderButton_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is not RadioButton radioButton)
            {
                _browseDatabaseButton.Enabled = false;
                _databaseComboBox.Enabled = false;
                return;
            }

            _browseDatabaseButton.Enabled = !radioButton.Checked;
            _databaseComboBox.Enabled = !radioButton.Checked;

            // Leaving project-folder mode validates the name and checks the file before
            // subscribers are notified.
            if (!radioButton.Checked)
            {
                await validateDatabaseInputAsync(_cts.Token);
            }

            // Raised explicitly because the status setter stays silent when the status value does
            // not change, yet a toggle still changes SelectedDb and ConnectionString.
            DatabaseStatusChanged?.Invoke(this, EventArgs.Empty);
            updateDatabaseStatus();
        }

        private void _browseDatabaseButton_Click(object sender, EventArgs e)
        {
            string selectedFilePath;

            // A new file uses a save dialog prefilled with the database type name; WinForms asks
            // before overwriting an existing file by default.
            if (_createNewDbButton.Checked)
            {
                using var saveFileDialog = new SaveFileDialog
                {
                    Title = "Create SQLite " + DatabaseType + " Database",
                    Filter = "SQLite Database (*.sqlite;*.db;*.db3;*.sqlite3)|*.sqlite;*.db;*.db3;*.sqlite3|All Files (*.*)|*.*",
                    FileName = DatabaseType.ToString(),
                    DefaultExt = "sqlite"
                };

                // Cancelling either dialog leaves the current path untouched.
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                selectedFilePath = saveFileDialog.FileName;
            }
            else if (_openExistingDatabase.Checked)
            {
                using var openFileDialog = new OpenFileDialog
                {
                    Title = "Open SQLite " + DatabaseType + " Database",
                    Filter = "SQLite Database (*.sqlite;*.db;*.db3;*.sqlite3)|*.sqlite;*.db;*.db3;*.sqlite3|All Files (*.*)|*.*",
                    DefaultExt = "sqlite",
                    AddExtension = true
                };

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                selectedFilePath = openFileDialog.FileName;
            }
            else
            {
                // With the project-folder option checked there is no path to choose.
                return;
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => _databaseComboBox.Text = selectedFilePath));
                return;
            }

            // Setting the text raises TextChanged, which runs onDbChanged to reset the status and
            // start validation.
            _databaseComboBox.Text = selectedFilePath;
        }

        private void onComboBoxDropDown(object sender, EventArgs e)
        {
            // The width is recomputed on every opening because the items can change between
            // openings.
            adjustComboBoxDropDownWidth(sender as ComboBox);
        }

        #endregion Utilities

        #region Events

        private void databaseValidation_StatusChanged(object sender, EventArgs e)
        {
            // The status can change on a thread-pool thread during background validation, so the
            // label update is marshalled to the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(updateDatabaseStatus);
                return;
            }

            updateDatabaseStatus();
        }

        private void DBConfigurationPanel_Leave(object sender, EventArgs e)
        {
            Configuration config = Configuration.Instance;

            // At most the first ten items are stored, matching the ten slots
            // initializeDatabaseComboBox reads back and upper-cases.
            for (int iii = 0; iii < Math.Min(10, _databaseComboBox.Items.Count); iii++)
            {
                config.GetStore(ml.ml_string(55, "Recent Databases")).SetString(
                    GetDatabaseStoreId(iii),
                    (String)_databaseComboBox.Items[iii]);
            }
        }

        /// <summary>
        /// Selecting an item also changes the text, so onDbChanged can run twice; the second run
        /// sees the same name and string but still starts a new validation.
        /// </summary>
        private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void databaseComboBox_TextChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        #endregion Events

        #region Helper types

        private class DbConfig
        {
            public event EventHandler DatabaseStatusChanged;

            private ConnectionStatus _databaseStatus;

            public ConnectionStatus DatabaseStatus
            {
                get => _databaseStatus;
                set
                {
                    // Equal values are ignored, so setting the same status twice notifies
                    // subscribers once.
                    if (_databaseStatus == value)
                    {
                        return;
                    }

                    _databaseStatus = value;
                    DatabaseStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Starts empty rather than null, so comparisons and name validation receive an empty
            /// string before the first change.
            /// </summary>
            public string DatabaseName { get; set; } = String.Empty;
            public string[] RequiredTables { get; set; }
            public bool DbCanBeEmpty { get; set; }
            public DatabaseType DatabaseType { get; set; }
        }

        private class ConnectionTester(
            DbProvider connectionProvider,
            string connectionString,
            DbConfigurationMode configurationMode,
            string[] requiredTables,
            bool dbCanBeEmpty)
            : LongRunningOperationBase
        {
            private string _lastError;

            public string LastConnectionValidatorError => _lastError;

            /// <summary>
            /// A failed server check also clears DatabaseStatus, keeping the rule that the database
            /// cannot be good while the server is not.
            /// </summary>
            public bool ServerStatus
            {
                get => _serverStatus;
                private set
                {
                    if (value)
                    {
                        _serverStatus = true;
                    }
                    else
                    {
                        _serverStatus = _databaseStatus = false;
                    }
                }
            }

            private bool _serverStatus;

            /// <summary>
            /// A good database also sets ServerStatus, since reaching the database implies reaching
            /// the server.
            /// </summary>
            public bool DatabaseStatus
            {
                get => _databaseStatus;
                private set
                {
                    if (value)
                    {
                        _serverStatus = _databaseStatus = true;
                    }
                    else
                    {
                        _databaseStatus = false;
                    }
                }
            }

            private bool _databaseStatus;

            /// <summary>
            /// One big step matches the single OnStatusChanged call in DoWork.
            /// </summary>
            public override int NumberOfBigSteps => 1;

            public override void DoWork()
            {
                OnStatusChanged(Resource1.DBConfigurationPanel_TestingConnection, 1);

                var db = ConnectionValidator.Create(connectionProvider, connectionString);
                {
                    // The error is cleared first, so a message from an earlier run never survives
                    // a successful test.
                    _lastError = "";

                    // Two connection checks with different arguments: failing the first marks the
                    // server unreachable, failing the second marks only the database bad.
                    if (!db.IsConnectionValid(true))
                    {
                        ServerStatus = false;
                        _lastError = db.LastException.Message;
                        return;
                    }

                    ServerStatus = true;

                    if (!db.IsConnectionValid(serverOnly: false))
                    {
                        DatabaseStatus = false;
                        _lastError = db.LastException.Message;
                        return;
                    }

                    if (configurationMode == DbConfigurationMode.Write && !db.Exists())
                    {
                        //one may always create a new database.
                        DatabaseStatus = true;
                        return;
                    }

                    // The error is copied only when the database object recorded an exception;
                    // otherwise it stays empty.
                    DatabaseStatus = requiredTables == null ? db.IsValid() : db.IsValid(requiredTables, dbCanBeEmpty);
                    if (db.LastException != null)
                    {
                        _lastError = db.LastException.Message;
                    }
                }
            }
        }

        #endregion Helper types
    }
}
