/*
 * Lets the user pick an area of the active project's forest database in a ProjectAreaControl and
 * remove the selected forests. On load it requires an analysis area with a known forest database
 * and otherwise throws a configuration error. The control works on a separate AnalysisArea that
 * shares only the ForestDb reference, so selecting areas here does not touch the project's own
 * analysis area.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Forms;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
  public class RemoveForestDialog : HeurekaForm
  {
    private AnalysisArea _projectAnalysisArea;
    private AnalysisArea _disconnectedAnalysisArea;
    /// <summary>
    /// Set from every AreaChanged event of the separate analysis area.
    /// </summary>
    private Area _lastSelectedArea;

    private IContainer components;
    private Button _removeButton;
    private Button _closeButton;
    private ProjectAreaControl projectAreaControl1;
    private GroupBox groupBox1;

    public RemoveForestDialog()
    {
      InitializeComponent();
    }

    private void _closeButton_Click(object sender, EventArgs e)
    {
      // The handler runs after the button's own Cancel result has been applied, so closing through
      // this button, or Escape, reports OK.
      DialogResult = DialogResult.OK;
    }

    private void _removeButton_Click(object sender, EventArgs e)
    {
      projectAreaControl1.RemoveSelectedForests();
    }

    private void helpButtonClicked(object sender, CancelEventArgs e)
    {
      HeurekaHelp.ShowHelp(this, Resources.RemoveForestDialog_helpPage);
    }

    private void RemoveForestDialog_Load(object sender, EventArgs e)
    {
      // Skips the project lookup in the designer, where no active project is available.
      if (DesignMode) return;

      loadAnalysisArea();
    }

    private void loadAnalysisArea()
    {
      IProject project = Service<IProjectService>.Get().ActiveProject;

      _projectAnalysisArea = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
      if (_projectAnalysisArea == null ||
          _projectAnalysisArea.ForestDb == null ||
          _projectAnalysisArea.ForestDb.Type == BaseLayer.DbHandling.DBType.Unknown)
      {
        throw new HeurekaConfigurationErrorException(Resources.RemoveForestDialog_loadAnalysisArea_msg_ForestDbNotSet);
      }

      // Created fresh on each load, holding nothing but the project's connection.
      _disconnectedAnalysisArea = new AnalysisArea();
      _disconnectedAnalysisArea.ForestDb = _projectAnalysisArea.ForestDb;

      // Listen for changes
      projectAreaControl1.LoadAnalysisArea(_disconnectedAnalysisArea);
      projectAreaControl1.SelectionType = ProjectAreaControl.SelectionTypes.SelectSingleArea;
      // Subscribed after loading and configuring the control, so area changes raised during
      // loading are not recorded.
      _disconnectedAnalysisArea.AreaChanged += analysisAreaOnAreaChanged;
    }

    private void analysisAreaOnAreaChanged(object sender, ItemChangedEventArgs<Area> e)
    {
      _lastSelectedArea = e.Item;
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
      ComponentResourceManager resources = new ComponentResourceManager(typeof(RemoveForestDialog));
      this._removeButton = new Button();
      this._closeButton = new Button();
      this.projectAreaControl1 = new ProjectAreaControl();
      this.groupBox1 = new GroupBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _removeButton
      // 
      resources.ApplyResources(this._removeButton, "_removeButton");
      this._removeButton.Name = "_removeButton";
      this._removeButton.UseVisualStyleBackColor = true;
      this._removeButton.Click += new EventHandler(this._removeButton_Click);
      // 
      // _closeButton
      // 
      resources.ApplyResources(this._closeButton, "_closeButton");
      this._closeButton.DialogResult = DialogResult.Cancel;
      this._closeButton.Name = "_closeButton";
      this._closeButton.UseVisualStyleBackColor = true;
      this._closeButton.Click += new EventHandler(this._closeButton_Click);
      // 
      // projectAreaControl1
      // 
      this.projectAreaControl1.AlwaysHideInventoryYearPanel = true;
      resources.ApplyResources(this.projectAreaControl1, "projectAreaControl1");
      this.projectAreaControl1.Name = "projectAreaControl1";
      this.projectAreaControl1.SelectionType = ProjectAreaControl.SelectionTypes.SelectSingleArea;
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
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this._closeButton;
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this._closeButton);
      this.Controls.Add(this._removeButton);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RemoveForestDialog";
      ((DotNetMagicForm)this).Style = VisualStyle.Plain;
      this.HelpButtonClicked += new CancelEventHandler(this.helpButtonClicked);
      this.Load += new EventHandler(this.RemoveForestDialog_Load);
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
