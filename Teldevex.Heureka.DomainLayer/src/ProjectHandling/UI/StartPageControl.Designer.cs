#pragma warning disable 1591

using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class StartPageControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            if (disposing && _projectService != null)
            {
                _projectService.RecentProjectsChanged -= projectService_RecentProjectsChanged;
                _projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
            }
            base.Dispose(disposing);
        }

        [System.ComponentModel.Description("Tables that are required in the target database")]
        [System.ComponentModel.Category("Heureka")]
        public string[] RequiredTargetTables { get; set; }

        [System.ComponentModel.Description("Allow empty target database (true) or require that all defined tables must exist (false)")]
        [System.ComponentModel.Category("Heureka")]
        [System.ComponentModel.DefaultValue(true)]
        public bool TargetCanBeEmpty { get; set; }


        [System.ComponentModel.Description("Select area (true) or treatment unit (false) in new project wizard")]
        [System.ComponentModel.Category("Heureka")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SelectArea { get; set; }

        [System.ComponentModel.Description("Allow pricelist in new project wizard")]
        [System.ComponentModel.Category("Heureka")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AllowPricelist { get; set; }

        [System.ComponentModel.Description("Occurs before help page is being opened")]
        [System.ComponentModel.Category("Heureka")]
        public event System.Windows.Forms.WebBrowserNavigatingEventHandler OpeningHelpPage
        {
            add { _openingHelpPage += value; }
            remove { _openingHelpPage -= value; }
        }

        [System.ComponentModel.Description("Error provider")]
        [System.ComponentModel.Category("Heureka")]
        public System.Windows.Forms.ErrorProvider ErrorProvider { get; set; }

        private System.Collections.Generic.List<System.Windows.Forms.LinkLabel> _recentProjectLinks = new System.Collections.Generic.List<System.Windows.Forms.LinkLabel>();
        private System.Collections.Generic.List<System.Windows.Forms.Label> _recentProjectDates = new System.Collections.Generic.List<System.Windows.Forms.Label>();
        private event System.Windows.Forms.WebBrowserNavigatingEventHandler _openingHelpPage;
        private System.Windows.Forms.LinkLabel openProjectLinkLabel;
        private System.Windows.Forms.LinkLabel newProjectlinkLabel;
        private System.Windows.Forms.Panel recentProjectsPanel;
        private int _numberOfRecentProjects = 5;

        public StartPageControl(System.Action newProjectAction, Teldevex.Heureka.BaseLayer.UICommands.IProgressReporter progressReporter)
        {

            InitializeComponent();

            _newProjectAction = newProjectAction;
            _progressReporter = progressReporter;

            _tooltip = new System.Windows.Forms.ToolTip(components);

            InitializeRecentProjects();

            if (Teldevex.Heureka.BaseLayer.Services.ServiceManager.Instance.IsServiceLoaded<Teldevex.Heureka.BaseLayer.Projects.IProjectService>())
            {
                _projectService = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get();
                _projectService.RecentProjectsChanged += new System.EventHandler(projectService_RecentProjectsChanged);
                _projectService.ActiveProjectChanged += new System.EventHandler(_projectService_ActiveProjectChanged);

                SetProject(_projectService.ActiveProject);
            }
            
        }

        private void InitializeRecentProjects()
        {
            // properties
            _recentProjectsTablePanel.AutoSize = true;
            _recentProjectsTablePanel.ColumnCount = 2;
            _recentProjectsTablePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            _recentProjectsTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70f));
            _recentProjectsTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30f));

            // header
            System.Windows.Forms.Label projectHeader = new System.Windows.Forms.Label() { Text = Properties.Resources.Project, Font = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Italic), ForeColor = System.Drawing.Color.Gray, AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left, Padding = new System.Windows.Forms.Padding(0, 5, 5, 5) };
            System.Windows.Forms.Label dateHeader = new System.Windows.Forms.Label() { Text = Properties.Resources.LastEdited, Font = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Italic), ForeColor = System.Drawing.Color.Gray, AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left, Padding = new System.Windows.Forms.Padding(0, 5, 5, 5) };
            _recentProjectsTablePanel.Controls.Add(projectHeader, 0, 0);
            _recentProjectsTablePanel.Controls.Add(dateHeader, 1, 0);

            for (int row = 1; row <= _numberOfRecentProjects; row++)
            {
                System.Windows.Forms.LinkLabel projectLink = new System.Windows.Forms.LinkLabel() { AutoSize = true, Visible = false, Anchor = System.Windows.Forms.AnchorStyles.Left, Margin = new System.Windows.Forms.Padding(5, 5, 5, 5) };
                System.Windows.Forms.Label dateLabel = new System.Windows.Forms.Label() { AutoSize = true, Visible = false, Anchor = System.Windows.Forms.AnchorStyles.Left, Margin = new System.Windows.Forms.Padding(5, 5, 5, 5) };
                _recentProjectLinks.Add(projectLink);
                _recentProjectDates.Add(dateLabel);
                _recentProjectsTablePanel.Controls.Add(projectLink, 0, row);
                _recentProjectsTablePanel.Controls.Add(dateLabel, 1, row);
            }
        }

        void projectService_RecentProjectsChanged(object sender, System.EventArgs e)
        {
            updateRecentProjects();
        }

        public void updateRecentProjects()
        {
            // hide all recent projects
            foreach (System.Windows.Forms.LinkLabel projectLink in _recentProjectLinks)
            {
                projectLink.Enabled = false;
                projectLink.Visible = false;
                projectLink.Click -= new System.EventHandler(recentProjectLink_Click);
            }
            foreach (System.Windows.Forms.Label dateLabel in _recentProjectDates)
            {
                dateLabel.Visible = false;
            }

            if (_projectService == null)
                return;

            var recentProjects = _projectService.GetRecentProjects();

            int row = 0;
            foreach (var path in recentProjects.Take(_numberOfRecentProjects))
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.FileInfo file = new System.IO.FileInfo(path);

                    System.Windows.Forms.LinkLabel projectLink = _recentProjectLinks[row];
                    System.Windows.Forms.Label dateLabel = _recentProjectDates[row];
                    projectLink.Enabled = projectLink.Visible = true;
                    projectLink.Text = System.IO.Path.GetFileNameWithoutExtension(path);
                    projectLink.Tag = path;
                    projectLink.Click += new System.EventHandler(recentProjectLink_Click);
                    _tooltip.SetToolTip(projectLink, path);

                    dateLabel.Visible = true;
                    dateLabel.Text = string.Format("{0:G}", file.LastWriteTime);

                    row += 1;
                }
            }

            _recentProjectsTablePanel.Visible = row > 0;            
        }

        void newProjectlinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (_newProjectAction != null)
                    _newProjectAction.Invoke();
            }
            catch (System.Exception ex)
            {
                new Teldevex.Heureka.BaseLayer.HeurekaForms.ErrorDialog(ex, true).ShowDialog();
            }            
        }

        void ProjectStartPageControl_Load(object sender, System.EventArgs e)
        {
            try
            {
                updateRecentProjects();              
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Failed to load list of recent projects, reason: " + System.Environment.NewLine + ex.Message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        void recentProjectLink_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.LinkLabel labelClicked = sender as System.Windows.Forms.LinkLabel;

            if (labelClicked == null)
                return;

            var path = (string)labelClicked.Tag;

            if (!System.IO.File.Exists(path))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("Selected project could not be found.").AppendLine().AppendLine("Try to browse for the desired project using \"Open Existing Project...\" below");

                System.Windows.Forms.MessageBox.Show(sb.ToString(), System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                updateRecentProjects();
            }
            else
            {
                var cs = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.EnvironmentHandling.IEnvironmentService>.Get().CommandManager;
                cs.ExecuteCommand(new OpenProjectCommand(this, path, _progressReporter, true));
            }
        }

        private void openProjectLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            new OpenProjectCommand(this, _progressReporter, true).Do();
        }

        public void LoadNews()
        {
            if (!_gotShaNews)
            {
                if (_shaFeed == null)
                {
                    _shaFeed = new SHaNewsFeed(_startPageShaNews, Properties.Resources.HeurekaShaRssFeed);
                    _shaFeed.OnSuccess += new System.EventHandler<System.EventArgs>((o, e) => { _gotShaNews = true; });
                }

                _shaFeed.LoadRssContent();
            }

            if (!_gotUpdateNews)
            {
                if (_updateFeed == null)
                {
                    _updateFeed = new UpdateNewsFeed(_updateNews, Properties.Resources.HeurekaUpdateNewsFeed);
                    _updateFeed.OnSuccess += new System.EventHandler<System.EventArgs>((o, e) => { _gotUpdateNews = true; });
                }

                _updateFeed.LoadRssContent();
            }

            if (!_gotKnownIssues)
            {
                if (_knownIssuesFeed == null)
                {
                    _knownIssuesFeed = new KnownIssuesFeed(_knownIssues, Properties.Resources.KnownIssuesFeed);
                    _knownIssuesFeed.OnSuccess += new System.EventHandler<System.EventArgs>((o, e) => { _gotKnownIssues = true; });
                }
                _knownIssuesFeed.LoadRssContent();  
            }
        }

        void ProjectStartPageControl_Resize(object sender, System.EventArgs e)
        {
            updateSplitContainerWidth();
        }

        void ProjectStartPageControl_Enter(object sender, System.EventArgs e)
        {
            updateSplitContainerWidth();
            LoadNews();
        }   

        void updateSplitContainerWidth()
        {
            splitContainer1.Width = System.Math.Max(0, System.Math.Min(850, this.Width - _recentProjectsPanel.Width - 100));
            int distance = (int)(splitContainer1.Width * 0.55);
            if (distance >= splitContainer1.Panel1MinSize && distance <= splitContainer1.Width - splitContainer1.Panel2MinSize - splitContainer1.SplitterWidth)
                splitContainer1.SplitterDistance = distance;
        }

        private readonly Teldevex.Heureka.BaseLayer.Projects.IProjectService _projectService;

        private void _labelDbConnections_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            if (_projectService.ActiveProject != null)
            {
                var cs = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.EnvironmentHandling.IEnvironmentService>.Get().CommandManager;
                cs.ExecuteCommand(new SelectDatabasesCommand(_progressReporter, _projectService.ActiveProject));
            }
        }

        private Teldevex.Heureka.BaseLayer.Projects.IProject _project;
        private System.Windows.Forms.ToolTip _tooltip;
        private readonly Teldevex.Heureka.BaseLayer.UICommands.IProgressReporter _progressReporter;
        private readonly System.Action _newProjectAction;
        private bool _gotUpdateNews = false;
        private bool _gotShaNews = false;
        private bool _gotKnownIssues = false;
        private RssPage _shaFeed;
        private RssPage _updateFeed;
        private RssPage _knownIssuesFeed;

        internal void SetProject(Teldevex.Heureka.BaseLayer.Projects.IProject project)
        {
            if (_project != null)
            {
                _project.PropertyChanged -= projectPropertyChanged;
            }
            _project = project;
            _activeProjectPanel.Visible = _project != null;
            if (_project != null)
            {
                _project.PropertyChanged += projectPropertyChanged;
                projectControl1.SetProject(project);
            }
        }

        void projectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
        }

        private void _projectService_ActiveProjectChanged(object sender, System.EventArgs e)
        {
            if (_projectService != null)
            {
                SetProject(_projectService.ActiveProject);
            }
        }

        private void setProjectPath()
        {
        }


        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.projectControl1 = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectControl();
            this._bannerPanel = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.BannerPanel();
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
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.SHANewsPanel);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.UpdateNewsPanel);
            // 
            // splitContainer2.Panel2
            // 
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
            this.pictureBox3.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.divider;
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
            this.pictureBox5.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.divider;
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
            this.pictureBox1.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.divider;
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
            this._activeProjectPanel.Controls.Add(this._recentProjectsPanel);
            this._activeProjectPanel.Controls.Add(this.projectControl1);
            this._activeProjectPanel.Controls.Add(this.panel1);
            resources.ApplyResources(this._activeProjectPanel, "_activeProjectPanel");
            this._activeProjectPanel.Name = "_activeProjectPanel";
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
            this.pictureBox2.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.divider;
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
            this.pictureBox4.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.divider;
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

        public System.Windows.Forms.WebBrowser RssShaNewsBrowser
        {
            get
            {
                return _startPageShaNews;
            }
        }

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
        private System.Windows.Forms.WebBrowser _startPageShaNews;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.WebBrowser _knownIssues;
        private System.Windows.Forms.Panel knownIssuesTopPanel;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel _recentProjectsTablePanel;
    }
}

#pragma warning restore 1591
