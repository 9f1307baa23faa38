/*
 * User control with the same area deletion flow as DataRemovalDialog but no buttons of its own, so
 * the hosting code must call RemoveSelected. That method reads the active project's AnalysisArea,
 * confirms deletion of every selected area and runs its ForestDeleter in a modal ProgressForm.
 * After a completed run it refreshes the analysis area and this control's project area tree. A
 * cancel is logged with a timestamp to the General output pane; an abort or an exception shows an
 * ErrorDialog.
 */
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval.UI
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Text;
	using Teldevex.Heureka.DomainLayer.Forest;
	using Teldevex.Heureka.BaseLayer.Services;
	using Teldevex.Heureka.BaseLayer.DbHandling;
	using Teldevex.Heureka.BaseLayer.ComponentModel;
	using Teldevex.Heureka.BaseLayer.HeurekaForms;
	using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

	public partial class ForestDataRemovalControl : UserControl
	{
		private DBInfo _dbInfo;

		private AnalysisArea _analysisArea;

		public ForestDataRemovalControl( DBInfo dbInfo )
		{
			_dbInfo = dbInfo;
			InitializeComponent();			
		}

		public void RemoveSelected()
		{
			IProject project = Service<IProjectService>.Get().ActiveProject;
			_analysisArea = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
			// An empty selection stops here with an unlocalized message, before any confirmation
			// or deletion.
			if(_analysisArea.Areas.Count == 0)
			{
				MessageBox.Show("No area selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			StringBuilder msgText = new StringBuilder("Area");

			foreach(Area area in _analysisArea.Areas)
			{
				msgText.AppendFormat(" '{0}'",area.Description);
			}
			msgText.AppendLine(global::MultiLang.ml.ml_string(116, " will be permanently deleted from the database.")).AppendLine().AppendLine(global::MultiLang.ml.ml_string(107, "Do you wish to continue?"));
			// No is the default button, so only an explicit Yes starts the deletion.
			if(MessageBox.Show(msgText.ToString(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				this.Cursor = Cursors.WaitCursor;
				this.BringToFront();
				Forest.ForestDeleter areaDeleter = _analysisArea.GetForestManager().GetDeleter(_analysisArea.Areas);
				using(ProgressForm progressForm = new ProgressForm(areaDeleter))
				{
					DialogResult result = progressForm.ShowDialog();
					if(result == DialogResult.Cancel)
					{
						OutputWindowPane owPane = OutputWindow.Instance.GetPane("General");
						owPane.Activate();
						owPane.OutputString(String.Format("{0} Delete cancelled by user.", DateTime.Now));
						MessageBox.Show("Delete cancelled by user", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						// Returning here skips the refresh and the completion message; finally
						// still resets the cursor.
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
				// The analysis area is refreshed before the tree so the nodes are rebuilt from the
				// data left after the deletion.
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
	}
}
