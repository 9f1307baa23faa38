/*
 * A WinForms user control that collects SQL Server connection settings (server, database name,
 * authentication mode, user name and password), builds a connection string from them and tests it
 * against the server. The server list is seeded from up to ten recent entries in the configuration
 * store plus the local SQL Server instances found in the registry, and it is written back when the
 * panel loses focus. The database list loads only when the drop-down arrow is clicked, and it is
 * filtered to the expected database type. Every edit goes through OnDBChanged, which compares the
 * rebuilt connection string with the last one and clears the cached validation result.
 * ConnectionIsValid runs a ConnectionValidator inside a modal ProgressForm and keeps a successful
 * result until the next change.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms {
  using Microsoft.Win32;
  using Teldevex.Heureka.BaseLayer.DbHandling;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Forms;

  [CLSCompliant(false)]
  public class DBConfigurationPanel : UserControl {
    public string LastAccessConnectionString;
    /// <summary>
    /// SetConnection stores the string it was given here, unchanged, before any parsing.
    /// </summary>
    public string LastSqlConnectionString;

    /// <summary>
    /// The connection string from the last change notification or SetConnection call; OnDBChanged
    /// compares against it so a notification only happens when the built string really differs.
    /// </summary>
    private string _oldConnectionString;

    private string _lastDbValidationError;
    /// <summary>
    /// True only after a successful validation; any change resets it, so the next ConnectionIsValid
    /// call runs the validator again.
    /// </summary>
    private bool _isValidated;
    private bool _connectionIsValid;
    /// <summary>
    /// Server text for which the database list was last loaded; it is set to "" when loading fails,
    /// so the next expand reloads.
    /// </summary>
    private string _lastLoadedServer;
    /// <summary>
    /// Passed unchanged to ConnectionValidator; null selects the plain IsValid check.
    /// </summary>
    private string[] _requiredTables;
    private bool _dbCanBeEmpty;
    /// <summary>
    /// Set while ParseSqlServerConnectionString fills the controls, so the TextChanged and
    /// SelectedIndexChanged handlers it triggers do not each raise a change.
    /// </summary>
    private bool _changingConnectionString;

    private HeurekaDBType _databaseType;
    private DBConfigurationMode _configurationMode;

    private Panel _settingsPanel;
    private ComboBox _databaseServerComboBox;
    private ExpandoComboBox _databaseNameComboBox;
    private Label lblSqlServerDatabase;
    private Label lblSqlServerServer;
    private TextBox _passwordTextBox;
    private TextBox _userNameTextBox;
    private Label lblPassword;
    private Label lblUserName;
    private ComboBox _authenticationComboBox;
    private Label lblAuthentication;
    private ToolTip toolTip1;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Set when a click on the drop-down arrow started the load, so loadSqlDatabases widens and
    /// opens the list once the items are in.
    /// </summary>
    private bool _dropdownRequested;

    public DBConfigurationPanel() {
      InitializeComponent();

      ConfigurationHandling.Configuration configuration = ConfigurationHandling.Configuration.Instance;

      // Detached while the list is filled and the first item selected, so
      // cmbSqlServerServer_SelectedIndexChanged does not reorder items or raise changes during
      // construction.
      _databaseServerComboBox.SelectedIndexChanged -= cmbSqlServerServer_SelectedIndexChanged;
      // Get last used databases, recreate combobox
      for (int i = 0; i < 10; i++) {
        // Reads the keys RecentDb0 to RecentDb9; a missing key gives an empty string and is
        // skipped.
        string db = configuration.GetStore("Recent Databases").GetString("RecentDb" + i.ToString(), "");
        // Upper-cased so entries match the upper-case form that the server handlers store.
        db = db.ToUpper();
        if (db.Length > 0) {
          addDatabaseToCombo(db);
        }
      }
      // Local instances go after the recent entries; addDatabaseToCombo skips any already listed,
      // ignoring case.
      loadDefaultDatabases();

      if (_databaseServerComboBox.Items.Count > 0) {
        // The first entry is the most recent server.
        _databaseServerComboBox.SelectedIndex = 0;
      }

      _databaseServerComboBox.SelectedIndexChanged += cmbSqlServerServer_SelectedIndexChanged;

      if (_authenticationComboBox.Items.Count > 0) {
        // Index 0 means Windows authentication (see windowsAuthentication), and the selection
        // change disables the user name and password boxes.
        _authenticationComboBox.SelectedIndex = 0;
      }
            
      DBConfigurationMode = DBConfigurationMode.Open;

      _databaseNameComboBox.OnExpand += onComboBoxDropDown;
    }

    private void onComboBoxDropDown(object sender, System.EventArgs e) {
      // Set before loading so the list opens after it is filled.
      _dropdownRequested = true;
      loadSqlDatabases();
    }

    /// <summary>
    /// Measures each item's text in the combo's font and never makes the drop-down narrower than
    /// the combo itself; for example, a 120 px combo whose longest item measures 200 px gets a 200
    /// px drop-down.
    /// </summary>
    private void adjustComboBoxDropDownWidth(ExpandoComboBox comboBox) {
      int maxWidth = 0;

      for (int i = 0; i < comboBox.Items.Count; i++) {
        maxWidth = System.Math.Max(maxWidth, TextRenderer.MeasureText(comboBox.GetItemText(comboBox.Items[i]), comboBox.Font).Width);
      }
      comboBox.DropDownWidth = System.Math.Max(comboBox.Width, maxWidth);
    }

    /// <summary>
    /// Null or whitespace names are ignored, and the duplicate check ignores case, so "localhost"
    /// is not added when "LOCALHOST" is present.
    /// </summary>
    private void addDatabaseToCombo(string db) {
      if (!string.IsNullOrWhiteSpace(db)) {
        bool exits = _databaseServerComboBox.Items.OfType<string>().Any(s => s.ToUpper().Equals(db.ToUpper()));
        if (!exits) {
          _databaseServerComboBox.Items.Add(db);
        }
      }
    }

    /// <summary>
    /// Default databases is a special-case. DefaultDatabases are typically:
    /// 1. Not recent or recently used.
    /// 2. Added as last entries in the list, so the list can grow very large.
    /// </summary>
    private void loadDefaultDatabases() {
      foreach (string db in getSqlInstances()) {
        addDatabaseToCombo(db);
      }
    }

    /// <summary>
    /// Lists the value names under the SQL Server instance-names key in HKLM, using the registry
    /// view that matches the OS bitness. The default instance MSSQLSERVER becomes "LOCALHOST" and a
    /// named instance such as SQLEXPRESS becomes "LOCALHOST\SQLEXPRESS". If the key is missing, the
    /// list is empty.
    /// </summary>
    private System.Collections.Generic.IList<string> getSqlInstances() {
      List<string> serverList = new List<string>() {};
      var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
      using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view)) {
        using (RegistryKey instance = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false))
        if (instance != null) {
          foreach (string valueName in instance.GetValueNames()) {
            if (valueName.ToUpper().Equals("MSSQLSERVER")) {
              serverList.Add("LOCALHOST");
            } else {
              serverList.Add("LOCALHOST\\" + valueName.ToUpper());
            }
          }
        }
      }

      return serverList;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBConfigurationPanel));
      this._settingsPanel = new System.Windows.Forms.Panel();
      this.lblAuthentication = new System.Windows.Forms.Label();
      this.lblUserName = new System.Windows.Forms.Label();
      this._userNameTextBox = new System.Windows.Forms.TextBox();
      this.lblPassword = new System.Windows.Forms.Label();
      this._passwordTextBox = new System.Windows.Forms.TextBox();
      this._authenticationComboBox = new System.Windows.Forms.ComboBox();
      this._databaseServerComboBox = new System.Windows.Forms.ComboBox();
      this._databaseNameComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.DBConfigurationPanel.ExpandoComboBox();
      this.lblSqlServerDatabase = new System.Windows.Forms.Label();
      this.lblSqlServerServer = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this._settingsPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // _settingsPanel
      // 
      resources.ApplyResources(this._settingsPanel, "_settingsPanel");
      this._settingsPanel.Controls.Add(this.lblAuthentication);
      this._settingsPanel.Controls.Add(this.lblUserName);
      this._settingsPanel.Controls.Add(this._userNameTextBox);
      this._settingsPanel.Controls.Add(this.lblPassword);
      this._settingsPanel.Controls.Add(this._passwordTextBox);
      this._settingsPanel.Controls.Add(this._authenticationComboBox);
      this._settingsPanel.Controls.Add(this._databaseServerComboBox);
      this._settingsPanel.Controls.Add(this._databaseNameComboBox);
      this._settingsPanel.Controls.Add(this.lblSqlServerDatabase);
      this._settingsPanel.Controls.Add(this.lblSqlServerServer);
      this._settingsPanel.Name = "_settingsPanel";

      // 
      // lblAuthentication
      // 
      resources.ApplyResources(this.lblAuthentication, "lblAuthentication");
      this.lblAuthentication.Name = "lblAuthentication";
      this.toolTip1.SetToolTip(this.lblAuthentication, resources.GetString("lblAuthentication.ToolTip"));
      // 
      // lblUserName
      // 
      resources.ApplyResources(this.lblUserName, "lblUserName");
      this.lblUserName.Name = "lblUserName";
      this.toolTip1.SetToolTip(this.lblUserName, resources.GetString("lblUserName.ToolTip"));
      // 
      // _userNameTextBox
      // 
      resources.ApplyResources(this._userNameTextBox, "_userNameTextBox");
      this._userNameTextBox.Name = "_userNameTextBox";
      this.toolTip1.SetToolTip(this._userNameTextBox, resources.GetString("_userNameTextBox.ToolTip"));
      this._userNameTextBox.TextChanged += new System.EventHandler(this.sqlLogintextBox_TextChanged);
      // 
      // lblPassword
      // 
      resources.ApplyResources(this.lblPassword, "lblPassword");
      this.lblPassword.Name = "lblPassword";
      // 
      // _passwordTextBox
      // 
      resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
      this._passwordTextBox.Name = "_passwordTextBox";
      this.toolTip1.SetToolTip(this._passwordTextBox, resources.GetString("_passwordTextBox.ToolTip"));
      this._passwordTextBox.UseSystemPasswordChar = true;
      this._passwordTextBox.TextChanged += new System.EventHandler(this.sqlPasswordTextBox_TextChanged);
      // 
      // _authenticationComboBox
      // 
      resources.ApplyResources(this._authenticationComboBox, "_authenticationComboBox");
      this._authenticationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._authenticationComboBox.FormattingEnabled = true;
      this._authenticationComboBox.Items.AddRange(new object[] {
    resources.GetString("_authenticationComboBox.Items"),
    resources.GetString("_authenticationComboBox.Items1")});
      this._authenticationComboBox.Name = "_authenticationComboBox";
      this.toolTip1.SetToolTip(this._authenticationComboBox, resources.GetString("_authenticationComboBox.ToolTip"));
      this._authenticationComboBox.SelectedIndexChanged += new System.EventHandler(this.sqlAuthenticationComboBox_SelectedIndexChanged);
      // 
      // _databaseServerComboBox
      // 
      resources.ApplyResources(this._databaseServerComboBox, "_databaseServerComboBox");
      this._databaseServerComboBox.Name = "_databaseServerComboBox";
      this.toolTip1.SetToolTip(this._databaseServerComboBox, resources.GetString("_databaseServerComboBox.ToolTip"));
      this._databaseServerComboBox.SelectedIndexChanged += new System.EventHandler(this.cmbSqlServerServer_SelectedIndexChanged);
      this._databaseServerComboBox.Leave += new System.EventHandler(this.cmbSqlServerServer_Leave);
      // 
      // _databaseNameComboBox
      // 
      resources.ApplyResources(this._databaseNameComboBox, "_databaseNameComboBox");
      this._databaseNameComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this._databaseNameComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      this._databaseNameComboBox.Name = "_databaseNameComboBox";
      this._databaseNameComboBox.SelectedIndexChanged += new System.EventHandler(this.cmbSqlServerDatabase_SelectedIndexChanged);
      this._databaseNameComboBox.TextChanged += new System.EventHandler(this.cmbSqlServerDatabase_TextChanged);
      // 
      // lblSqlServerDatabase
      // 
      resources.ApplyResources(this.lblSqlServerDatabase, "lblSqlServerDatabase");
      this.lblSqlServerDatabase.Name = "lblSqlServerDatabase";
      this.toolTip1.SetToolTip(this.lblSqlServerDatabase, resources.GetString("lblSqlServerDatabase.ToolTip"));
      // 
      // lblSqlServerServer
      // 
      resources.ApplyResources(this.lblSqlServerServer, "lblSqlServerServer");
      this.lblSqlServerServer.Name = "lblSqlServerServer";
      this.toolTip1.SetToolTip(this.lblSqlServerServer, resources.GetString("lblSqlServerServer.ToolTip"));
      // 
      // DBConfigurationPanel
      // 
      this.Controls.Add(this._settingsPanel);
      this.Name = "DBConfigurationPanel";
      resources.ApplyResources(this, "$this");
      this.Leave += new System.EventHandler(this.DBConfigurationPanel_Leave);
      this._settingsPanel.ResumeLayout(false);
      this._settingsPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Only stores the mode; userInputIsValid reads it for the database-name checks and
    /// ConnectionValidator receives it.
    /// </summary>
    [Category("Heureka")]
    [DefaultValue(DBConfigurationMode.Open)]
    [Description("Mode in which panel should be")]
    public DBConfigurationMode DBConfigurationMode {
      get { return _configurationMode; }
      set { _configurationMode = value; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Will also set the type of the database expected.
    /// </summary>
    /// <param name="dbType">The DB type.</param>
    /// <param name="connectionString">The connection string to set.</param>
    /// <param name="databaseType">The type of Heureka database expected.</param>
    public void SetConnection(DBType dbType, string connectionString, HeurekaDBType databaseType) {
      // Set before parsing, because removeInvalidDatabaseTypes later keeps only databases of this
      // type.
      _databaseType = databaseType;
      SetConnection(dbType, connectionString);
    }

    /// <summary>
    /// Will keep the database type previously used.
    /// </summary>
    /// <param name="dbType">The DB type.</param>
    /// <param name="connectionString">The connection string to set.</param>
    public void SetConnection(DBType dbType, string connectionString) {
      LastSqlConnectionString = connectionString;
      // Fills the controls with change notifications suppressed, then calls OnDBChanged once at
      // its end.
      ParseSqlServerConnectionString(connectionString);

      // For an empty or whitespace string the server text is blanked after parsing.
      if (string.IsNullOrWhiteSpace(connectionString)) {
        _databaseServerComboBox.Text = string.Empty;
      }

      // The baseline is taken after parsing, so only later user edits count as changes; any
      // earlier validation is dropped.
      _oldConnectionString = ConnectionString;
      _isValidated = false;
    }

    /// <summary>
    /// Because of params, a call with no table names gives an empty array, not null, so the
    /// validator takes the IsValid(tables, canBeEmpty) path.
    /// </summary>
    public void SetRequiredTables(bool canBeEmpty, params string[] requiredTables) {
      _requiredTables = requiredTables;
      _dbCanBeEmpty = canBeEmpty;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Connection type: always SQL Server.
    /// </summary>
    public DBType ConnectionType {
      get { return DBType.SqlServer; }
    }

    /// <summary>
    /// Database type: Heureka or PF?
    /// </summary>
    public HeurekaDBType DatabaseType {
      get { return _databaseType; }
    }

    /// <summary>
    /// Returns the currently selected database
    /// </summary>
    public DBInfo SelectedDb {
      get {
        // Returns null when either the built connection string or the database name is empty.
        if (!string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(DatabaseName)) {
          return new DBInfo(ConnectionType, ConnectionString);
        }
        return null;
      }
    }

    /// <summary>
    /// Returns a connection-string from the values of the panel.
    /// </summary>
    public string ConnectionString {
      // Rebuilt from the controls on every read, so it reflects the authentication mode and
      // credentials as they are at that moment.
      get { return BuildSqlServerConnectionString(_databaseServerComboBox.Text, DatabaseName); }
    }

    /// <summary>
    /// The last connection error (if any), which was encountered while calling ConnectionIsValid()
    /// </summary>
    public string LastDbValidationError {
      get { return _lastDbValidationError; }
    }

    /// <summary>
    /// Gets the name of the selected database
    /// </summary>
    public string DatabaseName {
      get { return _databaseNameComboBox.Text; }
    }

    /// <summary>
    /// Gets the name of the selected server
    /// </summary>
    public string ServerName {
      get { return _databaseServerComboBox.Text; }
    }

    /// <summary>
    /// Returns false on invalid connection-string
    /// </summary>
    public bool ConnectionIsValid() {
      // A cached success is returned without contacting the server again.
      if (_isValidated == false) {
        // Local checks run first and need no connection; on failure they have already set
        // _lastDbValidationError.
        if (userInputIsValid()) {
          ConnectionValidator validator = new ConnectionValidator(ConnectionType, ConnectionString, _configurationMode, _requiredTables, _dbCanBeEmpty);
          // ShowDialog blocks until the validator's work ends, so Status and the error are final
          // on the next lines.
          using (ProgressForm progress = new ProgressForm(validator))
          progress.ShowDialog();
          _connectionIsValid = validator.Status;
          _lastDbValidationError = validator.LastConnectionValidatorError;
        }
        else {
          _connectionIsValid = false;
        }

        // Only a valid result is cached; after a failure every call validates again.
        _isValidated = _connectionIsValid;
      }

      return _connectionIsValid;
    }

    private string ServerAddress {
      get { return _databaseServerComboBox.Text; }
    }

    /// <summary>
    /// Returns true if this server and database can have a new database added.
    /// </summary>
    public bool CanInsertDB() {
      // Connects to master on the same server with the current credentials, because the target
      // database need not exist yet.
      using (DBSql db = new DBSql(BuildSqlServerConnectionString(ServerAddress, "master"))) {
        return db.UserHasPermission(DBPermission.Insert);
      }
    }

    /// <summary>
    /// True if server and database exists.
    /// </summary>
    public bool DBExists() {
      using (DBBase db = DBFactory.GetDB(ConnectionType, ConnectionString)) {
        return DBExists(db);
      }
    }

    private bool DBExists(DBBase db) {
      // Exists is only called once the connection has proved valid.
      return db.IsConnectionValid(false) && db.Exists();
    }

    /// <summary>
    /// Will parse and set SQL Server Database from a connection-string.
    /// </summary>
    public void ParseSqlServerConnectionString(string connectionString) {
      try {
        _changingConnectionString = true;
        string database;
        string dataSource;
        string userName;
        string password;
        bool intSec;
        DBSql.ParseConnectionString(connectionString, out dataSource, out database, out userName, out password, out intSec);

        addDatabaseToCombo(dataSource);
        // Selects the listed entry that matches ignoring case; for a non-blank data source the
        // line above ensured one exists.
        _databaseServerComboBox.SelectedItem = _databaseServerComboBox.Items.OfType<string>().FirstOrDefault(s => s.Equals(dataSource, StringComparison.OrdinalIgnoreCase));
        _userNameTextBox.Text = userName;
        _passwordTextBox.Text = password;
        // Index 0 is Windows authentication and 1 is SQL authentication, matching
        // windowsAuthentication.
        if (intSec) {
          _authenticationComboBox.SelectedIndex = 0;
        }
        else {
          _authenticationComboBox.SelectedIndex = 1;
        }

        _databaseNameComboBox.Text = database;
      } finally {
        // The flag is cleared before OnDBChanged, so the single notification still runs when
        // parsing throws.
        _changingConnectionString = false;
        OnDBChanged();
      }
    }

    private string BuildSqlServerConnectionString(string server, string database) {
      // Windows authentication leaves the user name and password out of the string.
      if (windowsAuthentication()) {
        return DBSql.BuildConnectionString(server, database);
      }

      return DBSql.BuildConnectionString(server, database, _userNameTextBox.Text, _passwordTextBox.Text, true);
    }

    private string BuildSqlServerConnectionString(string server) {
      if (windowsAuthentication()) {
        return DBSql.BuildConnectionString(server);
      }
      return DBSql.BuildConnectionString(server, _userNameTextBox.Text, _passwordTextBox.Text);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Checks in order the server, then the user name (SQL authentication only), then the database
    /// name's presence and length; the first failure sets the message and returns false. An empty
    /// password is accepted. For example, a 129-character name fails with the overflow message
    /// followed by "128".
    /// </summary>
    private bool userInputIsValid() {
      _lastDbValidationError = "";

      if (ServerAddress.Length == 0) {
        _lastDbValidationError = Resource1.DBConfigurationPanel_ServerNameMissingError;
        return false;
      }

      if (!windowsAuthentication() && _userNameTextBox.Text.Length == 0) {
        _lastDbValidationError = Resource1.DBConfigurationPanel_SqlAuthentication_UsernameError;
        return false;
      }
      if (DBConfigurationMode == DBConfigurationMode.Open || DBConfigurationMode == DBConfigurationMode.Save) {
        if (_databaseNameComboBox.Text.Length == 0) {
          _lastDbValidationError = Resource1.DBConfigurationPanel_DataBaseNameMissingError;
          return false;
        }
        //The database name max length is 128 chars, and a valid connection-string must have at least one
        //char for ; after database-name
        if (_databaseNameComboBox.Text.Length > 128) {
          _lastDbValidationError = Resource1.DBConfigurationPanel_DataBaseNameOverflowError + 128.ToString();
          return false;
        }
      }

      return true;
    }

    private async void loadSqlDatabases() {
      // Reloads only when the server text changed since the last load or the list is empty, so
      // repeated expands reuse the list.
      if (_databaseServerComboBox.Text != _lastLoadedServer || _databaseNameComboBox.Items.Count == 0) {
        _lastLoadedServer = _databaseServerComboBox.Text;
        // The typed name is kept so it can be reselected after the list is rebuilt.
        string selectedDb = _databaseNameComboBox.Text;
        _databaseNameComboBox.Items.Clear();

        this.Cursor = Cursors.WaitCursor;

        try {
          // Awaited, so the UI stays responsive; the code after it runs once the names arrive.
          System.Collections.Generic.IList<string> databases = await readSqlDatabases(ServerAddress);

          // Removes unwanted names from the same list in place before it is shown.
          removeInvalidDatabaseTypes(ServerAddress, databases);
          foreach (string database in databases) {
            _databaseNameComboBox.Items.Add(database);
          }

          if (_databaseNameComboBox.Items.Count > 0) {
            // IndexOf needs an exact string match, so a name typed in different case is not
            // reselected.
            int index = _databaseNameComboBox.Items.IndexOf(selectedDb);
            if (index >= 0) {
              _databaseNameComboBox.SelectedIndex = index;
            }
          }

          if (_dropdownRequested) {
            adjustComboBoxDropDownWidth(_databaseNameComboBox);
            _databaseNameComboBox.Focus();
            _databaseNameComboBox.DroppedDown = true;
            _dropdownRequested = false;
          }
        }
        catch (System.Data.SqlClient.SqlException ex) {
          MessageBox.Show(
            ex.Message,
            "Database error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
          // Make sure and retry next time the user dropped down...
          _lastLoadedServer = "";
          // Closes the list and moves focus to the server box so the user can correct it.
          _databaseNameComboBox.DroppedDown = false;
          _databaseServerComboBox.Focus();
        }
        catch (System.Exception) {
          // Make sure and retry next time the user dropped down...
          _lastLoadedServer = "";
        }
        finally {
          // The wait cursor is restored on success and on failure.
          this.Cursor = Cursors.Default;
        }
      }
    }

    /// <summary>
    /// Passes the current authentication mode and credentials to DBSql.GetInstances and returns the
    /// names it produces.
    /// </summary>
    private async System.Threading.Tasks.Task<System.Collections.Generic.IList<string>> readSqlDatabases(string server) {
      DialogResult retry = DialogResult.Retry;
      while (retry == DialogResult.Retry) {
        return await DBSql.GetInstances(server, windowsAuthentication(), _userNameTextBox.Text, _passwordTextBox.Text);
      }

      return new List<string>();
    }

    private void removeInvalidDatabaseTypes(string server, System.Collections.Generic.IList<string> databases) {
      // No filtering when no type is expected, so every database name is kept.
      if (DatabaseType == HeurekaDBType.NotSpecified) {
        return;
      }

      // Iterates over a copy so names can be removed from the list during the loop.
      string[] sqlServerInstances = databases.ToArray();
      string conString = this.BuildSqlServerConnectionString(server, "master");

      // Spend some time filtering the database list so
      // user can only supply databases of the expected type
      // (i.e. databases we can connect to...)
      System.Threading.Tasks.Parallel.ForEach(sqlServerInstances, (dbName) => {
        using (DBSql db = new DBSql(conString)) {
          bool status;
          HeurekaDBType dbType = HeurekaDBType.NotSpecified;
          try {
            db.Open();
            dbType = db.GetDatabaseType(dbName);
            status = true;
          }
          catch (System.Exception) {
            status = false;
          }

          // A name is removed when opening or type detection throws, or when its type differs from
          // the expected one.
          if (status == false || dbType != DatabaseType) {
            lock (databases) {
              databases.Remove(dbName);
            }
          }
        }
      });
    }

    private bool windowsAuthentication() {
      // Index 0 is the first authentication item, which the constructor selects by default.
      return _authenticationComboBox.SelectedIndex == 0;
    }

    #endregion

    private event System.EventHandler _onDBChangedHandler;
    /// <summary>
    /// Does nothing during parsing; otherwise rebuilds the connection string and, only if it
    /// differs from the stored one, stores it, clears validation and raises the event.
    /// </summary>
    protected void OnDBChanged() {
      if (_changingConnectionString) {
        return;
      }
      string newDbString = this.ConnectionString;
      if (newDbString != _oldConnectionString) {
        _oldConnectionString = newDbString;
        _isValidated = false;
        if (_onDBChangedHandler != null) {
          _onDBChangedHandler(this, new System.EventArgs());
        }
      }
    }

    private void sqlAuthenticationComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
      // User name and password are only editable under SQL authentication, the only mode in which
      // they go into the connection string.
      _passwordTextBox.Enabled = !windowsAuthentication();
      _userNameTextBox.Enabled = !windowsAuthentication();
      OnDBChanged();
    }

    private void cmbSqlServerDatabase_SelectedIndexChanged(object sender, System.EventArgs e) {
      // Clears validation even when the built string stays the same, which OnDBChanged alone would
      // not do.
      _isValidated = false;
      OnDBChanged();
    }

    private void sqlLogintextBox_TextChanged(object sender, System.EventArgs e) {
      OnDBChanged();
    }

    private void sqlPasswordTextBox_TextChanged(object sender, System.EventArgs e) {
      OnDBChanged();
    }

    /// <summary>
    /// Moves the chosen server to the top in upper case, removing copies that equal it exactly. For
    /// example, choosing "localhost\sqlexpress" at index 3 leaves "LOCALHOST\SQLEXPRESS" at index
    /// 0. The handler is detached around the edits because setting SelectedItem would call it
    /// again.
    /// </summary>
    private void cmbSqlServerServer_SelectedIndexChanged(object sender, System.EventArgs e) {
      if (_databaseServerComboBox.SelectedIndex >= 0) {
        _databaseServerComboBox.SelectedIndexChanged -= cmbSqlServerServer_SelectedIndexChanged;
        string selectedDbServer = (string)_databaseServerComboBox.SelectedItem;
        selectedDbServer = selectedDbServer.ToUpper();

        while (_databaseServerComboBox.Items.Contains(selectedDbServer)) {
          _databaseServerComboBox.Items.Remove(selectedDbServer);
        }

        _databaseServerComboBox.Items.Insert(0, selectedDbServer);
        _databaseServerComboBox.SelectedItem = selectedDbServer;
        OnDBChanged();
        _databaseServerComboBox.SelectedIndexChanged += cmbSqlServerServer_SelectedIndexChanged;
      }
    }

    private void DBConfigurationPanel_Leave(object sender, System.EventArgs e) {
      ConfigurationHandling.Configuration configuration = ConfigurationHandling.Configuration.Instance;

      // Saves at most the first ten server entries in list order, so the entry at the top is
      // stored as RecentDb0.
      for (int i = 0; i < System.Math.Min(10, _databaseServerComboBox.Items.Count); i++) {
        configuration.GetStore(global::MultiLang.ml.ml_string(55, "Recent Databases")).SetString("RecentDb" + i.ToString(), (string)_databaseServerComboBox.Items[i]);
      }
    }

    /// <summary>
    /// When focus leaves the server box, typed text is also moved to the top in upper case, not
    /// only a picked item; OnDBChanged runs even when the text is empty.
    /// </summary>
    private void cmbSqlServerServer_Leave(object sender, System.EventArgs e) {
      _databaseServerComboBox.SelectedIndexChanged -= cmbSqlServerServer_SelectedIndexChanged;
      string selectedDbServer = _databaseServerComboBox.Text.ToUpper();
      if (selectedDbServer.Length > 0) {
        if (_databaseServerComboBox.Items.Contains(selectedDbServer)) {
          _databaseServerComboBox.Items.Remove(selectedDbServer);
        }

        _databaseServerComboBox.Items.Insert(0, selectedDbServer);
        _databaseServerComboBox.SelectedItem = selectedDbServer;
      }
      _databaseServerComboBox.SelectedIndexChanged += cmbSqlServerServer_SelectedIndexChanged;
      OnDBChanged();
    }

    private void cmbSqlServerDatabase_TextChanged(object sender, System.EventArgs e) {
      // Clears validation even when the built string stays the same.
      _isValidated = false;
      OnDBChanged();
    }

    public void ClearDatabaseNames() {
      // Clearing the text fires TextChanged when it was not already empty, which clears validation
      // through cmbSqlServerDatabase_TextChanged.
      this._databaseNameComboBox.Items.Clear();
      this._databaseNameComboBox.SelectedIndex = -1;
      this._databaseNameComboBox.Text = string.Empty;
    }

    /// <summary>
    /// Holds a copy of the settings taken when ConnectionIsValid creates it, and does the check as
    /// the work shown by ProgressForm.
    /// </summary>
    private class ConnectionValidator : Teldevex.Heureka.BaseLayer.ComponentModel.LongRunningOperationBase {

      private string _lastError;
      private bool _status;
      private DBType _connectionType;
      private string _connectionString;
      private DBConfigurationMode _configurationMode;
      private string[] _requiredTables;
      private bool _dbCanBeEmpty;

      public ConnectionValidator(DBType connectionType, string connectionString, DBConfigurationMode configurationMode, string[] requiredTables, bool dbCanBeEmpty) {
        _connectionType = connectionType;
        _connectionString = connectionString;
        _configurationMode = configurationMode;
        _requiredTables = requiredTables;
        _dbCanBeEmpty = dbCanBeEmpty;
      }

      public string LastConnectionValidatorError {
        get { return _lastError; }
      }

      public bool Status {
        get { return _status; }
      }

      /// <summary>
      /// A single step, reported once at the start of DoWork.
      /// </summary>
      public override int NumberOfBigSteps {
        get { return 1; }
      }

      public override void DoWork() {
        OnStatusChanged(Properties.Resources.DBConfigurationPanel_TestingConnection, 1);

        // A short 10-second timeout keeps the progress dialog from waiting a long time on a server
        // that does not answer.
        int timeOutSeconds = 10;
        using (DBBase db = DBFactory.GetDB(_connectionType, _connectionString, timeOutSeconds)) {
          _lastError = "";
          // In Save mode a database that does not exist yet counts as valid, with no error
          // message.
          if (_configurationMode == DBConfigurationMode.Save && !db.Exists()) {
            _status = true;
          }
          else {
            if (_requiredTables == null) {
              _status = db.IsValid();
            }
            else {
              _status = db.IsValid(_requiredTables, _dbCanBeEmpty);
            }
            // The error text comes from the exception the database object recorded, if any.
            if (db.LastException != null) {
              _lastError = db.LastException.Message;
            }
          }
        }
      }
    }

    /// <summary>
    /// Combobox which will detect when its down-arrow is clicked, and
    /// not just gets keyboard focus.
    ///
    /// This is used to trigger loading the list of databases only
    /// when changed.
    /// </summary>
    private class ExpandoComboBox : ComboBox {

      // 513 = WM_LBUTTONDOWN
      private const int MSG = 513;
      // 1 = MK_LBUTTON
      private const int WParam = 1;

      /// <summary>
      /// Raises OnExpand for a left-button-down whose WParam is exactly the left-button flag and
      /// whose LParam has its top bit clear; every message still goes to the base ComboBox, so
      /// normal behaviour is kept.
      /// </summary>
      protected override void WndProc(ref Message m) {
        if (m.Msg == MSG) {
          if (m.WParam.ToInt32() == WParam) {
            if ((m.LParam.ToInt64() & long.MinValue) == 0) {
              OnExpand?.Invoke(this, EventArgs.Empty);
            }
          }
        }
        base.WndProc(ref m);
      }

      public event EventHandler<EventArgs> OnExpand;
    }
  }

  /// <summary>
  /// Open requires an existing database that passes validation, while Save also accepts a database
  /// that does not exist.
  /// </summary>
  public enum DBConfigurationMode {
    Open = 0,
    Save = 1,
  }
}
