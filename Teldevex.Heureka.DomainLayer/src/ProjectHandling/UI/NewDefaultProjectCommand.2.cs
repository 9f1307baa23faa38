/*
 * Creates a new project under a generated name in the default project directory and makes it the
 * active project. ProjectChecker may stop the command before anything changes. Otherwise the
 * project service builds the project, its forest and result database selections are cleared, and
 * it is activated. Progress is reported if a reporter was given, and an info box then tells the
 * user to choose databases.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Settings;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class NewDefaultProjectCommand : CommandBase
    {
        /// <summary>
        /// Optional: Do checks it for null before reporting, so a null reporter is allowed.
        /// </summary>
        IProgressReporter _progressReporter;

        public NewDefaultProjectCommand(IProgressReporter progressReporter)
        {
            this._progressReporter = progressReporter;
        }

        public override void Do()
        {
            // A false result ends the command before any project is created or the active project
            // is replaced.
            if (!ProjectChecker.CheckForUnsavedChanges())
            {
                return;
            }

            IProjectService projectService = Service<IProjectService>.Get();
            // The name and the filename are both built from DefaultDirectory, so the generated
            // name is checked against the same folder the file goes into.
            string projectName = ProjectFileManager.GenerateProjectName(ProjectFileManager.DefaultDirectory, "Default");
            string projectFilename = ProjectFileManager.BuildProjectFilename(ProjectFileManager.DefaultDirectory, projectName);

            Project newProject = (Project)projectService.NewProject(projectFilename);

            // No default. Must be selected 
            newProject.GetItem<global::Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>().ForestDb = null;
            newProject.GetItem<ResultConfiguration>().TargetDb = null;

            // The databases are cleared before activation, so the project never becomes active
            // with default databases set.
            projectService.ActiveProject = newProject;

            initProjectDefaults(newProject);

            if ( _progressReporter != null )
            {
                _progressReporter.Message("Project created");
            }

            BaseLayer.HeurekaForms.DontShowAgainInfoBox.Show(
                string.Format("Before importing any data or performing simulations you must select Forest- and Result databases for this project. " +
                              "You can set databases from the '{0}' tab.", newProject.Name),
                "Set databases",
                "SetDatabases", BaseLayer.HeurekaForms.DontShowAgainButtons.Ok, null);
        }

        private void initProjectDefaults(Project project)
        {
        }
    }
}
