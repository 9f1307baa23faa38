/*
 * Embeds a forest-database control and a result-database control bound to the project, and
 * restores the connection strings on any exit other than OK. The constructor loads both controls
 * through SetProject. Only afterwards does it read the AnalysisArea and ResultConfiguration items
 * and record their current connection strings, which cancelButton_Click rebuilds from. OK only
 * sets DialogResult, which closes the modal form and lets FormClosing skip the restore.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    /// <summary>
    /// Picks the forest and result databases. Edits go straight into the project's configuration
    /// objects, so Cancel, or any other close than OK, writes back the connection strings
    /// captured at construction.
    /// </summary>
    public class SelectDatabasesDialog : HeurekaForm
    {

        AnalysisArea _forestDbConfig;
        ResultConfiguration _resultDbConfig;
        IProject _project;
        IProjectService _projectService;

        string initForestDbConnString;
        string initResultDbConnString;
        private bool _showForestDb = true;
        private bool _showResultDb = true;

        private IContainer components;
        private ToolTip toolTip1;
        private Button okButton;
        private Button cancelButton;
        private ResultConfigurationControl resultConfigurationControl1;
        private AnalysisAreaControl analysisAreaControl1;

        public SelectDatabasesDialog(IProject project)
        {
            _project = project;

            InitializeComponent();

            // The project service is fetched only when it is loaded; otherwise the field stays
            // null.
            if (ServiceManager.Instance.IsServiceLoaded<IProjectService>())
                _projectService = Service<IProjectService>.Get();

            SetProject(_project);

            // A null project leaves both configuration fields and both captured strings null.
            _forestDbConfig = (_project == null) ? null : (AnalysisArea)_project.GetItem(typeof(AnalysisArea));
            initForestDbConnString = (_forestDbConfig == null) ? null : _forestDbConfig.ForestDb.ConnectionString;
            _resultDbConfig = (_project == null) ? null : (ResultConfiguration)_project.GetItem(typeof(ResultConfiguration));
            // A result configuration without a target database records null, which Cancel treats
            // as no target chosen.
            initResultDbConnString = _resultDbConfig?.TargetDb == null ? null : _resultDbConfig.TargetDb.ConnectionString;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Keeps the current database type and only puts back the captured connection string.
            _forestDbConfig.ForestDb = new DBInfo(_forestDbConfig.ForestDb.DbType, initForestDbConnString);
            // Example: no target at open (captured null) and one picked since, so TargetDb is set
            // back to null rather than kept.
            if (string.IsNullOrEmpty(initResultDbConnString) || _resultDbConfig.TargetDb == null)
            {
                _resultDbConfig.TargetDb = null;
            }
            else
            {
                _resultDbConfig.TargetDb = new DBInfo(_resultDbConfig.TargetDb.DbType, initResultDbConnString);
            }

            // Setting DialogResult on a modal form closes it and raises FormClosing, where the
            // restore runs once more with the same captured values.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The title-bar close leaves the dialog with Cancel too, so it restores as the Cancel
        /// button does; after that button the restore finds the captured strings in place.
        /// </summary>
        private void SelectDatabasesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                cancelButton_Click(sender, e);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Marks the close as OK so FormClosing leaves the edits in the project.
            DialogResult = DialogResult.OK;
        }

        #region Project methods
        internal void SetProject(IProject project)
        {
            // Both flags start true; when one is off, the result control is disabled but still
            // shown, while the forest control is also hidden.
            resultConfigurationControl1.Enabled = _showResultDb;
            if (_showResultDb)
            {
                resultConfigurationControl1.LoadProject(_project);
            }

            analysisAreaControl1.Enabled = _showForestDb;
            analysisAreaControl1.Visible = _showForestDb;
            if (_showForestDb)
            {
                analysisAreaControl1.LoadProject(_project);
            }
        }

        #endregion

        private void SelectDatabasesDialog_Load(object sender, EventArgs e)
        {

        }

        #region Help

        private void helpButtonClicked(object sender, CancelEventArgs e)
        {
            // Opens the page named by the NewProjectDialog_helpPage resource.
            HeurekaHelp.ShowHelp(this, global::Teldevex.Heureka.DomainLayer.Properties.Resources.NewProjectDialog_helpPage);
        }


        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AcceptButton and CancelButton map Enter and Esc to these buttons, so Esc runs the same
        /// restore as clicking Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectDatabasesDialog));
            this.toolTip1 = new ToolTip(this.components);
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.analysisAreaControl1 = new AnalysisAreaControl();
            this.resultConfigurationControl1 = new ResultConfigurationControl();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // analysisAreaControl1
            // 
            this.analysisAreaControl1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.analysisAreaControl1, "analysisAreaControl1");
            this.analysisAreaControl1.Name = "analysisAreaControl1";
            // 
            // resultConfigurationControl1
            // 
            this.resultConfigurationControl1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.resultConfigurationControl1, "resultConfigurationControl1");
            this.resultConfigurationControl1.Name = "resultConfigurationControl1";
            // 
            // SelectDatabasesDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.analysisAreaControl1);
            this.Controls.Add(this.resultConfigurationControl1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDatabasesDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.HelpButtonClicked += new CancelEventHandler(this.helpButtonClicked);
            this.Load += new EventHandler(this.SelectDatabasesDialog_Load);
            this.FormClosing += new FormClosingEventHandler(this.SelectDatabasesDialog_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
