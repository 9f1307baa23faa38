/*
 * Hosts the import control in a dialog: Import runs the control's import and then the refresh
 * callback, errors the control raises become Yes/No prompts whose answer sets the event's Cancel,
 * and Close ends the dialog with an OK result.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Import.FMPP.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP.UI
{
	/// <summary>
	/// Summary description for ImportFromFMPPDialog.
	/// </summary>
	public partial class ImportFromFMPPDialog : HeurekaForm
	{
	    readonly Action _refreshAnalysisAreaDelegate;

        public ImportFromFMPPDialog(Action refreshAnalysisAreaDelegate)
		{
			InitializeComponent();

		    _refreshAnalysisAreaDelegate = refreshAnalysisAreaDelegate;

            // Subscribed after InitializeComponent, which creates the control.
            _importFromFMPPControl.ErrorOccured += importIpak_ErrorOccured;
        }

        private void importButton_Click(object sender, EventArgs e)
		{
            _importFromFMPPControl.Import();
            // The callback may be null, in which case nothing is refreshed.
            _refreshAnalysisAreaDelegate?.Invoke();
        }

		private void closeButton_Click(object sender, EventArgs e)
		{
		    DialogResult = DialogResult.OK;
			Close();
		}

        private void importIpak_ErrorOccured(object sender, ErrorEventArgs e)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until this handler reruns on the UI thread, so Cancel is set
                // before the event call returns.
                Invoke(new EventHandler<ErrorEventArgs>(importIpak_ErrorOccured), sender, e);
            }
            else
            {
                var dlgrslt = MessageBox.Show(this, e.Message + Environment.NewLine + Resource.ImportFromFMPPDialog_ErrorOccured_Continue, 
                    Resource.ImportFromFMPPDialog_ErrorOccured, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Answering No sets Cancel; Yes leaves it false.
                e.Cancel = dlgrslt == DialogResult.No;
            }
        }

		private void helpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			HeurekaHelp.ShowHelp(this, Resource.ImportFromFMPPDialog_helpButtonUrl);
		}
	}
}
