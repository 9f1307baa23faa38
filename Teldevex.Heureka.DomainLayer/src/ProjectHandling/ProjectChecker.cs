/*
 * Asks, before the active project goes away (a new or another project, closing it, leaving the
 * program), whether its unsaved changes are to be saved. Yes saves it, No drops the changes and
 * Cancel stops what the user was doing.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public static class ProjectChecker
    {
        /// <summary>
        /// True when the caller may go on: nothing to save, the user saved or did not want to. A
        /// read-only project has nothing to save.
        /// </summary>
        public static bool CheckForUnsavedChanges()
        {
            if (!ServiceLocator.IsConfigured || !ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
                return true;
            var project = Service<IProjectService>.Get().ActiveProject as Project;
            if (project == null || project.ReadOnly || !project.IsChanged())
                return true;

            string name = string.IsNullOrEmpty(project.Name) ? "the project" : "the project '" + project.Name + "'";
            switch (MessageBox.Show("Do you want to save the changes to " + name + "?", Application.ProductName,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    var save = new SaveProjectCommand(project);
                    save.Do();
                    return save.Saved;
                case DialogResult.No:
                    return true;
                default:
                    return false;
            }
        }
    }
}
