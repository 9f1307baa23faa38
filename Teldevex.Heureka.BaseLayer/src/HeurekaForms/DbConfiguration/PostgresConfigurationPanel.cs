/*
 * Lets the user enter host, port, user name, password and database for a PostgreSQL connection,
 * and keeps one status for the server and one for the database, shown as labels with tooltips.
 * Every edit ends in onDbChanged, which copies the control values into the shared DbConfig, resets
 * the affected statuses to Unvalidated and starts validateConnectionAsync on a thread-pool task.
 * That round checks the server first, with a five-second polling timeout and progress reports,
 * then lists the databases of the configured type, then checks the chosen database name. Status
 * changes raise DbConfig events whose handlers move to the UI thread with BeginInvoke. Listeners
 * are detached while the code itself rewrites control values, so those writes don't start another
 * round. Server suggestions come from a local PostgreSQL service and from stored recent entries,
 * and the list is written back when the panel loses focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceProcess;
using TimeoutException = System.TimeoutException;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DotNetMagic2025.Controls.PanelsEx;
using MultiLang;
using Microsoft.Win32;
using Npgsql;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Security;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    /// <summary>
    /// Control for configuring a PostgreSQL connection.
    /// </summary>
    [CLSCompliant(false)]
    public sealed partial class PostgresConfigurationPanel : DbConfigurationPanel
    {
        #region DbConfig

        // Groups all the part of the config that need to trigger events, so user only sets value and the rest is automatically checked
        private class DbConfig
        {
            /// <summary>
            /// Holds 0 when the port box has no parsable number, because onDbChanged copies the
            /// parsed value here.
            /// </summary>
            public int Port { get; set; }
            public string DatabaseName { get; set; } = string.Empty;
            public string ServerName { get; set; } = string.Empty;

            public string UserName { get; set; } = string.Empty;
            public string Password { get; set; } = string.Empty;
                /// <summary>
                /// The setters below raise their event only on a real change, so assigning the same
                /// status twice causes no repeated UI update.
                /// </summary>
                private ConnectionStatus _serverStatus;
            private ConnectionStatus _databaseStatus;

            public ConnectionStatus ServerStatus
            {
                get => _serverStatus;

                set
                {
                    // An equal value returns early, so neither the event nor the database seeding
                    // below runs.
                    if (_serverStatus == value)
                        return;
                    // The event fires before the database status is seeded, so ServerStatusChanged
                    // handlers still see the old database status. For example, a server going to
                    // Invalid then also sets DatabaseStatus to Invalid, while a server turning
                    // Valid leaves the database status unchanged.
                    _serverStatus = value;
                    ServerStatusChanged?.Invoke(this, EventArgs.Empty);

                    // seed database status on server status
                    if (_databaseStatus != _serverStatus &&
                        _serverStatus is ConnectionStatus.Unvalidated or ConnectionStatus.NameError or ConnectionStatus.Invalid)
                        DatabaseStatus = _serverStatus;
                }
            }

            public ConnectionStatus DatabaseStatus
            {
                get => _databaseStatus;

                set
                {
                    if (_databaseStatus == value)
                        return;
                    _databaseStatus = value;
                    DatabaseStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// RequiredTables and DbCanBeEmpty are set together through SetRequiredTables.
            /// </summary>
            public string[] RequiredTables { get; set; }
            public bool DbCanBeEmpty { get; set; }
            /// <summary>
            /// Chooses the test readDatabasesAsync applies to each database: Forest and Result are
            /// handled there, and any other type throws ArgumentException.
            /// </summary>
            public DatabaseType DatabaseType { get; set; }

            public event EventHandler ServerStatusChanged;
            public event EventHandler DatabaseStatusChanged;
        }

        #endregion

        #region ConnectionValidatorOperation

        /// <summary>
        /// Checks the server and then the database for a given connection string in a single big
        /// step, reporting a testing message before it starts and leaving the outcome in two linked
        /// booleans plus the last error text.
        /// </summary>
        private class ConnectionValidatorOperation : LongRunningOperationBase
        {
            private string _lastError;
            private DbProvider _connectionProvider;
            private string _connectionString;
            private DbConfigurationMode _configurationMode;
            private string[] _requiredTables;
            private bool _dbCanBeEmpty;
            /// <summary>
            /// These two flags are only changed through the property setters below, which keep them
            /// consistent: a database can never be true while the server is false.
            /// </summary>
            private bool _serverStatus;
            private bool _databaseStatus;

            public ConnectionValidatorOperation(DbProvider connectionProvider, string connectionString,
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

                // Example: after a database success both flags are true; setting ServerStatus to
                // false then resets both to false.
                private set
                {
                    // a failing server also fails the database
                    if (value)
                        _serverStatus = true;
                    else
                        _serverStatus = _databaseStatus = false;
                }
            }

            public bool DatabaseStatus
            {
                get => _databaseStatus;

                private set
                {
                    // a working database implies a working server
                    if (value)
                        _serverStatus = _databaseStatus = true;
                    else
                        _databaseStatus = false;
                }
            }

            public override int NumberOfBigSteps => 1;

            public override void DoWork()
            {
                OnStatusChanged(Resource1.DBConfigurationPanel_TestingConnection, 1);
                // The same validator is asked twice: with true for the server check and with false
                // for the database check, matching how isServerValid uses the true form.
                var validator = ConnectionValidator.Create(_connectionProvider, _connectionString);

                // A failed server check ends the run with both flags false and the exception text,
                // or an empty string, as the error.
                if (!validator.IsConnectionValid(true))
                {
                    ServerStatus = false;
                    _lastError = validator.LastException?.Message ?? string.Empty;
                    return;
                }
                ServerStatus = true;

                if (!validator.IsConnectionValid(false))
                {
                    DatabaseStatus = false;
                    _lastError = validator.LastException?.Message ?? string.Empty;
                    return;
                }

                // In Write mode a database that does not exist still ends with DatabaseStatus
                // true, and no error text is stored for it.
                if (_configurationMode == DbConfigurationMode.Write && !validator.Exists())
                {
                    DatabaseStatus = true;
                    return;
                }

                // In every other case the database counts as working, and any exception message
                // the validator recorded is still kept as the last error.
                DatabaseStatus = true;
                if (validator.LastException != null)
                    _lastError = validator.LastException.Message;
            }
        }

        #endregion

        /// <summary>
        /// The single shared state of the panel; it is written on the UI thread by onDbChanged and
        /// on pool threads by the validation tasks.
        /// </summary>
        private readonly DbConfig _dbConfig = new DbConfig();

        /// <summary>
        /// Keeps the raw string passed to SetConnection, before it is parsed into the controls.
        /// </summary>
        public string LastSqlConnectionString;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PostgresConfigurationPanel()
        {
            // Server suggestions are filled before addListeners, so selecting the first suggestion
            // does not reach serverComboBox_SelectedIndexChanged.
            InitializeComponent();
            initializeServerComboBox();
            initializeValidators();
            addListeners();
            _databaseComboBox.Enabled = false;
            // Forwards the DbConfig database event to the panel's public event; it is attached
            // only here, so removeListeners never detaches it.
            _dbConfig.DatabaseStatusChanged += (sender, e) => DatabaseStatusChanged?.Invoke(sender, e);
            DbConfigurationMode = DbConfigurationMode.Read;
        }

        /// <summary>
        /// Fires after the database status changes.
        /// </summary>
        public override event EventHandler DatabaseStatusChanged;
        /// <summary>
        /// Fires after the validation progress in % changes, can be used to update progress bars
        /// </summary>
        public override event EventHandler<int> ValidationProgressChanged;

        /// <summary>
        /// Configuration mode, read or write
        /// </summary>
        [Description("Mode in which panel should be")]
        [Category("Heureka")]
        [DefaultValue(DbConfigurationMode.Read)]
        public override DbConfigurationMode DbConfigurationMode { get; set; }

        public override DbProvider ConnectionProvider => DbProvider.PostgreSQL;

        public override DatabaseType DatabaseType
        {
            get => _dbConfig.DatabaseType;

            set => _dbConfig.DatabaseType = value;
        }

        /// <summary>
        /// Returns null while the connection string or the database name is empty; otherwise it
        /// builds a new DBInfo on every read, whatever the current status.
        /// </summary>
        public override Heureka.BaseLayer.DbHandling.DBInfo SelectedDb
        {
            get
            {
                if (string.IsNullOrEmpty(ConnectionString) ||
                    string.IsNullOrEmpty(_dbConfig.DatabaseName))
                    return null;

                return new Heureka.BaseLayer.DbHandling.DBInfo(DatabaseType, ConnectionProvider, ConnectionString);
            }
        }

        /// <summary>
        /// Rebuilt from _dbConfig on every read, so it reflects the values last copied by
        /// onDbChanged rather than what the controls currently show.
        /// </summary>
        public override string ConnectionString =>
            DbConnectionStringBuilder.Postgres(_dbConfig.ServerName, _dbConfig.DatabaseName, _dbConfig.Port,
                _dbConfig.UserName, _dbConfig.Password);

        public override string LastDbValidationError { get; protected set; }

        /// <summary>
        /// ValidButNotFound counts as valid here, just as in ConnectionIsValid.
        /// </summary>
        public override bool DatabaseIsValid =>
            _dbConfig.DatabaseStatus is ConnectionStatus.Valid or ConnectionStatus.ValidButNotFound;


        /// <summary>
        /// Must stay paired with removeListeners, since calling it twice in a row would attach
        /// every handler twice. The port box handlers are wired in InitializeComponent and stay
        /// attached the whole time.
        /// </summary>
        private void addListeners()
        {
            _serverComboBox.SelectedIndexChanged += serverComboBox_SelectedIndexChanged;
            _serverComboBox.TextChanged += serverComboBox_TextChanged;

            _databaseComboBox.SelectedIndexChanged += databaseComboBox_SelectedIndexChanged;
            _databaseComboBox.TextChanged += databaseComboBox_TextChanged;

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

            _userNameTextBox.TextChanged -= loginTextBox_TextChanged;
            _passwordTextBox.TextChanged -= passwordTextBox_TextChanged;

            _dbConfig.ServerStatusChanged -= serverValidation_StatusChanged;
            _dbConfig.DatabaseStatusChanged -= databaseValidation_StatusChanged;
        }

        /// <summary>
        /// Merges the detected local hosts with up to ten stored entries, upper-cased and
        /// de-duplicated ignoring case, so a detected "localhost" and a stored "LOCALHOST" are kept
        /// only once. The first entry is then selected if the list is not empty.
        /// </summary>
        private void initializeServerComboBox()
        {
            var serverSet = getServerInstances().ToHashSet(StringComparer.InvariantCultureIgnoreCase);

            for (int i = 0; i < 10; ++i) // Last 10 DBs for this type
            {
                string server = GetDatabaseFromStore(i).ToUpper();
                if (server.Length > 0)
                    serverSet.Add(server);
            }

            serverSet.ForEach(server => addToComboBox(_serverComboBox, server));
            if (_serverComboBox.Items.Count > 0)
                _serverComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Each pipeline runs its validators in the order given here. Database names must be
        /// non-empty, at most 128 characters, pass the regex filter, contain no whitespace and not
        /// be one of the listed words. Host names must be non-empty, at most 128 characters and
        /// free of whitespace. User names must be non-empty and at most 128 characters. Messages
        /// are built through the self lambdas, so they can read values such as MaxLength or
        /// ReservedWord from the validator.
        /// </summary>
        private void initializeValidators()
        {
            _databaseValidator = new StringValidatorPipeline().AddRange(new IStringValidator[]
            {
                new NotEmptyValidator(self => Resource1.DBConfigurationPanel_DataBaseNameMissingError),
                new MaxLengthValidator(128, self => $"{Resource1.DBConfigurationPanel_DataBaseNameOverflowError}{self.MaxLength}."),
                new RegexFilterValidator(new Regex("[a-zA-ZåäöÅÄÖ_][a-zA-ZåäöÅÄÖ0-9_]*"), self => string.Format(Resource1.DbConfigurationPanel_ServerDatabaseCharacterError, Resource1.DbConfigurationPanel_Database.ToLower())),
                new WhiteSpaceValidator(self => string.Format(Resource1.DbConfigurationPanel_SpaceInNameError, Resource1.DbConfigurationPanel_Database.ToLower())),
                new KeyWordValidator(new[]
                {

                    "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER",
                    "TABLE", "DATABASE"
                }, self => string.Format(Resource1.DbConfigurationPanel_NameKeywordError, self.ReservedWord))
            });
            _hostValidator = new StringValidatorPipeline().AddRange(new IStringValidator[]
            {
                new NotEmptyValidator(_ => Resource1.DBConfigurationPanel_ServerNameMissingError),
                new MaxLengthValidator(128, self => $"{Resource1.DBConfigurationPanel_ServerNameOverflowError}{self.MaxLength}."),
                new WhiteSpaceValidator(_ => string.Format(Resource1.DbConfigurationPanel_SpaceInNameError, "host")),
            });
            _userNameValidator = new StringValidatorPipeline().AddRange(new IStringValidator[]
            {
                new NotEmptyValidator(_ => "User name cannot be empty."),
                new MaxLengthValidator(128,
                    self => $"Username is too long, the max length is {self.MaxLength}.")
            });
        }

        /// <summary>
        /// Does nothing unless the server status is Valid. The current database name is captured
        /// before the await, so the earlier choice is reselected if it is still listed; the list
        /// itself is updated on the UI thread through BeginInvoke.
        /// </summary>
        private async Task updateDatabaseNameComboBoxAsync()
        {
            IList<string> databases;
            string selectedDb;
            try
            {
                removeListeners();

                if (_dbConfig.ServerStatus != ConnectionStatus.Valid)
                    return;

                selectedDb = _dbConfig.DatabaseName;
                databases = await readDatabasesAsync(_dbConfig.ServerName);
                BeginInvoke(() => updateDatabaseComboBox(databases, selectedDb));
            }
            finally
            {
                addListeners();
            }
        }

        /// <summary>
        /// Can be called from any thread, because it re-posts itself to the UI thread; the label
        /// and the combo box are always switched together.
        /// </summary>
        private void toggleDatabaseComboBox(bool enabled)
        {
            if (InvokeRequired)
            {
                BeginInvoke(() => toggleDatabaseComboBox(enabled));
                return;
            }

            if (_databaseComboBox.Enabled == enabled) return;
            _lblSqlServerDatabase.Enabled = enabled;
            _databaseComboBox.Enabled = enabled;
        }

        /// <summary>
        /// After refilling, selects the earlier name if the list contains it (an exact,
        /// case-sensitive match); otherwise it selects the first item, or -1 when the list is
        /// empty.
        /// </summary>
        private void updateDatabaseComboBox(IList<string> databases, string selectedDb)
        {
            _databaseComboBox.BeginUpdate();
            _databaseComboBox.Items.Clear();
            databases.ForEach(db => addToComboBox(_databaseComboBox, db));
            if (_databaseComboBox.Items.Contains(selectedDb))
                _databaseComboBox.SelectedItem = selectedDb;
            else
                _databaseComboBox.SelectedIndex = _databaseComboBox.Items.Count > 0 ? 0 : -1;
            _databaseComboBox.EndUpdate();
        }

        /// <summary>
        /// Sets the drop-down width to the widest item measured in the combo box's font, but never
        /// narrower than the box itself. For example, with a 120 px box and a longest item of 180
        /// px the width becomes 180.
        /// </summary>
        private static void adjustComboBoxDropDownWidth(ComboBox comboBox)
        {
            comboBox.DropDownWidth = comboBox.Items.Cast<string>().Select(s => TextRenderer.MeasureText(s, comboBox.Font).Width).Append(comboBox.Width).Max();
        }

        /// <summary>
        /// Skips blank items and items already present ignoring case, so "Forest" is not added when
        /// "FOREST" is already listed.
        /// </summary>
        private void addToComboBox(ComboBox comboBox, string item)
        {
            if (!string.IsNullOrWhiteSpace(item) && comboBox.Items.Cast<string>().All(s => !s.Equals(item, StringComparison.OrdinalIgnoreCase)))
                comboBox.Items.Add(item);
        }

        /// <summary>
        /// Takes the first Windows service whose name starts with "postgresql", reads its ImagePath
        /// from the registry and uses the quoted directory after -D to find postgresql.conf. The
        /// port comes from the first line starting with "port", so "port = 5433" gives 5433;
        /// without a matching line or number it falls back to 5432. Any missing step returns an
        /// empty list.
        /// </summary>
        private IList<string> getServerInstances()
        {
            // Find PostgreSQL Windows services; other systems have none to list (Mono has no service
            // controller there)
            if (!OperatingSystem.IsWindows())
                return [];
            var serviceName = ServiceController.GetServices()
                       .Where(s => s.ServiceName.StartsWith("postgresql", StringComparison.OrdinalIgnoreCase))
                       .Select(s => s.ServiceName).FirstOrDefault();
            if (serviceName is null)
                return [];

            using var serviceKey = Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\Services\{serviceName}");
            if (serviceKey is null)
                return [];

            // Get configuration path
            if (serviceKey.GetValue("ImagePath") is not string imagePath)
                return [];
            Match dataMatch = Regex.Match(imagePath, "-D\\s+\"([^\"]+)\"");
            if (!dataMatch.Success)
                return [];
            string confFile = Path.Combine(dataMatch.Success ? dataMatch.Groups[1].Value : null, "postgresql.conf");
            if (!File.Exists(confFile))
                return [];

            // Parse port number from configuration
            string confText = File.ReadLines(confFile).FirstOrDefault(l => l.TrimStart().StartsWith("port"));
            int port = confText != null && int.TryParse(Regex.Match(confText, @"=\s*(\d+)").Groups[1].Value, out int num) ? num : 5432;

            // Confirm connection
            var addresses = (new[] { "localhost", "192.168.1.10", "192.168.1.11" })
                .Select(async host => {
                    // isConnected completes synchronously, so the async lambdas run the probes one
                    // after another, each waiting up to 200 ms for the TCP connect; any exception
                    // counts as not reachable.
                    Task<bool> isConnected(string host) {
                        try {
                            using var client = new TcpClient();
                            return Task.FromResult(client.ConnectAsync(host, port).Wait(200) && client.Connected);
                        }
                        catch {
                            return Task.FromResult(false);
                        }
                    }
                    return await isConnected(host) ? host : null;
                });
            // Blocks until all probes finish and keeps the hosts that answered, in the order they
            // were probed.
            string[] instances = Task.WhenAll(addresses).GetAwaiter().GetResult().Where(s => s != null).ToArray();
            // The detected port is written to DbConfig and to the port box only when at least one
            // host answered.
            if (instances.Any()) {
                _dbConfig.Port = port;
                _portTextBox.Text = port.ToString();
            }
            return instances;
        }

        /// <summary>
        /// Sets the connection.
        /// </summary>
        /// <param name="connectionString"></param>
        public override void SetConnection(string connectionString)
        {
            LastSqlConnectionString = connectionString;

            // parseConnectionString ends by calling onDbChanged, so loading a connection already
            // starts a validation round.
            parseConnectionString(connectionString);

            // The host text is cleared with listeners attached, so this write fires
            // serverComboBox_TextChanged and runs onDbChanged once more.
            if (string.IsNullOrWhiteSpace(connectionString))
                _serverComboBox.Text = string.Empty;

            // Records the string built from the loaded values, so only a later edit counts as a
            // change in onDbChanged.
            _oldConnectionString = ConnectionString;
        }

        public override void SetConnection(string connectionString, DatabaseType databaseType)
        {
            // The type is set before parsing, so the database filtering triggered by the load
            // already uses the new type.
            _dbConfig.DatabaseType = databaseType;
            SetConnection(connectionString);
        }

        public override void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            _dbConfig.DbCanBeEmpty = canBeEmpty;
            _dbConfig.RequiredTables = requiredTables;
        }

        /// <summary>
        /// Re-runs the name and port checks synchronously, which also overwrites
        /// LastDbValidationError, and then relies on the last database status without opening a
        /// connection.
        /// </summary>
        public override bool ConnectionIsValid()
        {
            if (!userInputIsValid())
                return false;

            return _dbConfig.DatabaseStatus is ConnectionStatus.Valid or ConnectionStatus.ValidButNotFound;
        }

        public override bool CanCreateDb()
        {
            // Opens a connection synchronously on the calling thread, using the connection string
            // as currently built.
            return GetValidator(ConnectionString).UserHasPermission(DBPermission.CREATE_DATABASE);
        }

        /// <summary>
        /// A bad host gives NameError, while a bad user name gives Unvalidated, so the server stays
        /// untested rather than failing. Only when both names pass does it try a real connection.
        /// It runs on a pool thread, started from validateServerInputAsync.
        /// </summary>
        private ConnectionStatus isServerValid()
        {
            if (!isSourceNameValid(_dbConfig.ServerName, _hostValidator))
                return ConnectionStatus.NameError;
            if (!isSourceNameValid(_dbConfig.UserName, _userNameValidator))
                return ConnectionStatus.Unvalidated;

            var validator = GetValidator(ConnectionString);
            bool success = validator.IsConnectionValid(true);
            if (!success)
                LastDbValidationError = validator.LastException.Message;

            return success ? ConnectionStatus.Valid : ConnectionStatus.Invalid;
        }

        /// <summary>
        /// Listeners are removed and _changingConnectionString is set, so the control writes below
        /// cause neither event handling nor an onDbChanged call until the finally block runs
        /// onDbChanged once.
        /// </summary>
        private void parseConnectionString(string connectionString)
        {
            try
            {
                removeListeners();
                _changingConnectionString = true;
                var sb = new NpgsqlConnectionStringBuilder(connectionString);
                addToComboBox(_serverComboBox, sb.Host);
                _serverComboBox.SelectedItem = _serverComboBox.Items.Cast<string>().FirstOrDefault(s => s.Equals(sb.Host, StringComparison.OrdinalIgnoreCase));
                _portTextBox.Text = sb.Port.ToString();
                _userNameTextBox.Text = sb.Username ?? string.Empty;
                try
                {
                    // The stored password is passed through CryptoProvider.DecryptString; if it
                    // cannot be decrypted the password box is left empty instead of the error
                    // propagating.
                    _passwordTextBox.Text = CryptoProvider.DecryptString(sb.Password ?? string.Empty, DbProvider.PostgreSQL.ToString()) ?? string.Empty;
                }
                catch (CryptographicException)
                {
                    _passwordTextBox.Text = "";
                }
                _databaseComboBox.Text = sb.Database ?? string.Empty;
            }
            finally
            {
                _changingConnectionString = false;
                onDbChanged();
                addListeners();
            }
        }

        /// <summary>
        /// Checks host, database, user name and port in that order and stops at the first failure,
        /// whose message is left in LastDbValidationError. The port must be numeric and not
        /// negative, so 0 is accepted.
        /// </summary>
        private bool userInputIsValid()
        {
            if (!isSourceNameValid(_dbConfig.ServerName, _hostValidator))
                return false;
            if (!isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator))
                return false;
            if (!isSourceNameValid(_dbConfig.UserName, _userNameValidator))
                return false;

            if (!int.TryParse(_portTextBox.Text, out int port) || port < 0)
            {
                LastDbValidationError = "Port must be a valid number.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// suppressError lets the status display check a name without replacing the error text
        /// already stored.
        /// </summary>
        private bool isSourceNameValid(string name, StringValidatorPipeline validator, bool suppressError = false)
        {
            var result = validator.Validate(name);
            if (!suppressError)
                LastDbValidationError = result.ErrorMessage;
            return result.IsValid;
        }

        /// <summary>
        /// Lists all databases through a validator on the current connection, then rewrites the
        /// builder's Database for each one and tests it with IsForestDb or IsResultDb according to
        /// DatabaseType. These tests block and run one database at a time, so the time taken grows
        /// with the number of databases.
        /// </summary>
        private async Task<IList<string>> readDatabasesAsync(string server)
        {
            NpgsqlConnectionStringBuilder sb = new NpgsqlConnectionStringBuilder(ConnectionString);
            ConnectionValidator validator = GetValidator(sb.ConnectionString);
            return (await validator.GetDatabases()).Where(db =>
            {
                sb.Database = db;
                validator = GetValidator(sb.ConnectionString);
                switch (DatabaseType)
                {
                    case DatabaseType.ForestDb: return validator.IsForestDb().GetAwaiter().GetResult();
                    case DatabaseType.ResultDb: return validator.IsResultDb().GetAwaiter().GetResult();
                    default: throw new ArgumentException();
                }
            }).ToList();
        }

        public override void UpdatePanel()
        {
            // Used for triggering updates outside of textbox change events
            onDbChanged();
        }

        /// <summary>
        /// Returns at once while parseConnectionString is filling the controls. A change in host,
        /// user, port or password resets the server status, which through the DbConfig setter also
        /// resets the database status. A change in the database name alone resets only the
        /// database. For example, editing just the database name leaves a Valid server as it is, so
        /// the new round skips the server check and goes straight to the database check.
        /// </summary>
        private void onDbChanged()
        {
            if (_changingConnectionString) return;
            int port = int.TryParse(_portTextBox.Text, out int num) ? num : 0;

            if (!string.Equals(_dbConfig.ServerName, _serverComboBox.Text) ||
                !string.Equals(_dbConfig.UserName, _userNameTextBox.Text) ||
                !object.Equals(_dbConfig.Port, port) ||
                !string.Equals(_dbConfig.Password, _passwordTextBox.Text))
                _dbConfig.ServerStatus = ConnectionStatus.Unvalidated;
            if (!string.Equals(_dbConfig.DatabaseName, _databaseComboBox.Text))
                _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;
            (_dbConfig.ServerName, _dbConfig.DatabaseName, _dbConfig.Port, _dbConfig.UserName, _dbConfig.Password) =
                (_serverComboBox.Text, _databaseComboBox.Text, port, _userNameTextBox.Text, _passwordTextBox.Text);

            // Any change in the built string, including the port, marks the database as
            // unvalidated even when the field comparisons above did not.
            string newConnectionString = ConnectionString;
            if (newConnectionString != _oldConnectionString)
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;
                _oldConnectionString = newConnectionString;
            }

            // Let validation be async
            _ = Task.Run(validateConnectionAsync);
        }

        /// <summary>
        /// Cancels and replaces the token of the previous round, so a new edit stops an earlier
        /// round at its next cancellation check. The server is checked, and the database list
        /// refreshed, only when the server status is Unvalidated, and the database only when its
        /// own status is Unvalidated.
        /// </summary>
        private async Task validateConnectionAsync()
        {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            var oldCts = Interlocked.Exchange(ref _cts, cts);
            oldCts?.Cancel();
            oldCts?.Dispose();

            if (_dbConfig.ServerStatus == ConnectionStatus.Unvalidated)
            {
                await validateServerInputAsync(token);

                await Task.Run(updateDatabaseNameComboBoxAsync, token);
            }

            // Runs after every round, so the database box follows the server status even when the
            // server step was skipped.
            BeginInvoke(() => toggleDatabaseComboBox(_dbConfig.ServerStatus == ConnectionStatus.Valid));

            if (_dbConfig.DatabaseStatus == ConnectionStatus.Unvalidated)
                await validateDatabaseInputAsync(token);
        }

        /// <summary>
        /// Polls every 200 ms for up to 5000 ms. No progress is reported on the first pass; after
        /// that it reports 100*t/5000, so 4% at t=200 and 96% at t=4800. Reaching the limit throws
        /// a TimeoutException, which the general catch turns into Invalid with that message. The
        /// timeout only stops the waiting, while isServerValid itself keeps running.
        /// </summary>
        private async Task validateServerInputAsync(CancellationToken token)
        {
            Task<ConnectionStatus> validateServerTask = null;
            try
            {
                validateServerTask = Task.Run(isServerValid, token);
                const int maxTime = 5000;
                const int timeStep = 200;
                for (int t = 0; t < maxTime; t += timeStep)
                {
                    if (validateServerTask.IsCompleted)
                        break;
                    if (t >= timeStep)
                        reportValidationProgress(100 * t / maxTime);
                    await Task.Delay(timeStep, token);
                    // This runs once, after the first wait, so the database box reflects the
                    // current server status while the check is still in progress.
                    if (t == timeStep) BeginInvoke(() => toggleDatabaseComboBox(_dbConfig.ServerStatus == ConnectionStatus.Valid));
                    token.ThrowIfCancellationRequested();
                }

                if (!validateServerTask.IsCompleted)
                    throw new TimeoutException("Connection Failed: Database server connection attempt timed out.");
                _dbConfig.ServerStatus = await validateServerTask;
            }
            catch (OperationCanceledException)
            {
                if (validateServerTask?.IsCompleted == true)
                    validateServerTask.Dispose();
                _dbConfig.ServerStatus = ConnectionStatus.Unvalidated;
            }
            catch (Exception e)
            {
                LastDbValidationError = e.Message;
                _dbConfig.ServerStatus = ConnectionStatus.Invalid;
            }
            finally
            {
                // The final report is 100 for a valid server and 0 in every other case, whether
                // the check failed, timed out or was cancelled.
                reportValidationProgress(_dbConfig.ServerStatus == ConnectionStatus.Valid ? 100 : 0);
            }
        }

        private void reportValidationProgress(int percentage)
        {
            // Clamps the value to 0–100 before raising the event, so 130 is sent as 100 and -5 as
            // 0.
            ValidationProgressChanged?.Invoke(this, Math.Max(Math.Min(percentage, 100), 0));
        }

        /// <summary>
        /// A name that fails the pipeline gives NameError without contacting the server. Otherwise
        /// DbExists runs on a pool thread: true gives Valid, false gives ValidButNotFound.
        /// </summary>
        private async Task validateDatabaseInputAsync(CancellationToken token)
        {
            if (!isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator))
            {
                _dbConfig.DatabaseStatus = ConnectionStatus.NameError;
                return;
            }

            _dbConfig.DatabaseStatus = await Task.Run(DbExists, token) ? ConnectionStatus.Valid : ConnectionStatus.ValidButNotFound;
        }

        /// <summary>
        /// Clears with listeners attached, so the Text write below fires
        /// databaseComboBox_TextChanged and starts a new round.
        /// </summary>
        public void ClearDatabaseNames()
        {
            _databaseComboBox.Items.Clear();
            _databaseComboBox.SelectedIndex = -1;
            _databaseComboBox.Text = string.Empty;
        }

        /// <summary>
        /// _oldConnectionString is the last string seen by onDbChanged or SetConnection; _cts
        /// belongs to the current validation round; _changingConnectionString is true only while
        /// parseConnectionString runs.
        /// </summary>
        private string _oldConnectionString;
        private CancellationTokenSource _cts;
        private StringValidatorPipeline _databaseValidator;
        private StringValidatorPipeline _hostValidator;
        private StringValidatorPipeline _userNameValidator;
        private bool _changingConnectionString;

        /// <summary>
        /// The database label is reset to red each time and turns black only for ValidButNotFound.
        /// For Invalid and NameError the stored error is split into one sentence per line, so "Host
        /// missing. Check input." becomes two lines. ValidButNotFound is rejected for the server,
        /// and any other status removes the tooltip by setting null.
        /// </summary>
        private void updateStatusLabel(bool isServer, ConnectionStatus status, string nameErrorPrefix = null)
        {
            string newToolTip;
            var toolTip = isServer ? _serverIconToolTip : _databaseIconToolTip;
            var statusLabel = isServer ? _serverStatusLabel : _databaseStatusLabel;

            if (!isServer) // Reset
                _databaseStatusLabel.ForeColor = Color.FromArgb(192, 0, 0);

            switch (status)
            {
                case ConnectionStatus.Valid:
                    newToolTip = isServer ? Resource1.DbConfigurationPanel_ServerSuccessMessage : Resource1.DbConfigurationPanel_DatabaseSuccessMessage;
                    break;
                case ConnectionStatus.Unvalidated:
                    newToolTip = isServer ? Resource1.DbConfigurationPanel_ServerValidatingMessage : Resource1.DbConfigurationPanel_DatabaseValidatingMessage;
                    break;
                case ConnectionStatus.Invalid:
                    newToolTip = LastDbValidationError.Replace(". ", "." + Environment.NewLine);
                    break;
                case ConnectionStatus.NameError:
                    newToolTip = nameErrorPrefix + Environment.NewLine + LastDbValidationError.Replace(". ", "." + Environment.NewLine);
                    break;
                case ConnectionStatus.ValidButNotFound:
                    if (!isServer)
                        newToolTip = Resource1.DbConfigurationPanel_DatabaseNotFoundMessage;
                    else
                        throw new InvalidOperationException("Invalid status for servers.");
                    _databaseStatusLabel.ForeColor = Color.Black;
                    break;
                default:
                    newToolTip = null;
                    break;
            }

            toolTip.SetToolTip(statusLabel, newToolTip);
        }

        /// <summary>
        /// The server label stays hidden for Valid and Unvalidated, so it appears only for failing
        /// statuses.
        /// </summary>
        private void updateServerStatus()
        {
            if (_dbConfig.ServerStatus == ConnectionStatus.Valid || _dbConfig.ServerStatus == ConnectionStatus.Unvalidated)
                _serverStatusLabel.Visible = false;
            else
                _serverStatusLabel.Visible = true;
            updateStatusLabel(true, _dbConfig.ServerStatus, "Name error: " + _dbConfig.ServerName);
        }

        /// <summary>
        /// The database label is shown only while the server is Valid and the database status is
        /// neither Unvalidated nor Valid. The name-error prefix uses the server name when the
        /// database name passes the pipeline and the database name when it does not.
        /// </summary>
        private void updateDatabaseStatus()
        {
            if (_dbConfig.DatabaseStatus == ConnectionStatus.Unvalidated ||
                _dbConfig.DatabaseStatus == ConnectionStatus.Valid ||
                _dbConfig.ServerStatus != ConnectionStatus.Valid)
                _databaseStatusLabel.Visible = false;
            else
                _databaseStatusLabel.Visible = true;
            string dbName = isSourceNameValid(_dbConfig.DatabaseName, _databaseValidator, true) ? _dbConfig.ServerName : _dbConfig.DatabaseName;
            updateStatusLabel(false, _dbConfig.DatabaseStatus, "Name error: " + dbName);
        }

        private void onComboBoxDropDown(object sender, EventArgs e)
        {
            adjustComboBoxDropDownWidth(sender as ComboBox);
        }

        #region Event handlers

        /// <summary>
        /// DbConfig events are raised on pool threads during validation, so the label update is
        /// posted to the UI thread.
        /// </summary>
        private void serverValidation_StatusChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(updateServerStatus);
                return;
            }

            updateServerStatus();
        }

        private void databaseValidation_StatusChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(updateDatabaseStatus);
                return;
            }

            updateDatabaseStatus();
        }

        /// <summary>
        /// Stores up to the first ten server entries in list order, and the selection handlers keep
        /// the latest choice at the front. The next construction reads all ten of them back.
        /// </summary>
        private void DBConfigurationPanel_Leave(object sender, EventArgs e)
        {
            // Cache all DB history
            var config = Configuration.Instance;
            for (int i = 0; i < Math.Min(10, _serverComboBox.Items.Count); ++i) // Keep last 10 servers
            {
                config.GetStore(ml.ml_string(55, "Recent Databases")).
                    SetString(GetDatabaseStoreId(i), (string)_serverComboBox.Items[i]);
            }
        }

        /// <summary>
        /// Removes every copy of the chosen item, then reinserts it at the front and reselects it.
        /// Listeners are off while this happens, so onDbChanged runs only once at the end.
        /// </summary>
        private void serverComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_serverComboBox.SelectedIndex < 0)
                return;

            removeListeners();

            string item = (string)_serverComboBox.SelectedItem;
            while (_serverComboBox.Items.Contains(item))
                _serverComboBox.Items.Remove(item);

            _serverComboBox.Items.Insert(0, item);
            _serverComboBox.SelectedItem = item;

            addListeners();
            onDbChanged();
        }

        /// <summary>
        /// Hand-typed host text is moved to the front of the list and selected in the same way when
        /// focus leaves the box.
        /// </summary>
        private void serverComboBox_Leave(object sender, EventArgs e)
        {
            removeListeners();

            string item = _serverComboBox.Text;
            if (item.Length > 0)
            {
                // Insert at start of list
                if (_serverComboBox.Items.Cast<string>().Any(listItem => listItem.Equals(item, StringComparison.InvariantCultureIgnoreCase)))
                    _serverComboBox.Items.Remove(_serverComboBox.Items.Cast<string>().First(listItem => listItem.Equals(item, StringComparison.InvariantCultureIgnoreCase)));
                _serverComboBox.Items.Insert(0, item);
                _serverComboBox.SelectedItem = item;
            }

            addListeners();
            onDbChanged();
        }

        /// <summary>
        /// Marks keys whose value is not a digit as handled. Non-numeric port text is still
        /// rejected by userInputIsValid and read as port 0 by onDbChanged.
        /// </summary>
        private void _portTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!char.IsDigit((char)e.KeyValue))
                e.Handled = true;
        }

        /// <summary>
        /// Every text and selection handler below leads into onDbChanged, which decides what to
        /// reset and starts a new round.
        /// </summary>
        private void serverComboBox_TextChanged(object sender, EventArgs e)
        {
            onDbChanged();
        }

        private void _portTextBox_TextChanged(object sender, EventArgs e)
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

        #endregion
    }

    sealed partial class PostgresConfigurationPanel
    {
        private System.Windows.Forms.Panel _settingsPanel;
        private System.Windows.Forms.ComboBox _serverComboBox;
        private ExpandoComboBox _databaseComboBox;
        private System.Windows.Forms.Label _lblSqlServerDatabase;
        private System.Windows.Forms.Label _lblPostgresHost;
        private System.Windows.Forms.TextBox _passwordTextBox;
        private System.Windows.Forms.TextBox _userNameTextBox;
        private System.Windows.Forms.Label _lblPassword;
        private System.Windows.Forms.Label _lblUserName;
        private System.Windows.Forms.Label _lblPort;

        /// <summary>
        /// Component designer support
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// _toolTip1 holds fixed hints from the resources, while the two icon tooltips carry the
        /// status messages set by updateStatusLabel.
        /// </summary>
        private System.Windows.Forms.ToolTip _toolTip1;
        private System.Windows.Forms.ToolTip _serverIconToolTip;
        private System.Windows.Forms.ToolTip _databaseIconToolTip;
        private System.Windows.Forms.Label _serverStatusLabel;
        private System.Windows.Forms.Label _databaseStatusLabel;
        private System.Windows.Forms.TextBox _portTextBox;

        /// <summary>
        /// Clean up resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the three ToolTip instances created in InitializeComponent.
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PostgresConfigurationPanel));
            _settingsPanel = new System.Windows.Forms.Panel();
            _portTextBox = new System.Windows.Forms.TextBox();
            _databaseStatusLabel = new System.Windows.Forms.Label();
            _serverStatusLabel = new System.Windows.Forms.Label();
            _lblPort = new System.Windows.Forms.Label();
            _lblUserName = new System.Windows.Forms.Label();
            _userNameTextBox = new System.Windows.Forms.TextBox();
            _lblPassword = new System.Windows.Forms.Label();
            _passwordTextBox = new System.Windows.Forms.TextBox();
            _serverComboBox = new System.Windows.Forms.ComboBox();
            _databaseComboBox = new ExpandoComboBox();
            _lblSqlServerDatabase = new System.Windows.Forms.Label();
            _lblPostgresHost = new System.Windows.Forms.Label();
            _toolTip1 = new System.Windows.Forms.ToolTip(components);
            _serverIconToolTip = new System.Windows.Forms.ToolTip(components);
            _databaseIconToolTip = new System.Windows.Forms.ToolTip(components);
            _settingsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _settingsPanel
            // 
            resources.ApplyResources(_settingsPanel, "_settingsPanel");
            _settingsPanel.Controls.Add(_portTextBox);
            _settingsPanel.Controls.Add(_databaseStatusLabel);
            _settingsPanel.Controls.Add(_serverStatusLabel);
            _settingsPanel.Controls.Add(_lblPort);
            _settingsPanel.Controls.Add(_lblUserName);
            _settingsPanel.Controls.Add(_userNameTextBox);
            _settingsPanel.Controls.Add(_lblPassword);
            _settingsPanel.Controls.Add(_passwordTextBox);
            _settingsPanel.Controls.Add(_serverComboBox);
            _settingsPanel.Controls.Add(_databaseComboBox);
            _settingsPanel.Controls.Add(_lblSqlServerDatabase);
            _settingsPanel.Controls.Add(_lblPostgresHost);
            _settingsPanel.Name = "_settingsPanel";
            // 
            // _portTextBox
            // 
            resources.ApplyResources(_portTextBox, "_portTextBox");
            _portTextBox.Name = "_portTextBox";
            _toolTip1.SetToolTip(_portTextBox, resources.GetString("_portTextBox.ToolTip"));
            _portTextBox.TextChanged += _portTextBox_TextChanged;
            _portTextBox.KeyDown += _portTextBox_KeyDown;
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
            // _lblPort
            // 
            resources.ApplyResources(_lblPort, "_lblPort");
            _lblPort.Name = "_lblPort";
            _toolTip1.SetToolTip(_lblPort, resources.GetString("_lblPort.ToolTip"));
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
            _userNameTextBox.Text = "postgres";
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
            _databaseComboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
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
            // _lblPostgresHost
            // 
            resources.ApplyResources(_lblPostgresHost, "_lblPostgresHost");
            _lblPostgresHost.Name = "_lblPostgresHost";
            _toolTip1.SetToolTip(_lblPostgresHost, resources.GetString("_lblPostgresHost.ToolTip"));
            // 
            // PostgresConfigurationPanel
            // 
            Controls.Add(_settingsPanel);
            Name = "PostgresConfigurationPanel";
            resources.ApplyResources(this, "$this");
            Leave += DBConfigurationPanel_Leave;
            _settingsPanel.ResumeLayout(false);
            _settingsPanel.PerformLayout();
            ResumeLayout(false);

        }
    }
}
