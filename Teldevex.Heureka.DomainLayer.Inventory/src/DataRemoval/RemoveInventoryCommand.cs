/*
 * Asks the user to confirm permanent removal of one part of the data for the given stand
 * registers, and on a Yes runs an InventoryRemover inside a modal ProgressForm. The constructor
 * checks every argument first, so Do can build its confirmation text and start the removal without
 * further checks. Do reports the progress form's outcome: a message for cancel, an ErrorDialog
 * with the form's Error for abort, or a completion message otherwise. It also shows an ErrorDialog
 * for any exception, and it restores the parent's cursor in every case once the removal has
 * started.
 */
using System.Text;

namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval
{
	using Teldevex.Heureka.BaseLayer.CommandHandling;
	using Teldevex.Heureka.BaseLayer.DbHandling;
	using System.Collections.Generic;
	using static Teldevex.Heureka.DomainLayer.Forest.DB.dsForest;
	using System.Windows.Forms;
	using System;
	using Teldevex.Heureka.BaseLayer.HeurekaForms;
	using global::MultiLang;

	public class RemoveInventoryCommand : CommandBase
	{
		private IList<StandRegisterRow> _selectedStandRegisters;
		private DBInfo _dbInfo;
		private RemovePart _removeParts;
		private Control _parent;

		public RemoveInventoryCommand(IList<StandRegisterRow> selectedStandRegisters, DBInfo dbInfo, RemovePart removeParts, Control parent)
		{
			if(selectedStandRegisters == null) throw new ArgumentNullException("selectedStandRegisters");
			if(selectedStandRegisters.Count == 0) throw new ArgumentOutOfRangeException("selectedStandRegisters", "At least one stand register must be given");
			if(dbInfo == null) throw new ArgumentNullException("dbInfo");
			// Rejects any value cast from an integer outside the named members, such as
			// (RemovePart)4, so the switch in Do always appends one part name.
			if(!Enum.IsDefined(typeof(RemovePart), removeParts)) throw new ArgumentOutOfRangeException("removeParts", "At least one part to remove must be selected");
			if(parent == null) throw new ArgumentNullException("parent");

			_selectedStandRegisters = selectedStandRegisters;
			_dbInfo = dbInfo;
			_removeParts = removeParts;
			_parent = parent;
		}

		public override void Do()
		{
			StringBuilder msgText = new StringBuilder();
			msgText.AppendLine(ml.ml_string(109, "Selected standregister(s)"));
			foreach (StandRegisterRow sr in _selectedStandRegisters)
			{
				msgText.AppendFormat(" '{0}'", sr.Description).AppendLine();
			}
			msgText.Append(ml.ml_string(108, "will be permanently deleted from "));
			switch (_removeParts)
			{
				case RemovePart.SampleDesign:
					msgText.AppendLine(ml.ml_string(58, "Sample Design"));
					break;

				case RemovePart.StandRegister:
					msgText.AppendLine(ml.ml_string(61, "Stand Register"));
					break;

				case RemovePart.Inventory:
					msgText.AppendLine(ml.ml_string(60, "Inventory"));
					break;

				case RemovePart.InventoriedData:
					msgText.AppendLine(ml.ml_string(110, "Field Inventory Data"));
					break;
			}

			msgText.AppendLine(ml.ml_string(107, "Do you wish to continue?"));

			// Making the second button (No) the default means pressing Enter does not confirm the
			// permanent deletion.
			DialogResult answ = MessageBox.Show(_parent, msgText.ToString(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (answ != DialogResult.Yes)
			{
				return;
			}
			try
			{
				_parent.Cursor = Cursors.WaitCursor;
				InventoryRemover invRemover = new InventoryRemover(_selectedStandRegisters, _dbInfo, _removeParts);
				using (ProgressForm progressForm = new ProgressForm(invRemover))
				{
					DialogResult result = progressForm.ShowDialog();
					// Cancel is treated as a user cancel and Abort as a failure whose exception is
					// in progressForm.Error; every other result is reported as completed.
					if (result == DialogResult.Cancel)
					{
						MessageBox.Show(ml.ml_string(105, "Removal cancelled"));
					}
					else if (result == DialogResult.Abort)
					{
						ErrorDialog errDlg = new ErrorDialog(progressForm.Error, true);
						errDlg.ShowDialog();
					}
					else
					{
						MessageBox.Show(ml.ml_string(106, "Removal Completed!"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
			catch (Exception exp)
			{
				ErrorDialog errDlg = new ErrorDialog(exp, true);
				errDlg.ShowDialog();
			}
			finally
			{
				// Runs after success, cancel, abort or an exception, so the wait cursor set before
				// the removal never stays on the parent.
				_parent.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}
	}
}
