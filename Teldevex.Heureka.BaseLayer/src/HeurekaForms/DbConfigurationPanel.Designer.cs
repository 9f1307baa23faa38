namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
  partial class DbConfigurationPanel
  {
    private System.Windows.Forms.ToolTip _toolTip1;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DbConfigurationPanel));
      this._settingsPanel = new System.Windows.Forms.Panel();
      this._databaseStatusLabel = new System.Windows.Forms.Label();
      this._serverStatusLabel = new System.Windows.Forms.Label();
      this._lblAuthentication = new System.Windows.Forms.Label();
      this._lblUserName = new System.Windows.Forms.Label();
      this._userNameTextBox = new System.Windows.Forms.TextBox();
      this._lblPassword = new System.Windows.Forms.Label();
      this._passwordTextBox = new System.Windows.Forms.TextBox();
      this._authenticationComboBox = new System.Windows.Forms.ComboBox();
      this._serverComboBox = new System.Windows.Forms.ComboBox();
      this._databaseComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfigurationPanel.ExpandoComboBox();
      this._lblSqlServerDatabase = new System.Windows.Forms.Label();
      this._lblSqlServerServer = new System.Windows.Forms.Label();
      this._toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this._serverIconToolTip = new System.Windows.Forms.ToolTip(this.components);
      this._databaseIconToolTip = new System.Windows.Forms.ToolTip(this.components);
      this._settingsPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // _settingsPanel
      // 
      resources.ApplyResources(this._settingsPanel, "_settingsPanel");
      this._settingsPanel.Controls.Add(this._databaseStatusLabel);
      this._settingsPanel.Controls.Add(this._serverStatusLabel);
      this._settingsPanel.Controls.Add(this._lblAuthentication);
      this._settingsPanel.Controls.Add(this._lblUserName);
      this._settingsPanel.Controls.Add(this._userNameTextBox);
      this._settingsPanel.Controls.Add(this._lblPassword);
      this._settingsPanel.Controls.Add(this._passwordTextBox);
      this._settingsPanel.Controls.Add(this._authenticationComboBox);
      this._settingsPanel.Controls.Add(this._serverComboBox);
      this._settingsPanel.Controls.Add(this._databaseComboBox);
      this._settingsPanel.Controls.Add(this._lblSqlServerDatabase);
      this._settingsPanel.Controls.Add(this._lblSqlServerServer);
      this._settingsPanel.Name = "_settingsPanel";
      // 
      // _databaseStatusLabel
      // 
      resources.ApplyResources(this._databaseStatusLabel, "_databaseStatusLabel");
      this._databaseStatusLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      this._databaseStatusLabel.Name = "_databaseStatusLabel";
      // 
      // _serverStatusLabel
      // 
      resources.ApplyResources(this._serverStatusLabel, "_serverStatusLabel");
      this._serverStatusLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      this._serverStatusLabel.Name = "_serverStatusLabel";
      // 
      // _lblAuthentication
      // 
      resources.ApplyResources(this._lblAuthentication, "_lblAuthentication");
      this._lblAuthentication.Name = "_lblAuthentication";
      this._toolTip1.SetToolTip(this._lblAuthentication, resources.GetString("_lblAuthentication.ToolTip"));
      // 
      // _lblUserName
      // 
      resources.ApplyResources(this._lblUserName, "_lblUserName");
      this._lblUserName.Name = "_lblUserName";
      this._toolTip1.SetToolTip(this._lblUserName, resources.GetString("_lblUserName.ToolTip"));
      // 
      // _userNameTextBox
      // 
      resources.ApplyResources(this._userNameTextBox, "_userNameTextBox");
      this._userNameTextBox.Name = "_userNameTextBox";
      this._toolTip1.SetToolTip(this._userNameTextBox, resources.GetString("_userNameTextBox.ToolTip"));
      // 
      // _lblPassword
      // 
      resources.ApplyResources(this._lblPassword, "_lblPassword");
      this._lblPassword.Name = "_lblPassword";
      // 
      // _passwordTextBox
      // 
      resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
      this._passwordTextBox.Name = "_passwordTextBox";
      this._toolTip1.SetToolTip(this._passwordTextBox, resources.GetString("_passwordTextBox.ToolTip"));
      this._passwordTextBox.UseSystemPasswordChar = true;
      // 
      // _authenticationComboBox
      // 
      this._authenticationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._authenticationComboBox.FormattingEnabled = true;
      this._authenticationComboBox.Items.AddRange(new object[] {
            resources.GetString("_authenticationComboBox.Items"),
            resources.GetString("_authenticationComboBox.Items1")});
      resources.ApplyResources(this._authenticationComboBox, "_authenticationComboBox");
      this._authenticationComboBox.Name = "_authenticationComboBox";
      this._toolTip1.SetToolTip(this._authenticationComboBox, resources.GetString("_authenticationComboBox.ToolTip"));
      // 
      // _serverComboBox
      // 
      resources.ApplyResources(this._serverComboBox, "_serverComboBox");
      this._serverComboBox.Name = "_serverComboBox";
      this._serverComboBox.DropDown += new System.EventHandler(this.onComboBoxDropDown);
      this._serverComboBox.Leave += new System.EventHandler(this.serverComboBox_Leave);
      // 
      // _databaseComboBox
      // 
      this._databaseComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this._databaseComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      resources.ApplyResources(this._databaseComboBox, "_databaseComboBox");
      this._databaseComboBox.Name = "_databaseComboBox";
      this._databaseComboBox.DropDown += new System.EventHandler(this.onComboBoxDropDown);
      // 
      // _lblSqlServerDatabase
      // 
      resources.ApplyResources(this._lblSqlServerDatabase, "_lblSqlServerDatabase");
      this._lblSqlServerDatabase.Name = "_lblSqlServerDatabase";
      this._toolTip1.SetToolTip(this._lblSqlServerDatabase, resources.GetString("_lblSqlServerDatabase.ToolTip"));
      // 
      // _lblSqlServerServer
      // 
      resources.ApplyResources(this._lblSqlServerServer, "_lblSqlServerServer");
      this._lblSqlServerServer.Name = "_lblSqlServerServer";
      this._toolTip1.SetToolTip(this._lblSqlServerServer, resources.GetString("_lblSqlServerServer.ToolTip"));
      // 
      // DbConfigurationPanel
      // 
      this.Controls.Add(this._settingsPanel);
      this.Name = "DbConfigurationPanel";
      resources.ApplyResources(this, "$this");
      this.Leave += new System.EventHandler(this.DBConfigurationPanel_Leave);
      this._settingsPanel.ResumeLayout(false);
      this._settingsPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Panel _settingsPanel;
    private System.Windows.Forms.ComboBox _serverComboBox;
    private ExpandoComboBox _databaseComboBox;
    private System.Windows.Forms.Label _lblSqlServerDatabase;
    private System.Windows.Forms.Label _lblSqlServerServer;
    private System.Windows.Forms.TextBox _passwordTextBox;
    private System.Windows.Forms.TextBox _userNameTextBox;
    private System.Windows.Forms.Label _lblPassword;
    private System.Windows.Forms.Label _lblUserName;
    private System.Windows.Forms.ComboBox _authenticationComboBox;
    private System.Windows.Forms.Label _lblAuthentication;
    private System.Windows.Forms.ToolTip _serverIconToolTip;
    private System.Windows.Forms.ToolTip _databaseIconToolTip;
    private System.Windows.Forms.Label _serverStatusLabel;
    private System.Windows.Forms.Label _databaseStatusLabel;
  }
}
