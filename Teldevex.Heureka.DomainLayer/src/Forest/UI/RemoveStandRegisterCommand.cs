/*
 * Confirms and deletes one stand register as a command. Do asks the user first, with No as the
 * default answer. It then gives a StandRegisterDeleter, built from the database info, the register
 * and the General output pane, to a modal ProgressForm. The form's result becomes either a
 * cancellation notice or an error dialog, and the parent's cursor is restored in every case.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    /// <summary>
    /// Used to delete a forest
    /// </summary>
public class RemoveStandRegisterCommand : CommandBase
    {
        /// <summary>
        /// Set once by the constructor, which rejects null for each, so Do can use them without
        /// checks.
        /// </summary>
        readonly StandRegisterEntity _selectedStandRegister=null;
        readonly DBInfo _dbInfo=null;
        readonly Control _parent=null;

        public RemoveStandRegisterCommand(StandRegisterEntity selectedStandRegister, DBInfo dbInfo, Control parent)
        {
            ArgumentNullException.ThrowIfNull(selectedStandRegister);
            ArgumentNullException.ThrowIfNull(dbInfo);
            ArgumentNullException.ThrowIfNull(parent);

            _selectedStandRegister = selectedStandRegister;
            _dbInfo = dbInfo;
            _parent = parent;
        }

        /// <summary>
        /// Delete a StandRegister
        /// </summary>
        /// <remarks>
        /// Handles GUI and lets the user know if delete succeeded
        /// </remarks>
        public override void Do()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(Resources.RemoveStandRegisterCommand_msg_AskIfDeleteStandRegister, _selectedStandRegister.StandRegisterId, _selectedStandRegister.Description);
            // Button2 (No) is the default so pressing Enter does not delete; any answer other than
            // Yes leaves the register untouched.
            if (MessageBox.Show(_parent, sb.ToString(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            try
            {
                // Restored in the finally block, so it resets even when an error dialog was shown.
                _parent.Cursor = Cursors.WaitCursor;
                OutputWindowPane pane = OutputWindow.Instance.GetPane("General");
                // The using block disposes the progress form after its modal run, whatever result
                // it returned.
                using (ProgressForm form = new ProgressForm(new StandRegisterDeleter(_dbInfo, _selectedStandRegister, pane)))
                {
                    DialogResult res = form.ShowDialog();

                    // Cancel means the user stopped the deletion, while Abort with an Error means
                    // it failed; any other result shows nothing.
                    if (res == DialogResult.Cancel)
                    {
                        MessageBox.Show(Resources.RemoveForestDialog_msg_DeleteCancelledByUser, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (res == DialogResult.Abort)
                    {
                        if (form.Error != null)
                        {
                            ErrorDialog errorDlg=new ErrorDialog(form.Error,true);
                            errorDlg.ShowDialog();
                        }                       
                    }
                }             
            }
            catch (Exception exc)
            {
                ErrorDialog errorDlg = new ErrorDialog(exc, true);
                errorDlg.ShowDialog();
            }
            finally
            {
                _parent.Cursor = Cursors.Default;
            }
        }
    }
}
