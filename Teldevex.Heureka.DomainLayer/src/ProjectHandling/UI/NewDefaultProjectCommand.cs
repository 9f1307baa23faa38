/*
 * Creates and activates a new project in the default directory with no forest or result database,
 * after first giving the user a chance to deal with unsaved changes. It then reports progress and
 * tells the user that databases must be set before importing or simulating.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class NewDefaultProjectCommand : CommandBase
    {
        private IProgressReporter _progressReporter;
        public NewDefaultProjectCommand(IProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
        }
        public override void Do()
        {
            // Stops without creating anything when the unsaved-changes check returns false.
            if (!ProjectChecker.CheckForUnsavedChanges())
            {
                return;
            }
            IProjectService projectService = Service<IProjectService>.Get();
            // The name and the filename are both built from the default directory, so the project
            // file always lands there.
            string projectname = ProjectFileManager.GenerateProjectName(ProjectFileManager.DefaultDirectory, "Default");
            string projectFilename = ProjectFileManager.BuildProjectFilename(ProjectFileManager.DefaultDirectory, projectname);
            Project project = (Project)projectService.NewProject(projectFilename);
            // Both databases are cleared to null, so the project starts with none; the message
            // below asks the user to choose them.
            project.GetItem<AnalysisArea>().ForestDb = null;
            project.GetItem<ResultConfiguration>().TargetDb = null;
            projectService.ActiveProject = project;
            initProjectDefaults(project);
            // The reporter is optional, and a null one is skipped.
            if (_progressReporter != null) _progressReporter.Message("Project created");
            DontShowAgainInfoBox.Show(string.Format("Before importing any data or performing simulations you must select Forest- and Result databases for this project. You can set databases from the '{0}' tab.", project.Name), "Set databases", "SetDatabases", DontShowAgainButtons.OK, null);
        }
        private void initProjectDefaults(Project project)
        {
        }
    }
}
