/*
 * Lists stand registers that can be deleted, allowing several to be selected, and removes the
 * chosen ones. Each selected row is turned into a RemoveStandRegisterCommand executed through the
 * environment's command manager, after which the list is reloaded and the dialog stays open for
 * further deletions.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.BaseLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Forms;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
  public class RemoveStandRegisterDialog : HeurekaForm
  {
    private System.ComponentModel.IContainer components;
    private Button _closeButton;
    private Button _deleteButton;
    private SelectStandRegisterControl selectStandRegisterControl1;

    /// <summary>
    /// A null title keeps the title from the form's resources.
    /// </summary>
    public RemoveStandRegisterDialog(String title = null)
    {
      InitializeComponent();
      if (title != null) Text = title;
      selectStandRegisterControl1.SelectMultiple = true;
    }

    /// <summary>
    /// Deletes the stand register with the id held by the specified row.
    /// </summary>
    /// <param name="dr">The row holding the id.</param>
    private void deleteStandRegister(DataGridViewRow dr)
    {
      // Takes the register id from the row's first cell; a non-numeric value makes Convert.ToInt32
      // throw.
      int id = Convert.ToInt32(dr.Cells[0].Value);
      // Looks up the active project's analysis area again on every call, so the connection used is
      // always the current one.
      AnalysisArea analysisArea = (AnalysisArea)Service<IProjectService>
                                                                                 .Get().ActiveProject.GetItem(typeof(AnalysisArea));
      dsForest.StandRegisterRow standRegister = analysisArea.GetForestManager().GetStandRegister(id);

      // Each command asks for its own confirmation, so deleting three registers brings up three
      // questions.
      Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(
        new RemoveStandRegisterCommand(standRegister, analysisArea.ForestDb, this));
    }

    private void deleteButtonClick(object sender, EventArgs e)
    {
      var selectedStandRegisters = selectStandRegisterControl1.GetSelectedStandRegisterRows();
      // With no selection the user is warned and nothing is executed.
      if (!selectedStandRegisters.Any())
      {
        MessageBox.Show(Resources.RemoveStandRegisterDialog_msg_NoStandRegisterSelected,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }
      foreach (var dr in selectedStandRegisters)
      {
        deleteStandRegister(dr);
      }
      // Reloaded once after all deletions so removed registers disappear from the list.
      selectStandRegisterControl1.ReloadStandRegisters();
      // The delete button's Cancel result would close the form; resetting to None keeps it open.
      DialogResult = DialogResult.None;
    }

    private void closeButtonClick(object sender, EventArgs e)
    {
      // Like the delete button, close carries Cancel; setting OK here means closing reports OK.
      DialogResult = DialogResult.OK;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveStandRegisterDialog));
      this._closeButton = new Button();
      this._deleteButton = new Button();
      this.selectStandRegisterControl1 = new SelectStandRegisterControl();
      this.SuspendLayout();
      // 
      // _closeButton
      // 
      resources.ApplyResources(this._closeButton, "_closeButton");
      this._closeButton.DialogResult = DialogResult.Cancel;
      this._closeButton.Name = "_closeButton";
      this._closeButton.UseVisualStyleBackColor = true;
      this._closeButton.Click += new EventHandler(this.closeButtonClick);
      // 
      // _deleteButton
      // 
      resources.ApplyResources(this._deleteButton, "_deleteButton");
      this._deleteButton.DialogResult = DialogResult.Cancel;
      this._deleteButton.Name = "_deleteButton";
      this._deleteButton.UseVisualStyleBackColor = true;
      this._deleteButton.Click += new EventHandler(this.deleteButtonClick);
      // 
      // selectStandRegisterControl1
      // 
      resources.ApplyResources(this.selectStandRegisterControl1, "selectStandRegisterControl1");
      this.selectStandRegisterControl1.Mode = SelectStandRegisterControl.ContentMode.AvailableForDeletion;
      this.selectStandRegisterControl1.Name = "selectStandRegisterControl1";
      // 
      // RemoveStandRegisterDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this._closeButton;
      this.Controls.Add(this.selectStandRegisterControl1);
      this.Controls.Add(this._deleteButton);
      this.Controls.Add(this._closeButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RemoveStandRegisterDialog";
      ((DotNetMagicForm)this).Style = VisualStyle.Plain;
      this.ResumeLayout(false);
    }
  }
}
