/*
 * Collects a project name, a folder, and, for new projects, a forest and a result database, then
 * checks them and builds the Project. Load right-aligns the browse buttons, fills the recent
 * folders and decides whether the database pickers are shown. Each database combo starts with at
 * most one recent entry. The full recent list is fetched on a worker thread the first time that
 * combo drops down. ValidateInput is meant to run before CreateProject, and both rely on the
 * _showSource and _showTarget flags that Load sets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
	public class NewProjectControl : UserControl
	{
		private Project _project;
		private bool _showTarget;
		private bool _showSource;
		/// <summary>
		/// Applied while typing in nameTextBox_TextChanged and again in Filename, so the project
		/// file name never uses more than 60 characters of the name.
		/// </summary>
		private const int MaxProjectNameLength = 60;
		/// <summary>
		/// When set, Load retitles the control and hides both database pickers, because _showSource
		/// and _showTarget then evaluate to false.
		/// </summary>
		private Project _existingProject;
		/// <summary>
		/// Set before the recent forest list is fetched, so a second dropdown during or after the
		/// load does not start another load. It is reset if the fetch throws, so the next dropdown
		/// tries again.
		/// </summary>
		private bool _recentForestDbsLoaded = false;
		private bool _recentTargetDbsLoaded = false;

		private IContainer components;
		private Button browseResultDbButton;
		private Button browseForestDbButton;
		private Button browseLocationButton;
		private ComboBox resultDbComboBox;
		private ComboBox forestDbComboBox;
		private ComboBox locationComboBox;
		private TextBox nameTextBox;
		private Label resultLabel;
		private Label forestLabel;
		private Label label2;
		private Label label1;
		private ToolTip toolTip1;

		public NewProjectControl()
		{
			InitializeComponent();
		}

		public Project ExistingProject
		{
			get { return _existingProject; }
			set { _existingProject = value; }
		}

		private void NewProjectControl_Load(object sender, EventArgs e)
		{
			this.SuspendLayout();
			// Each browse button is placed 5 px from the control's right edge, for example X = 400
			// - 24 - 5 = 371 for a 24 px button on a 400 px control.
			var browseLocationButtonLocation = new Point(this.Width - browseLocationButton.Width - 5, browseLocationButton.Location.Y);
			var browseForestDbButtonLocation = new Point(this.Width - browseForestDbButton.Width - 5, browseForestDbButton.Location.Y);
			var browseResultDbButtonLocation = new Point(this.Width - browseResultDbButton.Width - 5, browseResultDbButton.Location.Y);

			browseLocationButton.Location = browseLocationButtonLocation;
			browseForestDbButton.Location = browseForestDbButtonLocation;
			browseResultDbButton.Location = browseResultDbButtonLocation;

			// The expression reduces to buttonX - comboX - 5, which leaves a 5 px gap before the
			// button. For example, a combo at X = 100 next to a button at 371 gets a width of 266.
			locationComboBox.Width = this.Width - locationComboBox.Location.X - (this.Width - browseLocationButton.Location.X) - 5;
			forestDbComboBox.Width = this.Width - forestDbComboBox.Location.X - (this.Width - browseForestDbButton.Location.X) - 5;
			resultDbComboBox.Width = this.Width - resultDbComboBox.Location.X - (this.Width - browseResultDbButton.Location.X) - 5;
			nameTextBox.Width = locationComboBox.Width;
			this.ResumeLayout();

			string[] recentDirs = ProjectFileManager.GetRecentDirectories();
			// The default name is generated in the first recent directory, so GetRecentDirectories
			// is expected to return at least one entry.
			this.nameTextBox.Text = ProjectFileManager.GenerateProjectName(recentDirs[0], "Project");

			foreach (var recentDir in recentDirs)
			{
				locationComboBox.Items.Add(recentDir);
			}

			locationComboBox.Text = recentDirs[0];
			toolTip1.SetToolTip(locationComboBox, locationComboBox.Text);
			if (_existingProject != null)
			{
				this.Text = "Save project as";
			}

			// Returns before the service lookups and database queries when the control is hosted
			// in the designer.
			if (DesignMode)
			{
				return;
			}

			// hides the db paths for initialise data - the data come from config paths
			_showSource = (_existingProject == null) && Service<IForestService>.Get().IncludeInNewProjects;
			if (_showSource)
			{
				// Only the first recent forest database is listed here. The rest are loaded when
				// the combo first drops down.
				DBInfo recent = ProjectFileManager.GetFirstRecentForestDatabase();
				if (recent != null)
				{
					forestDbComboBox.Items.Add(recent);
				}

				if (forestDbComboBox.Items.Count > 0)
				{
					forestDbComboBox.SelectedIndex = 0;
				}
			}

			// The label and the browse button are hidden together with the combo, so an existing
			// project shows no database row at all.
			forestDbComboBox.Visible = _showSource;
			forestLabel.Visible = _showSource;
			browseForestDbButton.Visible = _showSource;

			// hides the db paths for initialise data - the data come from config paths
			_showTarget = (_existingProject == null) && Service<IResultService>.Get().IncludeInNewProjects;
			if (_showTarget)
			{
				DBInfo recent = ProjectFileManager.GetFirstRecentTargetDatabase();
				if (recent != null)
				{
					resultDbComboBox.Items.Add(recent);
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
		/// Replaces the single preloaded entry with the full recent list and selects the first
		/// entry. The continuation after the await runs on the UI thread, which is why the Items
		/// collection can be changed there. An exception from the fetch is rethrown to the async
		/// void DropDown handler.
		/// </summary>
		private async Task loadRecentForestDbsIntoCombo()
		{
			if (!_recentForestDbsLoaded)
			{
				forestDbComboBox.Items.Clear();

				// extending list with more databases found recently
				DBInfo[] recentForests = new DBInfo[] { };
				_recentForestDbsLoaded = true;
				try
				{
					await Task.Run(() =>
					{
						recentForests = ProjectFileManager.GetRecentForestDatabases();
						Cursor.Current = Cursors.WaitCursor;
					});
				}
				catch
				{
					_recentForestDbsLoaded = false;
					throw;
				}
				foreach (DBInfo recent in recentForests)
					forestDbComboBox.Items.Add(recent);

				// combo initialise
				if (forestDbComboBox.Items.Count > 0)
				{
					forestDbComboBox.SelectedIndex = 0;				
				}

				// open dropdown list visible
				forestDbComboBox.DroppedDown = false;
				await Task.Delay(100);
				forestDbComboBox.DroppedDown = true;

				// default cursor
				Cursor.Current = Cursors.Default;
								
				return;
			}
		}

		/// <summary>
		/// Works like loadRecentForestDbsIntoCombo for the result database combo.
		/// </summary>
		private async Task loadRecentTargetDbsIntoCombo()
		{
			if (!_recentTargetDbsLoaded)
			{
				resultDbComboBox.Items.Clear();
				DBInfo[] recentTargets = new DBInfo[] { };
				_recentTargetDbsLoaded = true;
				try
				{
					await Task.Run(() =>
					{
						recentTargets = ProjectFileManager.GetRecentTargetDatabases();
						Cursor.Current = Cursors.WaitCursor;
					});
				}
				catch
				{
					_recentTargetDbsLoaded = false;
					throw;
				}
				
				// extending list with more databases found recently				
				foreach (DBInfo recent in recentTargets)
					resultDbComboBox.Items.Add(recent);

				// combo initialise
				if (resultDbComboBox.Items.Count > 0)
				{
					resultDbComboBox.SelectedIndex = 0;
				}

				// open dropdown list visible
				resultDbComboBox.DroppedDown = false;
				await Task.Delay(100);
				resultDbComboBox.DroppedDown = true;

				// default cursor
				Cursor.Current = Cursors.Default;

				return;
			}
		}

		/// <summary>
		/// If a folder with the current name already exists in the newly chosen location, a fresh
		/// name is generated there. The tooltip shows the full path, which the combo may cut off.
		/// </summary>
		private void locationComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			string projectLocation = Path.Combine(locationComboBox.Text, nameTextBox.Text);
			if (Directory.Exists(projectLocation))
			{
				nameTextBox.Text = ProjectFileManager.GenerateProjectName(this.locationComboBox.Text, "Project");
			}
			toolTip1.SetToolTip(locationComboBox, locationComboBox.Text);
		}

		/// <summary>
		/// Opens SelectDbDialog preset to the current selection. On OK, the chosen database is
		/// added only if the list does not already hold an equal DBInfo, and it is then selected.
		/// This keeps a repeated choice from appearing twice.
		/// </summary>
		private void browseForestDbButton_Click(object sender, EventArgs e)
		{
			var dlg = new SelectDbDialog();
			dlg.Write = true;
			dlg.SetRequiredTables(false, ForestManager.RequiredTables);
			dlg.DatabaseType = HeurekaDBType.Forest;
			var selectedDb = forestDbComboBox.SelectedItem as DBInfo;
			if (selectedDb != null)
			{
				dlg.ConnectionType = selectedDb.Type;
				dlg.ConnectionString = selectedDb.ConnectionString;
			}
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				var info = new DBInfo(dlg.ConnectionType, dlg.ConnectionString);
				if (!forestDbComboBox.Items.Contains(info))
				{
					forestDbComboBox.Items.Add(info);
				}
				forestDbComboBox.SelectedItem = info;
			}
			dlg.Dispose();
		}

		private void browseResultDbButton_Click(object sender, EventArgs e)
		{
			var dlg = new SelectDbDialog();
			dlg.Write = true;
			// Unlike the forest dialog, this one passes true as the first argument of
			// SetRequiredTables.
			dlg.SetRequiredTables(true, SimulationManager.RequiredTables);
			dlg.DatabaseType = HeurekaDBType.Result;
			var selectedDb = resultDbComboBox.SelectedItem as DBInfo;
			if (selectedDb != null)
			{
				dlg.ConnectionType = selectedDb.Type;
				dlg.ConnectionString = selectedDb.ConnectionString;
			}
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				var info = new DBInfo(dlg.ConnectionType, dlg.ConnectionString);
				if (!resultDbComboBox.Items.Contains(info))
				{
					resultDbComboBox.Items.Add(info);
				}
				resultDbComboBox.SelectedItem = info;
			}
			dlg.Dispose();
		}

		private void browseLocationButton_Click(object sender, EventArgs e)
		{

			var dialog = new FolderBrowserDialog();
			dialog.RootFolder = Environment.SpecialFolder.MyComputer;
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

		/// <summary>
		/// Truncate keeps the first 60 characters, so a pasted 70-character name is cut to 60.
		/// Assigning Text moves the caret, so the previous SelectionStart is restored. The nested
		/// TextChanged call that the assignment may raise finds the text already within the limit.
		/// </summary>
		private void nameTextBox_TextChanged(object sender, EventArgs e)
		{
			int curPos = nameTextBox.SelectionStart;
			nameTextBox.Text = nameTextBox.Text.Truncate(MaxProjectNameLength);
			nameTextBox.SelectionStart = curPos;
		}

		/// <summary>
		/// Dropping down the combo triggers the one-time load of the recent forest databases.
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
		/// Runs the checks in a fixed order: name as a file name, folder path, combined project
		/// file path, no existing project in that folder, and then the required database
		/// selections. It shows the message for the first check that fails and returns false.
		/// </summary>
		public bool ValidateInput()
		{
			string errorMessage;

			if (!ProjectFileManager.ValidateProjectNameAsFileName(nameTextBox.Text, out errorMessage))
			{
				MessageBox.Show(this, "Projectname is not valid.\r\nReason: " + errorMessage +
								"\r\n\r\nProject name is used for building a file path and must therefore follow the criterias of a valid filename",
								Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			if (!PathValidator.IsPathValid(locationComboBox.Text, out errorMessage))
			{
				MessageBox.Show(this, errorMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			string path = ProjectFileManager.BuildProjectFilename(locationComboBox.Text, nameTextBox.Text);
			if (!PathValidator.IsFilepathValid(path, out errorMessage))
			{
				MessageBox.Show(this, errorMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			if (!ProjectFileManager.ValidateProjectLocation(path))
			{
				MessageBox.Show(this, "The project cannot be created since another project already exists in the folder " +
								new FileInfo(path).DirectoryName, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// SelectedIndex is -1 when no recent database was found and the user did not browse to
			// one.
			if (_showSource && forestDbComboBox.SelectedIndex == -1)
			{
				MessageBox.Show(this, "Forest database has to be selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			if (_showTarget && resultDbComboBox.SelectedIndex == -1)
			{
				MessageBox.Show(this, "Result database has to be selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}

		public string Filename
		{
			get
			{
				// The name is truncated here as well, so the file name stays within the limit even
				// before the TextChanged handler has truncated the text box.
				return ProjectFileManager.BuildProjectFilename(locationComboBox.Text, nameTextBox.Text.Truncate(MaxProjectNameLength));
			}
		}

		/// <summary>
		/// The database selections are only copied when Load showed the pickers. Without a prior
		/// successful ValidateInput, a missing selection is copied as null.
		/// </summary>
		public Project CreateProject()
		{
			IProjectService projectManager = Service<IProjectService>.Get();

			_project = (Project)projectManager.NewProject(Filename);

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

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(NewProjectControl));
			this.browseResultDbButton = new Button();
			this.browseForestDbButton = new Button();
			this.browseLocationButton = new Button();
			this.resultDbComboBox = new ComboBox();
			this.forestDbComboBox = new ComboBox();
			this.locationComboBox = new ComboBox();
			this.nameTextBox = new TextBox();
			this.resultLabel = new Label();
			this.forestLabel = new Label();
			this.label2 = new Label();
			this.label1 = new Label();
			this.toolTip1 = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// browseResultDbButton
			// 
			resources.ApplyResources(this.browseResultDbButton, "browseResultDbButton");
			this.browseResultDbButton.Image = Resources.data_view;
			this.browseResultDbButton.Name = "browseResultDbButton";
			this.browseResultDbButton.UseVisualStyleBackColor = true;
			this.browseResultDbButton.Click += new EventHandler(this.browseResultDbButton_Click);
			// 
			// browseForestDbButton
			// 
			resources.ApplyResources(this.browseForestDbButton, "browseForestDbButton");
			this.browseForestDbButton.Image = Resources.data_view;
			this.browseForestDbButton.Name = "browseForestDbButton";
			this.browseForestDbButton.UseVisualStyleBackColor = true;
			this.browseForestDbButton.Click += new EventHandler(this.browseForestDbButton_Click);
			// 
			// browseLocationButton
			// 
			resources.ApplyResources(this.browseLocationButton, "browseLocationButton");
			this.browseLocationButton.Image = Resources.browse;
			this.browseLocationButton.Name = "browseLocationButton";
			this.browseLocationButton.UseVisualStyleBackColor = true;
			this.browseLocationButton.Click += new EventHandler(this.browseLocationButton_Click);
			// 
			// resultDbComboBox
			// 
			resources.ApplyResources(this.resultDbComboBox, "resultDbComboBox");
			this.resultDbComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.resultDbComboBox.FormattingEnabled = true;
			this.resultDbComboBox.Name = "resultDbComboBox";
			this.resultDbComboBox.DropDown += new EventHandler(this.resultDbComboBox_DropDown);
			this.resultDbComboBox.SelectedIndexChanged += new EventHandler(this.resultDbComboBox_SelectedIndexChanged);
			// 
			// forestDbComboBox
			// 
			resources.ApplyResources(this.forestDbComboBox, "forestDbComboBox");
			this.forestDbComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.forestDbComboBox.FormattingEnabled = true;
			this.forestDbComboBox.Name = "forestDbComboBox";
			this.forestDbComboBox.DropDown += new EventHandler(this.forestDbComboBox_DropDown);
			this.forestDbComboBox.SelectedIndexChanged += new EventHandler(this.forestDbComboBox_SelectedIndexChanged);
			// 
			// locationComboBox
			// 
			resources.ApplyResources(this.locationComboBox, "locationComboBox");
			this.locationComboBox.FormattingEnabled = true;
			this.locationComboBox.Name = "locationComboBox";
			this.locationComboBox.SelectedIndexChanged += new EventHandler(this.locationComboBox_SelectedIndexChanged);
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.TextChanged += new EventHandler(this.nameTextBox_TextChanged);
			// 
			// resultLabel
			// 
			resources.ApplyResources(this.resultLabel, "resultLabel");
			this.resultLabel.Name = "resultLabel";
			// 
			// forestLabel
			// 
			resources.ApplyResources(this.forestLabel, "forestLabel");
			this.forestLabel.Name = "forestLabel";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// NewProjectControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.browseResultDbButton);
			this.Controls.Add(this.browseForestDbButton);
			this.Controls.Add(this.browseLocationButton);
			this.Controls.Add(this.resultDbComboBox);
			this.Controls.Add(this.forestDbComboBox);
			this.Controls.Add(this.locationComboBox);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.resultLabel);
			this.Controls.Add(this.forestLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "NewProjectControl";
			this.Load += new EventHandler(this.NewProjectControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
