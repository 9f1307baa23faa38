/*
 * Dialog that lets the user pick an area of the active project and remove its forest data. On load
 * it fetches the project's analysis area and checks that a forest database is configured. It then
 * builds a separate AnalysisArea with the same ForestDb, which the area control displays in
 * single-selection mode. The Remove button hands the control's current selection to the control's
 * own removal routine. AreaChanged events from the separate analysis area record the last selected
 * area.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;


namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    /// <summary>
    /// Dialog for removing forest from areas of the active project.
    /// </summary>
    public class RemoveForestDialog : HeurekaForm
    {
        /// <summary>
        /// AnalysisArea from ActiveProject
        /// </summary>
        private AnalysisArea _projectAnalysisArea;
        /// <summary>
        /// Disconnected AnalysisArea
        /// </summary>
        private AnalysisArea _disconnectedAnalysisArea;
        /// <summary>
        /// Selected Area
        /// </summary>
        private Area _lastSelectedArea;
        private System.ComponentModel.IContainer components;
        private Button _removeButton;
        private Button _closeButton;
        private Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl projectAreaControl1;
        private GroupBox groupBox1;
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public RemoveForestDialog()
		{
			InitializeComponent();
		}

        #endregion

        #region Methods

        /// <summary>
        /// Clicking applies the button's DialogResult of Cancel first, and this handler then
        /// replaces it. So closing, including through Escape via CancelButton, always returns OK.
        /// </summary>
        private void _closeButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            projectAreaControl1.RemoveSelectedForests();
        }

        private void helpButtonClicked(object sender, CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, DomainLayer.Properties.Resources.RemoveForestDialog_helpPage);
        }

        private void RemoveForestDialog_Load(object sender, EventArgs e)
        {
            // Returns early in the designer so it does not query the project service.
            if (DesignMode)
                return;

            loadAnalysisArea();
        }

        private void loadAnalysisArea()
        {
            // get the ProjectAnalysisArea
            IProject pr = Service<IProjectService>.Get().ActiveProject;
            _projectAnalysisArea = (AnalysisArea)pr.GetItem(typeof(AnalysisArea));

            // A missing analysis area or forest database, or a provider of None, throws from the
            // Load handler, so the dialog cannot be used without a forest database.
            if (_projectAnalysisArea == null || _projectAnalysisArea.ForestDb == null 
                || _projectAnalysisArea.ForestDb.Provider == BaseLayer.Database.Common.DbProvider.Unknown)
            {
                throw new HeurekaConfigurationErrorException(Properties.Resources.RemoveForestDialog_loadAnalysisArea_msg_ForestDbNotSet);
            }

            // create a new analysisarea/treatment program from this one.
            _disconnectedAnalysisArea = new AnalysisArea();
            // Copy the ForestDatabase.
            _disconnectedAnalysisArea.ForestDb =  _projectAnalysisArea.ForestDb;

            projectAreaControl1.LoadAnalysisArea(_disconnectedAnalysisArea);
            // Sets single-area selection again after loading, as the designer code also does.
            projectAreaControl1.SelectionType = ProjectHandling.UI.ProjectAreaControl.SelectionTypes.SelectSingleArea;
            // Subscribed after LoadAnalysisArea, so only later area changes update
            // _lastSelectedArea.
            _disconnectedAnalysisArea.AreaChanged += analysisAreaOnAreaChanged;
        }
        
        private void analysisAreaOnAreaChanged(object sender, BaseLayer.ComponentModel.ItemChangedEventArgs<Area> e)
        {
            _lastSelectedArea = e.Item;
        }
        
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The Remove button has no DialogResult, so the dialog stays open after a removal and
		/// further removals can follow.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveForestDialog));
            this._removeButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            this.projectAreaControl1 = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _removeButton
            // 
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Name = "_removeButton";
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // projectAreaControl1
            // 
            this.projectAreaControl1.AlwaysHideInventoryYearPanel = true;
            resources.ApplyResources(this.projectAreaControl1, "projectAreaControl1");
            this.projectAreaControl1.Name = "projectAreaControl1";
            this.projectAreaControl1.SelectionType = Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl.SelectionTypes.SelectSingleArea;
            this.projectAreaControl1.UseActiveProjectAnalysisArea = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.projectAreaControl1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // RemoveForestDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this._removeButton);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoveForestDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.helpButtonClicked);
            this.Load += new System.EventHandler(this.RemoveForestDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
    }
}
