/*
 * Builds a start page that shows up to five recent project files with their last-write times, the
 * active project, and three web feeds. At construction it creates a fixed table of hidden link and
 * date rows, then subscribes to the project service. The rows are refilled from the service's
 * recent-project list when the control loads or the service reports a change. The active-project
 * panel follows the service's ActiveProjectChanged event. Each time the control gains focus, it
 * loads every feed that has not yet reported success. Opening a project and selecting databases
 * are done through command objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
	/// <summary>
	/// 	The start page control in Heureka.
	/// </summary>
	public class StartPageControl : UserControl
	{

			#region Fields

		/// <summary>
		/// Set only if the service manager has the project service loaded at construction;
		/// otherwise it stays null and updateRecentProjects leaves every row hidden.
		/// </summary>
		private readonly IProjectService _projectService;
		private IProject _project;
		private ToolTip _tooltip;
        private readonly IProgressReporter _progressReporter;

        /// <summary>
        /// Parallel lists: index i in both holds the link and date label for table row i + 1,
        /// created once and reused on every refresh.
        /// </summary>
        private List<LinkLabel> _recentProjectLinks = new List<LinkLabel>();
        private List<Label> _recentProjectDates = new List<Label>();
        /// <summary>
        /// Sets the number of table rows created and caps how many recent paths are read.
        /// </summary>
        private int _numberOfRecentProjects = 5;
        private readonly Action _newProjectAction;

        /// <summary>
        /// Each flag is set only by its feed's OnSuccess handler, and nothing resets it, so a feed
        /// stops reloading after its first success.
        /// </summary>
        private bool _gotUpdateNews = false;
        private bool _gotShaNews = false;
        private bool _gotKnownIssues = false;

        /// <summary>
        /// Created lazily in LoadNews, at most once each, so each OnSuccess handler is attached
        /// only once.
        /// </summary>
        private RssPage _shaFeed, _updateFeed, _knownIssuesFeed = null;

		#endregion
	
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StartPageControl"/> class.
		/// </summary>
		public StartPageControl(Action newProjectAction, IProgressReporter progressReporter)
		{
			// Must run first, because InitializeRecentProjects fills the table panel created here.
			InitializeComponent();
            _newProjectAction = newProjectAction;
            _progressReporter = progressReporter;
            _tooltip = new ToolTip(components);

            // The rows must exist before any RecentProjectsChanged event reaches
            // updateRecentProjects, which indexes into the row lists.
            InitializeRecentProjects();
            if (ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
            {
                _projectService = Service<IProjectService>.Get();
                _projectService.RecentProjectsChanged += projectService_RecentProjectsChanged;
                _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
                // Shows the project already active at construction; later changes arrive through
                // ActiveProjectChanged.
                SetProject(_projectService.ActiveProject); ;
            }
		}              

		private void InitializeRecentProjects()
		{
            _recentProjectsTablePanel.AutoSize = true;
            _recentProjectsTablePanel.ColumnCount = 2;
            _recentProjectsTablePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // 70 and 30 percent split the width between project name and last-edited date.
            _recentProjectsTablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
            _recentProjectsTablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));

            Label lblProject = new Label() {
                Text = Properties.Resources.Project,
                Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Italic),
                ForeColor = System.Drawing.Color.Gray,
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Padding = new Padding(0, 5, 5, 5)
            };
            Label lblEdited = new Label()
            {
                Text = Properties.Resources.LastEdited,
                Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Italic),
                ForeColor = System.Drawing.Color.Gray,
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Padding = new Padding(0, 5, 5, 5)
            };
            
            // Row 0 holds the header labels, so project rows start at row 1.
            _recentProjectsTablePanel.Controls.Add(lblProject, 0,0);
            _recentProjectsTablePanel.Controls.Add(lblEdited, 1, 0);

			// With the default of five, this creates rows 1 to 5, each starting hidden until
			// updateRecentProjects fills it.
			for (var row = 1; row <= _numberOfRecentProjects; row ++)
			{
                // Create and add to collection dates
				var link = new LinkLabel() { 
                    AutoSize = true, Visible = false,
                    Anchor = AnchorStyles.Left, Margin = new Padding(5,5,5,5) };
				var lbl = new Label(){ AutoSize = true,  Visible = false, 
                    Anchor = AnchorStyles.Left,
                    Margin = new Padding(5, 5, 5, 5) }; 

				_recentProjectLinks.Add(link);
				_recentProjectDates.Add(lbl);

				// Add to table layout
                _recentProjectsTablePanel.Controls.Add(link, 0, row);
                _recentProjectsTablePanel.Controls.Add(lbl, 1, row);
			}
		}

        /// <summary>
        /// Handle changes in recently opened projects.
        /// </summary>
        private void projectService_RecentProjectsChanged(object sender, EventArgs e)
        {
            updateRecentProjects();
        }

		/// <summary>
		/// Hides every row, then fills rows from the top with recent paths that still exist on
		/// disk, and hides the table when none were shown.
		/// </summary>
		public void updateRecentProjects()
		{
            foreach (LinkLabel link in _recentProjectLinks)
			{
                Control c = link as Control;
				c.Enabled = false;
				c.Visible = false;
				// Removing before a later re-add keeps each link at one Click subscription across
				// refreshes; a new delegate instance still matches because delegate equality
				// compares target and method.
				c.Click -= new EventHandler(recentProjectLink_Click);
			}
			foreach (Label label in _recentProjectDates)
			{
                Control c = label as Control;
				c.Visible = false;
			}
			if (_projectService == null)
				return;
            string[] projects = _projectService.GetRecentProjects();
            int i = 0;
            // Take runs before the existence check, so a missing file leaves a row unused instead
            // of pulling in a later path: six paths with the second one missing show four rows.
            foreach (var project in projects.Take(_numberOfRecentProjects))
            {
                if (File.Exists(project))
                {
                    FileInfo fi = new FileInfo(project);

                    LinkLabel link = _recentProjectLinks[i];
                    Control c = link as Control;
                    Control cd = _recentProjectDates[i] as Control;
                    c.Enabled = c.Visible = true;
                    c.Text = Path.GetFileNameWithoutExtension(project);
                    // The full path goes into Tag for recentProjectLink_Click and into the
                    // tooltip, while the link text shows only the file name without extension.
                    c.Tag = project;
                    c.Click += new EventHandler(recentProjectLink_Click);
                    _tooltip.SetToolTip(c, project);
                    cd.Visible = true;
                    // The "G" format is the current culture's short date plus long time.
                    cd.Text = $"{fi.LastWriteTime:G}";
                    i++;
                }
            }
			// Hides the header row too when no listed file exists.
			_recentProjectsTablePanel.Visible = (i > 0);
		}

		/// <summary>
		/// Handle click in new project 
		/// </summary>
		private void newProjectlinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Any exception from the supplied action is shown in an ErrorDialog instead of leaving
			// the click handler.
			try
			{
				if (_newProjectAction != null)
					_newProjectAction();
			}
			catch (Exception ex)
			{
                var errDialog = new ErrorDialog(ex, true);
                errDialog.ShowDialog();
			}
		}

		private void ProjectStartPageControl_Load(object sender, EventArgs e)
		{
			try
			{
				// A failure here is reported in a message box, and the control still finishes
				// loading.
				updateRecentProjects();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Failed to load list of recent projects, reason: " + Environment.NewLine + ex.Message,
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Open project by file name
		/// </summary>
		private void recentProjectLink_Click(object sender, EventArgs e)
		{
            // Get selected link label
            var lbl = sender as LinkLabel;
            // Only the recent-project links set up in updateRecentProjects are expected here; any
            // other sender is ignored.
            if (lbl == null)
                return;

            // Get filename
            var fileName = (string)lbl.Tag;

            // Selected project might not exist (anymore). Try to open using existing command.
            if (!File.Exists(fileName))
            {
                // The file may have been removed after the list was built; the refresh below drops
                // it from the visible rows.
                var sb = new StringBuilder();
                sb.AppendLine("Selected project could not be found.").AppendLine().AppendLine("Try to browse for the desired project using \"Open Existing Project...\" below");
                MessageBox.Show(sb.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // One that doesn't exist anymore, so update recent projects list
                updateRecentProjects();
            }
            else
            {
				// Runs through the environment's command manager, whereas
				// openProjectLinkLabel_LinkClicked calls Do on its command directly.
				var cmd = new OpenProjectCommand(this, fileName, _progressReporter, true);
                Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(cmd);
            }
		}

		/// <summary>
		/// Open project
		/// </summary>
		private void openProjectLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			new OpenProjectCommand(this, _progressReporter, true).Do();
		}

		#endregion

		#region Feeds
		/// <summary>
		/// Runs on every Enter. A feed whose load has not yet raised OnSuccess is loaded again on
		/// the next Enter, while a feed that succeeded is skipped from then on.
		/// </summary>
		public void LoadNews()
		{
            // SHA News
            if (!_gotShaNews)
			{
				if (_shaFeed == null) {
					_shaFeed = new SHaNewsFeed(_startPageShaNews, Properties.Resources.HeurekaShaRssFeed);
					_shaFeed.OnSuccess += delegate (object o, EventArgs e) { _gotShaNews = true; };
				}

				_shaFeed.LoadRssContent();
            }

            // Update news
            if (!_gotUpdateNews)
			{
				if (_updateFeed == null)
				{
					_updateFeed = new UpdateNewsFeed(_updateNews, Properties.Resources.HeurekaUpdateNewsFeed);
					_updateFeed.OnSuccess += delegate (object o, EventArgs e) { _gotUpdateNews = true; };
				}

				_updateFeed.LoadRssContent();
            }

            // Known issues
            if (!_gotKnownIssues)
            {
                if (_knownIssuesFeed == null)
                {
					_knownIssuesFeed = new KnownIssuesFeed(_knownIssues, Properties.Resources.KnownIssuesFeed);
					_knownIssuesFeed.OnSuccess += delegate(object o, EventArgs e) { _gotKnownIssues = true; };
				}

				_knownIssuesFeed.LoadRssContent();
			}
		}

		#endregion

		#region Properties / Indexers

		/// <summary>
		/// Tables that are required in the target database
		/// </summary>
		[Description("Tables that are required in the target database")]
		[Category("Heureka")]
		public string[] RequiredTargetTables { get; set; }

		/// <summary>
		/// Allow empty target database (true) or require that all defined tables
		/// must exist (false)
		/// </summary>
		[Description(
			"Allow empty target database (true) or require that all defined tables must exist (false)")]
		[Category("Heureka")]
		[DefaultValue(true)]
		public bool TargetCanBeEmpty { get; set; }

		/// <summary>
		/// Select area (true) or treatment unit (false) in new project wizard
		/// </summary>
		[Description("Select area (true) or treatment unit (false) in new project wizard")]
		[Category("Heureka")]
		[DefaultValue(false)]
		public bool SelectArea { get; set; }

		/// <summary>
		/// Allow pricelist in new project wizard
		/// </summary>
		[Description("Allow pricelist in new project wizard")]
		[Category("Heureka")]
		[DefaultValue(false)]
		public bool AllowPricelist { get; set; }

		/// <summary>
		/// Error provider
		/// </summary>
		[Description("Error provider")]
		[Category("Heureka")]
		public ErrorProvider ErrorProvider { get; set; }

		/// <summary>
		/// Browser showing the SHA news feed
		/// </summary>
		public WebBrowser RssShaNewsBrowser
		{
			// Exposes the browser that the SHA feed is loaded into.
			get { return _startPageShaNews; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs before help page is being opened
		/// </summary>
		[Description("Occurs before help page is being opened")]
		[Category("Heureka")]
		public event WebBrowserNavigatingEventHandler OpeningHelpPage
		{
			add
			{
				// The accessors forward to the private event declared under Event Handlers.
				_openingHelpPage += value;
			}
			remove
			{
				_openingHelpPage -= value;
			}
		}

		#endregion

		#region Event Handlers

		private event WebBrowserNavigatingEventHandler _openingHelpPage;

		private void ProjectStartPageControl_Resize(object sender, EventArgs e)
		{
			// Recomputes the split layout whenever the control's size changes.
			updateSplitContainerWidth();
		}

		private void ProjectStartPageControl_Enter(object sender, EventArgs e)
		{
			updateSplitContainerWidth();
			// Also refreshes the layout, since the size may have changed while the control was not
			// focused.
			LoadNews();
		}

		private void updateSplitContainerWidth()
		{
			// Resize split container
			splitContainer1.Width = Math.Max(0, Math.Min(850, Width - _recentProjectsPanel.Width - 100));
			// The width is capped at 850 and otherwise leaves the recent-projects panel plus 100
			// pixels free. For example, a width of 1200 with a 300-wide panel gives min(850, 800)
			// = 800 and a splitter at 440. A container too narrow for the panels' minimum sizes
			// keeps its splitter where it is.
			int distance = (int) (splitContainer1.Width * 0.55);
			if (distance >= splitContainer1.Panel1MinSize && distance <= splitContainer1.Width - splitContainer1.Panel2MinSize - splitContainer1.SplitterWidth)
				splitContainer1.SplitterDistance = distance;
		}

		private void _labelDbConnections_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Does nothing without an active project; otherwise the database selection command for
            // that project goes through the command manager.
            if (_projectService.ActiveProject != null)
            {
                var cmd = new SelectDatabasesCommand(_progressReporter, _projectService.ActiveProject);
                Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(cmd);
            }
        }

		/// <summary>
		/// Update project info
		/// </summary>
		/// <param name="project"></param>
		internal void SetProject(IProject project)
		{
			// Detaches from the previous project so that its PropertyChanged events stop reaching
			// this control; passing the same project again detaches and reattaches once.
			if (_project != null)
				_project.PropertyChanged -= projectPropertyChanged;

			_project = project;
			// With no project the panel is hidden and projectControl1 keeps whatever project it
			// was last given.
			_activeProjectPanel.Visible = _project != null;

			if (_project != null)
			{
				_project.PropertyChanged += projectPropertyChanged;

                projectControl1.SetProject(project);
			}
		}

		private void projectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		private void setProjectPath()
		{
		}

		private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
		{
			// The service is null when it was not loaded at construction.
			if (_projectService != null)
				SetProject(_projectService.ActiveProject);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the designer's toolTip1; base.Dispose also disposes the child
			// controls.
			if (disposing && _projectService != null)
			{
				_projectService.RecentProjectsChanged -= projectService_RecentProjectsChanged;
				_projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel openProjectLinkLabel;
		private System.Windows.Forms.LinkLabel newProjectlinkLabel;
		private System.Windows.Forms.Panel recentProjectsPanel;
		private System.Windows.Forms.WebBrowser _startPageShaNews;
		private System.Windows.Forms.Label label1;
		private BannerPanel _bannerPanel;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel SHANewsPanel;
		private System.Windows.Forms.Panel SHANewsTopPanel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel _recentProjectsPanel;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel UpdateNewsPanel;
		private System.Windows.Forms.WebBrowser _updateNews;
		private System.Windows.Forms.Panel updateNewsTopPanel;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel _activeProjectPanel;
		private ProjectControl projectControl1;
		private System.Windows.Forms.LinkLabel _labelDbConnections;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.WebBrowser _knownIssues;
		private System.Windows.Forms.Panel knownIssuesTopPanel;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TableLayoutPanel _recentProjectsTablePanel;

		/// <summary>
		/// Sizes, positions and texts come from the resource file through ApplyResources. The three
		/// feed browsers have navigation, scroll bars and shortcuts turned off and start on an
		/// empty relative URL. The Load, Enter and Resize handlers are attached at the end, so they
		/// cannot fire while the layout is being built.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartPageControl));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.UpdateNewsPanel = new System.Windows.Forms.Panel();
			this._updateNews = new System.Windows.Forms.WebBrowser();
			this.updateNewsTopPanel = new System.Windows.Forms.Panel();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this._knownIssues = new System.Windows.Forms.WebBrowser();
			this.knownIssuesTopPanel = new System.Windows.Forms.Panel();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.SHANewsPanel = new System.Windows.Forms.Panel();
			this._startPageShaNews = new System.Windows.Forms.WebBrowser();
			this.SHANewsTopPanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.openProjectLinkLabel = new System.Windows.Forms.LinkLabel();
			this.newProjectlinkLabel = new System.Windows.Forms.LinkLabel();
			this.recentProjectsPanel = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label9 = new System.Windows.Forms.Label();
			this._activeProjectPanel = new System.Windows.Forms.Panel();
			this._recentProjectsPanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this._recentProjectsTablePanel = new System.Windows.Forms.TableLayoutPanel();
			this.projectControl1 = new ProjectControl();
			this._labelDbConnections = new System.Windows.Forms.LinkLabel();
			this._bannerPanel = new BannerPanel();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.UpdateNewsPanel.SuspendLayout();
			this.updateNewsTopPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.panel3.SuspendLayout();
			this.knownIssuesTopPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			this.SHANewsPanel.SuspendLayout();
			this.SHANewsTopPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.recentProjectsPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this._activeProjectPanel.SuspendLayout();
			this._recentProjectsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			this.splitContainer1.Panel2.Controls.Add(this.SHANewsPanel);
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Panel1.Controls.Add(this.UpdateNewsPanel);
			this.splitContainer2.Panel2.Controls.Add(this.panel3);
			// 
			// UpdateNewsPanel
			// 
			this.UpdateNewsPanel.Controls.Add(this._updateNews);
			this.UpdateNewsPanel.Controls.Add(this.updateNewsTopPanel);
			resources.ApplyResources(this.UpdateNewsPanel, "UpdateNewsPanel");
			this.UpdateNewsPanel.Name = "UpdateNewsPanel";
			// 
			// _updateNews
			// 
			this._updateNews.AllowNavigation = false;
			resources.ApplyResources(this._updateNews, "_updateNews");
			this._updateNews.Name = "_updateNews";
			this._updateNews.ScrollBarsEnabled = false;
			this._updateNews.Url = new System.Uri("", System.UriKind.Relative);
			this._updateNews.WebBrowserShortcutsEnabled = false;
			// 
			// updateNewsTopPanel
			// 
			this.updateNewsTopPanel.Controls.Add(this.pictureBox3);
			this.updateNewsTopPanel.Controls.Add(this.label3);
			resources.ApplyResources(this.updateNewsTopPanel, "updateNewsTopPanel");
			this.updateNewsTopPanel.Name = "updateNewsTopPanel";
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = Properties.Resources.divider;
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this._knownIssues);
			this.panel3.Controls.Add(this.knownIssuesTopPanel);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// _knownIssues
			// 
			this._knownIssues.AllowNavigation = false;
			resources.ApplyResources(this._knownIssues, "_knownIssues");
			this._knownIssues.Name = "_knownIssues";
			this._knownIssues.ScrollBarsEnabled = false;
			this._knownIssues.Url = new System.Uri("", System.UriKind.Relative);
			this._knownIssues.WebBrowserShortcutsEnabled = false;
			// 
			// knownIssuesTopPanel
			// 
			this.knownIssuesTopPanel.Controls.Add(this.pictureBox5);
			this.knownIssuesTopPanel.Controls.Add(this.label5);
			resources.ApplyResources(this.knownIssuesTopPanel, "knownIssuesTopPanel");
			this.knownIssuesTopPanel.Name = "knownIssuesTopPanel";
			// 
			// pictureBox5
			// 
			this.pictureBox5.Image = Properties.Resources.divider;
			resources.ApplyResources(this.pictureBox5, "pictureBox5");
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.TabStop = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// SHANewsPanel
			// 
			this.SHANewsPanel.Controls.Add(this._startPageShaNews);
			this.SHANewsPanel.Controls.Add(this.SHANewsTopPanel);
			resources.ApplyResources(this.SHANewsPanel, "SHANewsPanel");
			this.SHANewsPanel.Name = "SHANewsPanel";
			// 
			// _startPageShaNews
			// 
			this._startPageShaNews.AllowNavigation = false;
			resources.ApplyResources(this._startPageShaNews, "_startPageShaNews");
			this._startPageShaNews.Name = "_startPageShaNews";
			this._startPageShaNews.ScrollBarsEnabled = false;
			this._startPageShaNews.Url = new System.Uri("", System.UriKind.Relative);
			this._startPageShaNews.WebBrowserShortcutsEnabled = false;
			// 
			// SHANewsTopPanel
			// 
			this.SHANewsTopPanel.Controls.Add(this.pictureBox1);
			this.SHANewsTopPanel.Controls.Add(this.label2);
			resources.ApplyResources(this.SHANewsTopPanel, "SHANewsTopPanel");
			this.SHANewsTopPanel.Name = "SHANewsTopPanel";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = Properties.Resources.divider;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// openProjectLinkLabel
			// 
			resources.ApplyResources(this.openProjectLinkLabel, "openProjectLinkLabel");
			this.openProjectLinkLabel.Name = "openProjectLinkLabel";
			this.openProjectLinkLabel.TabStop = true;
			this.openProjectLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.openProjectLinkLabel_LinkClicked);
			// 
			// newProjectlinkLabel
			// 
			resources.ApplyResources(this.newProjectlinkLabel, "newProjectlinkLabel");
			this.newProjectlinkLabel.Name = "newProjectlinkLabel";
			this.newProjectlinkLabel.TabStop = true;
			this.newProjectlinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.newProjectlinkLabel_LinkClicked);
			// 
			// recentProjectsPanel
			// 
			this.recentProjectsPanel.Controls.Add(this.panel2);
			this.recentProjectsPanel.Controls.Add(this._activeProjectPanel);
			resources.ApplyResources(this.recentProjectsPanel, "recentProjectsPanel");
			this.recentProjectsPanel.Name = "recentProjectsPanel";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this._recentProjectsTablePanel);
			this.panel2.Controls.Add(this.label9);
			this.panel2.Controls.Add(this.openProjectLinkLabel);
			this.panel2.Controls.Add(this.newProjectlinkLabel);
			this.panel2.Name = "panel2";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// _activeProjectPanel
			// 
			this._activeProjectPanel.Controls.Add(this._labelDbConnections);
			this._activeProjectPanel.Controls.Add(this._recentProjectsPanel);
			this._activeProjectPanel.Controls.Add(this.projectControl1);
			this._activeProjectPanel.Controls.Add(this.panel1);
			resources.ApplyResources(this._activeProjectPanel, "_activeProjectPanel");
			this._activeProjectPanel.Name = "_activeProjectPanel";
			// 
			// _labelDbConnections: the active project's forest and result databases (Select databases)
			// 
			this._labelDbConnections.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._labelDbConnections.Name = "_labelDbConnections";
			this._labelDbConnections.TabStop = true;
			this._labelDbConnections.Text = "Database connections";
			this._labelDbConnections.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._labelDbConnections_LinkClicked);
			// 
			// _recentProjectsPanel
			// 
			this._recentProjectsPanel.Controls.Add(this.label1);
			this._recentProjectsPanel.Controls.Add(this.pictureBox2);
			resources.ApplyResources(this._recentProjectsPanel, "_recentProjectsPanel");
			this._recentProjectsPanel.Name = "_recentProjectsPanel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = Properties.Resources.divider;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.pictureBox4);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = Properties.Resources.divider;
			resources.ApplyResources(this.pictureBox4, "pictureBox4");
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.TabStop = false;
			// 
			// _recentProjectsTablePanel
			// 
			resources.ApplyResources(this._recentProjectsTablePanel, "_recentProjectsTablePanel");
			this._recentProjectsTablePanel.Name = "_recentProjectsTablePanel";
			// 
			// projectControl1
			// 
			resources.ApplyResources(this.projectControl1, "projectControl1");
			this.projectControl1.BackColor = System.Drawing.SystemColors.Window;
			this.projectControl1.ErrorProvider = null;
			this.projectControl1.Name = "projectControl1";
			// 
			// _bannerPanel
			// 
			resources.ApplyResources(this._bannerPanel, "_bannerPanel");
			this._bannerPanel.Name = "_bannerPanel";
			// 
			// StartPageControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.recentProjectsPanel);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this._bannerPanel);
			this.Name = "StartPageControl";
			this.Load += new System.EventHandler(this.ProjectStartPageControl_Load);
			this.Enter += new System.EventHandler(this.ProjectStartPageControl_Enter);
			this.Resize += new System.EventHandler(this.ProjectStartPageControl_Resize);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.UpdateNewsPanel.ResumeLayout(false);
			this.updateNewsTopPanel.ResumeLayout(false);
			this.updateNewsTopPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.panel3.ResumeLayout(false);
			this.knownIssuesTopPanel.ResumeLayout(false);
			this.knownIssuesTopPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			this.SHANewsPanel.ResumeLayout(false);
			this.SHANewsTopPanel.ResumeLayout(false);
			this.SHANewsTopPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.recentProjectsPanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this._activeProjectPanel.ResumeLayout(false);
			this._recentProjectsPanel.ResumeLayout(false);
			this._recentProjectsPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
