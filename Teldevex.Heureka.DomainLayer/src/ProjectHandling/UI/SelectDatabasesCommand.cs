/*
 * Command that shows the database-selection dialog modally for a project and, on OK, posts a
 * message through the progress reporter when one was given.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class SelectDatabasesCommand : CommandBase
    {
        private IProgressReporter _progressReporter;
        private IProject _project;

        public SelectDatabasesCommand(IProgressReporter progressReporter, IProject project)
        {
            _progressReporter = progressReporter;
            _project = project;
        }

        public override void Do()
        {
            try
            {
                // The dialog is disposed when the block ends, whatever the dialog result.
                using (SelectDatabasesDialog dialog = new SelectDatabasesDialog(_project))
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (_progressReporter != null)
                    {
                        _progressReporter.Message("Database connections set");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including one while building the dialog, is labelled through
                // HelpLink and shown in an error dialog instead of reaching the caller.
                e.HelpLink = "Database connection error";
                using (ErrorDialog errorDialog = new ErrorDialog(e, true))
                {
                    errorDialog.ShowDialog();
                }
            }
        }

    }
}
