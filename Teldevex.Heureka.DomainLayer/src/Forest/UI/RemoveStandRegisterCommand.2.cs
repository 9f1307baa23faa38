/*
 * Confirms with the user and then deletes one stand register from the forest database, running a
 * StandRegisterDeleter inside a modal ProgressForm that writes to the General output pane. A
 * cancelled run gives an information message, an aborted one shows the deleter's error, and an
 * exception while starting the run shows an error dialog. The parent's cursor shows waiting for
 * the duration of the deletion and is reset afterwards.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.BaseLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
  public class RemoveStandRegisterCommand : CommandBase
  {
    private dsForest.StandRegisterRow _selectedStandRegister;
    private DBInfo _dbInfo;
    private Control _parent;

    /// <summary>
    /// All three arguments are required; a null one throws at construction, before anything is
    /// shown.
    /// </summary>
    public RemoveStandRegisterCommand(dsForest.StandRegisterRow selectedStandRegister, DBInfo dbInfo, Control parent)
    {
      if (selectedStandRegister == null)
      {
        throw new ArgumentNullException("selectedStandRegisters");
      }

      if (dbInfo == null)
      {
        throw new ArgumentNullException("dbInfo");
      }

      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }

      _selectedStandRegister = selectedStandRegister;
      _dbInfo = dbInfo;
      _parent = parent;
    }

    public override void Do()
    {
      string msg = String.Format(Resources.RemoveStandRegisterCommand_msg_AskIfDeleteStandRegister,
                                 _selectedStandRegister.StandRegisterId, _selectedStandRegister.Description);
      
      // No is the default button, so pressing Enter does not delete; any answer other than Yes
      // ends the command with nothing changed.
      if (MessageBox.Show(_parent,msg.ToString(), Application.ProductName,
          MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)!=DialogResult.Yes)
      {
        return;
      }

      try
      {
        // Set inside the try so the finally block restores the cursor even when the deletion
        // throws.
        _parent.Cursor = Cursors.WaitCursor;
        OutputWindowPane output = OutputWindow.Instance.GetPane("General");

        using (ProgressForm progressForm = new ProgressForm(new StandRegisterDeleter(_dbInfo, _selectedStandRegister, output)))
        {
          DialogResult result = progressForm.ShowDialog();
          // OK and any other result pass silently; only Cancel and Abort are reported.
          if (result == DialogResult.Cancel)
          {
            MessageBox.Show(Resources.RemoveForestDialog_msg_DeleteCancelledByUser,
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
          else if (result == DialogResult.Abort)
          {
            new ErrorDialog(progressForm.Error).ShowDialog();
          }
        }
      }
      catch (Exception ex)
      {
        new ErrorDialog(ex).ShowDialog();
      }
      finally
      {
        _parent.Cursor = Cursors.Default;
      }
    }
  }
}
