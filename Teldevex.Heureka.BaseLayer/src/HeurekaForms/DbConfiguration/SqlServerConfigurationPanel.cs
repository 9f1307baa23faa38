/*
 * Lets the user choose a SQL Server server, an authentication mode and a database, and checks that
 * choice in the background. Every edit to a control goes through onDbChanged. That method copies
 * the control values into the shared DbConfig, marks changed parts Unvalidated and starts
 * validateConnectionAsync on a pool thread. The run checks the server with a five-second polling
 * loop that reports progress, refreshes the database list filtered by database type, and then
 * checks the database name and whether the database exists. DbConfig raises an event on every
 * status change, and the panel marshals these to the UI thread to update the status labels and
 * tooltips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using MultiLang;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Security;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    [CLSCompliant(false)]
    public sealed class SqlServerConfigurationPanel : DbConfigurationPanel
    {
        /// <summary>
        /// Connection string as rebuilt at the last SetConnection or the last change seen by
        /// onDbChanged. A difference from it resets the database status to Unvalidated.
        /// </summary>
        private string _oldConnectionString;
        /// <summary>
        /// True while parseConnectionString fills the controls one by one, so onDbChanged ignores
        /// the half-filled states. The finally block there resets it.
        /// </summary>
        private bool _changingConnectionString;
        /// <summary>
        /// One source per validation run. Each new run in validateConnectionAsync cancels and
        /// disposes the previous one, so only the latest edit's delays and list refresh go on. A
        /// run uses only the token of its own source, read before the source is shared here.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Built once in initializeValidators. Used both for the blocking checks and for the error
        /// text shown in status tooltips.
        /// </summary>
        private StringValidatorPipeline _databaseValidator;
        private StringValidatorPipeline _serverValidator;
        private Panel _settingsPanel;
        private ComboBox _serverComboBox;
        private DbConfigurationPanel.ExpandoComboBox _databaseComboBox;
        private Label _lblSqlServerDatabase;
        private Label _lblSqlServerServer;
        private TextBox _passwordTextBox;
        private TextBox _userNameTextBox;
        private Label _lblPassword;
        private Label _lblUserName;
        private ComboBox _authenticationComboBox;
        private Label _lblAuthentication;
        private ToolTip _toolTip1;
        private IContainer components;
        private ToolTip _serverIconToolTip;
        private ToolTip _databaseIconToolTip;
        private Label _serverStatusLabel;
        private Label _databaseStatusLabel;
        /// <summary>
        /// Values last copied from the controls, plus the server and database statuses. The public
        /// properties read from here, so they lag the UI until onDbChanged runs.
        /// </summary>
        private readonly DbConfig _dbConfig = new DbConfig();

        public SqlServerConfigurationPanel()
        {
            InitializeComponent();
            initializeAuthenticationComboBox();
            initializeServerComboBox();
            initializeValidators();
            // Listeners are attached only after the combo boxes have been filled and given a
            // selection, so those first selections do not start a validation.
            addListeners();
            // Forwards DbConfig's database status events to the panel's public event, with
            // DbConfig as sender. removeListeners never detaches this subscription, so forwarding
            // goes on during programmatic edits.
            _dbConfig.DatabaseStatusChanged += (sender, e) => { DatabaseStatusChanged?.Invoke(sender, e); };
            DbConfigurationMode = DbConfigurationMode.Read;
        }

        public override event EventHandler DatabaseStatusChanged;
        public override event EventHandler<int> ValidationProgressChanged;

        [Description("Mode in which panel should be"), Category("Heureka"),
         DefaultValue(DbConfigurationMode.Read)]
        public override DbConfigurationMode DbConfigurationMode { get; set; }

        public override DbProvider ConnectionProvider => DbProvider.MsSql;

        public override DatabaseType DatabaseType
        {
            get { return _dbConfig.DatabaseType; }
            set { _dbConfig.DatabaseType = value; }
        }

        public override DBInfo SelectedDb
        {
            get
            {
                // Null when either the built connection string or the stored database name is
                // empty. Otherwise each read creates a new DBInfo.
                return !string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(_dbConfig.DatabaseName)
                    ? new DBInfo(DatabaseType, ConnectionProvider, ConnectionString)
                    : null;
            }
        }

        /// <summary>
        /// Rebuilt on every read from DbConfig's server and database names and authentication mode.
        /// The user name and password also come from DbConfig (see
        /// buildConnectionString).
        /// </summary>
        public override string ConnectionString => buildConnectionString(_dbConfig.ServerName, _dbConfig.DatabaseName);
        /// <summary>
        /// The raw string last passed to SetConnection, stored as given and never rebuilt.
        /// </summary>
        public string LastSqlConnectionString;
        public override string LastDbValidationError { get; protected set; }

        /// <summary>
        /// ValidButNotFound counts as valid: the server was reached and the name passed its checks,
        /// but DbExists reported no such database.
        /// </summary>
        public override bool DatabaseIsValid =>
            _dbConfig.DatabaseStatus == ConnectionStatus.Valid ||
            _dbConfig.DatabaseStatus == ConnectionStatus.ValidButNotFound;

        /// <summary>
        /// Must stay paired with removeListeners. Calling it without a preceding removal would
        /// subscribe every handler twice, and each edit would then start two validations.
        /// </summary>
        private void addListeners()
        {
            _serverComboBox.SelectedIndexChanged += serverComboBox_SelectedIndexChanged;
            _serverComboBox.TextChanged += serverComboBox_TextChanged;
            _databaseComboBox.SelectedIndexChanged += databaseComboBox_SelectedIndexChanged;
            _databaseComboBox.TextChanged += databaseComboBox_TextChanged;
            _authenticationComboBox.SelectedIndexChanged += authenticationComboBox_SelectedIndexChanged;
            _userNameTextBox.TextChanged += loginTextBox_TextChanged;
            _passwordTextBox.TextChanged += passwordTextBox_TextChanged;
            _dbConfig.ServerStatusChanged += serverValidation_StatusChanged;
            _dbConfig.DatabaseStatusChanged += databaseValidation_StatusChanged;
        }

        private void removeListeners()
        {
            _serverComboBox.SelectedIndexChanged -= serverComboBox_SelectedIndexChanged;
            _serverComboBox.TextChanged -= serverComboBox_TextChanged;
            _databaseComboBox.SelectedIndexChanged -= databaseComboBox_SelectedIndexChanged;
            _databaseComboBox.TextChanged -= databaseComboBox_TextChanged;
            _authenticationComboBox.SelectedIndexChanged -= authenticationComboBox_SelectedIndexChanged;
            _userNameTextBox.TextChanged -= loginTextBox_TextChanged;
            _passwordTextBox.TextChanged -= passwordTextBox_TextChanged;
            _dbConfig.ServerStatusChanged -= serverValidation_StatusChanged;
            _dbConfig.DatabaseStatusChanged -= databaseValidation_StatusChanged;
        }

        private void initializeServerComboBox()
        {
            // get instances of sql server
            var servers = getServerInstances().ToHashSet(StringComparer.InvariantCultureIgnoreCase);
            // Reads the ten stored recent entries. Upper-casing gives stored and registry
            // names one display form. The case-insensitive set drops duplicates, so "localhost"
            // from the store and "LOCALHOST" from the registry give one entry.
            for (var i = 0; i < 10; i++)
            {
                var dbFromStore = GetDatabaseFromStore(i);
                dbFromStore = dbFromStore.ToUpper();
                if (dbFromStore.Length > 0)
                    servers.Add(dbFromStore);
            }

            // populate server drop down list
            servers.ForEach(server => addToComboBox(_serverComboBox, server));
            // This runs before addListeners, so selecting the first server here triggers no
            // validation.
            if (_serverComboBox.Items.Count > 0)
                _serverComboBox.SelectedIndex = 0;
        }

        private void initializeAuthenticationComboBox()
        {
            // Windows is the first entry, so index 0 means Windows and index 1 means SQL login.
            // parseConnectionString relies on this order.
            var dictSource = new Dictionary<AuthenticationMode, string>
            {
                {AuthenticationMode.Windows, Resource1.DbConfigurationPanel_WindowsAuthentication},
                {AuthenticationMode.Sql, Resource1.DbConfigurationPanel_SqlServerAuthentication},
            };
            // Binding to the dictionary replaces the designer items added in InitializeComponent.
            // It also makes SelectedItem a KeyValuePair, which getSelectedAuthentication casts.
            _authenticationComboBox.DataSource = new BindingSource(dictSource, null);
            _authenticationComboBox.DisplayMember = "Value";
            _authenticationComboBox.ValueMember = "Key";
            if (_authenticationComboBox.Items.Count > 0)
                _authenticationComboBox.SelectedIndex = 0;
            // Login fields start disabled to match the Windows selection at index 0.
            enabledLoginFields(false);
        }

        private void initializeValidators()
        {
            // A database name must be non-empty and at most 128 characters long. It must pass the
            // regex filter, contain no whitespace and not be one of the listed keywords.
            _databaseValidator = new StringValidatorPipeline().AddRange(
                new NotEmptyValidator(_ => Resource1.DBConfigurationPanel_DataBaseNameMissingError),
                new MaxLengthValidator(128,
                    self => $"{Resource1.DBConfigurationPanel_DataBaseNameOverflowError}{self.MaxLength}."),
                new RegexFilterValidator(new Regex(@"[a-zA-ZåäöÅÄÖ_][a-zA-ZåäöÅÄÖ0-9_]*"),
                    self => string.Format(Resource1.DbConfigurationPanel_ServerDatabaseCharacterError,
                        Resource1.DbConfigurationPanel_Database.ToLower())),
                new WhiteSpaceValidator(self => string.Format(Resource1.DbConfigurationPanel_SpaceInNameError,
                    Resource1.DbConfigurationPanel_Database.ToLower())),
                new KeyWordValidator(
                    new[] { @"SELECT", @"INSERT", @"UPDATE", @"DELETE", @"CREATE", @"DROP", @"ALTER", @"TABLE", @"DATABASE" },
                    self => string.Format(Resource1.DbConfigurationPanel_NameKeywordError, self.ReservedWord))
            );

            // Server names get no character filter, so forms such as LOCALHOST\SQLEXPRESS pass.
            // They only have to be non-empty, at most 128 characters and free of whitespace.
            _serverValidator = new StringValidatorPipeline().AddRange(
                new NotEmptyValidator(_ => Resource1.DBConfigurationPanel_ServerNameMissingError),
                new MaxLengthValidator(128,
                    self => $"{Resource1.DBConfigurationPanel_ServerNameOverflowError}{self.MaxLength}."),
                new WhiteSpaceValidator(_ =>
                    string.Format(Resource1.DbConfigurationPanel_SpaceInNameError, @"server")
                )
            );
        }

        private async Task updateDatabaseNameComboBoxAsync()
        {
            // The list can only be read from a reachable server, so any other status leaves
            // the current items as they are.
            if (_dbConfig.ServerStatus != ConnectionStatus.Valid)
                return;
            // Captured before the await so the choice in effect when the refresh began can be
            // selected again in the new list.
            var selectedDb = _dbConfig.DatabaseName;
            var databases = await readDatabasesAsync();
            removeInvalidDatabaseTypes(_dbConfig.ServerName, databases);
            // The item update runs on the UI thread, because this method runs on a pool thread
            // under Task.Run.
            BeginInvoke(new Action(() =>
            {
                try
                {
                    removeListeners();
                    updateDatabaseComboBox(databases, selectedDb);
                }
                finally
                {
                    addListeners();
                }
                // One pass copies the refilled selection into DbConfig.
                onDbChanged();
            }));
        }

        private void enableDatabaseName(bool enabled)
        {
            // Returns early when the box is already in the requested state, which avoids posting
            // redundant work to the UI thread.
            if (_databaseComboBox.Enabled == enabled)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => enableDatabaseName(enabled)));
                return;
            }

            _lblSqlServerDatabase.Enabled = enabled;
            _databaseComboBox.Enabled = enabled;
        }

        private void updateDatabaseComboBox(IList<string> databases, string selectedDb)
        {
            // BeginUpdate and EndUpdate suppress repainting while every item is replaced.
            _databaseComboBox.BeginUpdate();
            _databaseComboBox.Items.Clear();
            databases.ForEach(db => addToComboBox(_databaseComboBox, db));
            // Selection is left alone while the user has focus in the box, so what they are typing
            // is not overwritten. Otherwise the earlier name is selected if it is still listed,
            // else the first item.
            if (!_databaseComboBox.Focused)
            {
                if (_databaseComboBox.Items.Contains(selectedDb))
                    _databaseComboBox.SelectedItem = selectedDb;
                else if (_databaseComboBox.Items.Count > 0)
                    _databaseComboBox.SelectedIndex = 0;
            }
            _databaseComboBox.EndUpdate();
        }

        private static void adjustComboBoxDropDownWidth(ComboBox comboBox)
        {
            // The width is the largest of the measured item widths and the box's own width, so the
            // drop-down is never narrower than the box.
            comboBox.DropDownWidth = comboBox.Items.Cast<string>().Select(s => TextRenderer.MeasureText(s, comboBox.Font).Width).Append(comboBox.Width).Max();
        }

        private static void addToComboBox(ComboBox comboBox, string db)
        {
            // Skips null or blank names and names already present ignoring case, so the first
            // spelling added is kept.
            if (!string.IsNullOrWhiteSpace(db) && comboBox.Items.Cast<string>().All(s => !s.Equals(db, StringComparison.OrdinalIgnoreCase)))
                comboBox.Items.Add(db);
        }

        private IList<string> getServerInstances()
        {
            //http://stackoverflow.com/questions/1879374/detecting-list-of-sql-servers-from-c-sharp-application
            var serverInstances = new List<string>();
            // Uses the 64-bit registry view on a 64-bit OS, so a 32-bit process still sees
            // instances registered by 64-bit installs.
            var registryView =
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                using var key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
                // Without the instance key no local instance is listed, and the empty list is
                // returned.
                if (key == null)
                    return serverInstances;
                foreach (var instanceName in key.GetValueNames())
                {
                    // The default instance MSSQLSERVER becomes "LOCALHOST". A named instance such
                    // as "sqlexpress" becomes "LOCALHOST\SQLEXPRESS".
                    if (instanceName.ToUpper().Equals("MSSQLSERVER"))
                        serverInstances.Add("LOCALHOST");
                    else
                        serverInstances.Add("LOCALHOST\\" + instanceName.ToUpper());
                }
                return serverInstances;
            }
        }

        public override void SetConnection(string connectionString)
        {
            LastSqlConnectionString = connectionString;
            // Fills the controls and then runs onDbChanged once, which starts validating the
            // parsed connection.
            parseConnectionString(connectionString);
            // Parsing returns early on empty input without touching the controls. Clearing the
            // server text here then goes through serverComboBox_TextChanged, because the listeners
            // are attached again by then.
            if (string.IsNullOrWhiteSpace(connectionString))
                _serverComboBox.Text = string.Empty;
            _oldConnectionString = ConnectionString;
        }

        public override void SetConnection(string connectionString, DatabaseType databaseType)
        {
            // Set before parsing, so the validation that SetConnection starts filters databases by
            // this type.
            _dbConfig.DatabaseType = databaseType;
            SetConnection(connectionString);
        }

        public override void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            _dbConfig.DbCanBeEmpty = canBeEmpty;
            _dbConfig.RequiredTables = requiredTables;
        }

        public override bool ConnectionIsValid()
        {
            // The name checks run synchronously and set LastDbValidationError. The status comes
            // from the last background run, so while a run is pending (Unvalidated) the method
            // returns false.
            if (!userInputIsValid())
                return false;
            return _dbConfig.DatabaseStatus == ConnectionStatus.Valid ||
                   _dbConfig.DatabaseStatus == ConnectionStatus.ValidButNotFound;
        }

        public override bool CanCreateDb()
        {
            // Targets master so the permission check does not depend on the chosen database
            // existing. It uses the current credentials.
            var validator = GetValidator(buildConnectionString(_dbConfig.ServerName, "master"));
            return validator.UserHasPermission(DBPermission.CREATE_DATABASE);
        }

        // file-private ---------------------------------------------------------------------------
        private class DbConfig
        {
            public string DatabaseName { get; set; } = string.Empty;
            public string ServerName { get; set; } = string.Empty;
            public AuthenticationMode Authentication { get; set; }
            public string UserName { get; set; } = string.Empty;
            public string Password { get; set; } = string.Empty;
            private ConnectionStatus _serverStatus;
            private ConnectionStatus _databaseStatus;
            public event EventHandler ServerStatusChanged;
            public event EventHandler DatabaseStatusChanged;

            public ConnectionStatus ServerStatus
            {
                // The setter does nothing when the value is unchanged, so no event is raised.
                get => _serverStatus;
                set
                {
                    if (_serverStatus == value)
                        return;
                    _serverStatus = value;
                    // Raised before any cascade, so server-status handlers still see the old
                    // database status.
                    ServerStatusChanged?.Invoke(this, EventArgs.Empty);
                    if (_databaseStatus == _serverStatus)
                        return;
                    // A database cannot be usable behind a server that is unchecked or failing.
                    // Unvalidated, NameError and Invalid are therefore copied to the database
                    // status, which raises its event too. Valid leaves the database status alone.
                    // Example: a server going from Valid to Invalid turns a Valid database
                    // Invalid.
                    switch (_serverStatus)
                    {
                        case ConnectionStatus.Unvalidated:
                        case ConnectionStatus.NameError:
                        case ConnectionStatus.Invalid:
                            DatabaseStatus = _serverStatus;
                            break;
                    }
                }
            }

            public ConnectionStatus DatabaseStatus
            {
                get => _databaseStatus;
                set
                {
                    // Raises DatabaseStatusChanged only on an actual change, both for direct sets
                    // and for cascades from ServerStatus.
                    if (_databaseStatus == value)
                        return;
                    _databaseStatus = value;
                    DatabaseStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public string[] RequiredTables { get; set; }
            public bool DbCanBeEmpty { get; set; }

            public DatabaseType DatabaseType { get; set; }
        }

        private class ConnectionValidator : LongRunningOperationBase
        {
            private string _lastError;
            private readonly DbProvider _connectionProvider;
            private readonly string _connectionString;
            private readonly DbConfigurationMode _configurationMode;
            private readonly string[] _requiredTables;
            private readonly bool _dbCanBeEmpty;
            private bool _serverStatus;
            private bool _databaseStatus;

            public ConnectionValidator(DbProvider connectionProvider, string connectionString,
                DbConfigurationMode configurationMode, string[] requiredTables, bool dbCanBeEmpty)
            {
                _connectionProvider = connectionProvider;
                _connectionString = connectionString;
                _configurationMode = configurationMode;
                _requiredTables = requiredTables;
                _dbCanBeEmpty = dbCanBeEmpty;
            }

            public string LastConnectionValidatorError => _lastError;

            public bool ServerStatus
            {
                get => _serverStatus;
                private set
                {
                    if (value)
                    {
                        _serverStatus = true;
                        return;
                    }
                    _serverStatus = _databaseStatus = false;
                }
            }

            public bool DatabaseStatus
            {
                get => _databaseStatus;
                private set
                {
                    if (value)
                    {
                        _serverStatus = _databaseStatus = true;
                        return;
                    }
                    _databaseStatus = false;
                }
            }

            public override int NumberOfBigSteps => 1;

            public override void DoWork()
            {
                OnStatusChanged(Resource1.DBConfigurationPanel_TestingConnection, 1);
                var timeOut = 3;
                using (var db = DBFactory.GetDB(_connectionProvider, _connectionString, timeOut))
                {
                    Teldevex.Heureka.BaseLayer.Database.ConnectionValidation.ConnectionValidator.Create(_connectionProvider, _connectionString);
                    _lastError = "";
                    if (!db.IsConnectionValid(true))
                    {
                        ServerStatus = false;
                        _lastError = db.LastException.Message;
                        return;
                    }
                    ServerStatus = true;

                    if (!db.IsConnectionValid(false))
                    {
                        DatabaseStatus = false;
                        _lastError = db.LastException.Message;
                        return;
                    }

                    if (_configurationMode == DbConfigurationMode.Write && !db.Exists())
                    {
                        DatabaseStatus = true;
                        return;
                    }

                    DatabaseStatus = _requiredTables == null ? db.IsValid() : db.IsValid(_requiredTables, _dbCanBeEmpty);
                    if (db.LastException != null)
                        _lastError = db.LastException.Message;
                }
            }
        }

        private ConnectionStatus isServerValid()
        {
            // Runs on a pool thread. The name check also sets LastDbValidationError, and a bad
            // name returns NameError without any network access.
            if (!isSourceNameValid(_dbConfig.ServerName, _serverValidator))
                return ConnectionStatus.NameError;
            // Uses the full ConnectionString, which includes the database name and credentials.
            // The call blocks, and the polling loop in validateServerInputAsync bounds how long it
            // is awaited.
            var validator = GetValidator(ConnectionString);
            var isValid = validator.IsConnectionValid();
            if (!isValid)
                LastDbValidationError = validator.LastException.Message;
            return !isValid ? ConnectionStatus.Invalid : ConnectionStatus.Valid;
        }

        /// <summary>
        /// Example: "Data Source=LOCALHOST;Initial Catalog=Forest;Integrated Security=True" gives
        /// server LOCALHOST, database Forest, Windows login and empty login fields. Without
        /// integrated security it gives SQL login, and the stored password is decrypted before it
        /// is shown.
        /// </summary>
        private void parseConnectionString(string connectionString)
        {
            try
            {
                // Listeners are off and the flag is set, so each control assignment below does not
                // start its own validation.
                removeListeners();
                _changingConnectionString = true;
                if (string.IsNullOrEmpty(connectionString))
                    return;
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionString);
                _databaseComboBox.Text = csb.InitialCatalog;
                var server = csb.DataSource;
                // The server is added to the list first so that SelectedItem can find it.
                addToComboBox(_serverComboBox, server);
                _serverComboBox.SelectedItem = _serverComboBox.Items.Cast<string>().FirstOrDefault(s => s.Equals(server, StringComparison.OrdinalIgnoreCase));
                if (csb.IntegratedSecurity)
                {
                    _authenticationComboBox.SelectedIndex = 0;
                    _userNameTextBox.Text = "";
                    _passwordTextBox.Text = "";
                }
                else
                {
                    _authenticationComboBox.SelectedIndex = 1;
                    _userNameTextBox.Text = csb.UserID;
                    var passWord = csb.Password;
                    // A password that cannot be decrypted leaves the password box empty instead of
                    // failing the whole parse.
                    try
                    {
                        _passwordTextBox.Text =
                            CryptoProvider.DecryptString(passWord, DbProvider.MsSql.ToString());
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                        _passwordTextBox.Text = "";
                    }
                }
            }
            finally
            {
                // The flag is reset before onDbChanged so that this single call sees all fields
                // set and validates them together.
                _changingConnectionString = false;
                onDbChanged();
                addListeners();
            }
        }

        private string buildConnectionString(string server, string database)
        {
            // SQL login passes the user name and password last copied into DbConfig as
            // credentials. Windows login passes nulls and true for integrated security.
            if (!isWindowsAuthentication())
            {
                return DbConnectionStringBuilder.SqlServer(server, database, _dbConfig.UserName,
                    _dbConfig.Password, false);
            }

            return DbConnectionStringBuilder.SqlServer(server, database, null, null, true);
        }

        private string buildConnectionString(string server)
        {
            if (!isWindowsAuthentication())
            {
                return DbConnectionStringBuilder.SqlServer(server, null, _userNameTextBox.Text, _passwordTextBox.Text, false);
            }

            return DbConnectionStringBuilder.SqlServer(server, null, null, null, true);
        }

        /// <summary>
        /// Checks the server name, then the database name, then a user name for SQL login. Each
        /// name check overwrites LastDbValidationError, so after success it holds the database
        /// pipeline's result message.
        /// </summary>
        private bool userInputIsValid()
        {
            if (!isSourceNameValid(_dbConfig.ServerName, _serverValidator))
                return false;
            if (!isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator))
                return false;
            if (!isWindowsAuthentication() && string.IsNullOrEmpty(_dbConfig.UserName))
            {
                LastDbValidationError = Resource1.DBConfigurationPanel_SqlAuthentication_UsernameError;
                return false;
            }

            return true;
        }

        private bool isSourceNameValid(string name, StringValidatorPipeline validator, bool suppressError = false)
        {
            var result = validator.Validate(name);
            // suppressError lets updateDatabaseStatus test a name without overwriting the error a
            // tooltip is about to show.
            if (!suppressError)
                LastDbValidationError = result.ErrorMessage;
            return result.IsValid;
        }

        private async Task<IList<string>> readDatabasesAsync()
        {
            var validator = GetValidator(ConnectionString);
            var result = await validator.GetDatabases();
            // Copied into a list because removeInvalidDatabaseTypes removes entries from it.
            return result.ToList();
        }

        private void removeInvalidDatabaseTypes(string server, IList<string> databases)
        {
            // With an Unknown type, every database the server returns stays listed.
            if (_dbConfig.DatabaseType == DatabaseType.Unknown)
                return;
            // Iterates a snapshot array, so removals from the list do not disturb the enumeration.
            var dbArray = databases.ToArray();
            var conString = buildConnectionString(server, "master");
            Parallel.ForEach(dbArray, dbName =>
            {
                // Each database is checked with the master connection string with only the catalog
                // swapped, so every check uses the same server and credentials.
                var sutring = new SqlConnectionStringBuilder(conString);
                sutring.InitialCatalog = dbName;
                bool isDb;
                try
                {
                    var validator = GetValidator(sutring.ToString());
                    // ForestDataBase uses IsForestDb, and every other type uses IsResultDb. The
                    // async checks are awaited synchronously, which blocks a Parallel.ForEach
                    // worker for each one.
                    isDb = DatabaseType == DatabaseType.ForestDb
                        ? validator.IsForestDb().GetAwaiter().GetResult() 
                        : validator.IsResultDb().GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    // Any failure, such as a database the login cannot open, counts as not
                    // matching, and the database is dropped from the list.
                    isDb = false;
                }

                if (!isDb)
                {
                    // List<T> is not thread-safe, so concurrent removals from the parallel workers
                    // are serialized.
                    lock (databases)
                    {
                        databases.Remove(dbName);
                    }
                }
            });
        }

        private void enabledLoginFields(bool enabled)
        {
            _lblUserName.Enabled = enabled;
            _lblPassword.Enabled = enabled;
            _userNameTextBox.Enabled = enabled;
            _passwordTextBox.Enabled = enabled;
        }

        private bool isWindowsAuthentication()
        {
            return _dbConfig.Authentication == AuthenticationMode.Windows;
        }

        public override void UpdatePanel()
        {
            onDbChanged();
        }

        private void onDbChanged()
        {
            // Ignores calls while parseConnectionString fills the controls. The parse calls this
            // once itself when it has finished.
            if (_changingConnectionString)
                return;
            // Compared before copying: a server text change marks the server Unvalidated, which
            // also resets the database status through the DbConfig cascade.
            if (!string.Equals(_dbConfig.ServerName, _serverComboBox.Text))
                _dbConfig.ServerStatus = ConnectionStatus.Unvalidated;
            if (!string.Equals(_dbConfig.DatabaseName, _databaseComboBox.Text))
                _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;

            _dbConfig.ServerName = _serverComboBox.Text;
            _dbConfig.DatabaseName = _databaseComboBox.Text;
            _dbConfig.Authentication = getSelectedAuthentication();
            _dbConfig.UserName = _userNameTextBox.Text;
            _dbConfig.Password = _passwordTextBox.Text;
            // Any change to the built string, such as a new password or authentication mode,
            // resets only the database status. The server is then not checked again, because
            // validateConnectionAsync checks it only when it is Unvalidated.
            var thisConnection = ConnectionString;
            if (thisConnection != _oldConnectionString)
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;
                _oldConnectionString = thisConnection;
            }
            // Fire and forget. Every edit starts a new run, which cancels the delays of the
            // previous run through _cts.
            Task.Run(validateConnectionAsync);
            enabledLoginFields(!isWindowsAuthentication());
        }

        private async Task validateConnectionAsync()
        {
            // Replaces the shared source, then cancels the previous run's token so its polling
            // loop stops waiting. This run keeps its own token, so a later run cancels it.
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            var oldCts = Interlocked.Exchange(ref _cts, cts);
            oldCts?.Cancel();
            oldCts?.Dispose();

            // this serves two purposes: update connection status and update drop again if needed
            if (_dbConfig.ServerStatus == ConnectionStatus.Unvalidated)
            {
                await validateServerInputAsync(token);
                await Task.Run(updateDatabaseNameComboBoxAsync, token);
            }

            BeginInvoke(new Action(() =>
            {
                // The database box stays usable while the server is unchecked or valid. For
                // NameError and Invalid it is disabled.
                switch (_dbConfig.ServerStatus)
                {
                    case ConnectionStatus.Unvalidated:
                    case ConnectionStatus.Valid:
                        enableDatabaseName(true);
                        break;
                    default:
                        enableDatabaseName(false);
                        break;
                }
            }));
            if (_dbConfig.DatabaseStatus == ConnectionStatus.Unvalidated)
                await validateDatabaseInputAsync(token);
        }

        private async Task validateServerInputAsync(CancellationToken token)
        {
            Task<ConnectionStatus> validateServerTask = null;
            try
            {
                validateServerTask = Task.Run(isServerValid, token);

                var maxTime = 5000;
                var timeStep = 200;

                // Polls every 200 ms for up to 5000 ms, 25 passes in all. From the second pass,
                // progress is reported as 100*t/5000: t=200 gives 4 and t=4800 gives 96.
                for (var t = 0; t < maxTime; t += timeStep)
                {
                    if (validateServerTask.IsCompleted)
                    {
                        break;
                    }

                    if (t >= timeStep)
                        reportValidationProgress(100 * t / maxTime);
                    await Task.Delay(timeStep, token);

                    // Runs once, after about 400 ms. The status is normally still Unvalidated at
                    // that point, so the database box is disabled while a slow check is in
                    // progress.
                    if (t == timeStep)
                        BeginInvoke(new Action(() => enableDatabaseName(_dbConfig.ServerStatus == ConnectionStatus.Valid)));

                    token.ThrowIfCancellationRequested();
                }

                // The background check is not stopped here. The timeout is caught by the general
                // handler below, which sets Invalid and shows the timeout message.
                if (!validateServerTask.IsCompleted)
                    throw new TimeoutException("Connection Failed: Database server connection attempt timed out.");

                _dbConfig.ServerStatus = await validateServerTask;
            }
            catch (OperationCanceledException)
            {
                if (validateServerTask?.IsCompleted == true)
                    validateServerTask.Dispose();
                // A cancelled run falls back to Unvalidated, so the run that replaced it validates
                // the server again.
                _dbConfig.ServerStatus = ConnectionStatus.Unvalidated;
            }
            catch (Exception e)
            {
                LastDbValidationError = e.Message;
                _dbConfig.ServerStatus = ConnectionStatus.Invalid;
            }
            finally
            {
                // Ends the progress at 100 on success and at 0 otherwise, so a progress bar never
                // stays half filled.
                reportValidationProgress(_dbConfig.ServerStatus == ConnectionStatus.Valid ? 100 : 0);
            }
        }

        private void reportValidationProgress(int percentage)
            => ValidationProgressChanged?.Invoke(this, Math.Clamp(percentage, 0, 100));

        private async Task validateDatabaseInputAsync(CancellationToken token)
        {
            // A bad name sets NameError, and LastDbValidationError keeps the pipeline's message
            // for the tooltip. The database is never queried then.
            if (!isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator))
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.NameError;
                return;
            }

            // DbExists runs on a pool thread. False gives ValidButNotFound, which DatabaseIsValid
            // still accepts.
            _dbConfig.DatabaseStatus = await Task.Run(DbExists, token)
                ? ConnectionStatus.Valid
                : ConnectionStatus.ValidButNotFound;
        }

        public void ClearDatabaseNames()
        {
            _databaseComboBox.Items.Clear();
            _databaseComboBox.SelectedIndex = -1;
            // If listeners are attached, clearing the text raises TextChanged, and onDbChanged
            // then marks the database status Unvalidated.
            _databaseComboBox.Text = string.Empty;
        }

        private AuthenticationMode getSelectedAuthentication()
        {
            // The cast relies on the dictionary binding set up in
            // initializeAuthenticationComboBox.
            return ((KeyValuePair<AuthenticationMode, string>) _authenticationComboBox.SelectedItem).Key;
        }

        private void updateStatusLabel(bool isServer, ConnectionStatus status, string nameErrorPrefix = null)
        {
            var toolTip = isServer ? _serverIconToolTip : _databaseIconToolTip;
            var label = isServer ? _serverStatusLabel : _databaseStatusLabel;
            // The database label is reset to red on every call, so the black color set for
            // ValidButNotFound does not stick to later errors.
            if (!isServer)
                _databaseStatusLabel.ForeColor = Color.FromArgb(192, 0, 0);

            string toolTipText;
            switch (status)
            {
                case ConnectionStatus.Valid:
                    toolTipText = isServer ? Resource1.DbConfigurationPanel_ServerSuccessMessage : Resource1.DbConfigurationPanel_DatabaseSuccessMessage;
                    break;
                case ConnectionStatus.Unvalidated:
                    toolTipText = isServer ? Resource1.DbConfigurationPanel_ServerValidatingMessage : Resource1.DbConfigurationPanel_DatabaseValidatingMessage;
                    break;
                case ConnectionStatus.Invalid:
                    // Puts each sentence of the error on its own line: "Login failed. Check the
                    // name." shows as two lines.
                    toolTipText = LastDbValidationError?.Replace(". ", "." + Environment.NewLine);
                    break;
                case ConnectionStatus.NameError:
                    // Shows the caller's "Name error: …" prefix above the validator message,
                    // broken into lines at each ". " in the same way.
                    toolTipText = nameErrorPrefix + Environment.NewLine +
                                  LastDbValidationError.Replace(". ", "." + Environment.NewLine);
                    break;
                case ConnectionStatus.ValidButNotFound:
                    // ValidButNotFound only comes from the database check, so a server label never
                    // receives it.
                    if (isServer)
                        throw new InvalidOperationException("Invalid status for servers.");
                    toolTipText = Resource1.DbConfigurationPanel_DatabaseNotFoundMessage;
                    _databaseStatusLabel.ForeColor = Color.Black;
                    break;
                default:
                    toolTipText = null;
                    break;
            }

            toolTip.SetToolTip(label, toolTipText);
        }

        private void updateServerStatus()
        {
            // Hidden while the server is valid or still being checked. For NameError and Invalid
            // it is shown with the error in its tooltip.
            if (_dbConfig.ServerStatus == ConnectionStatus.Valid || _dbConfig.ServerStatus == ConnectionStatus.Unvalidated)
            {
                _serverStatusLabel.Visible = false;
            }
            else
            {
                _serverStatusLabel.Visible = true;
            }

            updateStatusLabel(true, _dbConfig.ServerStatus, $"Name error: {_dbConfig.ServerName}");
        }

        private void updateDatabaseStatus()
        {
            // Also hidden whenever the server is not Valid, since the server label already shows
            // that problem.
            if (_dbConfig.DatabaseStatus == ConnectionStatus.Valid || _dbConfig.DatabaseStatus == ConnectionStatus.Unvalidated || _dbConfig.ServerStatus != ConnectionStatus.Valid)
            {
                _databaseStatusLabel.Visible = false;
            }
            else
            {
                _databaseStatusLabel.Visible = true;
            }

            // The prefix names the database when the database name fails its checks and the server
            // otherwise. suppressError keeps LastDbValidationError for the tooltip.
            var name = isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator, true)
                ? _dbConfig.ServerName
                : _dbConfig.DatabaseName;
            updateStatusLabel(false, _dbConfig.DatabaseStatus, $"Name error: {name}");
        }

        private void onComboBoxDropDown(object sender, EventArgs e)
        {
            // The width is recomputed on every drop-down, because the item lists change during
            // validation.
            adjustComboBoxDropDownWidth(sender as ComboBox);
        }

        private void serverValidation_StatusChanged(object sender, EventArgs e)
        {
            // DbConfig raises its events on whatever thread sets the status, often a pool thread
            // during validation, so the update is posted to the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(updateServerStatus));
                return;
            }

            updateServerStatus();
        }

        private void databaseValidation_StatusChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(updateDatabaseStatus));
                return;
            }

            updateDatabaseStatus();
        }

        private void DBConfigurationPanel_Leave(object sender, EventArgs e)
        {
            var config = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance;
            // Saves at most the first ten servers. Index 0 holds the most recently used, because
            // selecting or leaving the box moves a server to the front. initializeServerComboBox
            // reads back slots 0 to 9.
            for (var i = 0; i < Math.Min(10, _serverComboBox.Items.Count); i++)
                config.GetStore(ml.ml_string(55, "Recent Databases"))
                    .SetString(GetDatabaseStoreId(i), (string) _serverComboBox.Items[i]);
        }

        private void serverComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 means no selection, for example while the text is being cleared.
            if (_serverComboBox.SelectedIndex < 0)
                return;
            // Listeners are off so that the removals and the insertion below do not each start a
            // validation. onDbChanged then runs once at the end.
            removeListeners();
            var server = (string)_serverComboBox.SelectedItem;
            server = server.ToUpper();
            // Every exact copy of the upper-cased name is removed before it is inserted at index
            // 0, so the chosen server ends up first in the list.
            while (_serverComboBox.Items.Contains(server))
                _serverComboBox.Items.Remove(server);
            _serverComboBox.Items.Insert(0, server);
            _serverComboBox.SelectedItem = server;
            addListeners();
            onDbChanged();
        }

        private void serverComboBox_Leave(object sender, EventArgs e)
        {
            removeListeners();
            // Text the user typed is kept as an upper-cased entry at the top of the list, so it is
            // saved as a recent server when the panel is left.
            var currentText = _serverComboBox.Text.ToUpper();
            if (currentText.Length > 0)
            {
                if (_serverComboBox.Items.Contains(currentText))
                    _serverComboBox.Items.Remove(currentText);
                _serverComboBox.Items.Insert(0, currentText);
                _serverComboBox.SelectedItem = currentText;
            }

            addListeners();
            onDbChanged();
        }

        private void serverComboBox_TextChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void authenticationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void loginTextBox_TextChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void databaseComboBox_TextChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout. ApplyResources sets the localized text, sizes and positions. The
        /// authentication items added here are replaced when initializeAuthenticationComboBox binds
        /// the dictionary.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(SqlServerConfigurationPanel));
            _settingsPanel = new Panel();
            _databaseStatusLabel = new Label();
            _serverStatusLabel = new Label();
            _lblAuthentication = new Label();
            _lblUserName = new Label();
            _userNameTextBox = new TextBox();
            _lblPassword = new Label();
            _passwordTextBox = new TextBox();
            _authenticationComboBox = new ComboBox();
            _serverComboBox = new ComboBox();
            _databaseComboBox = new DbConfigurationPanel.ExpandoComboBox();
            _lblSqlServerDatabase = new Label();
            _lblSqlServerServer = new Label();
            _toolTip1 = new ToolTip(components);
            _serverIconToolTip = new ToolTip(components);
            _databaseIconToolTip = new ToolTip(components);
            _settingsPanel.SuspendLayout();
            SuspendLayout();
            //
            // _settingsPanel
            //
            resources.ApplyResources(_settingsPanel, "_settingsPanel");
            _settingsPanel.Controls.Add(_databaseStatusLabel);
            _settingsPanel.Controls.Add(_serverStatusLabel);
            _settingsPanel.Controls.Add(_lblAuthentication);
            _settingsPanel.Controls.Add(_lblUserName);
            _settingsPanel.Controls.Add(_userNameTextBox);
            _settingsPanel.Controls.Add(_lblPassword);
            _settingsPanel.Controls.Add(_passwordTextBox);
            _settingsPanel.Controls.Add(_authenticationComboBox);
            _settingsPanel.Controls.Add(_serverComboBox);
            _settingsPanel.Controls.Add(_databaseComboBox);
            _settingsPanel.Controls.Add(_lblSqlServerDatabase);
            _settingsPanel.Controls.Add(_lblSqlServerServer);
            _settingsPanel.Name = "_settingsPanel";
            //
            // _databaseStatusLabel
            //
            resources.ApplyResources(_databaseStatusLabel, "_databaseStatusLabel");
            _databaseStatusLabel.ForeColor = Color.FromArgb(192, 0, 0);
            _databaseStatusLabel.Name = "_databaseStatusLabel";
            //
            // _serverStatusLabel
            //
            resources.ApplyResources(_serverStatusLabel, "_serverStatusLabel");
            _serverStatusLabel.ForeColor = Color.FromArgb(192, 0, 0);
            _serverStatusLabel.Name = "_serverStatusLabel";
            //
            // _lblAuthentication
            //
            resources.ApplyResources(_lblAuthentication, "_lblAuthentication");
            _lblAuthentication.Name = "_lblAuthentication";
            _toolTip1.SetToolTip(_lblAuthentication, resources.GetString("_lblAuthentication.ToolTip"));
            //
            // _lblUserName
            //
            resources.ApplyResources(_lblUserName, "_lblUserName");
            _lblUserName.Name = "_lblUserName";
            _toolTip1.SetToolTip(_lblUserName, resources.GetString("_lblUserName.ToolTip"));
            //
            // _userNameTextBox
            //
            resources.ApplyResources(_userNameTextBox, "_userNameTextBox");
            _userNameTextBox.Name = "_userNameTextBox";
            _toolTip1.SetToolTip(_userNameTextBox, resources.GetString("_userNameTextBox.ToolTip"));
            //
            // _lblPassword
            //
            resources.ApplyResources(_lblPassword, "_lblPassword");
            _lblPassword.Name = "_lblPassword";
            //
            // _passwordTextBox
            //
            resources.ApplyResources(_passwordTextBox, "_passwordTextBox");
            _passwordTextBox.Name = "_passwordTextBox";
            _toolTip1.SetToolTip(_passwordTextBox, resources.GetString("_passwordTextBox.ToolTip"));
            _passwordTextBox.UseSystemPasswordChar = true;
            //
            // _authenticationComboBox
            //
            _authenticationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _authenticationComboBox.FormattingEnabled = true;
            _authenticationComboBox.Items.AddRange(new object[]
            {
                resources.GetString("_authenticationComboBox.Items"),
                resources.GetString("_authenticationComboBox.Items1")
            });
            resources.ApplyResources(_authenticationComboBox, "_authenticationComboBox");
            _authenticationComboBox.Name = "_authenticationComboBox";
            _toolTip1.SetToolTip(_authenticationComboBox, resources.GetString("_authenticationComboBox.ToolTip"));
            //
            // _serverComboBox
            //
            resources.ApplyResources(_serverComboBox, "_serverComboBox");
            _serverComboBox.Name = "_serverComboBox";
            _serverComboBox.DropDown += onComboBoxDropDown;
            _serverComboBox.Leave += serverComboBox_Leave;
            //
            // _databaseComboBox
            //
            _databaseComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            _databaseComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            resources.ApplyResources(_databaseComboBox, "_databaseComboBox");
            _databaseComboBox.Name = "_databaseComboBox";
            _databaseComboBox.DropDown += onComboBoxDropDown;
            //
            // _lblSqlServerDatabase
            //
            resources.ApplyResources(_lblSqlServerDatabase, "_lblSqlServerDatabase");
            _lblSqlServerDatabase.Name = "_lblSqlServerDatabase";
            _toolTip1.SetToolTip(_lblSqlServerDatabase, resources.GetString("_lblSqlServerDatabase.ToolTip"));
            //
            // _lblSqlServerServer
            //
            resources.ApplyResources(_lblSqlServerServer, "_lblSqlServerServer");
            _lblSqlServerServer.Name = "_lblSqlServerServer";
            _toolTip1.SetToolTip(_lblSqlServerServer, resources.GetString("_lblSqlServerServer.ToolTip"));
            //
            // SqlServerConfigurationPanel
            //
            Controls.Add(_settingsPanel);
            Name = "SqlServerConfigurationPanel";
            resources.ApplyResources(this, "$this");
            Leave += DBConfigurationPanel_Leave;
            _settingsPanel.ResumeLayout(false);
            _settingsPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
