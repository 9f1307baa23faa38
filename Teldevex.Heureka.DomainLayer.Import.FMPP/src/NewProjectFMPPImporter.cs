/*
 * Adapts ImportFromFMPPControl to the IForestImporter interface, calling
 * RootAreaControlVisible(false) on the control. SetProject must be called first, because it
 * creates the control that Control, IsValid and Import use. Import resets the success flag, runs
 * the control's import and returns false if any error event fired during it. On each error the
 * user chooses whether the control continues.
 */
namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    using System;
    using System.Windows.Forms;

    using Teldevex.Heureka.BaseLayer.Projects;
    using Teldevex.Heureka.DomainLayer.Import.FMPP.Properties;
    using Teldevex.Heureka.DomainLayer.Import.FMPP.UI;
    using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

    public class NewProjectFMPPImporter : IForestImporter
    {
        public NewProjectFMPPImporter()
        {
        }

        private ImportFromFMPPControl _control;
        private IProject _project;
        private bool success;

        /// <summary>
        /// Any error marks the import as failed, even when the user chooses to continue. Off the UI
        /// thread, the handler re-invokes itself through Control.Invoke, which waits for the
        /// dialog's answer, so Cancel is already set when the raising code resumes.
        /// </summary>
        private void ControlOnErrorOccured(object sender, ErrorEventArgs eArgs)
        {
            success = false;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new EventHandler<ErrorEventArgs>(ControlOnErrorOccured), new object[] { sender, eArgs });
                return;
            }

            var dlgRes = MessageBox.Show(_control, eArgs.Message + System.Environment.NewLine + Resource.ImportFromFMPPDialog_ErrorOccured_Continue, 
                Resource.ImportFromFMPPDialog_ErrorOccured, 
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            eArgs.Cancel = dlgRes == DialogResult.No;
        }

        public System.Windows.Forms.Control Control
        {
            get
            {
                return _control;
            }
        }

        public void SetProject(IProject project)
        {
            _project = project;
            _control = new ImportFromFMPPControl(_project);
            _control.RootAreaControlVisible(false);

            _control.ErrorOccured += ControlOnErrorOccured;
        }

        public string Name
        {
            get
            {
                return "FMPP";
            }
        }

        public bool IsValid()
        {
            return _control.ValidateInput();
        }

        public bool Import()
        {
            success = true;

            _control.Import();
            return success;
        }
    }
}
