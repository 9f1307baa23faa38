/*
 * A WinForms user control for choosing a SQL Server server, database and login, and for checking
 * them in the background as the user edits. Each control edit goes to OnDBChanged, which copies
 * the control values into the shared DbConfig, marks changed parts Unvalidated and starts
 * validateConnectionAsync on a pool thread. That run checks the server within five seconds, fills
 * the database list, then checks that the database exists. The DbConfig status setters raise
 * events that refresh the status labels on the UI thread. ConnectionIsValid runs a fuller modal
 * check through ConnectionValidator and overwrites both statuses with its results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MultiLang;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation;
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators;


namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
  [CLSCompliant(false)]
  public partial class DbConfigurationPanel : UserControl
  {
    /// <summary>
    /// Forwarded from the inner DbConfig, so the sender is that DbConfig instance and not this
    /// panel.
    /// </summary>
    public event EventHandler DatabaseStatusChanged;
    /// <summary>
    /// Carries a percentage that reportValidationProgress always clamps to 0..100 while the server
    /// check is waiting.
    /// </summary>
    public event EventHandler<int> ValidationProgressChanged;

    /// <summary>
    /// Holds the values last copied from the controls plus both statuses; it is read and written
    /// from both the UI thread and validation tasks.
    /// </summary>
    private readonly DbConfig _dbConfig = new DbConfig();
    private StringValidatorPipeline _databaseValidator;
    private StringValidatorPipeline _serverValidator;

    /// <summary>
    /// The connection string seen by the last OnDBChanged or SetConnection; a difference from it
    /// resets the database status.
    /// </summary>
    private string _oldConnectionString;
    /// <summary>
    /// SetConnection sets this to whatever string it is given, before any validation runs.
    /// </summary>
    public string LastSqlConnectionString = ""; //The last validated sql connection string, used for menu recent dataset

    private bool _changingConnectionString; //Indicates that we are currently changing connection string, blockes the triggering of eventhandler OnDBChanged    
    /// <summary>
    /// Belongs to the newest validation run; each new run cancels and replaces it.
    /// </summary>
    private CancellationTokenSource _cts; 

    /// <summary>
    /// Makes the cancel, dispose and replace of _cts one step when two runs start at nearly the
    /// same time.
    /// </summary>
    private readonly object _ctsLock = new object();
    /// <summary>
    /// Each validation run stores its own token here, and AsyncLocal carries it into that run's
    /// awaits and started tasks only, so an older run keeps reading its own cancelled token.
    /// </summary>
    private readonly AsyncLocal<CancellationToken> _runToken = new AsyncLocal<CancellationToken>();

    public DbConfigurationPanel()
    {
      // The initialize steps run before addListeners, so selecting the first server and
      // authentication entries here does not trigger OnDBChanged.
      InitializeComponent();
      initializeAuthenticationComboBox();
      initializeServerComboBox();
      initializeValidators();
      addListeners();

      // "Delegate" DatabaseStatusChanged event.
      _dbConfig.DatabaseStatusChanged += (sender, e) => DatabaseStatusChanged?.Invoke(sender, e);

      DbConfigurationMode = DbConfigurationMode.Read;
    }

    [Description("Mode in which panel should be")]
    [Category("Heureka")]
    [DefaultValue(DbConfigurationMode.Read)]
    public DbConfigurationMode DbConfigurationMode { get; set; }

    /// <summary>
    /// Always SQL Server; the connection-string helpers below use only DBSql.
    /// </summary>
    public DBType ConnectionType => DBType.SqlServer;

    public HeurekaDBType DatabaseType => _dbConfig.DatabaseType;

    /// <summary>
    /// Null unless both the built connection string and the database name are non-empty.
    /// </summary>
    public DBInfo SelectedDb => !string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(_dbConfig.DatabaseName) ? new DBInfo(this.ConnectionType, this.ConnectionString) : null;
    public string ConnectionString => buildSqlServerConnectionString(_dbConfig.ServerName, _dbConfig.DatabaseName);
    public string LastDbValidationError { get; private set; }
    /// <summary>
    /// ValidButNotFound counts as valid: the name passed and the server answered, but the database
    /// does not exist yet.
    /// </summary>
    public bool DatabaseIsValid => _dbConfig.DatabaseStatus == ConnectionStatus.Valid || _dbConfig.DatabaseStatus == ConnectionStatus.ValidButNotFound;

    //Adds listeners on all controls
    private void addListeners()
    {
      // Every handler below funnels into OnDBChanged; the two status handlers only refresh labels.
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
    //Removes all listeners on all controls
    private void removeListeners()
    {
      // Also unhooks the DbConfig status events, so while listeners are off neither control edits
      // nor status changes reach the UI handlers.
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
      // Local instances come first, then up to ten recent entries read from RecentDb0 to RecentDb9
      // and uppercased; addServerToCombo drops blanks and case-insensitive repeats.
      var config = Configuration.Instance;
      loadDefaultServers();
      //Add recent databases to combobox (they are already ordered)
      for (int i = 0; i < 10; i++)
      {
        string s = config.GetStore("Recent Databases").GetString("RecentDb" + i.ToString(), "");
        s = s.ToUpper();
        if (s.Length > 0)
          addServerToCombo(s);
      }
      //Select the first item
      if (_serverComboBox.Items.Count > 0)
        _serverComboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// The items are KeyValuePair entries of the dictionary; getSelectedAuthentication and
    /// ParseSqlServerConnectionString rely on Windows being index 0 and Sql index 1, the order in
    /// which the entries are added.
    /// </summary>
    private void initializeAuthenticationComboBox()
    {
      var dataSource = new Dictionary<AuthenticationMode, string>()
      {
        { AuthenticationMode.Windows, Resource1.DbConfigurationPanel_WindowsAuthentication },
        { AuthenticationMode.Sql, Resource1.DbConfigurationPanel_SqlServerAuthentication }
      };

      _authenticationComboBox.DataSource = new BindingSource(dataSource, null);
      _authenticationComboBox.DisplayMember = "Value";
      _authenticationComboBox.ValueMember = "Key";
      if (_authenticationComboBox.Items.Count > 0)
        _authenticationComboBox.SelectedIndex = 0;

      // Windows authentication is selected first, so the user name and password fields start
      // disabled.
      enabledLoginFields(false);
    }

    private void initializeValidators()
    {
      // The database name must be non-empty, at most 128 characters, pass the regex filter,
      // contain no whitespace and not be one of the listed SQL keywords; the length messages end
      // with the number 128.
      _databaseValidator = new StringValidatorPipeline().AddRange(new StringValidator[]
      {
                new NotEmptyValidator(Resource1.DBConfigurationPanel_DataBaseNameMissingError),
                new MaxLengthValidator(128, $"{Resource1.DBConfigurationPanel_DataBaseNameOverflowError}{128}."),
                new RegexFilterValidator( //Database names may not contain something randomly
                  new Regex(@"[a-zA-ZåäöÅÄÖ_][a-zA-ZåäöÅÄÖ0-9_]*"),
                  string.Format(Resource1.DbConfigurationPanel_ServerDatabaseCharacterError, Resource1.DbConfigurationPanel_Database.ToLower())),
                new WhiteSpaceValidator(string.Format(Resource1.DbConfigurationPanel_SpaceInNameError, Resource1.DbConfigurationPanel_Database.ToLower())),
                new KeyWordValidator(new[] { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "TABLE", "DATABASE" },
                  Resource1.DbConfigurationPanel_NameKeywordError)
            });
      // Server names get only the empty, length and whitespace checks, so forms like
      // LOCALHOST\NAME with a backslash are not filtered by a character rule.
      _serverValidator = new StringValidatorPipeline().AddRange(new StringValidator[]
      {
                new NotEmptyValidator(Resource1.DBConfigurationPanel_ServerNameMissingError),
                new MaxLengthValidator(128, $"{Resource1.DBConfigurationPanel_ServerNameOverflowError}{128}."),
                new WhiteSpaceValidator(string.Format(Resource1.DbConfigurationPanel_SpaceInNameError, "server"))
            });
    }

    /// <summary>
    /// Runs on a pool thread, so the combo update is marshalled with Invoke; listeners stay off for
    /// the whole call so refilling the list does not call OnDBChanged.
    /// </summary>
    private async Task updateDatabaseNameComboBoxAsync()
    {
      try
      {
        removeListeners();

        if (_dbConfig.ServerStatus != ConnectionStatus.Valid)
          return;

        // Captured before the await so the same name can be reselected after Items.Clear empties
        // the list.
        var selectedDb = _dbConfig.DatabaseName;

        var databases = await Task.Run(() => readSqlDatabasesAsync(_dbConfig.ServerName));
        removeInvalidDatabaseTypes(_dbConfig.ServerName, databases);
        Invoke(new Action(() => updateDatabaseComboBox(databases, selectedDb)));
      }
      finally
      {
        addListeners();
      }
    }

    /// <summary>
    /// Can be called from pool threads; off the UI thread it queues the change with BeginInvoke,
    /// and it does nothing when the enabled state already matches.
    /// </summary>
    private void enabledDatabaseName(bool enabled)
    {
      if (InvokeRequired)
      {
        BeginInvoke(new Action(() =>
        {
          if (_databaseComboBox.Enabled == enabled) return; _lblSqlServerDatabase.Enabled = enabled; _databaseComboBox.Enabled = enabled;
        }));
        return;
      }
      if (_databaseComboBox.Enabled == enabled) return; _lblSqlServerDatabase.Enabled = enabled; _databaseComboBox.Enabled = enabled;
    }
    /// <summary>
    /// BeginUpdate and EndUpdate stop the list redrawing for each item added; the old selection is
    /// restored only if that exact name is still in the new list.
    /// </summary>
    private void updateDatabaseComboBox(IList<string> databases, string selectedDb)
    {
      _databaseComboBox.BeginUpdate();
      _databaseComboBox.Items.Clear();
      databases.ForEach(addDatabaseToCombo);
      if (_databaseComboBox.Items.Contains(selectedDb)) _databaseComboBox.SelectedItem = selectedDb;
      _databaseComboBox.EndUpdate();
    }

    /// <summary>
    /// Sets the drop-down to the widest item text measured in the combo's font, never narrower than
    /// the combo. Example: combo 150 px, items 120 px and 210 px, gives 210.
    /// </summary>
    private static void adjustComboBoxDropDownWidth(ComboBox comboBox)
    {
      // Cast<string> requires every item to be a string.
      int maxSize = comboBox.Items
          .Cast<string>()
          .Select(s => TextRenderer.MeasureText(s, comboBox.Font).Width)
          .Append(comboBox.Width)
          .Max();

      comboBox.DropDownWidth = maxSize;
    }

    private void addServerToCombo(string db)
    {
      // The duplicate test ignores case, so localhost and LOCALHOST count as one entry.
      if (!string.IsNullOrWhiteSpace(db) && _serverComboBox.Items.Cast<string>().All(s => !s.Equals(db, StringComparison.OrdinalIgnoreCase)))
        _serverComboBox.Items.Add(db);
    }
    private void addDatabaseToCombo(string db)
    {
      if (!string.IsNullOrWhiteSpace(db) && _databaseComboBox.Items.Cast<string>().All(s => !s.Equals(db, StringComparison.OrdinalIgnoreCase)))
        _databaseComboBox.Items.Add(db);
    }
    private void loadDefaultServers()
    {
      foreach (string instanceName in getSqlInstances())
      {
        addServerToCombo(instanceName);
      }
    }

    /// <summary>
    /// Picks the registry view from the OS bitness so a 32-bit process on a 64-bit system still
    /// reads the 64-bit SQL Server keys.
    /// </summary>
    private IList<string> getSqlInstances()
    {
      List<string> sqlInstances = new List<string>();
      RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
      using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
      {
        using (RegistryKey instanceKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false))  //false, we are only reading it
        {
        // No SQL Server instance key means no local entries, and an empty list is returned.
        if (instanceKey == null)
          return sqlInstances;

        foreach (string instanceName in instanceKey.GetValueNames())
        {
          // The default instance MSSQLSERVER becomes LOCALHOST; a named instance DEV becomes
          // LOCALHOST\DEV.
          if (instanceName.ToUpper().Equals("MSSQLSERVER"))
          {
            sqlInstances.Add("LOCALHOST");
          }
          else
          {
            sqlInstances.Add("LOCALHOST" + @"\" + instanceName.ToUpper());
          }
        }
        }
      }
      return sqlInstances;
    }
    public void SetConnection(DBType dbType, string connectionString, HeurekaDBType databaseType)
    {
      // The type is set before parsing because parsing starts validation, and
      // removeInvalidDatabaseTypes filters the database list by this type.
      _dbConfig.DatabaseType = databaseType;
      this.SetConnection(dbType, connectionString);
    }

    public void SetConnection(DBType dbType, string connectionString)
    {
      LastSqlConnectionString = connectionString;
      ParseSqlServerConnectionString(connectionString);
      // An empty or blank string clears the server text after parsing; otherwise the parsed server
      // stays selected.
      if (string.IsNullOrWhiteSpace(connectionString))
        _serverComboBox.Text = string.Empty;

      // Recorded after parsing, so the next OnDBChanged compares against the loaded connection and
      // not against an earlier one.
      _oldConnectionString = this.ConnectionString;
    }

    /// <summary>
    /// Passed later to ConnectionValidator; null tables make it call the plain IsValid overload.
    /// </summary>
    public void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
    {
      (_dbConfig.DbCanBeEmpty, _dbConfig.RequiredTables) = (canBeEmpty, requiredTables);
    }

    /// <summary>
    /// A failed input check returns false without opening the dialog, with LastDbValidationError
    /// already set by that check.
    /// </summary>
    public bool ConnectionIsValid()
    {
      if (!userInputIsValid())
        return false;
      ConnectionValidator validator = new ConnectionValidator(this.ConnectionType, this.ConnectionString, this.DbConfigurationMode, _dbConfig.RequiredTables, _dbConfig.DbCanBeEmpty);
      ProgressForm pform = new ProgressForm(validator);
      pform.ShowDialog();
      // The results of the modal check overwrite both statuses. A false result maps to Invalid,
      // never to ValidButNotFound. The error is stored first, as the status labels show it.
      LastDbValidationError = validator.LastConnectionValidatorError;
      _dbConfig.ServerStatus = validator.ServerStatus ? ConnectionStatus.Valid : ConnectionStatus.Invalid;
      _dbConfig.DatabaseStatus = validator.DatabaseStatus ? ConnectionStatus.Valid : ConnectionStatus.Invalid;
      return _dbConfig.DatabaseStatus == ConnectionStatus.Valid;
    }

    public bool CanCreateDb()
    {
      //Note no timeout set here, this can take a while.
      using (var db = new DBSql(buildSqlServerConnectionString(_dbConfig.ServerName, "master")))
      {
        return db.UserHasPermission(DBPermission.CreateDatabase);
      }
    }

    /// <summary>
    /// True only when the database-level connection works and the database exists.
    /// </summary>
    public bool DbExists()
    {
      using (DBBase db = DBFactory.GetDB(ConnectionType, ConnectionString))
        return dbExists(db);
    }

    private bool dbExists(DBBase db)
    {
      return db.IsConnectionValid(false) && db.Exists();
    }

    /// <summary>
    /// Returns NameError before any connection attempt when the server name fails the pipeline;
    /// IsConnectionValid(true) is the same server-level check ConnectionValidator.DoWork makes
    /// before its database check.
    /// </summary>
    private ConnectionStatus isServerValid()
    {
      if (!isSourceNameValid(_dbConfig.ServerName, true))
        return ConnectionStatus.NameError;
      using (DBBase db = DBFactory.GetDB(this.ConnectionType, this.ConnectionString))
      {
        var failedConnection = !db.IsConnectionValid(true);
        if (failedConnection)
          LastDbValidationError = db.LastException.Message;
        return failedConnection ? ConnectionStatus.Invalid : ConnectionStatus.Valid;
      }
    }

    /// <summary>
    /// Listeners are removed and _changingConnectionString is set so that setting each control does
    /// not call OnDBChanged; the finally block clears the flag and calls OnDBChanged once before
    /// the listeners return.
    /// </summary>
    public void ParseSqlServerConnectionString(string connectionString)
    {
      try
      {
        removeListeners();
        _changingConnectionString = true;
        string serverName, databaseName, userId, password;
        bool withWindowsIntegratedSecurity;
        DBSql.ParseConnectionString(connectionString, out serverName, out databaseName, out userId, out password, out withWindowsIntegratedSecurity);
        // The server is added first so that the case-insensitive lookup on the next line finds an
        // item to select.
        addServerToCombo(serverName);
        _serverComboBox.SelectedItem = _serverComboBox.Items.Cast<string>().FirstOrDefault(s => s.Equals(serverName, StringComparison.OrdinalIgnoreCase));
        _userNameTextBox.Text = userId;
        _passwordTextBox.Text = password;
        _authenticationComboBox.SelectedIndex = withWindowsIntegratedSecurity ? 0 : 1;
        _databaseComboBox.Text = databaseName;
      }
      finally
      {
        _changingConnectionString = false;
        OnDBChanged();
        addListeners();
      }
    }

    /// <summary>
    /// Windows authentication leaves the stored user name and password out of the string.
    /// </summary>
    private string buildSqlServerConnectionString(string server, string database)
    {
      return isWindowsAuthentication() ?
        DBSql.BuildConnectionString(server, database) :
        DBSql.BuildConnectionString(server, database, _dbConfig.UserName, _dbConfig.Password, true);
    }

    /// <summary>
    /// This overload reads the user name and password straight from the text boxes rather than from
    /// _dbConfig.
    /// </summary>
    private string buildSqlServerConnectionString(string server)
    {
      return isWindowsAuthentication() ?
      DBSql.BuildConnectionString(server) :
      DBSql.BuildConnectionString(server, _userNameTextBox.Text, _passwordTextBox.Text);
    }

    /// <summary>
    /// Each failed check sets LastDbValidationError; the user name is required only for SQL
    /// authentication, and the password may be empty.
    /// </summary>
    private bool userInputIsValid()
    {
      if (!isSourceNameValid(_dbConfig.ServerName, true)) return false;
      if (!isSourceNameValid(_dbConfig.DatabaseName, false)) return false;
      if (!isWindowsAuthentication() && string.IsNullOrEmpty(_dbConfig.UserName))
      {
        LastDbValidationError = Resource1.DBConfigurationPanel_SqlAuthentication_UsernameError;
        return false;
      }
      return true;
    }

    /// <summary>
    /// suppressError lets callers test a name without overwriting LastDbValidationError, as
    /// updateDatabaseStatus does.
    /// </summary>
    private bool isSourceNameValid(string name, bool server, bool suppressError = false)
    {
      var pipeline = server ? _serverValidator : _databaseValidator;
      var errors = pipeline.Validate(name);
      if (!suppressError) LastDbValidationError = errors.ErrorMessage;
      return errors.IsValid;
    }

    /// <summary>
    /// Lists the databases on the server, using the current authentication mode and the stored
    /// credentials.
    /// </summary>
    private async Task<IList<string>> readSqlDatabasesAsync(string server)
    {
      var dialogResult = DialogResult.Retry;
      while (dialogResult == DialogResult.Retry)
      {
        return await DBSql.GetInstances(server, isWindowsAuthentication(), _dbConfig.UserName, _dbConfig.Password);
      }
      return new List<string>();
    }

    /// <summary>
    /// With NotSpecified every database is kept. Otherwise each name is checked in parallel over
    /// its own connection to master, and names whose type lookup fails or differs from
    /// _dbConfig.DatabaseType are removed.
    /// </summary>
    private void removeInvalidDatabaseTypes(string server, IList<string> databases)
    {
      if (_dbConfig.DatabaseType == HeurekaDBType.NotSpecified)
        return;
      // The loop works on an array copy because the list itself is changed while the loop runs.
      var dbNames = databases.ToArray();

      string conString = buildSqlServerConnectionString(server, "master");
      Parallel.ForEach(dbNames, dbName =>
      {
        using (DBSql db = new DBSql(conString))
        {
          bool val;
          var type = HeurekaDBType.NotSpecified;
          try
          {
            db.Open();
            type = db.GetDatabaseType(dbName);
            val = true;
          }
          catch (Exception)
          {
            val = false;
          }
          if (val == false || type != _dbConfig.DatabaseType)
          {
            // The lock is needed because several parallel workers may call Remove on the same list
            // at once.
            lock (databases)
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

    /// <summary>
    /// Statuses are reset by comparing the old stored names with the control text before the new
    /// values are copied in, so the order of these steps matters.
    /// </summary>
    protected void OnDBChanged()
    {
      if (_changingConnectionString)
        return;

      //Update
      if (!string.Equals(_dbConfig.ServerName, _serverComboBox.Text))
        _dbConfig.ServerStatus = ConnectionStatus.Unvalidated;
      if (!string.Equals(_dbConfig.DatabaseName, _databaseComboBox.Text))
        _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;

      string oldDbConnectionString;
      (
        _dbConfig.ServerName,
        _dbConfig.DatabaseName,
        _dbConfig.Authentication,
        _dbConfig.UserName,
        _dbConfig.Password
      ) = (
          _serverComboBox.Text,
          _databaseComboBox.Text,
          getSelectedAuthentication(),
          _userNameTextBox.Text,
          _passwordTextBox.Text
      );

      // A change in authentication, user name or password changes the connection string without
      // changing either name, and this check resets the database status in that case.
      oldDbConnectionString = this.ConnectionString;
      if (oldDbConnectionString != _oldConnectionString)
      {
        _dbConfig.DatabaseStatus = ConnectionStatus.Unvalidated;
        _oldConnectionString = oldDbConnectionString;
      }
      // Fire and forget; each call cancels the run before it through _cts.
      Task.Run(validateConnectionAsync);

      enabledLoginFields(!isWindowsAuthentication());
    }

    /// <summary>
    /// The server is checked, and the database list refilled, only when the server status is
    /// Unvalidated; OnDBChanged sets that status only when the server text changes.
    /// </summary>
    private async Task validateConnectionAsync()
    {
      lock (_ctsLock)
      {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        _runToken.Value = _cts.Token;
      }

      // Do not validate the server again if the server is already valid.
      if (_dbConfig.ServerStatus == ConnectionStatus.Unvalidated)
      {
        await validateServerInputAsync();
        // Start updating the possible databases.
        await Task.Run(updateDatabaseNameComboBoxAsync, _runToken.Value);
      }

      // Runs after the server step whether or not the server was checked again, so the database
      // field follows the current server status.
      BeginInvoke(new Action(() =>
      { enabledDatabaseName(_dbConfig.ServerStatus == ConnectionStatus.Valid); }));

      // Do not validate the database again once it has been validated.
      if (_dbConfig.DatabaseStatus == ConnectionStatus.Unvalidated)
      {
        await validateDatabaseInputAsync();
      }
    }

    /// <summary>
    /// The loop waits up to 5000 ms in 200 ms steps, 25 steps in all. From t = 200 it reports 100 *
    /// t / 5000, which is 4% at 200 and 96% at 4800.
    /// </summary>
    private async Task validateServerInputAsync()
    {
      Task<ConnectionStatus> validateServerTask = null;
      try
      {
        validateServerTask = Task.Run(isServerValid, _runToken.Value);
        int maxTime = 5000;
        int timeStep = 200;
        int t = 0;
        for (t = 0; t < maxTime; t += timeStep)
        {
          if (validateServerTask.IsCompleted)
            break;

          if (t >= timeStep)
            reportValidationProgress(100 * t / maxTime);

          await Task.Delay(timeStep, _runToken.Value);

          // After the first 200 ms wait the database field is updated from the server status
          // current at that moment.
          if (t == timeStep)
            BeginInvoke(new Action(() =>
            { enabledDatabaseName(_dbConfig.ServerStatus == ConnectionStatus.Valid); }));

          // Task.Delay already throws on cancellation; this also covers a cancel that arrives just
          // after a delay ends.
          _runToken.Value.ThrowIfCancellationRequested();
        }

        // If the timeclock was exceeded and the task not completed inducate this
        if (!validateServerTask.IsCompleted)
          throw new TimeoutException("Connection Failed: Database server connection attempt timed out.");

        // If the server task was completed get the result
        _dbConfig.ServerStatus = await validateServerTask;
      }
      catch (OperationCanceledException)
      {
        // Cancellation sets the server status to Unvalidated, which through the DbConfig setter
        // also sets the database status to Unvalidated.
        if (validateServerTask?.IsCompleted == true)
          validateServerTask.Dispose();
        _dbConfig.ServerStatus = ConnectionStatus.Unvalidated;
        // Cancellation is not an error.
      }
      catch (Exception e)
      {
        // The TimeoutException above ends here too, so a timeout shows as Invalid with its
        // message.
        LastDbValidationError = e.Message;
        _dbConfig.ServerStatus = ConnectionStatus.Invalid;
      }
      finally
      {
        // Progress ends at 100 for a valid server and at 0 for any other outcome, including
        // cancellation.
        reportValidationProgress(_dbConfig.ServerStatus == ConnectionStatus.Valid ? 100 : 0);
      }
    }

    private void reportValidationProgress(int percentage)
    {
      this.ValidationProgressChanged?.Invoke(this, Math.Max(Math.Min(percentage, 100), 0));
    }

    /// <summary>
    /// A bad name gives NameError without any connection; otherwise an existing database gives
    /// Valid and a missing one gives ValidButNotFound.
    /// </summary>
    private async Task validateDatabaseInputAsync()
    {
      if (!isSourceNameValid(_dbConfig.DatabaseName, false))
      {
        _dbConfig.DatabaseStatus = ConnectionStatus.NameError;
        return;
      }

      // Check if the database exists (Asserts ServerStatus == Valid)
      _dbConfig.DatabaseStatus = await Task.Run(DbExists, _runToken.Value) ? ConnectionStatus.Valid : ConnectionStatus.ValidButNotFound;
    }
    /// <summary>
    /// Clears the items, the selection and the typed text; with listeners attached each step can
    /// reach OnDBChanged.
    /// </summary>
    public void ClearDatabaseNames()
    {
      _databaseComboBox.Items.Clear();
      _databaseComboBox.SelectedIndex = -1;
      _databaseComboBox.Text = string.Empty;
    }

    private AuthenticationMode getSelectedAuthentication()
    {
      return ((KeyValuePair<AuthenticationMode, string>)_authenticationComboBox.SelectedItem).Key;
    }

    /// <summary>
    /// Invalid and NameError texts break the last error at each ". ", so "Login failed. Check
    /// name." becomes two lines.
    /// </summary>
    private void updateStatusLabel(bool isServer, ConnectionStatus status, string nameErrorPrefix = null)
    {
      var tooltip = isServer ? _serverIconToolTip : _databaseIconToolTip;
      var label = isServer ? _serverStatusLabel : _databaseStatusLabel;

      string toolTipText = null;
      switch (status)
      {
        case ConnectionStatus.Valid:
          toolTipText = isServer ? Resource1.DbConfigurationPanel_ServerSuccessMessage :
            Resource1.DbConfigurationPanel_DatabaseSuccessMessage;
          break;
        case ConnectionStatus.Unvalidated:
          toolTipText = isServer ? Resource1.DbConfigurationPanel_ServerValidatingMessage :
            Resource1.DbConfigurationPanel_DatabaseValidatingMessage;
          break;
        case ConnectionStatus.Invalid:
          toolTipText = this.LastDbValidationError.Replace(". ", "." + Environment.NewLine);
          break;
        case ConnectionStatus.NameError:
          toolTipText = nameErrorPrefix + Environment.NewLine +
          this.LastDbValidationError.Replace(". ", "." + Environment.NewLine);
          break;
        // Only the not-found case turns the label black; updateDatabaseStatus sets it back to red
        // before each call.
        case ConnectionStatus.ValidButNotFound:
          toolTipText = isServer ? throw new InvalidOperationException("Invalid status for servers.") :
            Resource1.DbConfigurationPanel_DatabaseNotFoundMessage;
          _databaseStatusLabel.ForeColor = Color.Black;
          break;
      }

      tooltip.SetToolTip(label, toolTipText);
    }

    /// <summary>
    /// The label shows only for Invalid or NameError; the tooltip is updated in every case.
    /// </summary>
    private void updateServerStatus()
    {
      if (_dbConfig.ServerStatus == ConnectionStatus.Valid || _dbConfig.ServerStatus == ConnectionStatus.Unvalidated)
        _serverStatusLabel.Visible = false;
      else
        _serverStatusLabel.Visible = true;

      updateStatusLabel(isServer: true, _dbConfig.ServerStatus, nameErrorPrefix: $"Name error: {_dbConfig.ServerName}");
    }

    /// <summary>
    /// The database label also stays hidden while the server is not Valid, since the server label
    /// then carries the error.
    /// </summary>
    private void updateDatabaseStatus()
    {
      // Resetting database label
      if (_dbConfig.DatabaseStatus == ConnectionStatus.Valid || _dbConfig.DatabaseStatus == ConnectionStatus.Unvalidated
        || _dbConfig.ServerStatus != ConnectionStatus.Valid)
        _databaseStatusLabel.Visible = false;
      else
        _databaseStatusLabel.Visible = true;

      _databaseStatusLabel.ForeColor = Color.FromArgb(192, 0, 0);

      string dbNameStatus = isSourceNameValid(_dbConfig.DatabaseName, false, suppressError: true)
        ? _dbConfig.ServerName : _dbConfig.DatabaseName;

      updateStatusLabel(isServer: false, _dbConfig.DatabaseStatus, nameErrorPrefix: $"Name error: {dbNameStatus}");
    }
    private void onComboBoxDropDown(object sender, EventArgs e)
    {
      adjustComboBoxDropDownWidth(sender as ComboBox);
    }

    /// <summary>
    /// Status setters also run on pool threads during validation, so the refresh is queued to the
    /// UI thread.
    /// </summary>
    private void serverValidation_StatusChanged(object sender, EventArgs e)
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new Action(updateServerStatus));
        return;
      }
      updateServerStatus();
    }

    private void databaseValidation_StatusChanged(object sender, EventArgs e)
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new Action(updateDatabaseStatus));
        return;
      }
      updateDatabaseStatus();
    }

    /// <summary>
    /// Writes back up to the first ten server entries; selecting or leaving the server box moves an
    /// entry to index 0, so RecentDb0 holds the most recent one.
    /// </summary>
    private void DBConfigurationPanel_Leave(object sender, EventArgs e)
    {
      var config = Configuration.Instance;
      for (int i = 0; i < Math.Min(10, _serverComboBox.Items.Count); i++)
      {
        config.GetStore(ml.ml_string(55, "Recent Databases")).SetString("RecentDb" + i.ToString(), (string)_serverComboBox.Items[i]);
      }
    }

    /// <summary>
    /// Uppercases the selected server, removes every exact copy and inserts it at index 0.
    /// Listeners stay off so these list changes do not run this handler again, and OnDBChanged then
    /// runs once.
    /// </summary>
    private void serverComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // A negative index means nothing is selected, such as after the list is cleared.
      if (_serverComboBox.SelectedIndex < 0) return;

      removeListeners();
      var server = (string)_serverComboBox.SelectedItem;
      server = server.ToUpper();
      while (_serverComboBox.Items.Contains(server))
        _serverComboBox.Items.Remove(server);
      _serverComboBox.Items.Insert(0, server);
      _serverComboBox.SelectedItem = server;
      addListeners();

      OnDBChanged();
    }

    /// <summary>
    /// Does the same move-to-front for typed text; empty text is not added, but OnDBChanged still
    /// runs.
    /// </summary>
    private void serverComboBox_Leave(object sender, EventArgs e)
    {
      removeListeners();
      var server = _serverComboBox.Text.ToUpper();
      if (server.Length > 0)
      {
        if (_serverComboBox.Items.Contains(server))
          _serverComboBox.Items.Remove(server);
        _serverComboBox.Items.Insert(0, server);
        _serverComboBox.SelectedItem = server;
      }
      addListeners();
      OnDBChanged();
    }

    private void serverComboBox_TextChanged(object sender, EventArgs e) => OnDBChanged();

    private void authenticationComboBox_SelectedIndexChanged(object sender, EventArgs e) => OnDBChanged();

    private void loginTextBox_TextChanged(object sender, EventArgs e) => OnDBChanged();

    private void passwordTextBox_TextChanged(object sender, EventArgs e) => OnDBChanged();

    private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e) => OnDBChanged();

    private void databaseComboBox_TextChanged(object sender, EventArgs e) => OnDBChanged();

    /// <summary>
    /// Both statuses use this; ValidButNotFound is set only for the database, and updateStatusLabel
    /// throws if a server gets it.
    /// </summary>
    private enum ConnectionStatus
    {
      Unvalidated,
      Invalid,
      NameError,
      ValidButNotFound,
      Valid
    }


    // Class holding all configuration data,
    // used to easily pass data to threads.
    private class DbConfig
    {

      private ConnectionStatus _serverStatus;
      private ConnectionStatus _databaseStatus;

      public event EventHandler ServerStatusChanged;
      public event EventHandler DatabaseStatusChanged;

      public string DatabaseName { get; set; } = string.Empty;
      public string ServerName { get; set; } = string.Empty;
      public AuthenticationMode Authentication { get; set; }
      public string UserName { get; set; } = string.Empty;
      public string Password { get; set; } = string.Empty;

      /// <summary>
      /// Raises ServerStatusChanged only on a real change, then copies Unvalidated, NameError or
      /// Invalid into DatabaseStatus. Example: a server moving from Valid to Invalid also makes the
      /// database Invalid and raises both events; moving to Valid leaves the database status as it
      /// was.
      /// </summary>
      public ConnectionStatus ServerStatus
      {
        get => _serverStatus;
        set
        {
          if (_serverStatus == value)
            return;
          _serverStatus = value;
          ServerStatusChanged?.Invoke(this, EventArgs.Empty);

          // Skips the copy when the database already has the same status, so no extra
          // DatabaseStatusChanged is raised.
          if (_databaseStatus == _serverStatus)
            return;

          switch (_serverStatus)
          {
            // Server status overrides the database status in these cases,
            // since the database status (Valid/ValidButNotFound) can't be
            // reached without a valid server.
            case ConnectionStatus.Unvalidated:
            case ConnectionStatus.NameError:
            case ConnectionStatus.Invalid:
              this.DatabaseStatus = _serverStatus;
              break;
          }
        }
      }
      public ConnectionStatus DatabaseStatus
      {
        get => _databaseStatus;
        set
        {
          // Setting the same value again raises no event.
          if (_databaseStatus == value)
            return;
          _databaseStatus = value;
          DatabaseStatusChanged?.Invoke(this, EventArgs.Empty);
        }
      }
      public string[] RequiredTables { get; set; }
      public bool DbCanBeEmpty { get; set; }

      public HeurekaDBType DatabaseType { get; set; }
    }

    /// <summary>
    /// Runs inside ProgressForm as a single big step and keeps the results as two flags with a
    /// fixed rule: a false server makes the database false, and a true database makes the server
    /// true.
    /// </summary>
    private class ConnectionValidator : LongRunningOperationBase
    {
      private string _lastError;
      private DBType _connectionType;
      private string _connectionString;
      private DbConfigurationMode _configurationMode;
      private string[] _requiredTables;
      private bool _dbCanBeEmpty;

      private bool _serverStatus;
      private bool _databaseStatus;

      public ConnectionValidator(DBType connectionType, string connectionString, DbConfigurationMode configurationMode,
        string[] requiredTables, bool dbCanBeEmpty)
      {
        this._connectionType = connectionType;
        this._connectionString = connectionString;
        this._configurationMode = configurationMode;
        this._requiredTables = requiredTables;
        this._dbCanBeEmpty = dbCanBeEmpty;
      }
      public string LastConnectionValidatorError
      {
        get => this._lastError;
      }

      public bool ServerStatus
      {
        get => this._serverStatus;
        private set
        {
          if (value)
            this._serverStatus = true;
          else
            this._serverStatus = this._databaseStatus = false;
        }
      }
      public bool DatabaseStatus
      {
        get => this._databaseStatus;
        private set
        {
          if (value)
            this._serverStatus = this._databaseStatus = true;
          else
            this._databaseStatus = false;
        }
      }

      public override int NumberOfBigSteps => 1;
      public override void DoWork()
      {
        OnStatusChanged(Resource1.DBConfigurationPanel_TestingConnection, 1);
        // Passed to DBFactory.GetDB as the connection timeout, so this check gives up sooner than
        // the default.
        var timeout = 3;
        using (var db = DBFactory.GetDB(_connectionType, _connectionString, timeout))
        {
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
          // In Write mode a reachable server with no such database counts as valid, and the table
          // checks are skipped.
          if (_configurationMode == DbConfigurationMode.Write && !db.Exists())
          {
            DatabaseStatus = true;
            return;
          }
          // An error message is kept whenever LastException is set, even when the validity check
          // returned true.
          DatabaseStatus = _requiredTables is null ? db.IsValid() : db.IsValid(_requiredTables, _dbCanBeEmpty);
          if (db.LastException != null)
          {
            _lastError = db.LastException.Message;
          }
        }
      }
    }

    /// <summary>
    /// A ComboBox that raises OnExpand on each plain left-button press in its window, before normal
    /// handling goes on.
    /// </summary>
    private class ExpandoComboBox : ComboBox
    {
      private const int MSG = 513;     // WM_LBUTTONDOWN
      private const int WParam = 1;    // MK_LBUTTON

      public event EventHandler<EventArgs> OnExpand;

      protected override void WndProc(ref Message m)
      {
        // Matches only when WParam is exactly the left-button flag and the sign bit of LParam is
        // clear; base.WndProc always runs afterwards, so the click is still handled as usual.
        if (m.Msg == MSG && m.WParam.ToInt32() == WParam && (m.LParam.ToInt64() & long.MinValue) == 0L)
          OnExpand?.Invoke(this, EventArgs.Empty);

        base.WndProc(ref m);
      }
    }
  }
}
