/*
 * Dialog that deletes the areas currently selected in the active project's AnalysisArea. The
 * remove button calls removeSelected, which lists each area in a Yes/No confirmation, runs the
 * ForestDeleter from the area's forest manager in a modal ProgressForm, and on success refreshes
 * both the analysis area and the project area tree. A cancel writes a timestamped line to the
 * General output pane, while an abort or an exception shows an ErrorDialog. The close button
 * closes the dialog with OK.
 */
using static Teldevex.Heureka.DomainLayer.Forest.DB.dsForest;
using System;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Inventory;
using Teldevex.Heureka.DomainLayer.Forest;
using System.ComponentModel;
using System.Text;
using Teldevex.Heureka.DomainLayer.Inventory.Properties;

namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval.UI
{
	public partial class DataRemovalDialog : HeurekaForm
	{
		private DBInfo _dbInfo;
		private AnalysisArea _analysisArea;

		public DataRemovalDialog(DBInfo dbInfo)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_dbInfo = dbInfo;
		}

		private void DataRemovalDialog_Load(object sender, System.EventArgs e)
		{
			
		}

		public void removeSelected()
		{
			IProject project = Service<IProjectService>.Get().ActiveProject;
			// The selection is read again on every call, so it reflects what the user chose in the
			// project area tree since the last removal.
			_analysisArea = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
			// With no selected areas nothing is confirmed or deleted.
			if(_analysisArea.Areas.Count == 0)
			{
				MessageBox.Show(global::MultiLang.ml.ml_string(117, "No area selected"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			// The message starts with the literal "Area" and adds each description in quotes, e.g.
			// two areas give: Area 'North' 'South' followed by the localized deletion warning.
			StringBuilder msgText = new StringBuilder("Area");
			
			foreach(Area area in _analysisArea.Areas)
			{
				msgText.AppendFormat(" '{0}'",area.Description);
			}
			msgText.AppendLine(global::MultiLang.ml.ml_string(116, " will be permanently deleted from the database.")).AppendLine().AppendLine(global::MultiLang.ml.ml_string(107, "Do you wish to continue?"));
			// The second button (No) is the default, so Enter does not confirm the deletion.
			if(MessageBox.Show(msgText.ToString(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				this.Cursor = Cursors.WaitCursor;
				this.BringToFront();
				ForestDeleter areaDeleter = _analysisArea.GetForestManager().GetDeleter(_analysisArea.Areas);
				using(ProgressForm progressForm = new ProgressForm(areaDeleter))
				{
					DialogResult result = progressForm.ShowDialog();
					if(result == DialogResult.Cancel)
					{
						OutputWindowPane owPane = OutputWindow.Instance.GetPane("General");
						owPane.Activate();
						owPane.OutputString(String.Format("{0} Delete cancelled by user.", DateTime.Now));
						MessageBox.Show("Delete cancelled by user", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						// Cancel and abort return before the refresh below, though the finally
						// block still resets the cursor.
						return;
					}
					else if(result == DialogResult.Abort)
					{
						using(ErrorDialog errDlg = new ErrorDialog( progressForm.Error, true ))
						{
							errDlg.ShowDialog();
						}
						return;
					}
				}
				// Reached only when the progress form ends with neither Cancel nor Abort, so the
				// tree is rebuilt only after a completed deletion.
				_analysisArea.Refresh();
				projectAreaControl1.RefreshNodes(true);
				MessageBox.Show(global::MultiLang.ml.ml_string(114, "Removal completed!"), "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch(Exception exp)
			{
				ErrorDialog errDlg = new ErrorDialog( exp, true );
				errDlg.ShowDialog();
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void _closeButton_Click(object sender, System.EventArgs e)
		{
			// This handler runs after the button's designer-set Cancel result has been applied, so
			// the dialog closes with OK, also when Esc triggers the cancel button.
			DialogResult = DialogResult.OK;
		}

		private void _removeButton_Click(object sender, System.EventArgs e)
		{
			removeSelected();
		}

		private void DataRemovalDialog_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			// Opens the help page whose name is stored in the project resources.
			HeurekaHelp.ShowHelp(this, Resources.DataRemovalDialog_helpPage);
		}
	}
}
