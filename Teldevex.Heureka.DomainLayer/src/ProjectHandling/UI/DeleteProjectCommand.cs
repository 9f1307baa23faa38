/*
 * Deletes the given project's file after the user confirms, in a fixed order: it checks that the
 * file exists, asks for confirmation, closes the project through CloseProjectCommand, makes sure
 * no project is still active, checks that the file is not in use, then deletes it and reports the
 * outcome. Each early stop either shows a message or returns silently, and any exception along the
 * way is shown in an ErrorDialog instead of propagating.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

public class DeleteProjectCommand : CommandBase
{
    private Project _project;

    public DeleteProjectCommand(Project project)
    {
        _project = project;
    }

    #region Overrides of CommandBase

    public override void Do()
    {
        // With no project the command does nothing and shows nothing.
        if (_project != null)
        {
            try
            {
                // The path is read once before closing and is used for both the existence check
                // and the final delete.
                var fileName = _project.FileName;
                if (!System.IO.File.Exists(fileName))
                {
                    MessageBox.Show("Current project file does not exist, nothing to delete!",
                                    Application.ProductName, MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                    return;
                }

                if (MessageBox.Show("Current project will be deleted!", Application.ProductName,
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    // the project has to be closed before it can be deleted
                    new CloseProjectCommand(_project).Do();
                    // if the project is still active, it was not closed
                    if (Service<IProjectService>.Get().ActiveProject != null)
                    {
                        // Stops silently; no message is shown in this case.
                        return;
                    }

                    // if file is open, we cannot delete it to...
                    if (PathValidator.IsFileOpen(_project.FileName))
                    {
                        MessageBox.Show("Current project is opened by another user and cannot be deleted!",
                                        Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                        return;
                    }

                    // Project.Delete reports success as a boolean, and both outcomes are shown to
                    // the user with the same information icon.
                    if (Project.Delete(fileName))
                    {
                        MessageBox.Show("The project has now been deleted!",
                                        Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("Failed to delete the project!",
                                        Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                    }
                }
            }
            catch(Exception e)
            {
                // This also catches failures thrown while closing the project or while checking
                // whether the file is open.
                var error = new ErrorDialog(e, true);
                error.ShowDialog();
            }
        }
    }

    #endregion
}
